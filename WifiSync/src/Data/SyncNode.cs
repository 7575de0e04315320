namespace WifiSync.Data
{
    /// <summary>
    /// 同期ノード
    /// SyncOperationCountsは(int)node + (int)operationで件数を持つ
    /// </summary>
    public enum SyncNode
    {
        /// <summary>
        /// 親
        /// </summary>
        WEBSYNC = 0,
        Parent = WEBSYNC,
        /// <summary>
        /// 子
        /// </summary>
        LOCAL = 3,
        Child = LOCAL,
    }
}
