/*
 * Receives an OAuth-style redirect on a loopback TCP port and extracts the code query parameter
 * from it. Start must run first, because it opens the listener and fills RedirectURI, which is
 * null until then. GetAuthCode then blocks until a browser connects and parses the request line.
 * It writes back a fixed HTML page and returns the code. Dispose stops the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace WifiSync.Gmail {
    class AuthCodeReceiver : IDisposable {
        public string RedirectURI { get; private set; }

        private TcpListener listener;

        public AuthCodeReceiver() {
            this.RedirectURI = null;
        }

        public void Start() {
            // Port 0 lets the operating system choose a free port. The real port is read back from
            // LocalEndpoint after Start.
            this.listener = new TcpListener(IPAddress.Loopback, 0);
            this.listener.Start();
            var port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
            this.RedirectURI = string.Format("http://{0}:{1}/", IPAddress.Loopback, port);
        }

        public string GetAuthCode() {
            // Blocks until a client connects. Before Start the listener is null, so this call
            // throws.
            using var client = this.listener.AcceptTcpClient();
            using var stream = client.GetStream();
            var memStream = new System.IO.MemoryStream();
            var buffer = new byte[1024 * 16];
            
            int size;
            // Keeps reading only while DataAvailable reports queued bytes, so the loop ends as
            // soon as the socket has nothing buffered.
            do {
                size = stream.Read(buffer, 0, buffer.Length);
                memStream.Write(buffer, 0, size);
            } while (stream.DataAvailable);
            
            string request = System.Text.Encoding.UTF8.GetString(memStream.ToArray());
            if (request.Length == 0) {
                // 要求を送らずに閉じられた接続(ブラウザの先行接続)は読み飛ばし、次の接続を待つ
                client.Close();
                return GetAuthCode();
            }

            string code = ParseCode(request);

            var html = new StringBuilder();
            // A raw HTTP response is written straight to the socket: status line, header, blank
            // line, then a page telling the user to return to the application and close the tab.
            html.Append("HTTP/1.1 200 OK\r\n");
            html.Append("Content-Type: text/html\r\n");
            html.Append("\r\n");
            html.Append("<!DOCTYPE html>");
            html.Append("<html>");
            html.Append("<head>");
            html.Append("<meta charset=\"UTF-8\">");
            html.Append("<title>認証完了</title>");
            html.Append("</head>");
            html.Append("<body>");
            html.Append("やさしく名刺ファイリング PROに戻って操作してください。<br>");
            html.Append("このタブは閉じてください。");
            html.Append("</body>");
            html.Append("</html>");
            var data = Encoding.UTF8.GetBytes(html.ToString());
            stream.Write(data, 0, data.Length);
            stream.Close();
            client.Close();
            return code;
        }

        /// <summary>
        /// Does nothing if Start was never called.
        /// </summary>
        public void Dispose() {
            if (this.listener != null) {
                this.listener.Stop();
            }
        }

        /// <summary>
        /// Splitting on spaces and line breaks puts the request target at index 1. For example,
        /// "GET /?code=abc&amp;x=1 HTTP/1.1" yields "/?code=abc&amp;x=1", and col["code"] returns
        /// "abc". The result is null when the query has no code parameter.
        /// </summary>
        private string ParseCode(string request) {
            string[] headers = request.Split(new char[] { ' ', '\r', '\n' });
            string path = headers[1];
            //Uri.Queryを使いたいために、hostの部分は意味のない文字列を指定
            Uri u = new Uri("http://example.com" + path);
            // URLからクエリ文字列を取得する
            string strParams = u.Query;
            // クエリをパースして名前付のコレクションに変換
            System.Collections.Specialized.NameValueCollection col =
                HttpUtility.ParseQueryString(strParams);
            string code = col["code"];
            return code;
        }
    }
}
