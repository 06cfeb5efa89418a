/*
 * Provides shared fixtures for the tests. TestDb rebuilds the SQLite file once per run, inserts
 * POS_INTERFACE rows and hands out free loopback ports. Recorder is an HTTP server on one
 * background thread that records each request and answers with a set text and status. Parallel
 * test runs are turned off for the whole assembly, so tests take turns with the shared file, cache
 * and log.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonService.Utils.Db;
using Xunit;

// The tests share one database file and the settings cache.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PosInterface.Tests
{
    /// <summary>
    /// pos_test.db in the working folder, built once a run from the schema shipped with the library.
    /// </summary>
    internal static class TestDb
    {
        /// <summary>
        /// Runs once, before TestDb is first used in a run. It drops any file left by an earlier
        /// run and applies the schema script in one transaction.
        /// </summary>
        static TestDb()
        {
            File.Delete("pos_test.db");
            DbHelper.InsertOrUpdateSqlWithTran(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DB", "POS_INTERFACE.sql")), null);
        }

        /// <summary>
        /// VAL2, VAL3, VAL5 and VAL6 are always M001, B01, OPER1 and PASS1. Omitted arguments are
        /// stored as empty strings, not NULL.
        /// </summary>
        public static void AddRow(int id, int fdbh, string name, string url = "", string appkey = "", string val1 = "", string val4 = "")
        {
            DbHelper.InsertOrUpdateSqlWithTran(
                "insert into POS_INTERFACE (ID, FDBH, NAME, APPKEY, URL, VAL1, VAL2, VAL3, VAL4, VAL5, VAL6) " +
                "values (:ID, :FDBH, :NAME, :APPKEY, :URL, :VAL1, 'M001', 'B01', :VAL4, 'OPER1', 'PASS1')",
                new { ID = id, FDBH = fdbh, NAME = name, APPKEY = appkey, URL = url, VAL1 = val1, VAL4 = val4 });
        }

        /// <summary>
        /// Binding port 0 lets the system pick an unused port; the probe is stopped so that the
        /// caller can bind that port itself.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    /// <summary>
    /// An HTTP server on a free loopback port that records the last request and answers Answer
    /// with Status.
    /// </summary>
    internal sealed class Recorder : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Ends with "/" because an HttpListener prefix must end with a slash.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + TestDb.FreePort() + "/";
        public string Answer = "";
        public int Status = 200;
        /// <summary>
        /// The server thread sets these fields before it writes the answer, so a test that has
        /// received its response reads the values of its own request.
        /// </summary>
        public string Method, Body, ContentType;
        public NameValueCollection Headers;

        public Recorder()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    Method = ctx.Request.HttpMethod;
                    Body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    ContentType = ctx.Request.ContentType;
                    Headers = ctx.Request.Headers;
                    byte[] bytes = Encoding.UTF8.GetBytes(Answer);
                    ctx.Response.StatusCode = Status;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
            {
                // Closed by Dispose.
            }
        }

        /// <summary>
        /// Closing the listener makes the blocked GetContext throw, which ends the server thread
        /// through the catch.
        /// </summary>
        public void Dispose()
        {
            listener.Close();
        }
    }
}
