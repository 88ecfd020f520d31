/*
 * Speaks the Market protocol through HTTP form posts. Login sends the account to the sign-in
 * service and stores the returned Auth token in the shared Context. Get wraps a GetAssetRequest
 * with that Context into a protobuf Request, posts it base64-encoded and decodes the gzipped
 * protobuf Response, so Login must run first for Get to carry a token. Both calls go through Post,
 * which sends UTF-8 form data and returns the whole body, and through Address, which picks the
 * server.
 */
using FreeApkDownloader.Session;
using ProtoBuf;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace FreeApkDownloader.Market
{
    /// <summary>
    /// A client of the Market protocol: signs in, then posts protobuf requests carrying Context.
    /// The environment variable FREEAPK_MARKET_SERVER (such as http://127.0.0.1:8080) points the
    /// sign-in and the Market API at another server.
    /// </summary>
    public class MarketSession
    {
        /// <summary>
        /// Per-instance state that both calls share: Login writes AuthSubToken into it and Get
        /// sends it with every request.
        /// </summary>
        public RequestContext Context = new RequestContext
        {
            AndroidId = Constant.DefaultContext.AndroidId,
            DeviceAndSdkVersion = Constant.DefaultContext.DeviceAndSdk,
            Unknown1 = Constant.DefaultContext.Unknown1,
            Version = Constant.DefaultContext.Version
        };

        private static string Address(string realServer, string path)
        {
            // The variable is read on every call, so changing it between calls redirects later
            // requests; when it is unset, the given server is used, and the path is appended
            // either way.
            return (Environment.GetEnvironmentVariable("FREEAPK_MARKET_SERVER") ?? realServer) + path;
        }

        public void Login(string email, string password)
        {
            string form = "accountType=" + Constant.AccountType.HostedOrGoogle + "&Email=" + Uri.EscapeDataString(email)
                + "&Passwd=" + Uri.EscapeDataString(password) + "&service=" + Constant.Config.Service;
            string answer = Encoding.UTF8.GetString(Post(Address("https://www.google.com", "/accounts/ClientLogin"), form));
            foreach (string line in answer.Split('\n'))
            {
                // Only an Auth= line sets the token, and the last such line wins; with none,
                // Context keeps whatever token it held before.
                if (line.StartsWith("Auth="))
                    this.Context.AuthSubToken = line.Substring(5).Trim();
            }
        }

        public GetAssetResponse Get(GetAssetRequest request)
        {
            Request wrapper = new Request { Context = this.Context };
            wrapper.Requestgroup.Add(new Request.RequestGroup { getAssetRequest = request });
            string encoded;
            using (MemoryStream body = new MemoryStream())
            {
                Serializer.Serialize(body, wrapper);
                // Base64 with + and / replaced by - and _ and the padding kept: bytes FB FF encode
                // to +/8= and are sent as -_8=.
                encoded = Convert.ToBase64String(body.ToArray()).Replace('+', '-').Replace('/', '_');
            }
            byte[] answer = Post(Address("https://android.clients.google.com", "/market/api/ApiRequest"),
                "version=" + Constant.Config.ProtocolVersion + "&request=" + encoded);
            // Only the first response group is read; any further groups are ignored.
            using (GZipStream unzipped = new GZipStream(new MemoryStream(answer), CompressionMode.Decompress))
                return Serializer.Deserialize<Response>(unzipped).Responsegroup[0].getAssetResponse;
        }

        private static byte[] Post(string url, string form)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            byte[] data = Encoding.UTF8.GetBytes(form);
            using (Stream requestStream = req.GetRequestStream())
                requestStream.Write(data, 0, data.Length);
            using (WebResponse response = req.GetResponse())
            using (MemoryStream answer = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(answer);
                return answer.ToArray();
            }
        }
    }
}
