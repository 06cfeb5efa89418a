/*
 * Reads and updates rows of the POS_INTERFACE table, which hold per-interface connection and
 * credential values. GetInterfaceParam looks in the GetInterfaceParam cache under the key
 * id&fdbh&sktno first. On a miss it queries the table, preferring the store's own row over the
 * FDBH=-1 row, and caches what it finds. UpateInterfaceParam writes VAL1 and VAL2 by ID and then
 * drops that cache, so the next read goes back to the table.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using CommonService;
using CommonService.Cache;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using VelnoLin.Data;
using VelnoLin.InnerData;
using PosWebService.PosData;
 
namespace VelnoLin.DBProc
{
    public class PosDBProc
    {
        /// <summary>
        /// 获得接口相关配置参数
        /// </summary>
        /// <param name="fdbh"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool GetInterfaceParam(string id,string fdbh,string sktno,out InterfaceParam res, out string msg)
        {
            // Returns true with res filled from the cache or from the first returned row. It
            // returns false with msg set when no row matches or when the query throws.
            msg = string.Empty;
            res = null;

            // Cache key is id, store and till number, so each store keeps its own entry. An empty
            // sktno gives a key like "5&100&".
            res = CacheProc.GetCache<InterfaceParam>("GetInterfaceParam", new string[]{ id+"&"+fdbh+"&"+sktno });
            if (res != null)
            {
                return true;
            }
            // int.Parse runs outside the try, so a non-numeric id throws FormatException to the
            // caller instead of returning false.
            Int32 i_id = int.Parse(id);

            StringBuilder strSql = new StringBuilder();
            try
            {
                object sqlParam;
                strSql.Append("select ID,NAME,APPKEY,APPSECRET,URL,VAL1,VAL2,VAL3,VAL5,VAL6,VAL7,VAL8,VAL9 from POS_INTERFACE WHERE ID=:ID ");
                // FDBH=-1 marks a row that applies to every store. Only the first returned row is
                // read; the ORDER BY below puts the store's own row before the -1 row.
                strSql.Append(" AND(FDBH=:FDBH OR FDBH=-1)");
                // A till number adds a VAL4 filter, so only rows whose VAL4 matches are
                // considered. VAL4 itself is not read into res.
                if (!String.IsNullOrEmpty(sktno))
                {
                    strSql.Append(" AND VAL4=:SKTNO");
                }
                // For store "100" with rows FDBH=100 and FDBH=-1, the 100 row sorts first and is
                // the one read.
                strSql.Append(" ORDER BY FDBH DESC");
                sqlParam = new
                {
                    ID = i_id,
                    FDBH = fdbh,
                    SKTNO = sktno
                };

                var dt = DbHelper.SelectAll(strSql.ToString(), sqlParam);
                if (dt != null && dt.Rows.Count > 0)
                {

                    res = new InterfaceParam();
                    res.Id = i_id;
                    res.Name = dt.Rows[0]["NAME"].GetString();
                    res.Url = dt.Rows[0]["URL"].GetString();
                    res.Appkey = dt.Rows[0]["APPKEY"].GetString();
                    res.Appsecret = dt.Rows[0]["APPSECRET"].GetString();
                    res.Val1 = dt.Rows[0]["VAL1"].GetString();
                    res.Val2 = dt.Rows[0]["VAL2"].GetString();
                    res.Val3 = dt.Rows[0]["VAL3"].GetString();
                    res.Val5 = dt.Rows[0]["VAL5"].GetString();
                    res.Val6 = dt.Rows[0]["VAL6"].GetString();
                    res.Val7 = dt.Rows[0]["VAL7"].GetString();
                    res.Val8 = dt.Rows[0]["VAL8"].GetString();
                    res.Val9 = dt.Rows[0]["VAL9"].GetString();
                }
                else
                {
                    msg = "此接口参数未定义";
                    return false;
                }

                if (res != null)
                {
                    // Only hits are cached, so a missing row is queried again on every call.
                    CacheProc.AddCache("GetInterfaceParam", 240, res, new string[] { id + "&" + fdbh + "&" + sktno });
                }
                
                return true;
            }
            catch (Exception err)
            {
                // The exception text appears both in msg and in the log line.
                msg = "查询接口参数异常:" + err.Message;
                LogHelper.Info(msg + ":" + err.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds the SET list from whichever of dateTime (VAL2) and token (VAL1) is non-empty.
        /// Both give "VAL2=:VAL2 ,VAL1=:VAL1", only token gives "VAL1=:VAL1", and both empty leave
        /// the SET list empty. Every row with this ID is updated, whatever its FDBH.
        /// </summary>
        public static bool UpateInterfaceParam(int id,string token, string dateTime, out string msg)
        {
            msg = string.Empty;
            
            StringBuilder strSql = new StringBuilder();
            try
            {
                object sqlParam;
                strSql.Append(" update POS_INTERFACE set ");
                if (!String.IsNullOrEmpty(dateTime))
                {
                    strSql.Append(" VAL2=:VAL2 ");
                }
                if (!String.IsNullOrEmpty(token))
                {
                    // The comma is needed only when the VAL2 assignment came first.
                    strSql.Append(String.IsNullOrEmpty(dateTime) ? " VAL1=:VAL1" : " ,VAL1=:VAL1");
                }

                strSql.Append(" WHERE ID= :ID");

                sqlParam = new
                {
                    VAL1 = token,
                    VAL2 = dateTime,
                    ID = id
                };

                // Drops the GetInterfaceParam cache, so readers see the new VAL1/VAL2 at once.
                int iRes = DbHelper.InsertOrUpdateSqlWithTran(strSql.ToString(), sqlParam);
                // The cache is dropped even when no row changed. In that case the method returns
                // false with msg left empty.
                CacheProc.RemoveCache("GetInterfaceParam");
                if (iRes > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }


            }
            catch (Exception err)
            {
                msg = "token更新异常:" + err.Message;
                LogHelper.Info(msg + ":" + err.Message);
                return false;
            }
        }


    }
}
