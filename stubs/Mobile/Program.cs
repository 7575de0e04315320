// Stand-in for the mobile app's WiFi sync screen and its USB export: a console front end to
// MobileServer.
//   MobileStub.exe serve FOLDER        HTTP on 127.0.0.1:52868 until Enter or Ctrl+C
//   MobileStub.exe export FOLDER FILE  writes the USB export zip
using System;
using System.Threading;

namespace MobileStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "serve")
            {
                MobileServer server = new MobileServer(args[1]);
                server.Start();
                Console.WriteLine("待機中: http://127.0.0.1:" + MobileServer.Port + "/ (Enterで終了)");
                if (Console.ReadLine() == null)
                {
                    // 標準入力が無いときはCtrl+C(終了シグナル)まで待つ
                    Thread.Sleep(Timeout.Infinite);
                }
                server.Stop();
                return 0;
            }
            if (args.Length == 3 && args[0] == "export")
            {
                MobileServer.Export(args[1], args[2]);
                Console.WriteLine("エクスポートしました: " + args[2]);
                return 0;
            }
            Console.Error.WriteLine("使い方: MobileStub.exe serve FOLDER | MobileStub.exe export FOLDER FILE");
            return 1;
        }
    }
}
