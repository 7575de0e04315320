namespace WifiSync.Data
{
    /// <summary>
    /// 同期操作
    /// SyncOperationUtilが設定し、各同期マネージャーが別名で読み出す
    /// </summary>
    public enum SyncOperation
    {
        /// <summary>
        /// 何もしない（上限で打ち切ったものも含む）
        /// </summary>
        NOOP = 0,
        /// <summary>
        /// 片側にしかないレコードを相手側へ追加
        /// </summary>
        SKIP,
        Add = SKIP,
        Create = SKIP,
        /// <summary>
        /// こちら側のレコードで相手側を上書き
        /// </summary>
        UPDATE,
        ParentChange = UPDATE,
        ChildChange = UPDATE,
        Update = UPDATE,
        /// <summary>
        /// 相手側で削除・ゴミ箱移動されたが、こちら側で変更されたので相手側へ戻す
        /// </summary>
        ADDTODEVICE,
        Occur = ADDTODEVICE,
        UpdateTrash = ADDTODEVICE,
        /// <summary>
        /// 子のレコードを削除（親のレコードが無いかゴミ箱にある）
        /// </summary>
        DELETE,
        ChildRemoval = DELETE,
        Trash = DELETE,
        /// <summary>
        /// 子で削除されたので親のレコードを削除（PCではゴミ箱へ移動）
        /// </summary>
        DELELTE,
        TrashMove = DELELTE,
        TrashParent = DELELTE,
        /// <summary>
        /// 読み込み時の後始末（件数に数えない）
        /// </summary>
        REMOVE,
        Orphan = REMOVE,
        TrashChild = REMOVE,
        /// <summary>
        /// 子が同期情報を失ったが親が覚えているので再送する
        /// </summary>
        FIXED,
        Revive = FIXED,
    }
}
