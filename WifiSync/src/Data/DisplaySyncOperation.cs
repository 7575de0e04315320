namespace WifiSync.Data
{
    /// <summary>
    /// 表示用の操作
    /// </summary>
    public enum DisplaySyncOperation
    {
        /// <summary>
        /// 追加
        /// </summary>
        Add,
        /// <summary>
        /// 更新
        /// </summary>
        Update,
        /// <summary>
        /// 削除
        /// </summary>
        Delete
    }
}
