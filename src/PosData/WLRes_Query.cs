namespace PosWebService.PosData
{
    /// <summary>
    /// The relay's answer to a sale status query.
    /// </summary>
    public class WLRes_Query
    {
        public string RETURN_CODE { get; set; }
        public string RETURN_MSG { get; set; }
        public WLTxInfo TX_INFO { get; set; }
    }
}
