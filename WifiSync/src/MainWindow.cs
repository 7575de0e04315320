/*
 * Runs one synchronization as a chain of steps: start, database check with an optional
 * confirmation, load, an idle review phase, then write. Each step runs on the thread pool through
 * DoAsyncTask and hands off to the next step in a continuation on the UI thread, so only one step
 * is active at a time. Steps share state only through the phase and lastError fields: a background
 * step catches its exception into lastError, and the continuation branches on it. The cts source
 * ends the load and review phases, and ctsw ends the write phase. Every path ends in
 * FinishWithErrorDialogAsync, which reports the outcome and then either restarts the interrupted
 * phase or closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using WifiSync.Data;
using WifiSync.Error;
using WifiSync.Properties;
using static WifiSync.SyncProgress;
using System.Threading;
using System.Threading.Tasks;

namespace WifiSync
{
	public class MainWindow : Form
	{
		/// <summary>
		/// Records the step that is running; FinishWithErrorDialogAsync uses it to pick the error
		/// message and to decide which phase to restart.
		/// </summary>
		SyncPhase phase;
		ISyncManager manager;

		/// <summary>
		/// Written by background steps and read by the UI continuation that follows them, so the
		/// two are never active at the same moment; DoLoadPhaseAsync and DoWritePhaseAsync reset
		/// it, the earlier steps do not.
		/// </summary>
		Exception lastError = null;

		CancellationTokenSource cts = new CancellationTokenSource();
		/// <summary>
		/// A separate source is needed because syncButton_Click cancels cts to end the review loop,
		/// which would leave the write phase with a token that is already cancelled.
		/// </summary>
		CancellationTokenSource ctsw = new CancellationTokenSource();
		/// <summary>
		/// Distinguishes cancellation by the sync button from the cancel button, both in the review
		/// continuation and in cancelButton_Click.
		/// </summary>
		bool syncButtonPressed = false;

		/// <summary>
		/// Scheduler for the UI thread; every continuation and progress update runs on it, so it
		/// must be set before the first DoAsyncTask.
		/// </summary>
		TaskScheduler uits;

		public MainWindow(ISyncManager manager)
		{
			InitializeComponent();
			this.manager = manager;
		}

		private void MainWindow_Load(object sender, EventArgs e)
		{
			// Captured here on the UI thread before StartAsync queues any work.
			uits = TaskScheduler.FromCurrentSynchronizationContext();
			manager.Load();
			Text = this.manager.WindowTitle;
			InitSyncInfo();
			InitDetailPages();

			// Marquee shows activity until the load phase knows a maximum and switches to
			// Continuous.
			progressBar.Style = ProgressBarStyle.Marquee;
			shortMessage.Text = "しばらくお待ち下さい";
			StartAsync();
		}

		private void InitSyncInfo()
		{
			// Rows 0, 1 and 2 are Add, Update and Delete; UpdateSyncCount writes counts by the
			// same indices, so the order must stay aligned.
			syncCountDataGridView.RowTemplate.HeaderCell = new MyDataGridViewRowHeaderCell();

			// ReverseDisplay swaps which column shows which node, and UpdateSyncCount applies the
			// same mapping; keep the two in step.
			if (manager.ReverseDisplay)
			{
				syncCountDataGridView.Columns[1].HeaderText = manager.GetNodeName(SyncNode.Parent);
				syncCountDataGridView.Columns[0].HeaderText = manager.GetNodeName(SyncNode.Child);
			}
			else
			{
				syncCountDataGridView.Columns[0].HeaderText = manager.GetNodeName(SyncNode.Parent);
				syncCountDataGridView.Columns[1].HeaderText = manager.GetNodeName(SyncNode.Child);
			}

			syncCountDataGridView.Rows.Add("", "");
			syncCountDataGridView.Rows.Add("", "");
			syncCountDataGridView.Rows.Add("", "");
			syncCountDataGridView.Rows[0].HeaderCell.Value = Resources.Add;
			syncCountDataGridView.Rows[1].HeaderCell.Value = Resources.Update;
			syncCountDataGridView.Rows[2].HeaderCell.Value = Resources.Delete;
		}

		void InitDetailPages()
		{
			// The detail pages follow their own name mapping, which UpdateDetailPages matches list
			// for list.
			if (manager.ReverseDisplay)
			{
				this.syncDetailPageAdd.ChildName = manager.GetNodeName(SyncNode.Child);
				this.syncDetailPageAdd.ParentName = manager.GetNodeName(SyncNode.Parent);
				this.syncDetailPageUpdate.ChildName = manager.GetNodeName(SyncNode.Child);
				this.syncDetailPageUpdate.ParentName = manager.GetNodeName(SyncNode.Parent);
				this.syncDetailPageDelete.ChildName = manager.GetNodeName(SyncNode.Child);
				this.syncDetailPageDelete.ParentName = manager.GetNodeName(SyncNode.Parent);
			}
			else
			{
				this.syncDetailPageAdd.ParentName = manager.GetNodeName(SyncNode.Child);
				this.syncDetailPageAdd.ChildName = manager.GetNodeName(SyncNode.Parent);
				this.syncDetailPageUpdate.ParentName = manager.GetNodeName(SyncNode.Child);
				this.syncDetailPageUpdate.ChildName = manager.GetNodeName(SyncNode.Parent);
				this.syncDetailPageDelete.ParentName = manager.GetNodeName(SyncNode.Child);
				this.syncDetailPageDelete.ChildName = manager.GetNodeName(SyncNode.Parent);
			}
		}

		private void StartAsync()
		{
			DoAsyncTask(() =>
				{
					try {
						// Both calls run off the UI thread; any exception ends the chain via
						// lastError instead of reaching the task.
						manager.FixParentSyncs();
						manager.Start();
					}
					catch (Exception ex)
					{
						lastError = ex;
					}
				},
				() =>
				{
					if (lastError != null)
					{
						FinishWithErrorDialogAsync(false, null, null);
					}
					else
					{
						CheckDatabaseAsync();
					}
				});
		}

		/// <summary>
		/// The continuation runs whatever the task's outcome, so callers must catch inside
		/// asyncTask and report through lastError; afterTask always runs on the UI thread.
		/// </summary>
		void DoAsyncTask(Action asyncTask, Action afterTask)
		{
			Task t = new Task(asyncTask);

			t.ContinueWith(x=>
				{
					afterTask();
				}, uits);

			t.Start(TaskScheduler.Default);
		}

		void CheckDatabaseAsync()
		{
			phase = SyncPhase.DatabaseCheck;

			DoAsyncTask(() =>
				{
					try
					{
						manager.DoDatabaseCheckPhase();
					}
					catch (Exception ex)
					{
						lastError = ex;
					}
				},
				() =>
				{
					if (lastError != null)
					{
						FinishWithErrorDialogAsync(false, null, null);
					}
					else
					{
						// Only when the dialog's Error is an OperationCanceledException is Answer
						// consulted; any other value, including null, is copied to lastError and
						// ends the run. A declined confirmation leaves lastError null, so the
						// finish step closes without any message.
						if (manager.ConfirmType != ConfirmType.No)
						{
							string message = manager.GetConfirmMessage();
							MessageDialog confirmDialog;
							// An OK-only dialog still feeds Answer, so whether loading continues
							// depends on what the dialog reports.
							if (manager.ConfirmType == ConfirmType.NewExportFileRequired) {
								confirmDialog = new MessageDialog(manager, "確認", message, MessageBoxButtons.OK);
							} else {
								confirmDialog = new MessageDialog(manager, "確認", message, MessageBoxButtons.YesNo);
							}
							confirmDialog.ShowDialog(this);

							if (confirmDialog.Error is OperationCanceledException)
							{
								if (confirmDialog.Answer)
								{
									DoLoadPhaseAsync();
								}
								else
								{
									FinishWithErrorDialogAsync(false, null, null);
								}
							}
							else
							{
								lastError = confirmDialog.Error;
								FinishWithErrorDialogAsync(false, null, null);
							}
						}
						else
						{
							DoLoadPhaseAsync();
						}
					}
				});
		}

		void DoLoadPhaseAsync()
		{
			phase = SyncPhase.Load;

			// The token is read once here, so a cts replaced later by a restart does not affect a
			// load already running.
			CancellationToken ct = cts.Token;
			cancelButton.Enabled = true;
			lastError = null;
			if (manager.LoadPhaseProgress)
			{
				progressBar.Style = ProgressBarStyle.Continuous;
			}

			DoAsyncTask(
				() =>
				{
					try
					{
						// The manager calls this callback from the worker thread; throwing here is
						// what lets the cancel button unwind DoLoadPhase.
						manager.DoLoadPhase((max, progress) =>
						{
							if (manager.LoadPhaseProgress)
							{
								UpdateProgressBarOnUIThread(max, progress);
							}
							ct.ThrowIfCancellationRequested();
						});
					}
					catch (Exception ex)
					{
						lastError = ex;
					}
				},
				() =>
				{
					if (lastError != null)
					{
						// Exceeding the card limit gets its own screen with the counts instead of
						// the generic finish dialog.
						if (lastError is CardNumberOverException)
						{
							ShowCardNumberOverAsync();
						}
						else
						{
							FinishWithErrorDialogAsync(false, null, null);
						}
					}
					else
					{
						DoViewPhaseAsync();
					}
				});
		}

		void ShowCardNumberOverAsync()
		{
			DoAsyncTask(
				() =>
				{
					// Finishing and disposing happen before the UI update, so the form only shows
					// results and an exit button afterward.
					manager.Finish(false, lastError);
					manager.Dispose();
				},
				() =>
				{
					UpdateSyncCount();
					UpdateDetailPages();
					progressBar.Visible = false;
					var ex = (CardNumberOverException)lastError;
					var sb = new StringBuilder();
					sb.AppendFormat("同期すると最大枚数の{0}件を超えます。", ex.Max);
					sb.AppendFormat("削除調整をお願いします。\n", ex.Max);
					sb.Append("※最大枚数はゴミ箱内のレコードを含みます。");
					shortMessage.Text = sb.ToString();
					shortMessage.TextAlign = ContentAlignment.TopLeft;
					syncButton.Visible = false;
					cancelButton.Text = "終了";
					// Replaces the cancel behaviour: the button now only closes, and the
					// FormClosing guard is removed first so Close is not refused.
					cancelButton.Click -= new EventHandler(cancelButton_Click);
					cancelButton.Click += (sender, e) =>
					{
						this.FormClosing -= MainWindow_FormClosing;
						Close();
					};
				});
		}

		void DoViewPhaseAsync()
		{
			phase = SyncPhase.View;
			UpdateSyncCount();
			UpdateDetailPages();

			syncButton.Enabled = true;
			cancelButton.Enabled = true;
			progressBar.Style = ProgressBarStyle.Continuous;
			shortMessage.Text = "";

			CancellationToken ct = cts.Token;

			DoAsyncTask(
				() =>
				{
					try
					{
						// Polls every 200 ms while the user reviews the counts; it ends only
						// through a cancelled token or a pause reported by the manager, so
						// lastError is never null afterward.
						while (true)
						{
							ct.ThrowIfCancellationRequested();
							Thread.Sleep(200);

							if (manager.IsPaused())
							{
								throw new PausedException();
							}
						}
					}
					catch (Exception ex)
					{
						lastError = ex;
					}
				},
				() =>
				{
					// Only a cancellation caused by the sync button proceeds; the cancel button, a
					// pause or any other error goes to the finish dialog.
					if (lastError is OperationCanceledException && syncButtonPressed)
					{
						// With nothing to add, update or delete, the write phase is skipped and
						// the read-phase success message is shown.
						if (manager.Counts.Sum() == 0)
						{
							lastError = null;
							string successTitle;
							string successMessage;
							manager.GetFinishMessageReadPhase(out successTitle, out successMessage);
							FinishWithErrorDialogAsync(true, successTitle, successMessage);
						}
						else  {
							DoWritePhaseAsync();
						}
					}
					else
					{
						FinishWithErrorDialogAsync(false, null, null);
					}
				});
		}

		void DoWritePhaseAsync()
		{
			phase = SyncPhase.Save;

			// ctsw is still uncancelled here, because the sync button cancelled only cts.
			CancellationToken ct = ctsw.Token;
			lastError = null;
			progressBar.Style = ProgressBarStyle.Continuous;
			cancelButton.Enabled = true;

			DoAsyncTask(
				() =>
				{
					try
					{
						// The callback both drives the progress bar and checks the token, so
						// cancellation takes effect at the next reported item.
						manager.DoWritePhase((max, progress) =>
							{
								UpdateProgressBarOnUIThread(max, progress);
								ct.ThrowIfCancellationRequested();
							});
					}
					catch (Exception ex)
					{
						lastError = ex;
					}
				},
				() =>
				{
					if (lastError == null)
					{
						string successTitle;
						string successMessage;
						manager.GetFinishMessageWritePhase(out successTitle, out successMessage);
						FinishWithErrorDialogAsync(true, successTitle, successMessage);
					}
					else
					{
						FinishWithErrorDialogAsync(false, null, null);
					}
				});
		}

		void FinishWithErrorDialogAsync(bool success, string successTitle, string successMessage)
		{
			// The message is built on the UI thread from the current phase, before Finish can
			// replace lastError.
			string message = "";
			if (lastError != null)
				message = manager.GetErrorMessage(phase, lastError);

			DoAsyncTask(
				() =>
				{
					try
					{
						manager.Finish(success, lastError);
					}
					catch (Exception ex)
					{
						// A failure inside Finish replaces the original error, and the message is
						// rebuilt for it.
						lastError = ex;
						message = manager.GetErrorMessage(phase, lastError);
					}
				},
				() =>
				{
					bool close = true;

					// 同期中断メッセージ表示
					if (lastError != null)
					{
						if (lastError is OperationCanceledException || lastError is PausedException)
						{
							// When the run is restartable, choosing Cancel in this dialog leaves
							// close false, and the interrupted phase starts again below.
							if (manager.Restartable)
							{
								MessageDialog dialog = new MessageDialog(null, "同期終了確認", "同期を終了しますか？", MessageBoxButtons.OKCancel);
								dialog.ShowDialog(this);
								if (!dialog.Answer)
								{
									close = false;
								}
							}
							else
							{
								MessageDialog dialog = new MessageDialog(null, "同期の中断", message, MessageBoxButtons.OK);
								dialog.ShowDialog(this);
							}
						}
						else
						{
							MessageDialog dialog = new MessageDialog(null, "エラー", message, MessageBoxButtons.OK);
							dialog.ShowDialog(this);
						}

						// 不足同期警告ウィンドウ
						if (close)
						{
							if (manager.DeficitSyncs1.Size >= 1)
							{
								ShowDeficitDialog(manager.DeficitSyncs1, manager.Deficit1Message);
							}
							if (manager.DeficitSyncs2.Size >= 1)
							{
								ShowDeficitDialog(manager.DeficitSyncs2, manager.Deficit2Message);
							}
						}
					}
					else
					{
						//正常終了表示
						if (successMessage != null) {
							// 不足同期警告ウィンドウ
							if (manager.DeficitSyncs1.Size >= 1)
							{
								ShowDeficitDialog(manager.DeficitSyncs1, manager.Deficit1Message);
							}
							if (manager.DeficitSyncs2.Size >= 1)
							{
								ShowDeficitDialog(manager.DeficitSyncs2, manager.Deficit2Message);
							}

							MessageDialog dialog = new MessageDialog(null, successTitle, successMessage, MessageBoxButtons.OK);
							dialog.ShowDialog(this);
						}
					}
					
					// 処理終了
					if (close)
					{
						// Close reports CloseReason.UserClosing, which MainWindow_FormClosing
						// would cancel, so the handler must be removed first.
						this.FormClosing -= MainWindow_FormClosing;
						Close();
					}
					else
					{
						// 再開
						if (phase == SyncPhase.Load)
						{
							// A cancelled CancellationTokenSource cannot be reset, so each restart
							// needs a new one before the phase captures its token.
							cts = new CancellationTokenSource();
							DoLoadPhaseAsync();
						}
						else if (phase == SyncPhase.View)
						{
							cts = new CancellationTokenSource();
							DoViewPhaseAsync();
						}
						else if (phase == SyncPhase.Save)
						{
							ctsw = new CancellationTokenSource();
							DoWritePhaseAsync();
						}
					}
				});
		}

		// バックグラウンドスレッドからプログレスバー変数を更新するとクラッシュすることがあるので
		// UIスレッドから操作する
		void UpdateProgressBarOnUIThread(int max, int progress)
		{
			// The task is queued and not awaited, so the worker goes on without waiting for the
			// repaint. For max 250 and progress 100 the bar shows 100 of 0 to 250 and the label
			// reads 100/250.
			var t = new Task(() =>
				{
					progressBar.Minimum = 0;
					progressBar.Maximum = max;
					progressBar.Value = progress;
					shortMessage.Text = "" + progress + "/" + max;
				});

			t.Start(uits); // UIスレッドで実行
		}

		void UpdateSyncCount()
		{
			if (manager.ReverseDisplay)
			{
				syncCountDataGridView.Rows[0].Cells[1].Value = manager.Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Add);
				syncCountDataGridView.Rows[0].Cells[0].Value = manager.Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Add);
				syncCountDataGridView.Rows[1].Cells[1].Value = manager.Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Update);
				syncCountDataGridView.Rows[1].Cells[0].Value = manager.Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Update);
				syncCountDataGridView.Rows[2].Cells[1].Value = manager.Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Delete);
				syncCountDataGridView.Rows[2].Cells[0].Value = manager.Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Delete);
			}
			else
			{
				syncCountDataGridView.Rows[0].Cells[0].Value = manager.Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Add);
				syncCountDataGridView.Rows[0].Cells[1].Value = manager.Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Add);
				syncCountDataGridView.Rows[1].Cells[0].Value = manager.Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Update);
				syncCountDataGridView.Rows[1].Cells[1].Value = manager.Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Update);
				syncCountDataGridView.Rows[2].Cells[0].Value = manager.Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Delete);
				syncCountDataGridView.Rows[2].Cells[1].Value = manager.Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Delete);
			}
		}

		void UpdateDetailPages()
		{
			if (manager.ReverseDisplay)
			{
				syncDetailPageAdd.ParentSyncs = manager.GetDisplaySyncList(SyncNode.Parent, DisplaySyncOperation.Add);
				syncDetailPageAdd.ChildSyncs = manager.GetDisplaySyncList(SyncNode.Child, DisplaySyncOperation.Add);
				syncDetailPageUpdate.ParentSyncs = manager.GetDisplaySyncList(SyncNode.Parent, DisplaySyncOperation.Update);
				syncDetailPageUpdate.ChildSyncs = manager.GetDisplaySyncList(SyncNode.Child, DisplaySyncOperation.Update);
				syncDetailPageDelete.ParentSyncs = manager.GetDisplaySyncList(SyncNode.Parent, DisplaySyncOperation.Delete);
				syncDetailPageDelete.ChildSyncs = manager.GetDisplaySyncList(SyncNode.Child, DisplaySyncOperation.Delete);
			}
			else
			{
				syncDetailPageAdd.ChildSyncs = manager.GetDisplaySyncList(SyncNode.Parent, DisplaySyncOperation.Add);
				syncDetailPageAdd.ParentSyncs = manager.GetDisplaySyncList(SyncNode.Child, DisplaySyncOperation.Add);
				syncDetailPageUpdate.ChildSyncs = manager.GetDisplaySyncList(SyncNode.Parent, DisplaySyncOperation.Update);
				syncDetailPageUpdate.ParentSyncs = manager.GetDisplaySyncList(SyncNode.Child, DisplaySyncOperation.Update);
				syncDetailPageDelete.ChildSyncs = manager.GetDisplaySyncList(SyncNode.Parent, DisplaySyncOperation.Delete);
				syncDetailPageDelete.ParentSyncs = manager.GetDisplaySyncList(SyncNode.Child, DisplaySyncOperation.Delete);
			}
		}

		private void syncCountDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Header cells have a negative index and keep default painting; data cells are painted
			// without the focus rectangle.
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
			{
				DataGridViewPaintParts parts = e.PaintParts & ~DataGridViewPaintParts.Focus;
				e.Paint(e.ClipBounds, parts);
				e.Handled = true;
			}
		}

		private void MainWindow_Shown(object sender, EventArgs e)
		{
			// Clears the cell the grid selects by default, so no count appears highlighted.
			syncCountDataGridView.CurrentCell = null;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			cancelButton.Enabled = false;
			syncButton.Enabled = false;
			progressBar.Style = ProgressBarStyle.Marquee;

			// After the sync button, cts is already cancelled and only ctsw can stop the write
			// phase.
			if (syncButtonPressed)
			{
				ctsw.Cancel();
			}
			else
			{
				cts.Cancel();
			}
		}

		private void syncButton_Click(object sender, EventArgs e)
		{
			syncButton.Enabled = false;
			progressBar.Style = ProgressBarStyle.Continuous;
			syncButtonPressed = true;
			// Cancelling cts is the signal that ends the review loop and leads to the write phase.
			cts.Cancel();
		}

		private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Refuses every close that comes from the user, so the form closes only on paths that
			// first remove this handler.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
			}
		}

		void ShowDeficitDialog(SyncList syncs, string message)
		{
			DeficitDialog dialog = new DeficitDialog(syncs, message);
			// Modal, so when two deficit lists exist they appear one after the other.
			dialog.ShowDialog(this);
		}

		private void MainWindow_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Runs on every close, including the card-limit exit.
			manager.Closed();
		}

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both buttons start disabled and are enabled by the phases; columns are added as child
		/// then parent, so child is index 0.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this.syncListGroupBox = new System.Windows.Forms.GroupBox();
			this.syncCountDataGridView = new System.Windows.Forms.DataGridView();
			this.child = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.parent = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.syncDetailGroupBox = new System.Windows.Forms.GroupBox();
			this.detailTabControl = new System.Windows.Forms.TabControl();
			this.addPage = new System.Windows.Forms.TabPage();
			this.syncDetailPageAdd = new WifiSync.syncDetailPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.syncDetailPageUpdate = new WifiSync.syncDetailPage();
			this.deletePage = new System.Windows.Forms.TabPage();
			this.syncDetailPageDelete = new WifiSync.syncDetailPage();
			this.syncButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.shortMessage = new System.Windows.Forms.Label();
			this.syncListGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.syncCountDataGridView)).BeginInit();
			this.syncDetailGroupBox.SuspendLayout();
			this.detailTabControl.SuspendLayout();
			this.addPage.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.deletePage.SuspendLayout();
			this.SuspendLayout();
			// 
			// syncListGroupBox
			// 
			this.syncListGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.syncListGroupBox.Controls.Add(this.syncCountDataGridView);
			this.syncListGroupBox.Location = new System.Drawing.Point(12, 21);
			this.syncListGroupBox.Name = "syncListGroupBox";
			this.syncListGroupBox.Padding = new System.Windows.Forms.Padding(6);
			this.syncListGroupBox.Size = new System.Drawing.Size(512, 198);
			this.syncListGroupBox.TabIndex = 0;
			this.syncListGroupBox.TabStop = false;
			this.syncListGroupBox.Text = "情報";
			// 
			// syncCountDataGridView
			// 
			this.syncCountDataGridView.AllowUserToAddRows = false;
			this.syncCountDataGridView.AllowUserToDeleteRows = false;
			this.syncCountDataGridView.AllowUserToResizeColumns = false;
			this.syncCountDataGridView.AllowUserToResizeRows = false;
			this.syncCountDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.syncCountDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.syncCountDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.syncCountDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.AliceBlue;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.syncCountDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.syncCountDataGridView.ColumnHeadersHeight = 40;
			this.syncCountDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.syncCountDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.child,
			this.parent});
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.syncCountDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
			this.syncCountDataGridView.EnableHeadersVisualStyles = false;
			this.syncCountDataGridView.Location = new System.Drawing.Point(12, 24);
			this.syncCountDataGridView.Margin = new System.Windows.Forms.Padding(6);
			this.syncCountDataGridView.MultiSelect = false;
			this.syncCountDataGridView.Name = "syncCountDataGridView";
			this.syncCountDataGridView.ReadOnly = true;
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.Transparent;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.syncCountDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.syncCountDataGridView.RowHeadersWidth = 97;
			this.syncCountDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.syncCountDataGridView.RowTemplate.Height = 40;
			this.syncCountDataGridView.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.syncCountDataGridView.Size = new System.Drawing.Size(488, 162);
			this.syncCountDataGridView.TabIndex = 0;
			this.syncCountDataGridView.TabStop = false;
			this.syncCountDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.syncCountDataGridView_CellPainting);
			// 
			// child
			// 
			this.child.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.child.HeaderText = "やさしく名刺ファイリング Mobile";
			this.child.Name = "child";
			this.child.ReadOnly = true;
			this.child.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.child.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// parent
			// 
			this.parent.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.parent.HeaderText = "やさしく名刺ファイリング PRO";
			this.parent.Name = "parent";
			this.parent.ReadOnly = true;
			this.parent.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.parent.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// syncDetailGroupBox
			// 
			this.syncDetailGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.syncDetailGroupBox.Controls.Add(this.detailTabControl);
			this.syncDetailGroupBox.Location = new System.Drawing.Point(12, 237);
			this.syncDetailGroupBox.Margin = new System.Windows.Forms.Padding(3, 15, 3, 3);
			this.syncDetailGroupBox.Name = "syncDetailGroupBox";
			this.syncDetailGroupBox.Padding = new System.Windows.Forms.Padding(6);
			this.syncDetailGroupBox.Size = new System.Drawing.Size(512, 287);
			this.syncDetailGroupBox.TabIndex = 1;
			this.syncDetailGroupBox.TabStop = false;
			this.syncDetailGroupBox.Text = "詳細";
			// 
			// detailTabControl
			// 
			this.detailTabControl.Controls.Add(this.addPage);
			this.detailTabControl.Controls.Add(this.tabPage2);
			this.detailTabControl.Controls.Add(this.deletePage);
			this.detailTabControl.Location = new System.Drawing.Point(12, 21);
			this.detailTabControl.Name = "detailTabControl";
			this.detailTabControl.SelectedIndex = 0;
			this.detailTabControl.Size = new System.Drawing.Size(491, 257);
			this.detailTabControl.TabIndex = 0;
			// 
			// addPage
			// 
			this.addPage.BackColor = System.Drawing.SystemColors.Window;
			this.addPage.Controls.Add(this.syncDetailPageAdd);
			this.addPage.Location = new System.Drawing.Point(4, 22);
			this.addPage.Name = "addPage";
			this.addPage.Padding = new System.Windows.Forms.Padding(3);
			this.addPage.Size = new System.Drawing.Size(483, 231);
			this.addPage.TabIndex = 0;
			this.addPage.Text = "追加";
			// 
			// syncDetailPageAdd
			// 
			this.syncDetailPageAdd.Location = new System.Drawing.Point(7, 7);
			this.syncDetailPageAdd.Name = "syncDetailPageAdd";
			this.syncDetailPageAdd.Size = new System.Drawing.Size(470, 218);
			this.syncDetailPageAdd.TabIndex = 0;
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.SystemColors.Window;
			this.tabPage2.Controls.Add(this.syncDetailPageUpdate);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(483, 231);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "更新";
			// 
			// syncDetailPageUpdate
			// 
			this.syncDetailPageUpdate.Location = new System.Drawing.Point(7, 7);
			this.syncDetailPageUpdate.Name = "syncDetailPageUpdate";
			this.syncDetailPageUpdate.Size = new System.Drawing.Size(470, 218);
			this.syncDetailPageUpdate.TabIndex = 0;
			// 
			// deletePage
			// 
			this.deletePage.BackColor = System.Drawing.SystemColors.Window;
			this.deletePage.Controls.Add(this.syncDetailPageDelete);
			this.deletePage.Location = new System.Drawing.Point(4, 22);
			this.deletePage.Name = "deletePage";
			this.deletePage.Padding = new System.Windows.Forms.Padding(3);
			this.deletePage.Size = new System.Drawing.Size(483, 231);
			this.deletePage.TabIndex = 2;
			this.deletePage.Text = "削除";
			// 
			// syncDetailPageDelete
			// 
			this.syncDetailPageDelete.Location = new System.Drawing.Point(7, 7);
			this.syncDetailPageDelete.Name = "syncDetailPageDelete";
			this.syncDetailPageDelete.Size = new System.Drawing.Size(470, 218);
			this.syncDetailPageDelete.TabIndex = 0;
			// 
			// syncButton
			// 
			this.syncButton.Enabled = false;
			this.syncButton.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.syncButton.Location = new System.Drawing.Point(318, 606);
			this.syncButton.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.syncButton.Name = "syncButton";
			this.syncButton.Size = new System.Drawing.Size(100, 30);
			this.syncButton.TabIndex = 2;
			this.syncButton.Text = "同期";
			this.syncButton.UseVisualStyleBackColor = true;
			this.syncButton.Click += new System.EventHandler(this.syncButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Enabled = false;
			this.cancelButton.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.cancelButton.Location = new System.Drawing.Point(424, 606);
			this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 30);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(12, 562);
			this.progressBar.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(511, 31);
			this.progressBar.TabIndex = 4;
			// 
			// shortMessage
			// 
			this.shortMessage.Location = new System.Drawing.Point(12, 537);
			this.shortMessage.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
			this.shortMessage.Name = "shortMessage";
			this.shortMessage.Size = new System.Drawing.Size(512, 56);
			this.shortMessage.TabIndex = 5;
			this.shortMessage.Text = " 短いメッセージ";
			this.shortMessage.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// MainWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(536, 648);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.syncButton);
			this.Controls.Add(this.syncDetailGroupBox);
			this.Controls.Add(this.syncListGroupBox);
			this.Controls.Add(this.shortMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainWindow";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WiFi 同期";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWindow_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainWindow_FormClosed);
			this.Load += new System.EventHandler(this.MainWindow_Load);
			this.Shown += new System.EventHandler(this.MainWindow_Shown);
			this.syncListGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.syncCountDataGridView)).EndInit();
			this.syncDetailGroupBox.ResumeLayout(false);
			this.detailTabControl.ResumeLayout(false);
			this.addPage.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.deletePage.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox syncListGroupBox;
		private System.Windows.Forms.DataGridView syncCountDataGridView;
		private System.Windows.Forms.GroupBox syncDetailGroupBox;
		private System.Windows.Forms.TabControl detailTabControl;
		private System.Windows.Forms.TabPage deletePage;
		private System.Windows.Forms.Button syncButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.TabPage addPage;
		private System.Windows.Forms.TabPage tabPage2;
		private syncDetailPage syncDetailPageAdd;
		private System.Windows.Forms.Label shortMessage;
		private syncDetailPage syncDetailPageUpdate;
		private syncDetailPage syncDetailPageDelete;
		/// <summary>
		/// The designer header texts here are overwritten by InitSyncInfo during Load.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn child;
		private System.Windows.Forms.DataGridViewTextBoxColumn parent;
	}
}
