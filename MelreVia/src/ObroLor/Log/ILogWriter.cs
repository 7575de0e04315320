/*
 * Logs a message tagged with the calling class and function names.
 */
namespace ObroLor.Log
{
    public interface ILogWriter
    {
        void AddLog(string klass, string func, string message);
    }
}
