/*
 * Entry point that picks one of three modes from the first argument. The wifi and usb modes both
 * build a WifiSyncManager through OpenManager and run MainWindow on it. Before that, usb asks for
 * a file with a native dialog and passes its path where wifi passes the phone address. The gmail
 * mode instead fills a YMInput from the arguments and runs BrowserAuthView.
 */
using System;
using System.Text;
using System.Windows.Forms;
using WifiSync.Gmail;
using WifiSync.USB;

namespace WifiSync
{
    /// <summary>
    /// 起動（ホストのアプリケーションが行う部分）
    ///   WifiSync.exe wifi DB PASSWORD PHONE_ADDRESS
    ///   WifiSync.exe usb DB PASSWORD
    ///   WifiSync.exe gmail DB PASSWORD SETTINGS_DIR [change]
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // A missing or unknown mode prints usage to standard error and exits with code 1
            // before any window setup.
            if (args.Length == 0 || (args[0] != "wifi" && args[0] != "usb" && args[0] != "gmail"))
            {
                Console.Error.WriteLine("使い方:");
                Console.Error.WriteLine("  WifiSync.exe wifi DB PASSWORD PHONE_ADDRESS");
                Console.Error.WriteLine("  WifiSync.exe usb DB PASSWORD");
                Console.Error.WriteLine("  WifiSync.exe gmail DB PASSWORD SETTINGS_DIR [change]");
                Environment.ExitCode = 1;
                return;
            }

            // Both calls come before any window, including the error dialog that OpenManager may
            // show. SetCompatibleTextRenderingDefault throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args[0] == "wifi")
            {
                WifiSyncManager manager = OpenManager(args[1], args[2], false, args[3]);
                if (manager != null)
                {
                    Application.Run(new MainWindow(manager));
                }
            }
            else if (args[0] == "usb")
            {
                // The buffer holds 260 characters, the classic Windows path limit. If the call
                // returns false, the program ends without a window.
                StringBuilder file = new StringBuilder(260);
                if (OFDWinAPI.YMWS_OpenFileDialog(IntPtr.Zero, file, file.Capacity))
                {
                    WifiSyncManager manager = OpenManager(args[1], args[2], true, file.ToString());
                    if (manager != null)
                    {
                        Application.Run(new MainWindow(manager));
                    }
                }
            }
            else if (args[0] == "gmail")
            {
                YMInput ymi = new YMInput();
                ymi.DatabasePath = args[1];
                ymi.Password = args[2];
                ymi.SettingDir = args[3];
                // "change" counts only as the fifth argument.
                ymi.ChangeAccount = args.Length >= 5 && args[4] == "change";
                // This is the centre of the primary screen: a 1920x1080 screen gives X 960 and Y
                // 540.
                ymi.X = Screen.PrimaryScreen.Bounds.Width / 2;
                ymi.Y = Screen.PrimaryScreen.Bounds.Height / 2;
                Application.Run(new BrowserAuthView(ymi));
            }
        }

        /// <summary>
        /// データベースを開けないときは、その理由を表示して null を返す
        /// </summary>
        static WifiSyncManager OpenManager(string databasePath, string password, bool usb, string param)
        {
            try
            {
                return new WifiSyncManager(databasePath, password, usb, param);
            }
            catch (Exception e)
            {
                // With a null manager, the dialog skips pause polling and simply waits for the
                // user.
                new MessageDialog(null, "エラー", e.Message, MessageBoxButtons.OK).ShowDialog();
                return null;
            }
        }
    }
}
