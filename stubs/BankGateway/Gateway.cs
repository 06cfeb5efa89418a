// Stand-in for the bank's payment gateway (/CCBIS/B2CMainPlat_00_BEPAY) and for the relay service
// that holds the bank certificate (/ccb/query, /ccb/refund, /ccb/refundquery), neither of which can
// be had here. It checks the gateway's signature with the merchant's key and keeps the orders and
// refunds it is told of in memory.
// Usage: BankGateway HOST PORT KEY, e.g. BankGateway 127.0.0.1 8901 KEY
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using CCB_B2CPay_Util;

namespace BankGateway
{
    public class Gateway
    {
        private class Order
        {
            public decimal Amount;
            public decimal Refunded;
        }

        private readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        private readonly HttpListener listener = new HttpListener();
        private readonly string key;

        private Gateway(string key)
        {
            this.key = key;
        }

        public static void Main(string[] args)
        {
            Start(args[0], int.Parse(args[1]), args[2]);
            Console.WriteLine("Listening on http://{0}:{1}/", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static Gateway Start(string host, int port, string key)
        {
            var gateway = new Gateway(key);
            gateway.listener.Prefixes.Add("http://" + host + ":" + port + "/");
            gateway.listener.Start();
            new Thread(gateway.Serve) { IsBackground = true }.Start();
            return gateway;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    string path = ctx.Request.Url.AbsolutePath;
                    object answer;
                    if (path == "/CCBIS/B2CMainPlat_00_BEPAY")
                    {
                        answer = Pay(ctx.Request.QueryString);
                    }
                    else if (path.StartsWith("/ccb/"))
                    {
                        string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        answer = Relay(path.Substring(5), JsonNode.Parse(body)["TX_INFO"]);
                    }
                    else
                    {
                        ctx.Response.StatusCode = 404;
                        continue;
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception err)
                {
                    Console.Error.WriteLine(err);
                    ctx.Response.StatusCode = 500;
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }

        /// <summary>PAY100 records a sale, PAY101 answers with a recorded one.</summary>
        private object Pay(NameValueCollection query)
        {
            // Signed as the client signs: non-empty parameters sorted by name, joined as k=v&k=v.
            var map = new SortedDictionary<string, string>();
            foreach (string name in query.AllKeys)
            {
                if (name != "ccbParam" && !string.IsNullOrEmpty(query[name]))
                {
                    map.Add(name, query[name]);
                }
            }
            string orderId = map.GetValueOrDefault("ORDERID");
            string signed = string.Join("&", map.Select(p => p.Key + "=" + p.Value));
            if (query["ccbParam"] != new CCBPayUtil().makeCCBParam(signed, key))
            {
                return PayAnswer("N", orderId, null, "SIGN_ERROR", "签名错误");
            }
            Order order;
            switch (map.GetValueOrDefault("TXCODE"))
            {
                case "PAY100":
                    orders[orderId] = new Order { Amount = decimal.Parse(map["AMOUNT"], CultureInfo.InvariantCulture) };
                    return PayAnswer("Y", orderId, map["AMOUNT"], "", "");
                case "PAY101":
                    if (orderId != null && orders.TryGetValue(orderId, out order))
                    {
                        return PayAnswer("Y", orderId, Text(order.Amount), "", "");
                    }
                    return PayAnswer("N", orderId, null, "ORDER_NOT_FOUND", "订单不存在");
                default:
                    return PayAnswer("N", orderId, null, "TXCODE_ERROR", "不支持的交易码");
            }
        }

        /// <summary>Relay operations on recorded orders: query, refund and refundquery.</summary>
        private object Relay(string operation, JsonNode tx)
        {
            string orderId = (string)tx?["ORDER"];
            Order order;
            if (orderId == null || !orders.TryGetValue(orderId, out order))
            {
                return RelayAnswer("ORDER_NOT_FOUND", "订单不存在", orderId, null);
            }
            switch (operation)
            {
                case "query":
                    string status = order.Refunded == 0 ? "已支付" : order.Refunded < order.Amount ? "部分退款" : "已退款";
                    return RelayAnswer("000000", status, orderId, Text(order.Amount));
                case "refund":
                    decimal money = decimal.Parse((string)tx["MONEY"], CultureInfo.InvariantCulture);
                    if (order.Refunded + money > order.Amount)
                    {
                        return RelayAnswer("REFUND_EXCEEDS_AMOUNT", "退款金额超过可退金额", orderId, null);
                    }
                    order.Refunded += money;
                    return RelayAnswer("000000", "退款成功", orderId, Text(money));
                case "refundquery":
                    return RelayAnswer("000000", "已退款", orderId, Text(order.Refunded));
                default:
                    return RelayAnswer("OPERATION_ERROR", "不支持的操作", orderId, null);
            }
        }

        private static string Text(decimal amount)
        {
            return amount.ToString(CultureInfo.InvariantCulture);
        }

        private static object PayAnswer(string result, string orderId, string amount, string errCode, string errMsg)
        {
            return new { RESULT = result, ORDERID = orderId, AMOUNT = amount, ERRCODE = errCode, ERRMSG = errMsg };
        }

        private static object RelayAnswer(string code, string msg, string orderId, string money)
        {
            return new { RETURN_CODE = code, RETURN_MSG = msg, TX_INFO = new { ORDER = orderId, MONEY = money } };
        }
    }
}
