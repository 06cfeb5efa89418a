/*
 * Checks PosBussiness's HTTP helpers against a Recorder. The tests compare the method, body,
 * content type and token header the server received with what each call was given, and check the
 * answer handed back through the ref parameter. They also expect false, with a message starting
 * "访问失败" where it is checked, when the address is unreachable, the status is an error or the
 * answer is empty. GetTimeStamp is checked against the clock read before and after the call.
 */
using System;
using VelnoLin.Bussiness;
using Xunit;

namespace PosInterface.Tests
{
    public class HttpCallTests
    {
        /// <summary>
        /// A null tokenHeader skips the header check; this is used for the GET. contentType is null
        /// there because a GET sends no body.
        /// </summary>
        private static void AssertArrived(Recorder server, string method, string body, string contentType, string tokenHeader, string token)
        {
            Assert.Equal(method, server.Method);
            Assert.Equal(body, server.Body);
            Assert.Equal(contentType, server.ContentType);
            if (tokenHeader != null)
            {
                Assert.Equal(token, server.Headers[tokenHeader]);
            }
        }

        [Fact]
        public void HttpCalls_SendMethodBodyContentTypeAndToken_AndHandBackTheAnswer()
        {
            // One Recorder serves all six calls but keeps only the last request, so each
            // AssertArrived must run right after its own call.
            using (var server = new Recorder { Answer = "{\"code\":0}" })
            {
                // Resetting response before each call keeps an earlier answer from making the
                // Equal pass.
                string response = "";
                // HttpPost_Json and PostTrans_Json send their token as X-AuthorizationToken;
                // Trans_Json and Trans send it as Authorization.
                Assert.True(PosBussiness.HttpPost_Json(server.Url, "{\"a\":1}", ref response, "tok1"));
                AssertArrived(server, "POST", "{\"a\":1}", "application/json", "X-AuthorizationToken", "tok1");
                Assert.Equal("{\"code\":0}", response);

                response = "";
                Assert.True(PosBussiness.GetTrans_Json(server.Url + "?q=1", ref response));
                AssertArrived(server, "GET", "", null, null, null);
                Assert.Equal("{\"code\":0}", response);

                response = "";
                Assert.True(PosBussiness.PostTrans_Json(server.Url, "{\"b\":2}", ref response, "tok2"));
                AssertArrived(server, "POST", "{\"b\":2}", "application/json", "X-AuthorizationToken", "tok2");
                Assert.Equal("{\"code\":0}", response);

                response = "";
                Assert.True(PosBussiness.PostTrans_Json1(server.Url, "{\"c\":3}", ref response));
                // The expected token is null here, and the header collection's indexer gives null
                // only for a header that is absent, so PostTrans_Json1 must send no
                // X-AuthorizationToken at all.
                AssertArrived(server, "POST", "{\"c\":3}", "application/json", "X-AuthorizationToken", null);
                Assert.Equal("{\"code\":0}", response);

                response = "";
                Assert.True(PosBussiness.Trans_Json(server.Url, "{\"d\":4}", "tok3", ref response));
                AssertArrived(server, "POST", "{\"d\":4}", "application/json", "Authorization", "tok3");
                Assert.Equal("{\"code\":0}", response);

                response = "";
                // Trans posts its body unchanged, as form-encoded data with an explicit UTF-8
                // charset.
                Assert.True(PosBussiness.Trans(server.Url, "e=5&f=6", "tok4", ref response));
                AssertArrived(server, "POST", "e=5&f=6", "application/x-www-form-urlencoded;charset=UTF-8", "Authorization", "tok4");
                Assert.Equal("{\"code\":0}", response);
            }
        }

        [Fact]
        public void HttpCalls_UnreachableAddressErrorStatusOrEmptyAnswer_GiveFalse()
        {
            // A fresh free port with nothing listening on it, so every call fails while
            // connecting.
            string unreachable = "http://127.0.0.1:" + TestDb.FreePort() + "/";
            string response = "";
            Assert.False(PosBussiness.HttpPost_Json(unreachable, "{}", ref response));
            Assert.StartsWith("访问失败：", response);
            Assert.False(PosBussiness.Trans_Json(unreachable, "{}", "", ref response));
            Assert.StartsWith("访问失败：", response);
            Assert.False(PosBussiness.Trans(unreachable, "a=1", "", ref response));
            Assert.StartsWith("访问失败：", response);
            Assert.False(PosBussiness.GetTrans_Json(unreachable, ref response));
            Assert.StartsWith("访问失败：", response);

            // Status 500 with a body: these calls must fail on the status even though an answer
            // arrives.
            using (var server = new Recorder { Answer = "busy", Status = 500 })
            {
                Assert.False(PosBussiness.GetTrans_Json(server.Url, ref response));
                Assert.StartsWith("访问失败：", response);
                Assert.False(PosBussiness.PostTrans_Json(server.Url, "{}", ref response));
                Assert.False(PosBussiness.PostTrans_Json1(server.Url, "{}", ref response));
            }

            // The default Recorder answers status 200 with an empty body, and PostTrans_Json
            // treats that as failure.
            using (var server = new Recorder())
            {
                Assert.False(PosBussiness.PostTrans_Json(server.Url, "{}", ref response));
            }
        }

        [Fact]
        public void GetTimeStamp_GivesEpochMilliseconds()
        {
            // GetTimeStamp rounds to the nearest millisecond.
            double before = (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds;
            // The range is widened to whole milliseconds. For example, a clock read of 1000.4
            // before and 1000.6 after allows 1000 to 1001, so a stamp rounded either way passes.
            long stamp = long.Parse(PosBussiness.GetTimeStamp());
            double after = (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds;
            Assert.InRange(stamp, Math.Floor(before), Math.Ceiling(after));
        }
    }
}
