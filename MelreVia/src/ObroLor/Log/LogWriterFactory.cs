/*
 * The factory ignores dbPath and returns a new NoLogWriter, whose AddLog discards every message.
 */
namespace ObroLor.Log
{
    public class LogWriterFactory
    {
        public static ILogWriter GetInstance(string dbPath)
        {
            return new NoLogWriter();
        }
    }

    class NoLogWriter : ILogWriter
    {
        public void AddLog(string klass, string func, string message)
        {
        }
    }

}
