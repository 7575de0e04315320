/*
 * Declares the stages of a sync run and the disposable manager contract that drives them. The
 * manager checks whether the databases match, loads and writes with progress reporting, and builds
 * filtered display lists per node. It also supplies the window, confirmation, finish and error
 * texts. It exposes its match result as ConfirmType and its per-operation totals as Counts.
 */
using Ionic.Zlib;
using ObroLor.Log;
using static WifiSync.SyncProgress;
using System;
using System.Windows.Forms;
using WifiSync.Data;

namespace WifiSync
{
    /// <summary>
    /// Stages of a sync run, declared in the order Start, DatabaseCheck, Load, View, Save;
    /// GetErrorMessage receives one of these to choose its message.
    /// </summary>
    public enum SyncPhase
    {
        Start,
        DatabaseCheck,
        Load,
        View,
        Save,
    }

    public interface ISyncManager : IDisposable
    {
        /// <summary>
        /// Result of the database match check, ranging from No (nothing to confirm) to
        /// NewExportFileRequired.
        /// </summary>
        ConfirmType ConfirmType { get; }
        SyncOperationCounts Counts { get; }
        /// <summary>
        /// Two separate deficit lists, each paired with its own text in Deficit1Message and
        /// Deficit2Message.
        /// </summary>
        SyncList DeficitSyncs1 { get; }
        SyncList DeficitSyncs2 { get; }
        /// <summary>
        /// データベースファイルの読み込み整合
        /// </summary>
        void Load();
        string WindowTitle { get; }
        /// <summary>
        /// 指定のノードの表示名
        /// </summary>
        /// <param name="node">同期ノード</param>
        /// <returns>表示名</returns>
        string GetNodeName(SyncNode node);
        bool ReverseDisplay { get; }
        /// <summary>
        /// データベースの一致、不一致の検査
        /// </summary>
        void DoDatabaseCheckPhase();
        bool LoadPhaseProgress { get; }
        /// <summary>
        /// スレッドを利用して再起動ができるかどうか
        /// </summary>
        bool Restartable { get; }
        /// <summary>
        /// Both phases report through Progress, a type brought in from SyncProgress by the static
        /// using.
        /// </summary>
        void DoLoadPhase(Progress progress);
        void DoWritePhase(Progress progress);
        /// <summary>
        /// Takes the last exception alongside the success flag, so a failed run can carry its
        /// cause.
        /// </summary>
        void Finish(bool success, Exception lastError);
        void FixParentSyncs();
        /// <summary>
        /// 指定の同期ノードを元に表示用のリストを作成する
        /// </summary>
        /// <param name="node">同期ノード</param>
        /// <param name="operation">表示用に絞り込む操作</param>
        /// <returns>絞り込んだ同期のリスト</returns>
        SyncList GetDisplaySyncList(SyncNode node, DisplaySyncOperation operation);
        bool IsPaused();
        void Start();
        void Closed();
        string GetConfirmMessage();
        /// <summary>
        /// 読み込みフェーズのフィードバック表示に利用するメッセージ
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージ</param>
        void GetFinishMessageReadPhase(out string title, out string message);
        /// <summary>
        /// 書き込みフェーズのフィードバック表示に利用するメッセージ
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージ</param>
        void GetFinishMessageWritePhase(out string title, out string message);
        /// <summary>
        /// フェーズに応じて発生した例外のメッセージを返す
        /// </summary>
        /// <param name="phase">フェーズ</param>
        /// <param name="lastError">発生した例外</param>
        /// <returns>表示メッセージ</returns>
        string GetErrorMessage(SyncPhase phase, Exception lastError);
        string Deficit1Message { get; }
        string Deficit2Message { get; }

    }
}
