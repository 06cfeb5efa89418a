namespace PosWebService.PosData
{
    /// <summary>
    /// The relay's answer to a refund.
    /// </summary>
    public class WLRefundRes
    {
        public string RETURN_CODE { get; set; }
        public string RETURN_MSG { get; set; }
        public WLTxInfo TX_INFO { get; set; }
    }
}
