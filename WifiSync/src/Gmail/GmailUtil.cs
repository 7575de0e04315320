/*
 * Runs an action and retries it only when it fails with a GmailException whose code is the
 * internet-connection or temporary error, allowing at most three attempts; any other
 * GmailException, or a third retryable failure, is rethrown to the caller.
 */
using System;

namespace WifiSync.Gmail
{
    public class GmailUtil
    {
        public static void TryTriple(Action action, SyncProgress.Progress OnProgress = null, int max = 0, int progress = 0)
        {
            int count = 0;
            while (true)
            {
                try
                {
                    action();
                    break;
                }
                catch (GmailException e)
                {
                    if (e.GetErrorCode() == GmailException.ERROR_INTERNET_CONNECTION
                        || e.GetErrorCode() == GmailException.ERROR_TEMPORARY_ERROR)
                    {
                        count++;
                        if (count >= 3)
                        {
                            throw e;
                        }
                        else
                        {
                            // Waits about ten seconds (100 sleeps of 100 ms) before the next
                            // attempt, calling OnProgress with the unchanged max and progress
                            // after each sleep when it is not null.
                            for (int i = 0; i < 100; i++)
                            {
                                System.Threading.Thread.Sleep(100);
                                if (OnProgress != null)
                                {
                                    OnProgress(max, progress);
                                }
                            }
                        }
                    }
                    else
                    {
                        throw e;
                    }
                }
            }
        }

    }
}
