using System.Configuration;
using System.Data;
using Dapper;
using Microsoft.Data.Sqlite;

namespace CommonService.Utils.Db
{
    /// <summary>
    /// Runs SQL through Dapper on the SQLite database named by the "PosDb" connection string.
    /// Parameters are bound by name from an object, written :NAME in the SQL.
    /// </summary>
    public static class DbHelper
    {
        public static DataTable SelectAll(string sql, object param)
        {
            using (var conn = Open())
            {
                var dt = new DataTable();
                dt.Load(conn.ExecuteReader(sql, param));
                return dt;
            }
        }

        /// <returns>The number of rows changed.</returns>
        public static int InsertOrUpdateSqlWithTran(string sql, object param)
        {
            using (var conn = Open())
            using (var tran = conn.BeginTransaction())
            {
                int count = conn.Execute(sql, param, tran);
                tran.Commit();
                return count;
            }
        }

        private static SqliteConnection Open()
        {
            var conn = new SqliteConnection(ConfigurationManager.ConnectionStrings["PosDb"].ConnectionString);
            conn.Open();
            return conn;
        }
    }
}
