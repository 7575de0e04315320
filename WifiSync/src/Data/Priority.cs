namespace WifiSync.Data
{
    /// <summary>
    /// 両方のレコードが更新された時の優先
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// 新しい方を優先
        /// </summary>
        NEWER,
        /// <summary>
        /// 子を優先
        /// </summary>
        FIRST,
        PropriorityChild = FIRST,
        /// <summary>
        /// 親を優先
        /// </summary>
        SECOND,
        PropriorityParent = SECOND,
    }
}
