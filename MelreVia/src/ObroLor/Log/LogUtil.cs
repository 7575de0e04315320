/*
 * Derives a syncLog.csv path in the database file's directory.
 */
using System;

namespace ObroLor.Log
{
    public class LogUtil
    {
        public static string MakeLogPath(string dbPath)
        {
            // With no backslash, index is -1 and Substring throws.
            int index = dbPath.LastIndexOf('\\');
            string dirName = dbPath.Substring(0, index);

            return dirName + "\\syncLog.csv";
        }
    }
}
