/*
 * Gathers stateless static helpers for UTF-8 text, URI escaping and name joining, alongside plain
 * property holders and the IImageConverter contract.
 */
using System;
using System.Text;

namespace WifiSync
{
    /// <summary>
    /// WiFi同期の共通処理
    /// </summary>
    public class WSUtils
    {
        public static byte[] ToBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        public static string ToString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        // クエリ文字列の値としてエスケープ
        public static string Escape(string str)
        {
            // EscapeDataString encodes reserved characters too, so a space becomes %20 and &
            // becomes %26.
            return Uri.EscapeDataString(str);
        }

        /// <summary>
        /// 姓名順序に従って氏名を連結する（0: 姓 名、それ以外: 名 姓）
        /// </summary>
        public static string ConnectName(int nameOrder, string lname, string fname)
        {
            // Order 0 puts fname first, so (0, "L", "F") gives "F L". Any other order gives "L F".
            string first = nameOrder == 0 ? fname : lname;
            string second = nameOrder == 0 ? lname : fname;
            // The space is added only when both parts are non-empty, so (0, "L", "") gives "L".
            if (first.Length == 0 || second.Length == 0)
            {
                return first + second;
            }
            return first + " " + second;
        }
    }

    /// <summary>
    /// モバイルからの応答
    /// </summary>
    public class Response
    {
        public int StatusCode { get; set; }

        public byte[] Body { get; set; }

        // すべての試行で応答が無かった時だけfalse
        public bool Connected { get; set; } = true;
    }

    /// <summary>
    /// デバッグ出力
    /// </summary>
    public class ODS
    {
        public static void OutputDebugString(string text)
        {
            // Output goes through Trace, so it reaches the configured trace listeners; the default
            // listener sends it to the debugger output.
            System.Diagnostics.Trace.WriteLine(text);
        }
    }

    /// <summary>
    /// 画像を送信用に変換する
    /// </summary>
    public interface IImageConverter
    {
        byte[] Convert(byte[] data, int angle);
    }

    /// <summary>
    /// ホストから渡される起動情報
    /// </summary>
    public class YMInput
    {
        public string DatabasePath { get; set; }
        public string Password { get; set; }
        // 中央に表示する位置
        public int X { get; set; }
        public int Y { get; set; }
        public bool ChangeAccount { get; set; }
        public string SettingDir { get; set; }
    }
}
