/*
 * No-op IAnalyticsHandler: Post takes the same arguments and sends nothing.
 */
namespace WifiSync.Gmail.Analytics {
    public class EmptyAnalyticsHandler : IAnalyticsHandler {
        public void Post(string clientId, int count) {
        }
    }
}
