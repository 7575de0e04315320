using System;

namespace WifiSync
{
    //進捗を表現するクラス
    //進捗ダイアログはProgressのデリゲートを呼び出すことで進捗を伝える
    public class SyncProgress
    {
        //進捗状態のデリゲート
        public delegate void Progress(int max, int progress);
    }
}
