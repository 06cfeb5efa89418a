namespace PosWebService.PosData
{
    /// <summary>
    /// Barcode sale request (PAY100).
    /// </summary>
    public class QQSaleReq
    {
        public string sp_billno { get; set; }
        /// <summary>Amount in fen.</summary>
        public int total_fee { get; set; }
        public string auth_code { get; set; }
        public string desc { get; set; }
        public string ver { get; set; }
        public int pay_channel { get; set; }
        public int fee_type { get; set; }
    }
}
