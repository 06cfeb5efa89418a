// Example: what a caller of the library does. Loads interface 1 of store 100, then sells, queries
// the sale, refunds it in full and queries the refund.
// Usage: dotnet run --project example -- ORDER AMOUNT_IN_FEN AUTH_CODE
using System;
using System.Globalization;
using CommonService.Utils.Common;
using PosWebService.PosData;
using VelnoLin.Bussiness;
using VelnoLin.Data;
using VelnoLin.DBProc;

class Program
{
    const int Store = 100;

    /// <summary>
    /// Expects three arguments; a missing one throws IndexOutOfRangeException and a non-integer
    /// amount throws FormatException from int.Parse. The exit code is 1 only when the settings
    /// cannot be loaded: the four bank calls print their outcome and leave the code at 0.
    /// </summary>
    static int Main(string[] args)
    {
        string order = args[0];
        int fen = int.Parse(args[1]);
        // Reads interface 1's settings for store 100 with an empty till number; param is used by
        // every later call, and its Val1 becomes the refund's POS_CODE.
        if (!PosDBProc.GetInterfaceParam("1", Store.ToString(), "", out InterfaceParam param, out string msg))
        {
            Console.WriteLine("settings: " + msg);
            return 1;
        }

        // QQSale hands its answer back through an object parameter, unlike the typed answers of
        // the other three calls.
        object sale = null;
        var saleReq = new QQSaleReq { sp_billno = order, total_fee = fen, auth_code = args[2] };
        Print("sale", PosBussiness.QQSale(Store, param, saleReq, ref sale, out msg), sale, msg);

        QQSaleQueryRes query = null;
        var queryReq = new QQSaleQueryReq { out_trade_no = order };
        Print("sale query", PosBussiness.QQSaleQuery(Store, param, queryReq, ref query, out msg), query, msg);

        WLRefundRes refund = null;
        // Refunds the whole sale. The sale sent fen and the refund sends yuan as text, so 1234 fen
        // becomes "12.34"; InvariantCulture keeps a point as the decimal separator under any
        // locale.
        string money = (fen / 100m).ToString(CultureInfo.InvariantCulture);
        var refundReq = new WLRefundReq { TX_INFO = new WLTxInfo { POS_CODE = param.Val1, ORDER = order, MONEY = money } };
        Print("refund", PosBussiness.QQRefund(Store, param, refundReq, ref refund, out msg), refund, msg);

        WLRefundRes_Query refundQuery = null;
        // The refund query is looked up by order number alone.
        var refundQueryReq = new WLRefundReq_Query { TX_INFO = new WLTxInfo { ORDER = order } };
        Print("refund query", PosBussiness.QQRefundQuery1(Store, param, refundQueryReq, ref refundQuery, out msg), refundQuery, msg);
        return 0;
    }

    static void Print(string call, bool ok, object res, string msg)
    {
        Console.WriteLine(call + ": " + ok + " " + JsonHelper.ToJson(res) + " " + msg);
    }
}
