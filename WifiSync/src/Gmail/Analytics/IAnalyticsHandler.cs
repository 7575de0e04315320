/*
 * Declares a single call that posts a count under a client identifier.
 */
namespace WifiSync.Gmail.Analytics
{
    public interface IAnalyticsHandler
    {
        void Post(string clientId, int count);
    }
}
