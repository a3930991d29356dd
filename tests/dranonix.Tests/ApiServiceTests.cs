/*
 * Tests that SubjectInfo turns a deserialized JSON dictionary into typed fields, and that
 * ApiService fetches the QQ group link over HTTP. The HTTP test runs a local HttpListener on the
 * configured API base URL. It starts the client call first, then answers the one request it
 * receives with canned JSON.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Xunit;

namespace dranonix.Tests
{
    public class ApiServiceTests
    {
        [Fact]
        public void SubjectRecordIsReadFromJson()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // The counts arrive once as a JSON number and once as a numeric string, and both must
            // parse. The absent code key must read as an empty string.
            SubjectInfo info = SubjectInfo.FromDictionary(serializer.Deserialize<Dictionary<string, object>>(
                "{\"down_op_count\": 12, \"down_select_count\": \"30\", \"down_url\": \"http://127.0.0.1/a.zip\", \"down_name\": \"会计\", \"down_is_video\": \"1\"}"));
            Assert.Equal(12, info.OpCount);
            Assert.Equal(30, info.SelectCount);
            Assert.Equal("http://127.0.0.1/a.zip", info.Url);
            Assert.Equal("会计", info.Name);
            Assert.Equal("1", info.IsVideo);
            Assert.Equal("", info.Code);

            // An unparsable count and a null name must fall back to 0 and an empty string instead
            // of throwing.
            SubjectInfo bad = SubjectInfo.FromDictionary(serializer.Deserialize<Dictionary<string, object>>(
                "{\"down_op_count\": \"many\", \"down_name\": null}"));
            Assert.Equal(0, bad.OpCount);
            Assert.Equal(0, bad.SelectCount);
            Assert.Equal("", bad.Name);
        }

        [Fact]
        public async Task QqGroupLinkIsFetchedFromTheApiServer()
        {
            Assert.Equal("https://qm.qq.com/q/test", await Serve("{\"qq_group_link\": \"https://qm.qq.com/q/test\"}"));
            // An empty object must give null, so a missing key is not treated as an error.
            Assert.Null(await Serve("{}"));
        }

        private static async Task<string> Serve(string json)
        {
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(Properties.Settings.Default.ApiBaseUrl);
                listener.Start();
                // The fetch starts before the listener waits for a context, so a request is
                // already on its way. Awaiting the fetch here would hang, because nothing would
                // ever answer it.
                Task<string> fetch = ApiService.GetQqGroupLinkAsync();
                HttpListenerContext context = await listener.GetContextAsync();
                Assert.Equal("/qq_group", context.Request.Url.AbsolutePath);
                byte[] body = Encoding.UTF8.GetBytes(json);
                context.Response.OutputStream.Write(body, 0, body.Length);
                // Closing the response ends the body, which lets the client's pending read finish.
                context.Response.Close();
                return await fetch;
            }
        }
    }
}
