namespace WifiSync.Data
{
    /// <summary>
    /// 一致パターン
    /// </summary>
    public enum ConfirmType
    {
        /// <summary>
        /// 確認必要なし
        /// </summary>
        No,
        /// <summary>
        /// モバイル機器変更
        /// </summary>
        ChangeMobile,
        /// <summary>
        /// PC変更
        /// </summary>
        ChangePC,
        /// <summary>
        /// 新しいエクスポートファイルが必要
        /// </summary>
        NewExportFileRequired
    }
}
