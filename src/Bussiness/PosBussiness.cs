/*
 * Sends payment requests for a store's till to a bank gateway and to a relay service, and parses
 * the JSON replies into typed results. The QQ* methods take connection and credential values from
 * an InterfaceParam, fill them into the request and pass the body to one of the HTTP helpers.
 * Those helpers catch any exception, return false and put the error text into response, which the
 * QQ* methods pass on as msg. QQSale and QQSaleQuery build a key-sorted string with
 * MakeRequestString, sign it with CCBPayUtil and send it via Trans. QQSaleQuery3, QQRefundQuery1
 * and QQRefund serialize req and post it via Trans_Json. Several helpers set ServicePointManager
 * properties, which affect every later request in the process.
 */
using CommonService;
using CommonService.Utils.Common;
using VelnoLin.Data;
using VelnoLin.DBProc;
using VelnoLin.InnerData;
using PosWebService.PosData;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace VelnoLin.Bussiness
{
    /// <summary>
    /// Holds only static methods and no fields, so the only state shared between calls is the
    /// process-wide ServicePointManager settings that the HTTP helpers write.
    /// </summary>
    public class PosBussiness
    {
        //for CCB
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Installed as the global certificate callback by the helpers below. It accepts a
            // server certificate only when SslPolicyErrors is None, that is, when chain building
            // and host-name matching reported no problem.
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Posts data as UTF-8 JSON with a 60-second timeout and an optional X-AuthorizationToken
        /// header. On success, response holds the trimmed body. On any exception, including the
        /// WebException that GetResponse raises for a non-success HTTP status, response holds the
        /// prefixed error message and false is returned.
        /// </summary>
        public static bool HttpPost_Json(string url, string data, ref string response,  string accessToken = "")
        {

            try
            {
                LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);

                //使用json格式发送http请求
                    byte[] bs = Encoding.UTF8.GetBytes(data);
                // Assigning the callback here replaces it for every later HTTPS request in the
                // process, not only for this one.
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                }
                // WebRequest.Create picks the handler from the scheme of url. A malformed url
                // throws UriFormatException, which the catch turns into a false return.
                WebRequest req = WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/json";
                // ContentLength must be the UTF-8 byte count, not data.Length. For example, a body
                // of two Chinese characters is 2 chars but 6 bytes.
                req.ContentLength = bs.Length;
                req.Timeout = 60000;

                if (!string.IsNullOrEmpty(accessToken))
                    req.Headers.Add("X-AuthorizationToken", accessToken);
                using (Stream reqStream = req.GetRequestStream())
                { reqStream.Write(bs, 0, bs.Length); }
                using StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream());
                // Trim strips surrounding whitespace, so callers get the bare JSON text.
                response = sr.ReadToEnd().Trim();

                LogHelper.InfoInterface("接口接收 ", "[" + url + "]数据:" + response);
                return true;

            }
            catch (Exception err)
            {

                // response is overwritten with the error text, so on failure it never holds a
                // partial body.
                response = "访问失败：" + err.Message;

                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);

                return false;
            }

        }//HttpPost_Json


        // RestSharp does not throw on HTTP or network errors, so they are thrown here, into the
        // caller's catch.
        private static void ThrowIfFailed(IRestResponse resp)
        {
            // IsSuccessful needs both a completed transport and a 2xx status. A transport failure
            // rethrows the exception RestSharp captured; otherwise a WebException with text such
            // as "404 Not Found" is built from the status.
            if (!resp.IsSuccessful)
                throw resp.ErrorException ?? new WebException((int)resp.StatusCode + " " + resp.StatusDescription);
        }

        /// <summary>
        /// Sends a GET to url and returns the raw body. Failures go through ThrowIfFailed into the
        /// catch below, and an empty 2xx body still returns true.
        /// </summary>
        public static bool GetTrans_Json(string url, ref string response)
        {

            try
            {
                LogHelper.InfoInterface("接口发送 ", url );

                var client = new RestClient(url);
                // Timeout.Infinite disables the timeout, so an unresponsive server blocks this
                // call indefinitely.
                client.Timeout = Timeout.Infinite;
                var request = new RestRequest(Method.GET);
                // A new RestClient is built for each call, so nothing is shared between requests
                // here.
                IRestResponse resp = client.Execute(request);

                ThrowIfFailed(resp);
                response = resp.Content;

                LogHelper.InfoInterface("接口返回 ", response);
                
                    return true;

            }
            catch (Exception err)
            {

                response = "访问失败：" + err.Message;

                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);

                return false;
            }

        }//GetTrans_Json

        /// <summary>
        /// Posts data as the raw JSON body through RestSharp and sends the token as
        /// X-AuthorizationToken when one is given. It returns true only for a 2xx status with a
        /// non-empty body.
        /// </summary>
        public static bool PostTrans_Json(string url, string data, ref string response, string accessToken = "")
        {

            try
            {
                LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);

                var client = new RestClient(url);
                // As in GetTrans_Json, the timeout is disabled, so a silent server blocks this
                // call.
                client.Timeout = Timeout.Infinite;
                var request = new RestRequest(Method.POST);         
                request.AddHeader("Content-Type", "application/json");
                if (!string.IsNullOrEmpty(accessToken))
                    request.AddHeader("X-AuthorizationToken", accessToken);
                // With ParameterType.RequestBody the parameter name serves as the content type and
                // the value is sent verbatim, so data must already be serialized JSON.
                request.AddParameter("application/json", data, ParameterType.RequestBody);
                IRestResponse resp = client.Execute(request);
                ThrowIfFailed(resp);
                response = resp.Content;

                LogHelper.InfoInterface("接口接收 ", "[" + url + "]数据:" + response);

                // In contrast to GetTrans_Json, an empty body counts as failure.
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            catch (Exception err)
            {

                response = "访问失败：" + err.Message;

                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);

                return false;
            }

        }//PostTrans_Json

        //***使用不需要认证的方式
        public static bool PostTrans_Json1(string url, string data, ref string response, string accessToken = "")
        {

            // Same flow as PostTrans_Json, but it forces TLS 1.2, installs the certificate
            // callback for HTTPS, adds no-cache headers and leaves the client timeout at
            // RestSharp's default.
            try
            {
                LogHelper.InfoInterface("PostTrans_Json1接口发送 ", "[" + url + "]数据:" + data);

                var client = new RestClient(url);
                var request = new RestRequest(Method.POST);
                // SecurityProtocol lives in ServicePointManager and stays in force for the process
                // after this call returns.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                }
                request.AddHeader("postman-token", "7f1c6c02-69ca-c9c3-3e5e-0eb04ab8c6c9");
                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("content-type", "application/json");
                request.AddParameter("application/json", data, ParameterType.RequestBody);
                IRestResponse resp = client.Execute(request);
                ThrowIfFailed(resp);
                response = resp.Content;

                LogHelper.InfoInterface("PostTrans_Json1接口接收 ", "[" + url + "]数据:" + response);

                // As in PostTrans_Json, a 2xx reply with an empty body is reported as false.
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            catch (Exception err)
            {

                response = "访问失败：" + err.Message;

                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);

                return false;
            }

        }//PostTrans_Json1


        //***公钥加密
        public static string RSAEncrypt(string strPublicKeyPath, string strText)
        {
            // Reads the key file, wraps its text as the Modulus of an RSA XML key and returns the
            // Base64 of the encrypted UTF-8 text. A missing file or a modulus that FromXmlString
            // cannot parse throws to the caller, because nothing here catches.
            string strPublicKey = File.ReadAllText(strPublicKeyPath);
            //***按规则组合公钥
            strPublicKey = "<RSAKeyValue><Modulus>" + strPublicKey.Replace("\\r\\n", "") + "</Modulus><Exponent>SHOP-EXPONENT</Exponent></RSAKeyValue>";
            RSACryptoServiceProvider rsaprovider = new RSACryptoServiceProvider();
            rsaprovider.FromXmlString(strPublicKey);
            byte[] bteText = Encoding.UTF8.GetBytes(strText);
            // false selects PKCS#1 v1.5 padding rather than OAEP, which caps the plaintext at the
            // key size in bytes minus 11. For a 1024-bit key that is 117 bytes of UTF-8, and
            // longer text throws CryptographicException.
            byte[] bteEncrypted = rsaprovider.Encrypt(bteText, false);
            return Convert.ToBase64String(bteEncrypted);
        }

        //***取得时间戳
        public static string GetTimeStamp()
        {
            // Milliseconds since the Unix epoch in UTC, as a decimal string; one second past the
            // epoch gives "1000". Convert.ToInt64 rounds any fractional millisecond.
            return Convert.ToInt64((DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds).ToString();
        }


        //*** --- 通用的Http请求
        /// <summary>
        /// 处理WEB请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="accessToken">AccessToken,Head增加 Authorization</param>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool Trans_Json(string url, string data, string accessToken, ref string response)
        {

            // Posts data as UTF-8 JSON with a 100-second timeout and puts the token into the
            // Authorization header as given, with no scheme prefix. The three relay calls pass an
            // empty token, so they send no such header.
            try
            {
                // Only the exact value "Y" switches TLS 1.2 on ("y" does not), and the setting
                // then stays in force for the whole process.
                var sTls12 = ConfigUtils.GetConfigValue("WEB_TLS12");
                if (sTls12.Equals("Y"))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    LogHelper.InfoInterface("WEB_TLS12:Y", "");
                }
                // The masking pattern walks each value one character at a time and lets a
                // backslash escape the next one. So "USER_PASS":"a\"b" is logged as
                // "USER_PASS":"******" instead of being cut at the escaped quote.
                LogHelper.InfoInterface("发送:" + url, "");
                // The relay's user and certificate passwords are masked in the log.
                LogHelper.InfoInterface("data:" + Regex.Replace(data, "\"(USER_PASS|CERPASS)\":\"(?:[^\"\\\\]|\\\\.)*\"", "\"$1\":\"******\""), "");

                byte[] bs = Encoding.UTF8.GetBytes(data);
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                }
                
                WebRequest req = WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/json";
                req.ContentLength = bs.Length;
                req.Timeout = 100000;
                // A 100-second timeout is used here, against 60 seconds in HttpPost_Json.
                if (!string.IsNullOrEmpty(accessToken))
                    req.Headers.Add("Authorization", accessToken);
                using (Stream reqStream = req.GetRequestStream())
                { reqStream.Write(bs, 0, bs.Length); }
                using StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream());
                response = sr.ReadToEnd().Trim();
                LogHelper.InfoInterface("接收:" + response, "");

                return true;
            }
            catch (Exception err)
            {
                response = "访问失败：" + err.Message;

                LogHelper.InfoInterface("异常:" + response, "");

                return false;
            }

        }//Trans_Json

        /// <summary>
        /// Same flow as Trans_Json, but the body is sent form-urlencoded, it is not logged, and the
        /// TLS setting is left untouched. QQSale and QQSaleQuery call it with the signed string
        /// both in the URL and as the body.
        /// </summary>
        public static bool Trans(string url, string data, string accessToken, ref string response)
        {

            try
            {
                LogHelper.InfoInterface("发送:" + url, "");


                byte[] bs = Encoding.UTF8.GetBytes(data);
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                }
                WebRequest req = WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                req.ContentLength = bs.Length;
                req.Timeout = 100000;

                if (!string.IsNullOrEmpty(accessToken))
                    req.Headers.Add("Authorization", accessToken);

                using (Stream reqStream = req.GetRequestStream())
                { reqStream.Write(bs, 0, bs.Length); }

                using StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream());

                response = sr.ReadToEnd().Trim();

                LogHelper.InfoInterface("接收:" + response, "");

                return true;

            }
            catch (Exception err)
            {

                response = "访问失败：" + err.Message;

                LogHelper.InfoInterface("异常:" + response, "");

                return false;
            }

        }//Trans

        //***字符串根据参数名排序
        private static string MakeRequestString(SortedDictionary<string, string> paramsMap)
        {
            // Joins key=value pairs in the dictionary's key order with '&' and skips null or empty
            // values; values are not URL-encoded. For example, {B:"2", A:"1", C:""} gives
            // "A=1&B=2". If every value is empty, the builder stays empty and the Remove call
            // below throws ArgumentOutOfRangeException.
            var sb = new StringBuilder();
            foreach (var param in paramsMap)
            {
                if (!string.IsNullOrEmpty(param.Value))
                {
                    sb.Append(param.Key + "=" + param.Value + "&");
                }
            }
            // Drops the '&' left after the last pair.
            sb.Remove(sb.Length - 1, 1);

            return  sb.ToString();
        }

        #region CCB

        /// <summary>
        /// Queries a sale through the relay's /ccb/query path. It copies Val1, Val2 and Val5 to
        /// Val9 into req, which changes the caller's object, then posts the JSON with Trans_Json
        /// and parses the reply as WLRes_Query. res stays null on any failure, and msg carries
        /// either the HTTP error text or the parse error.
        /// </summary>
        public static bool QQSaleQuery3(int fdbh, InterfaceParam interfaceParam, WLRefundReq_Query req, out Object res, out string msg)
        {

            res = null;

            // req is logged before the configured values are written into it; the later Trans_Json
            // log masks USER_PASS and CERPASS.
            LogHelper.InfoInterface("QQSaleQuery3交易请求参数 ", "数据:" + JsonHelper.ToJson(req));

            string url = interfaceParam.Url + "/ccb/query";
            msg = "";

            string POS_CODE = interfaceParam.Val1;
            string Mrch_No = interfaceParam.Val2;


            ///***接口回写替换
            LogHelper.InfoInterface("QQSaleQuery3 ", "柜台号：" + POS_CODE);
            LogHelper.InfoInterface("QQSaleQuery3", "商户号：" + Mrch_No);
            req.TX_INFO.POS_CODE = POS_CODE;
            req.TX_INFO.Mrch_No = Mrch_No;

            req.OPER_ID = interfaceParam.Val5;
            req.USER_PASS = interfaceParam.Val6;

            req.CERTIFILE = interfaceParam.Val7;
            req.CERPASS = interfaceParam.Val8;
            req.CONFIGPATH = interfaceParam.Val9;

            // Mrch_No is sent both in TX_INFO and as CUST_ID, and Val5 both as OPER_ID and as
            // USER_ID.
            req.CUST_ID = Mrch_No;
            req.USER_ID = interfaceParam.Val5;


            //***
            string paramStr = JsonHelper.ToJson(req, 0);
            string responseStr = string.Empty;

            // On false, responseStr already holds the prefixed failure text from Trans_Json, which
            // becomes msg unchanged.
            if (Trans_Json(url, paramStr, "", ref responseStr))
            {
   
                LogHelper.InfoInterface("QQSaleQuery3", "交易返回参数：" + responseStr);

                //***构建返回值
                try
                {
                    // Parsing has its own try, so a reply that isn't valid JSON yields false with
                    // msg set instead of an exception. The raw text has already been logged.
                    res = responseStr.FromJson<WLRes_Query>();
                }
                catch (Exception err)
                {

                    LogHelper.InfoInterface("解析JSON异常：" + err.Message, fdbh + "QQSaleQuery3");
                    msg = "解析JSON异常：" + err.Message;

                    return false;
                }


                return true;
            }
            else
            {
                msg = responseStr;


                return false;
            }

        }


        /// <summary>
        /// 客户设备向第三方支付平台发起终端交易请求
        /// </summary>
        /// <param name="fdbh">分店号</param>
        /// <param name="interfaceParam">接口配置参数</param>
        /// <param name="req">交易请求参数</param>
        /// <returns></returns>
        public static bool QQSale(int fdbh, InterfaceParam interfaceParam, QQSaleReq req, ref Object res,  out string msg)
        {
            // Starts a sale at the bank gateway. It builds the PAY100 parameter set, signs the
            // sorted string with Appkey through CCBPayUtil and sends it with Trans. Here Name, not
            // Url, supplies the base address. res is left as passed in when the call or the parse
            // fails.
            LogHelper.InfoInterface("CCBSale交易请求参数", JsonHelper.ToJson(req));

            msg = "";
            //构建交易参数
            string POS_CODE = interfaceParam.Val1;
            string Mrch_No = interfaceParam.Val2;

            LogHelper.InfoInterface("CCBSale", "柜台号：" + POS_CODE);
            LogHelper.InfoInterface("CCBSale", "商户号：" + Mrch_No);

            
            //接口请求地址
            string url = interfaceParam.Name + "/CCBIS/B2CMainPlat_00_BEPAY";
            // pay_channel and fee_type are set on the caller's req, but they are not part of the
            // signed string.
            req.pay_channel = 1;
            req.fee_type = 1;
            // Because the keys are sorted, concatStr starts with AMOUNT, then BRANCHID,
            // MERCHANTID, MERFLAG, ORDERID, POSID, QRCODE, REMARK1, REMARK2 and TXCODE, whatever
            // order the Adds use. Add throws on a duplicate key.
            var paramMap = new SortedDictionary<string, string>();
            //请求参数按A到Z排序，并组成如下字符串
            paramMap.Add("MERCHANTID", Mrch_No);
            paramMap.Add("POSID", POS_CODE);
            paramMap.Add("BRANCHID", interfaceParam.Val3);
            paramMap.Add("TXCODE", "PAY100");
            paramMap.Add("MERFLAG", "1");
            paramMap.Add("ORDERID", req.sp_billno);
            LogHelper.InfoInterface("CCBSale", "total_fee1：" + req.total_fee);
            LogHelper.InfoInterface("CCBSale", "total_fee2：" + ((req.total_fee) * 0.01).ToString());
            LogHelper.InfoInterface("CCBSale", "total_fee3：" + (Convert.ToDouble(req.total_fee) * 0.01).ToString());

            // total_fee is in fen and is converted to yuan as a decimal. For example, 1234 gives
            // "12.34" and 35 gives "0.35".
            paramMap.Add("AMOUNT", (req.total_fee / 100m).ToString(System.Globalization.CultureInfo.InvariantCulture));
            paramMap.Add("QRCODE", req.auth_code);
            // An empty desc or ver leaves REMARK1 or REMARK2 out of the signed string altogether,
            // because MakeRequestString skips empty values.
            paramMap.Add("REMARK1", req.desc);
            paramMap.Add("REMARK2", req.ver);

            string key = interfaceParam.Appkey;//参与加密字段
            string concatStr = MakeRequestString(paramMap);
            CCB_B2CPay_Util.CCBPayUtil util = new CCB_B2CPay_Util.CCBPayUtil();
            string ccbParam = util.makeCCBParam(concatStr, key);

            LogHelper.InfoInterface("CCBSale", "签名原串::::::" + concatStr);
            LogHelper.InfoInterface("CCBSale", "签名字段::::::" + ccbParam);
            LogHelper.InfoInterface("CCBSale", "密钥字段::::::" + "******");



            paramMap.Add("ccbParam", ccbParam.ToUpper());//ccbParam是转大写

            //***
            string responseStr = string.Empty;
            
            // The URL becomes the base, then '?', then concatStr, then "&ccbParam=" and the
            // signature as makeCCBParam returned it. The same concatStr is also posted as the
            // body.
            url = url + "?" + concatStr + "&ccbParam=" + ccbParam;
           
            if (Trans(url, concatStr, "", ref responseStr))
            {
                //***构建返回值
                try
                {
                    // A reply that isn't valid JSON yields false with the parse error in msg, and
                    // res keeps its earlier value.
                    res = responseStr.FromJson<QQSaleRes>();
                }
                catch (Exception err)
                {
                    
                    LogHelper.InfoInterface(fdbh + "CCBSale", "解析JSON异常：" + err.Message);
                    msg = "解析JSON异常：" + err.Message;

                    return false;
                }

                return true;
            }
            else
            {
                msg = responseStr;

                return false;
            }

        }//QQSale


        /// <summary>
        /// 客户设备向第三方支付平台发起退货查询请求
        /// </summary>
        /// <param name="fdbh">分店号</param>
        /// <param name="interfaceParam">接口配置参数</param>
        /// <param name="res">退货查询返回参数</param>
        /// <returns></returns>
        public static bool QQRefundQuery1(int fdbh, InterfaceParam interfaceParam, WLRefundReq_Query req, ref WLRefundRes_Query res, out string msg)
        {
            // Same steps as QQSaleQuery3, against /ccb/refundquery, parsing the reply as
            // WLRefundRes_Query. res is left as passed in when the call or the parse fails.
            LogHelper.InfoInterface("QQRefundQuery交易请求参数", JsonHelper.ToJson(req));

            string url = interfaceParam.Url + "/ccb/refundquery";
            msg = "";

            string POS_CODE = interfaceParam.Val1;
            string Mrch_No = interfaceParam.Val2;

            LogHelper.InfoInterface("QQRefundQuery", "柜台号：" + POS_CODE);
            LogHelper.InfoInterface("QQRefundQuery", "商户号：" + Mrch_No);
            req.TX_INFO.POS_CODE = POS_CODE;
            req.TX_INFO.Mrch_No = Mrch_No;

            req.OPER_ID = interfaceParam.Val5;
            req.USER_PASS = interfaceParam.Val6;

            req.CERTIFILE = interfaceParam.Val7;
            req.CERPASS = interfaceParam.Val8;
            req.CONFIGPATH = interfaceParam.Val9;

            req.CUST_ID = Mrch_No;
            req.USER_ID = interfaceParam.Val5;


            //***
            string paramStr = JsonHelper.ToJson(req, 0);
            string responseStr = string.Empty;

            if (Trans_Json(url, paramStr, "", ref responseStr))
            {
                LogHelper.InfoInterface(fdbh + "QQRefundQuery", "交易返回参数：" + responseStr);

                //***构建返回值
                try
                {
                    res = responseStr.FromJson<WLRefundRes_Query>();
                }
                catch (Exception err)
                {
                    
                    LogHelper.InfoInterface(fdbh + "QQRefundQuery", "解析JSON异常：" + err.Message);
                    msg = "解析JSON异常：" + err.Message;
                    return false;
                }


                return true;
            }
            else
            {
                msg = responseStr;

                return false;
            }

        }//QQRefundQuery1

        /// <summary>
        /// 客户设备向第三方支付平台发起交易退货请求
        /// </summary>
        /// <param name="fdbh">分店号</param>
        /// <param name="interfaceParam">接口配置参数</param>
        /// <param name="res">退货交易返回参数</param>
        /// <returns></returns>
        public static bool QQRefund(int fdbh, InterfaceParam interfaceParam, WLRefundReq req, ref WLRefundRes res, out string msg)
        {
            LogHelper.InfoInterface(fdbh + "QQRefund交易请求参数", JsonHelper.ToJson(req));

            // Same flow against /ccb/refund, but Mrch_No is the only value written into TX_INFO;
            // the rest of TX_INFO goes out as the caller set it.
            string url = interfaceParam.Url + "/ccb/refund";
            msg = "";

            string POS_CODE = interfaceParam.Val1;
            string Mrch_No = interfaceParam.Val2;

            LogHelper.InfoInterface("QQRefund", "柜台号：" + POS_CODE);
            LogHelper.InfoInterface("QQRefund", "商户号：" + Mrch_No);

            req.TX_INFO.Mrch_No = Mrch_No;

            req.OPER_ID = interfaceParam.Val5;
            req.USER_PASS = interfaceParam.Val6;

            req.CERTIFILE = interfaceParam.Val7;
            req.CERPASS = interfaceParam.Val8;
            req.CONFIGPATH = interfaceParam.Val9;

            req.CUST_ID = Mrch_No;
            req.USER_ID = interfaceParam.Val5;


            //***
            string paramStr = JsonHelper.ToJson(req, 0);
            string responseStr = string.Empty;

            if (Trans_Json(url, paramStr, "", ref responseStr))
            {
                LogHelper.InfoInterface(fdbh + "QQRefund", "交易返回参数：" + responseStr);

                //***构建返回值
                try
                {
                    res = responseStr.FromJson<WLRefundRes>();
                }
                catch (Exception err)
                {
                   
                    LogHelper.InfoInterface(fdbh + "QQRefund", "解析JSON异常：" + err.Message);
                    msg = "解析JSON异常：" + err.Message;
                    return false;
                }


                return true;
            }
            else
            {
                msg = responseStr;

                return false;
            }

        }//QQRefund



        /// <summary>
        /// Queries a sale at the bank gateway with TXCODE PAY101, signing and sending it the same
        /// way as QQSale, and parses the reply as QQSaleQueryRes.
        /// </summary>
        public static bool QQSaleQuery(int fdbh, InterfaceParam interfaceParam, QQSaleQueryReq req, ref QQSaleQueryRes res, out string msg)
        {

            LogHelper.InfoInterface("CCBSaleQuery交易请求参数", JsonHelper.ToJson(req));

            string url = interfaceParam.Name + "/CCBIS/B2CMainPlat_00_BEPAY";
            msg = "";
            //构建交易参数
            string POS_CODE = interfaceParam.Val1;
            string Mrch_No = interfaceParam.Val2;

            LogHelper.InfoInterface("QQSaleQuery", "柜台号：" + POS_CODE);
            LogHelper.InfoInterface("QQSaleQuery", "商户号：" + Mrch_No);

            var paramMap = new SortedDictionary<string, string>();
            //请求参数按A到Z排序，并组成如下字符串
            paramMap.Add("MERCHANTID", Mrch_No);
            paramMap.Add("POSID", POS_CODE);
            paramMap.Add("BRANCHID", interfaceParam.Val3);
            paramMap.Add("TXCODE", "PAY101");
            paramMap.Add("MERFLAG", "1");
            // QQSaleQueryReq fields are used as they stand: out_trade_no as ORDERID, ver as
            // QRYTIME, partner as QRCODE, charset as REMARK1 and transaction_id as REMARK2. Empty
            // ones are dropped from the signed string.
            paramMap.Add("ORDERID", req.out_trade_no);
            paramMap.Add("QRYTIME", req.ver);
            paramMap.Add("QRCODE", req.partner);
            paramMap.Add("REMARK1", req.charset);
            paramMap.Add("REMARK2", req.transaction_id);
            //***
            string key = interfaceParam.Appkey;//参与加密字段
            string concatStr = MakeRequestString(paramMap);
            CCB_B2CPay_Util.CCBPayUtil util = new CCB_B2CPay_Util.CCBPayUtil();

            string ccbParam = util.makeCCBParam(concatStr, key);
            paramMap.Add("ccbParam", ccbParam.ToUpper());//ccbParam是转大写


            //***
            string responseStr = string.Empty;
            // Built the same way as in QQSale: the base, '?', concatStr, then "&ccbParam=" and the
            // signature.
            url = url + "?" + concatStr + "&ccbParam=" + ccbParam;
            
            if (Trans(url, concatStr, "", ref responseStr))
            {
                LogHelper.InfoInterface("查询返回参数：" + responseStr, "QQSaleQuery");

                //***构建返回值
                try
                {
                    res = responseStr.FromJson<QQSaleQueryRes>();
                }
                catch (Exception err)
                {

                    LogHelper.InfoInterface(fdbh + "QQSaleQuery", "解析JSON异常：" + err.Message);
                    msg = "解析JSON异常：" + err.Message;

                    return false;
                }


                return true;
            }
            else
            {
                // responseStr holds the failure text from Trans, which the caller receives as msg.
                msg = responseStr;
                return false;
               
            }


        }
        #endregion



    }
}
