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
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args[0] == "wifi")
            {
                Application.Run(new MainWindow(new WifiSyncManager(args[1], args[2], false, args[3])));
            }
            else if (args[0] == "usb")
            {
                StringBuilder file = new StringBuilder(260);
                if (OFDWinAPI.YMWS_OpenFileDialog(IntPtr.Zero, file, file.Capacity))
                {
                    Application.Run(new MainWindow(new WifiSyncManager(args[1], args[2], true, file.ToString())));
                }
            }
            else if (args[0] == "gmail")
            {
                YMInput ymi = new YMInput();
                ymi.DatabasePath = args[1];
                ymi.Password = args[2];
                ymi.SettingDir = args[3];
                ymi.ChangeAccount = args.Length >= 5 && args[4] == "change";
                ymi.X = Screen.PrimaryScreen.Bounds.Width / 2;
                ymi.Y = Screen.PrimaryScreen.Bounds.Height / 2;
                Application.Run(new BrowserAuthView(ymi));
            }
        }
    }
}
