namespace PosWebService.PosData
{
    /// <summary>
    /// The gateway's answer to a sale status query.
    /// </summary>
    public class QQSaleQueryRes
    {
        /// <summary>Y on success, N otherwise.</summary>
        public string RESULT { get; set; }
        public string ORDERID { get; set; }
        public string AMOUNT { get; set; }
        public string ERRCODE { get; set; }
        public string ERRMSG { get; set; }
    }
}
