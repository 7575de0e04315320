/*
 * Each AddLog call reopens the file at the path that LogUtil.MakeLogPath builds from the database
 * path, appends one comma-separated line, and closes the file again.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ObroLor.Log
{
    class LogWriter : ILogWriter
    {
        private string logPath;
        public LogWriter(string dbPath)
        {
            this.logPath = LogUtil.MakeLogPath(dbPath);
        }
        public void AddLog(String klass, String func, String message)
        {
            // Append mode creates the file if it is missing and writes at its end, so earlier
            // entries are kept.
            using (FileStream fs = new FileStream(this.logPath, FileMode.Append))
            {
                using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8))
                {
                    DateTime dateTime = DateTime.Now;
                    // Local time with ten-thousandths of a second after a colon.
                    String currntTimeString = dateTime.ToString("yyyy/MM/dd HH:mm:ss:ffff");

                    StringBuilder sb = new StringBuilder();
                    sb.Append(currntTimeString);
                    sb.Append(",");
                    sb.Append(klass);
                    sb.Append(",");
                    sb.Append(func);
                    sb.Append(",");
                    // For example, "a,b\r\n" is stored as the literal text a\cb\r\n, so each entry
                    // stays one line with four fields.
                    message = message.Replace("\n", "\\n");
                    message = message.Replace("\r", "\\r");
                    message = message.Replace(",", "\\c");
                    sb.Append(message);
                    writer.WriteLine(sb.ToString());
                }
            }
        }
    }
}
