/*
 * Status and error codes for sync results, numbered from 101 so they never collide with
 * GmailException's 0–17 when passed through the same int.
 */
namespace WifiSync.Gmail
{
    public class OutputCode
    {
        //正常で同期終了
        public static readonly int OUTPUT_FINISH = 101;

        //処理するレコードが存在しない状態
        public static readonly int OUTPUT_NONE_EXIST = 102;

        //確認ダイアログ
        public static readonly int OUTPUT_CLOSE_CONFIRM = 103;

        //画像ファイルの読み込みに失敗した時
        public static readonly int ERROR_IMAGE_FILE_READ = 104;

        //アクセスが拒否されたので続行できなかった時
        public static readonly int ERROR_ACCESS_DENIED = 105;

        public static readonly int ERROR_INTERNET_CONNECTION_NON_RESPONSE = 106;

        public static readonly int  ERROR_LOCKED_READ_PHASE = 107;
    }
}
