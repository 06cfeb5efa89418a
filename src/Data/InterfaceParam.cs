/*
 * Carries one POS_INTERFACE row as plain get/set properties over private fields, with no checks.
 * GetInterfaceParam fills Id, Name, Url, Appkey, Appsecret, Val1 to Val3 and Val5 to Val9; it
 * leaves ChannelCode, FDBH, SKTNO and Val4 unset. The payment calls read Val1, Val2 and Val3 as
 * POS_CODE, Mrch_No and BRANCHID, Val5 to Val9 as OPER_ID, USER_PASS, CERTIFILE, CERPASS and
 * CONFIGPATH, and Appkey as the signing key.
 */
using CommonService;

namespace VelnoLin.Data
{
    /// <summary>
    /// 接口参数实体类
    /// </summary>
    public class InterfaceParam
    {
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// QQSale and QQSaleQuery use Name as the gateway's base address, while the relay calls use
        /// Url.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        public string Appkey
        {
            get { return appkey; }
            set { appkey = value; }
        }
        public string Appsecret
        {
            get { return appsecret; }
            set { appsecret = value; }
        }
        public string ChannelCode
        {
            get { return channelCode; }
            set { channelCode = value; }
        }

        public string FDBH
        {
            get { return fdbh; }
            set { fdbh = value; }
        }
        public string SKTNO
        {
            get { return sktno; }
            set { sktno = value; }
        }
        /// <summary>
        /// Its meaning depends on the caller: the payment calls read it as POS_CODE, while
        /// UpateInterfaceParam writes a token into it and writes dateTime into Val2.
        /// </summary>
        public string Val1
        {
            get { return val1; }
            set { val1 = value; }
        }
        public string Val3
        {
            get { return val3; }
            set { val3 = value; }
        }
        public string Val2
        {
            get { return val2; }
            set { val2 = value; }
        }
        public string Val4
        {
            get { return val4; }
            set { val4 = value; }
        }
        public string Val5
        {
            get { return val5; }
            set { val5 = value; }
        }
        public string Val6
        {
            get { return val6; }
            set { val6 = value; }
        }

        public string Val7
        {
            get { return val7; }
            set { val7 = value; }
        }

        public string Val8
        {
            get { return val8; }
            set { val8 = value; }
        }

        public string Val9
        {
            get { return val9; }
            set { val9 = value; }
        }
        private string sktno;  //收银机号
        private string fdbh;   //分店号
        private int id;           //ID
        private string name;      //接口名称
        private string url;       //接口服务地址
        private string appkey;    //KEY
        private string appsecret; //密钥
        private string channelCode; //渠道商户号
        private string val1;      //预留字段，含义由各个接口实现
        private string val2;      //预留字段
        private string val3;      //预留字段
        private string val4;      //预留字段
        private string val5;      //预留字段
        private string val6;      //预留字段
        private string val7;      //预留字段
        private string val8;      //预留字段
        private string val9;      //预留字段


    }
}
