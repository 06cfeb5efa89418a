using System;
using System.IO;
using BankGateway;
using PosWebService.PosData;
using VelnoLin.Bussiness;
using VelnoLin.Data;
using VelnoLin.DBProc;
using Xunit;

namespace PosInterface.Tests
{
    /// <summary>
    /// The bank calls (sales, queries and refunds) against the gateway and relay stand-in, started
    /// on a free loopback port.
    /// </summary>
    public class BankCallTests
    {
        private const string Key = "merchant-key";
        private static readonly int Port = TestDb.FreePort();
        private static readonly string Address = "http://127.0.0.1:" + Port;

        static BankCallTests()
        {
            Gateway.Start("127.0.0.1", Port, Key);
            TestDb.AddRow(10, 100, Address, Address, Key, "POS01");
        }

        private static InterfaceParam Load(string id)
        {
            Assert.True(PosDBProc.GetInterfaceParam(id, "100", "", out InterfaceParam param, out string msg), msg);
            return param;
        }

        private static QQSaleRes Sell(InterfaceParam param, string order, int fen)
        {
            object res = null;
            Assert.True(PosBussiness.QQSale(100, param, new QQSaleReq { sp_billno = order, total_fee = fen, auth_code = "134567890123456789" }, ref res, out string msg), msg);
            return (QQSaleRes)res;
        }

        /// <summary>
        /// Always uses row 10's settings; money is the refund amount in yuan, as text.
        /// </summary>
        private static WLRefundRes Refund(string order, string money)
        {
            WLRefundRes res = null;
            var req = new WLRefundReq { TX_INFO = new WLTxInfo { POS_CODE = "POS01", ORDER = order, MONEY = money } };
            Assert.True(PosBussiness.QQRefund(100, Load("10"), req, ref res, out string msg), msg);
            return res;
        }

        [Fact]
        public void QQSale_AnswerCarriesOrderAndAmountInYuan()
        {
            QQSaleRes res = Sell(Load("10"), "S1", 35);
            Assert.Equal("Y", res.RESULT);
            Assert.Equal("S1", res.ORDERID);
            Assert.Equal("0.35", res.AMOUNT);
        }

        [Fact]
        public void QQSaleQuery_FindsTheSale()
        {
            Sell(Load("10"), "S2", 1234);
            QQSaleQueryRes res = null;
            Assert.True(PosBussiness.QQSaleQuery(100, Load("10"), new QQSaleQueryReq { out_trade_no = "S2" }, ref res, out string msg), msg);
            Assert.Equal("Y", res.RESULT);
            // PAY101 answers with the recorded amount, reformatted: "12.34" is parsed to 12.34 and
            // written back as "12.34".
            Assert.Equal("12.34", res.AMOUNT);
        }

        [Fact]
        public void QQSaleQuery3_GivesTheSaleThroughTheRelay()
        {
            Sell(Load("10"), "S3", 1234);
            var req = new WLRefundReq_Query { TX_INFO = new WLTxInfo { ORDER = "S3" } };
            string log = Path.Combine(AppContext.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Deleting today's log first means the file read afterwards holds only what this call
            // wrote; the tests never run in parallel.
            File.Delete(log);
            Assert.True(PosBussiness.QQSaleQuery3(100, Load("10"), req, out object res, out string msg), msg);
            // The relay password (VAL6) is masked in the log.
            string written = File.ReadAllText(log);
            Assert.Contains("\"USER_PASS\":\"******\"", written);
            // PASS1 is the VAL6 value every AddRow row carries, so its absence shows that no
            // unmasked copy reached the log.
            Assert.DoesNotContain("PASS1", written);
            var query = (WLRes_Query)res;
            Assert.Equal("000000", query.RETURN_CODE);
            Assert.Equal("已支付", query.RETURN_MSG);
            Assert.Equal("12.34", query.TX_INFO.MONEY);
        }

        [Fact]
        public void QQRefund_ThenQQRefundQuery1_GivesTheRefundedAmount()
        {
            Sell(Load("10"), "S4", 1234);
            // This is a partial refund of 2.34 out of 12.34, so the refund query below reports the
            // total refunded so far, 2.34, not the sale amount.
            WLRefundRes refund = Refund("S4", "2.34");
            Assert.Equal("000000", refund.RETURN_CODE);

            WLRefundRes_Query res = null;
            var req = new WLRefundReq_Query { TX_INFO = new WLTxInfo { ORDER = "S4" } };
            Assert.True(PosBussiness.QQRefundQuery1(100, Load("10"), req, ref res, out string msg), msg);
            Assert.Equal("000000", res.RETURN_CODE);
            Assert.Equal("S4", res.TX_INFO.ORDER);
            Assert.Equal("2.34", res.TX_INFO.MONEY);
        }

        [Fact]
        public void Gateway_UnreachableOrWrongKey_Fails()
        {
            // Nothing listens on a fresh free port, so the connection fails and the message starts
            // with "访问失败".
            TestDb.AddRow(11, 100, "http://127.0.0.1:" + TestDb.FreePort(), "", Key, "POS01");
            object res = null;
            Assert.False(PosBussiness.QQSale(100, Load("11"), new QQSaleReq { sp_billno = "S5", total_fee = 1 }, ref res, out string msg));
            Assert.StartsWith("访问失败", msg);

            TestDb.AddRow(12, 100, Address, Address, "wrong-key", "POS01");
            Assert.Equal("N", Sell(Load("12"), "S6", 100).RESULT);
        }

        [Fact]
        public void QQRefund_UnknownOrderOrMoreThanTheSale_GetsTheRelaysErrorCode()
        {
            // QQRefund returns true here too, because Refund asserts that it does; the relay's
            // error code reaches the caller only through RETURN_CODE.
            Assert.Equal("ORDER_NOT_FOUND", Refund("NO-SUCH-ORDER", "1").RETURN_CODE);

            Sell(Load("10"), "S7", 100);
            // The sale was 100 fen, which is 1.00 yuan, so a refund of 1.01 exceeds it by one fen.
            Assert.Equal("REFUND_EXCEEDS_AMOUNT", Refund("S7", "1.01").RETURN_CODE);
        }

        [Fact]
        public void QQSale_AnswerThatIsNotJson_GivesFalseAndParseMessage()
        {
            // The Recorder answers HTML with status 200, so the call gets through and fails only
            // when the answer is parsed.
            using (var server = new Recorder { Answer = "<html>busy</html>" })
            {
                TestDb.AddRow(13, 100, server.Url.TrimEnd('/'), "", Key, "POS01");
                object res = null;
                Assert.False(PosBussiness.QQSale(100, Load("13"), new QQSaleReq { sp_billno = "S8", total_fee = 1 }, ref res, out string msg));
                Assert.Contains("解析JSON异常", msg);
            }
        }
    }
}
