/*
 * Carries a sale status query as five settable string properties, each null until assigned, with
 * no checks or logic of its own.
 */
namespace PosWebService.PosData
{
    /// <summary>
    /// Sale status query request (PAY101).
    /// </summary>
    public class QQSaleQueryReq
    {
        public string out_trade_no { get; set; }
        public string ver { get; set; }
        public string partner { get; set; }
        public string charset { get; set; }
        public string transaction_id { get; set; }
    }
}
