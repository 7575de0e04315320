/*
 * An exception thrown during sync that carries one of the integer codes declared here plus an
 * optional count. Catchers read GetErrorCode() and Count rather than the message, which stays at
 * the base default, and MessageOutput maps the code to user text.
 */
namespace WifiSync.Gmail
{
    //同期処理中に起こる例外
    public class GmailException : System.ApplicationException
    {
        //成功
        public static readonly int SUCCESS = 0;

        //ネットワークの接続がとぎれた
        public static readonly int ERROR_INTERNET_CONNECTION = 1;

        //メモリーが不足している
        public static readonly int ERROR_MEMORY = 2;

        //一時停止
        public static readonly int PAUSED = 3;

        //ファイルの書き込みに失敗した
        public static readonly int ERROR_FILE_WRITE = 4;

        //認証に失敗
        public static readonly int ERROR_AUTHENTICATION_FAILED = 5;

        //未知のレスポンスが返ってきた
        public static readonly int ERROR_UNKNOWN_RESPONSE = 6;

        //一時的なエラー
        public static readonly int ERROR_TEMPORARY_ERROR = 7;

        //Picasaの容量オーバー
        public static readonly int ERROR_PICASA_QUOTA_EXCEEDED = 8;

        //更新・削除時にレコードが見つからなかった
        public static readonly int NOT_FOUND = 9;

        //更新時（削除時）にレコードがロックされているエラー
        public static readonly int LOCKED = 10;

        //引数が間違っている（内部的なエラー）
        public static readonly int INVAILED_PARAM = 11;

        //API呼び出し回数の制限
        public static readonly int ERROR_API_CALL_COUNT = 12;

        //写真枚数の制限（1500枚）
        public static readonly int PHOTO_LIMIT_REACHED = 13;

        //ファイル読み込みが出来なかった
        public static readonly int ERROR_FILE_READ = 14;

        //データベースレコード保存数が最大数を越えてしまった
        public static readonly int ERROR_CARDS_NUMBER_OVER = 15;

        //Gmail連絡先サービスの容量制限超えた
        public static readonly int ERROR_CONTACTS_QUOTA_EXCEEDED = 16;

        //API呼び出し回数の制限(1日）に引っかかった
        public static readonly int ERROR_DAILY_LIMIT_EXCEEDED = 17;
           
        private int errorCode;

        /// <summary>
        /// Zero unless the thrower supplies a value; its meaning depends on the error code, and
        /// nothing here checks it.
        /// </summary>
        private int count = 0;

        /// <summary>
        /// Stores the code exactly as given, without comparing it to the constants above, so any
        /// int is accepted, including OutputCode values.
        /// </summary>
        public GmailException(int errorCode, int count=0)
        {
            this.errorCode = errorCode;            
            this.count = count;
        }

        /// <summary>
        /// Returns the code fixed at construction, which never changes afterwards.
        /// </summary>
        public int GetErrorCode()
        {
            return this.errorCode;
        }

        public int Count
        {
            get
            {
                return (this.count);
            }
        }
}
}
