/*
 * Reports one sync event to Google Analytics by POSTing a URL-encoded form body. The body holds
 * fixed fields plus the caller's client id and the count.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;

namespace WifiSync.Gmail.Analytics {
    public class AnalyticsHandler : IAnalyticsHandler {
        private static readonly string TRACKING_ID = "UA-00000000-0";

        public void Post(string clientId, int count) {
            var data = new Dictionary<string, string>();
            data["v"] = "1";
            data["tid"] = TRACKING_ID;
            data["aip"] = "1";
            data["ds"] = "app";
            data["cid"] = clientId;
            data["t"] = "event";
            data["ec"] = "default";
            data["ea"] = "sync";
            data["ev"] = count.ToString();
            data["an"] = "gmail";
            data["av"] = "R4b";

            var builder = new StringBuilder();
            // Only the values are URL-encoded, since the keys are fixed plain strings. Every pair
            // is followed by '&'.
            foreach (var key in data.Keys) {
                var value = data[key];
                builder.Append(key);
                builder.Append("=");
                builder.Append(HttpUtility.UrlEncode(value));
                builder.Append("&");
            }
            // Drops the trailing '&'. The dictionary always holds entries, so Length - 1 is never
            // negative.
            var query = builder.ToString(0, builder.Length - 1);
            var requestData = WSUtils.ToBytes(query);

            var request = (HttpWebRequest)WebRequest.Create("https://www.google-analytics.com/collect");
            request.Method = "POST";
            // Timeout is in milliseconds, so the request gives up after five seconds.
            request.Timeout = 5000;

            // Any exception while writing the body or reading the response, including a timeout,
            // is swallowed. A failed report therefore never reaches the caller.
            try {
                using (var stream = request.GetRequestStream()) {
                    stream.Write(requestData, 0, requestData.Length);
                }
                var response = (HttpWebResponse)request.GetResponse();
                response.Close();
            } catch (Exception) {
            }
        }
    }
}
