/*
 * Declares the disposable contract a sync client offers: starting and finishing a session, reading
 * the remote sync list, database and card images, and writing card changes back.
 */
using Ionic.Zlib;
using ObroLor.Log;
using System;
using System.Windows.Forms;
using WifiSync.Data;
using WifiSync.Gmail.Analytics;
using WifiSync.Log;

namespace WifiSync
{
    /// <summary>
    /// Extends IDisposable, so each client should be disposed when the session ends.
    /// </summary>
    public interface ISyncClient : IDisposable
    {
        void DeleteCard(string contactID);
        void Finish(bool success);
        CardImages GetCard(string contactId, bool front, bool back);
        MobileDatabase GetDatabase();
        /// <summary>
        /// モバイル側と通信してモバイル側のSync情報をリスト形式で取得する
        /// </summary>
        /// <returns>同期リスト</returns>
        SyncList GetSyncList();
        bool IsPaused();
        void PostCard(Card card, byte[] front, byte[] back);
        void ResetSync(Sync sync);
        void SetDatabaseID(string dbid);
        void Start();
    }
}
