/*
 * Keeps one static LogWriter for request and response logs. Init replaces it and disposes the
 * previous one. AddLog writes only after Init and while the writer is Enabled.
 */
using WifiSync.Log;

namespace WifiSync
{
    /// <summary>
    /// 解析用の通信ログ
    /// データベースと同じフォルダにWifiSyncLogフォルダがある時だけ書き込む
    /// </summary>
    public class QueryLogUtils
    {
        private static LogWriter writer;

        public static void Init(string dbPath)
        {
            if (writer != null)
            {
                writer.Dispose();
            }
            writer = new LogWriter(dbPath, "queryBody.txt");
        }

        public static void AddLog(string url, string method, int status, byte[] requestBody, byte[] responseBody)
        {
            if (writer != null && writer.Enabled)
            {
                // Each entry has the method, URL and status on one line, followed by the request
                // body and then the response body, both decoded as UTF-8. A null body gives an
                // empty line.
                writer.AddLog(method + " " + url + " " + status + "\n" + ToText(requestBody) + "\n" + ToText(responseBody));
            }
        }

        private static string ToText(byte[] body)
        {
            return body == null ? "" : WSUtils.ToString(body);
        }
    }
}
