namespace WifiSync.Log
{
    /// <summary>
    /// ログファイル出力ハンドラインターフェース
    /// </summary>
    public interface ILogWriter
    {
        /// <summary>
        /// ログファイル出力
        /// </summary>
        /// <param name="klass">クラス名</param>
        /// <param name="func">関数名</param>
        /// <param name="message">メッセージ</param>
        void AddLog(string klass, string func, string message);
    }
}
