namespace PosWebService.PosData
{
    /// <summary>
    /// Relay request for a sale or refund status query.
    /// </summary>
    public class WLRefundReq_Query
    {
        public WLTxInfo TX_INFO { get; set; }
        public string OPER_ID { get; set; }
        public string USER_PASS { get; set; }
        public string CERTIFILE { get; set; }
        public string CERPASS { get; set; }
        public string CONFIGPATH { get; set; }
        public string CUST_ID { get; set; }
        public string USER_ID { get; set; }
    }
}
