namespace VelnoLin.InnerData
{
    /// <summary>
    /// Result of a payment attempt. TS_NEEDQUERY means the outcome is not yet known and a status
    /// query must follow before treating it as failed.
    /// </summary>
    public enum TradeStatus
    {

        /// <summary>
        /// 交易失败
        /// </summary>
        TS_FAILED = 0,

        /// <summary>
        /// 交易成功
        /// </summary>
        TS_SUCCESS = 1,

        /// <summary>
        /// 交易未完成，需发起查询
        /// </summary>
        TS_NEEDQUERY = 2,

        /// <summary>
        /// 未知
        /// </summary>
        TS_UNKNOWN = 3
    }

}
