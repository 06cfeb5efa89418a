namespace PosWebService.PosData
{
    /// <summary>
    /// Transaction part of a relay request or answer.
    /// </summary>
    public class WLTxInfo
    {
        public string POS_CODE { get; set; }
        public string Mrch_No { get; set; }
        /// <summary>Order number.</summary>
        public string ORDER { get; set; }
        /// <summary>Amount in yuan.</summary>
        public string MONEY { get; set; }
    }
}
