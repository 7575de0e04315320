/*
 * Empties an existing GmailLog folder beside the database file and passes its path to the native
 * InitLog; nothing happens if that folder is absent.
 */
using System;
using System.Runtime.InteropServices;

using System.IO;

namespace WifiSync.Gmail
{
    //解析用ログクラス
    public class QueryLog
    {
        [DllImport("WelriTor.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern void InitLog(string dir);

        public static void Start(string dbPath)
        {

            // dbPath must contain a backslash. For C:\data\cards.db the folder becomes
            // C:\data\GmailLog\, ending with a separator.
            int i = dbPath.LastIndexOf('\\');
            string BasePath = dbPath.Substring(0, i);
            BasePath = BasePath + "\\GmailLog\\";


            if (Directory.Exists(BasePath))
            {
                string[] fs = Directory.GetFiles(BasePath);
                foreach (string f in fs)
                {
                    System.Console.WriteLine(f);
                    File.Delete(f);
                }

                InitLog(BasePath);
            }
        }

    }
}
