/*
 * Reports whether the configured GoogleAccountsUrl answers an HTTP HEAD request: a response
 * returns true, while a WebException, such as a timeout, a failed connection or an error status
 * from GetResponse, is written to the console and returns false; other exceptions propagate.
 */
using System;
using System.Configuration;
using System.Net;

namespace WifiSync.Gmail
{
    class InternetConnectedState
    {
        public bool IsInternetConnected()
        {
            Console.WriteLine("IsInternetConnected");
            String url = ConfigurationManager.AppSettings["GoogleAccountsUrl"] + "/";

            HttpWebRequest webreq = null;
            HttpWebResponse webres = null;

            try
            {
                webreq = (HttpWebRequest)HttpWebRequest.Create(url);

                webreq.Method = "HEAD";
                webreq.UserAgent = ".NET Framework Client";
                // Timeout is in milliseconds, so the check waits at most 20 seconds for a
                // response.
                webreq.Timeout = 20000;
                webreq.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                webreq.KeepAlive = true;

                webres = (HttpWebResponse)webreq.GetResponse();

                Console.WriteLine("通信先: " + webres.ResponseUri);
                Console.WriteLine("ステータスコード: {0}/{1}",
                                            (int)webres.StatusCode,
                                            webres.StatusDescription);

                return true;
            }
            catch (WebException e)
            {
                Console.WriteLine(e.Status);
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                // Closes the response on both the success and the WebException path whenever one
                // was obtained, releasing its connection.
                if (webres != null)
                {
                    webres.Close();
                }
            }
        }
    }
}
