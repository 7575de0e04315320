/*
 * Offers two interchangeable ping loggers behind IPingTask: PingTask pings one host from its own
 * thread and logs each result, and EmptyPingTask does nothing. Finish only sets the event, so the
 * thread stops after its current ping.
 */
using System.Net.NetworkInformation;
using System.Threading;
using WifiSync.Log;

namespace WifiSync
{
    interface IPingTask
    {
        void Start();
        void Finish();
    }

    /// <summary>
    /// 同期中、数秒ごとにモバイルへpingを打って応答をログに残す
    /// </summary>
    class PingTask : IPingTask
    {
        private LogWriter logWriter;
        private string host;
        private ManualResetEvent finished = new ManualResetEvent(false);

        public PingTask(LogWriter logWriter, string host)
        {
            this.logWriter = logWriter;
            this.host = host;
        }

        public void Start()
        {
            Thread thread = new Thread(() =>
            {
                using (Ping ping = new Ping())
                {
                    // The do-while sends the first ping at once. WaitOne(3000) returns true once
                    // Finish sets the event, which ends the loop; otherwise it times out after 3 s
                    // and the loop pings again.
                    do
                    {
                        try
                        {
                            // The timeout is 1000 ms. A timeout comes back as a reply status, not
                            // as an exception.
                            PingReply reply = ping.Send(host, 1000);
                            logWriter.AddLog("ping " + host + " " + reply.Status + " " + reply.RoundtripTime + "ms");
                        }
                        catch (PingException e)
                        {
                            logWriter.AddLog("ping " + host + " " + e.Message);
                        }
                    }
                    while (!finished.WaitOne(3000));
                }
            });
            // The thread runs in the background, so a loop that Finish never signals does not keep
            // the process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        public void Finish()
        {
            finished.Set();
        }
    }

    /// <summary>
    /// pingログを取らない時
    /// </summary>
    class EmptyPingTask : IPingTask
    {
        public void Start()
        {
        }

        public void Finish()
        {
        }
    }
}
