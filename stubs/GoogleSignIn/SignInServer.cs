/*
 * Stands in for Google's sign-in (accounts.google.com): HEAD/GET / answers 200, GET
 * /o/oauth2/auth redirects to redirect_uri with a new code, and POST /o/oauth2/token gives a
 * refresh token once for each code it issued, 400 invalid_grant otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace GoogleSignInStub
{
    public class SignInServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> codes = new HashSet<string>();

        public SignInServer(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Handle(context.Request, context.Response);
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            string method = request.HttpMethod;
            if (path == "/" && (method == "GET" || method == "HEAD"))
            {
                Reply(response, 200, null);
            }
            else if (path == "/o/oauth2/auth" && method == "GET")
            {
                string code = Guid.NewGuid().ToString("N");
                lock (codes)
                {
                    codes.Add(code);
                }
                string target = request.QueryString["redirect_uri"] ?? "";
                // This redirects at once and sends back only the code, with no sign-in or consent
                // page and no state parameter. Google's endpoint shows its sign-in page and
                // returns state.
                response.Redirect(target + (target.Contains("?") ? "&" : "?") + "code=" + code);
                Reply(response, 302, null);
            }
            else if (path == "/o/oauth2/token" && method == "POST")
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                string code = HttpUtility.ParseQueryString(body)["code"];
                bool known;
                lock (codes)
                {
                    known = code != null && codes.Remove(code);
                }
                if (known)
                {
                    // Only a refresh token comes back, and client_id, client_secret and
                    // redirect_uri go unchecked. Google's token endpoint checks them and also
                    // returns an access token with its expiry.
                    Reply(response, 200, "{\"refresh_token\": \"" + Guid.NewGuid().ToString("N") + "\"}");
                }
                else
                {
                    Reply(response, 400, "{\"error\":\"invalid_grant\"}");
                }
            }
            else
            {
                Reply(response, 404, null);
            }
        }

        private static void Reply(HttpListenerResponse response, int status, string json)
        {
            response.StatusCode = status;
            if (json != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(json);
                response.ContentType = "application/json";
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
            response.Close();
        }
    }
}
