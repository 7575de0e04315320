/*
 * Runs one synchronization between the local card database (the parent side) and a mobile device
 * (the child side), reached through a USBSyncClient or a WifiSyncClient chosen in the constructor.
 * A run goes through Start, Load, DoDatabaseCheckPhase, DoLoadPhase, DoWritePhase and then Finish.
 * Each phase relies on fields the earlier ones set: needResetDbId, ConfirmType and platform from
 * the check, then the two sync lists, priority and Counts from loading. Progress is reported
 * through CheckPause, which also aborts with PausedException once the mobile side pauses. The
 * remaining members build the Japanese texts the caller shows for confirmations, results and
 * errors.
 */
using System;
using System.Text;

using WifiSync.Error;
using WifiSync.Data;
using System.Diagnostics;
using WifiSync.USB;
using WifiSync.Log;

namespace WifiSync
{
	// -----------------------------------------------------------------------
	// WiFi同期処理
	// -----------------------------------------------------------------------

	public class WifiSyncManager : ISyncManager, IDisposable
	{
		/// <summary>
		/// Upper limit on the combined card count computed in DoLoadPhase. Exceeding it raises
		/// CardNumberOverException, but only after the Revive and Orphan fixes have already been
		/// sent to the mobile.
		/// </summary>
		private static readonly int Max = 5000;
        /// <summary>
        /// GetErrorMessage shows this for a network failure in the save phase, in place of the
        /// connection checklist used in the other phases.
        /// </summary>
        private static readonly string NETWORK_ERROR_MESSAGE = "WiFi同期中に接続が切断されました。データベースを編集せずに再度同期してください。次回同期時に編集/削除したレコードがもとに戻ることがあります。";

		private CardDatabase db;
		private ISyncClient client;
		private ImageDatabase imgdb;
		/// <summary>
		/// Per-record sync states for the local database and the mobile. DoLoadPhase fills both,
		/// and until then they are null. The write phase looks up entries in each list by the
		/// ContactID of an entry from the other list.
		/// </summary>
		private WifiSync.Data.SyncList parentSyncs;
		private WifiSync.Data.SyncList childSyncs;
		private LogWriter pingLogWriter;

		private WifiSync.Data.Priority priority;

		/// <summary>
		/// DoDatabaseCheckPhase sets this when the database IDs of the two sides disagree or are
		/// both empty. DoLoadPhase then gives both sides a new GUID.
		/// </summary>
		private bool needResetDbId;

		/// <summary>
		/// Read from the mobile database in the check phase and used to build the image converter
		/// in DoWritePhase.
		/// </summary>
		private MobilePlatform platform;

		public SyncList DeficitSyncs1 { get; private set; }
		public string Deficit1Message
		{
			get
			{
				return "";
			}
		}

		/// <summary>
		/// Records whose front or back image failed to load. Such a record is still posted, with
		/// null for the failed side.
		/// </summary>
		public SyncList DeficitSyncs2 { get; private set; }
		public string Deficit2Message
		{
			get
			{
				return "以下のレコードは、画像の読み込みに失敗したため、\nレコード情報のみを同期しました";
			}
		}

		/// <summary>
		/// Operation totals from DoLoadPhase. Their Sum is the progress maximum in DoWritePhase.
		/// </summary>
		public SyncOperationCounts Counts { get; private set; }

		public ConfirmType ConfirmType { get; private set; }

        /// <summary>
        /// Assigns each Sync its SyncOperation and derives the counts and display lists from the
        /// two sync lists.
        /// </summary>
        private SyncOperationUtil syncOperationUtil = new SyncOperationUtil();

		private bool usb;

        /// <summary>
        /// param goes to whichever client is built. The ping task runs only over WiFi and only when
        /// ping logging is enabled; otherwise an EmptyPingTask is assigned, so pingTask is never
        /// null after construction and Finish can call it unconditionally.
        /// </summary>
        public WifiSyncManager(string databasePath, string password, bool usb, string param)
		{
			db = new CardDatabase(databasePath, password);
			imgdb = new ImageDatabase(databasePath);
            QueryLogUtils.Init(databasePath);

            if (usb)
            {
                client = new WifiSync.USB.USBSyncClient(param);
            }
            else
            {
                client = new WifiSyncClient(param, databasePath);
            }

			needResetDbId = false;

			ConfirmType = ConfirmType.No;

			DeficitSyncs1 = new SyncList();
			DeficitSyncs2 = new SyncList();

			this.usb = usb;

			pingLogWriter = new LogWriter(databasePath, "ping.txt");
			if (pingLogWriter.Enabled && !usb)
			{
				pingTask = new PingTask(pingLogWriter, param);
			}
			else
			{
				pingTask = new EmptyPingTask();
			}
		}

		public string WindowTitle
		{
			get
			{
				if (usb)
				{
					return "USB同期(インポートデータ生成)";
				}
				else
				{
					return "WiFi 同期";
				}
			}
		}

		/// <summary>
		/// Returns a fixed label for SyncNode.Parent and a second label for every other node.
		/// </summary>
		public string GetNodeName(SyncNode node)
		{
			if (node == SyncNode.Parent)
			{
				return "やさしく名刺ファイリング PRO";
			}
			else
			{
				return "やさしく名刺ファイリング Mobile";
			}		
		}

		public bool ReverseDisplay
		{
			get
			{
				return false;
			}
		}

		public void FixParentSyncs()
		{
			db.FixParentSyncs();
		}

		// -------------------------------------------------------------------
		// クライアント初期化
		// -------------------------------------------------------------------

		/// <summary>スレッド起動</summary>
		public void Start()
		{
			client.Start();
		}

		// -------------------------------------------------------------------
		// ロードフェーズ
		// -------------------------------------------------------------------

		private IPingTask pingTask;
		/// <summary>
		/// Only starts the ping task; the sync lists are read later, in DoLoadPhase.
		/// </summary>
		public void Load()
		{
			if (pingTask != null)
			{
				pingTask.Start();
			}
		}

		// -------------------------------------------------------------------
		// DB繋げるかのチェック
		// -------------------------------------------------------------------

		/// <summary>チェックフェーズ</summary>
		public void DoDatabaseCheckPhase()
		{
			MobileDatabase mobileDb = client.GetDatabase();
			string parentSyncAccount = db.GetSynchronizeAccount(CardDatabase.ServerWifi);

			// When both the mobile ID and the stored WiFi account are empty strings, a new ID is
			// issued without a confirmation, because ConfirmType stays No. Equal non-empty IDs
			// leave needResetDbId false.
			if (mobileDb.Id == "" && parentSyncAccount == "")
			{
				needResetDbId = true;
			}
			else if (mobileDb.Id != parentSyncAccount)
			{
				// Mismatches are checked in this order. Over USB, any mobile ID requires a new
				// export file. A mobile ID with no local account gives ChangePC. Every other case
				// gives ChangeMobile, including an empty mobile ID facing a stored local account.
				if (usb && mobileDb.Id.Length >= 1)
				{
					// USB同期
					// モバイルは他の同期を行っていた
					needResetDbId = true;
					ConfirmType = ConfirmType.NewExportFileRequired;
				}
                else if (mobileDb.Id.Length >= 1 && parentSyncAccount == "")
				{
					// WiFi
					// PROは復元後が直後のため、相手が同期しているかをモバイルに確認し
					// 初めてだけ警告を出す
					needResetDbId = true;
					ConfirmType = ConfirmType.ChangePC;
				}
				else
				{
					// WiFi
					// もとは同期中
					// 違うモバイルと同期中
					needResetDbId = true;
					ConfirmType = ConfirmType.ChangeMobile;
				}
			}

			platform = mobileDb.Platform;
		}

		// -------------------------------------------------------------------
		// DB読み出しフェーズ
		// -------------------------------------------------------------------
		public bool LoadPhaseProgress { get { return false; } }

		public bool Restartable { get { return false; } }

		/// <summary>サーバから同期情報を付属させた名刺を取得する</summary>
		public void DoLoadPhase(SyncProgress.Progress progress)
		{
			// A new GUID becomes the shared database ID on both sides before any list is read. The
			// loop then polls once a second until the mobile stops reporting Processing, with no
			// time limit.
			if (needResetDbId)
			{
				string id = Guid.NewGuid().ToString();
				client.SetDatabaseID(id);
				db.SetSynchronizeAccount(CardDatabase.ServerWifi, id);

				MobileDatabase mobileDb;

				do
				{
					System.Threading.Thread.Sleep(1000);
					mobileDb = client.GetDatabase();
				}
				while (mobileDb.Processing);
			}

			// These CheckPause calls pass 0 for max and step because no totals are known yet. They
			// still throw if the mobile has paused.
			CheckPause(progress, 0, 0);
			childSyncs = client.GetSyncList();

			CheckPause(progress, 0, 0);
			parentSyncs = db.SyncList;

			priority = db.GetPriority(CardDatabase.ServerWifi);
			// Gives every record in both lists its SyncOperation, using the stored priority for
			// the WiFi server. All later loops, counts and display lists read those operations.
			syncOperationUtil.SetSyncOperations(priority, parentSyncs, childSyncs);

			Counts = syncOperationUtil.GetOperationCounts(parentSyncs, childSyncs);
			// cards is the total compared against Max at the end of this phase.
			int cards = syncOperationUtil.GetCardsCount(parentSyncs, childSyncs);

			// 復活
			foreach (Sync parent in parentSyncs)
			{
				if (parent.SyncOperation == SyncOperation.Revive)
				{
					Card card = db.GetCard(parent.Id);
					client.PostCard(card, null, null);
					ODS.OutputDebugString("修復 " + card.Sync.ContactID);
					CheckPause(progress, 0, 0);
				}
			}

			foreach (Sync child in childSyncs)
			{
				if (child.SyncOperation == SyncOperation.Orphan)
				{
					// 別のモバイルと同期しているPROを横取りしたが
					// データベースIDを格納していないケースの場合
					client.DeleteCard(child.ContactID);
					CheckPause(progress, 0, 0);
				}
			}

			PrintSyncs();

			// The limit is checked only after the Revive and Orphan changes above have already
			// reached the mobile.
			if (cards > Max)
			{
				throw new CardNumberOverException(Max, parentSyncs.Size, Counts.Trash,  Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Add), Counts.UpdateTrash);
			}
		}

        public void DoWritePhase(SyncProgress.Progress progress)
		{
			// Progress runs from 0 to Counts.Sum(), and every record handled in the loops below
			// adds one step.
			int max = Counts.Sum();
			int step = 0;

			WifiSyncImageConverter converter = new WifiSyncImageConverter(platform);

			Stopwatch writePhaseStopwatch = new Stopwatch();
			writePhaseStopwatch.Start();
			// There are five passes, in this order: deletions on the mobile and moves to the local
			// trash, overwrites of the mobile, local updates from the mobile, additions to the
			// mobile, and additions to the local database.
			foreach (Sync child in childSyncs)
			{
				// モバイルから削除or移動
				if (child.SyncOperation == SyncOperation.ChildRemoval)
				{
					client.DeleteCard(child.ContactID);
					step++;
					CheckPause(progress, max, step);
				}
				else if (child.SyncOperation == SyncOperation.TrashMove)
				{
					// The child's ContactID selects the local record whose Id is moved to the
					// trash.
					Sync parent = parentSyncs[child.ContactID];
					// PROのゴミ箱に移動
					db.TrashCard(parent.Id);
					// モバイルから削除
					client.DeleteCard(child.ContactID);
					step++;
					CheckPause(progress, max, step);
				}
			}

			// モバイル上書き
			foreach (Sync parent in parentSyncs)
			{
				// Occur entries in parentSyncs are posted here, and Occur entries in childSyncs
				// are pulled in the next pass.
				if (parent.SyncOperation == SyncOperation.ParentChange || parent.SyncOperation == SyncOperation.Occur)
				{
					var child = childSyncs[parent.ContactID];
					Card card = db.GetCard(parent.Id);
					byte[] outImage = null;
					byte[] inImage = null;
					bool DeficitSyncs2Flag = false;
					try
					{
						// GetImageForUpdate returns null for a side that has not changed, so only
						// changed images are sent. A load failure on either side still posts the
						// card: it sends null for that side and adds the record to DeficitSyncs2.
						outImage = GetImageForUpdate(card, child, true, converter);
					}
					catch (ImageLoadException)
					{
						DeficitSyncs2Flag = true;
					}
					try
					{
						inImage = GetImageForUpdate(card, child, false, converter);
					}
					catch (ImageLoadException)
					{
						DeficitSyncs2Flag = true;
					}
					if (DeficitSyncs2Flag)
					{
						DeficitSyncs2.Add(parent);
					}

					client.PostCard(card, outImage, inImage);

					step++;
					CheckPause(progress, max, step);
				}
			}

			// 逃がす
			foreach (Sync child in childSyncs)
			{
				if (child.SyncOperation == SyncOperation.ChildChange || child.SyncOperation == SyncOperation.Occur)
				{
					// The mobile's copy replaces the local card. The local Sync Id, RcgData and
					// the front and back image data are copied into it first, so the update keeps
					// them.
					var parent = parentSyncs[child.ContactID];
					Card card = db.GetCard(parent.Id);
					var cardimages = client.GetCard(child.ContactID, child.FrontModifiedFlag, child.BackModifiedFlag);
					cardimages.Card.Sync.Id = card.Sync.Id;
					// 元の同期情報は捨てるので元からあったのをコピーしておく
					cardimages.Card.RcgData = card.RcgData;
					cardimages.Card.Front.Data = card.Front.Data;
					cardimages.Card.Back.Data = card.Back.Data;
					if (card.ImageCompress)
					{
						cardimages.Card.Main.Check = true;
						// 画像は圧縮されてきているので、返し直す時に、ちゃんとチェックするように
						cardimages.Card.ImageCompress = true;
					}
					// A new Etag and cleared modified flags mark the record as in sync. ResetSync
					// later sends this same Sync back to the mobile.
					cardimages.Card.Sync.Etag = Guid.NewGuid().ToString();
					cardimages.Card.Sync.Deleted = false;
					cardimages.Card.Sync.ModifiedFlag = false;
					cardimages.Card.Sync.FrontModifiedFlag = false;
					cardimages.Card.Sync.BackModifiedFlag = false;
					// いったん全て消してから、
					// 本当にもらったかどうかをチェックしながら保存していく
					if (child.FrontModifiedFlag)
					{
						// The old image is removed whenever the mobile flagged that side as
						// modified. A new one is stored only if the mobile sent bytes; otherwise
						// the side ends with an empty image ID.
						imgdb.DeleteImage(cardimages.Card, true);
						// nullにするとDBへのTouch時にエラーじゃった
						cardimages.Card.Sync.FrontImageId = "";
						if (cardimages.Front != null)
						{
							imgdb.CreateImage(cardimages.Card, true, cardimages.Front);
							cardimages.Card.Sync.FrontImageId = System.Guid.NewGuid().ToString();
							Console.WriteLine("表画像 更新");
						}
						else
						{
							Console.WriteLine("表画像 削除");
						}
					}
					if (child.BackModifiedFlag)
					{
						imgdb.DeleteImage(cardimages.Card, false);
						cardimages.Card.Sync.BackImageId = "";
						if (cardimages.Back != null)
						{
							imgdb.CreateImage(cardimages.Card, false, cardimages.Back);
							cardimages.Card.Sync.BackImageId = System.Guid.NewGuid().ToString();
							Console.WriteLine("裏画像 更新");
						}
						else
						{
							Console.WriteLine("裏画像 削除");
						}
					}

					// If UpdateCard throws, ResetSync is never reached, so the mobile record keeps
					// its modified flags.
					db.UpdateCard(cardimages.Card);
					client.ResetSync(cardimages.Card.Sync);

					step++;
					CheckPause(progress, max, step);
				}
			}

			// クライアント追加
			foreach (Sync parent in parentSyncs)
			{
				if (parent.SyncOperation == SyncOperation.Add)
				{
					// The two stopwatches separate total time from the time before PostCard, and
					// they only feed console output.
					Stopwatch phoneStopwatch = new Stopwatch();
					phoneStopwatch.Start();

					Stopwatch excludingCommunicationStopwatch = new Stopwatch();
					excludingCommunicationStopwatch.Start();

					Card card = db.GetCard(parent.Id);
					byte[] outImage = null;
					byte[] inImage = null;
					bool DeficitSyncs2Flag = false;
					try
					{
						// A new card sends both images in full. The update pass, by contrast,
						// skips sides that have not changed.
						outImage = imgdb.GetImage(card, true, converter);
					}
					catch (ImageLoadException)
					{
						DeficitSyncs2Flag = true;
					}
					try
					{
						inImage = imgdb.GetImage(card, false, converter);
					}
					catch (ImageLoadException)
					{
						DeficitSyncs2Flag = true;
					}
					if (DeficitSyncs2Flag)
					{
						DeficitSyncs2.Add(parent);
					}

					excludingCommunicationStopwatch.Stop();

					client.PostCard(card, outImage, inImage);

					step++;
					CheckPause(progress, max, step);

					phoneStopwatch.Stop();
					Console.WriteLine("モバイルへの追加にかかった時間 = " + phoneStopwatch.ElapsedMilliseconds);
					Console.WriteLine("内、通信を除く = " + excludingCommunicationStopwatch.ElapsedMilliseconds);
				}
			}

			// PROに同期情報付きで追加
			foreach (Sync child in childSyncs)
			{
				if (child.SyncOperation == SyncOperation.Add)
				{
					Stopwatch totalPCStopwatch = new Stopwatch();
					totalPCStopwatch.Start();

					Stopwatch getCardStopwatch = new Stopwatch();
					getCardStopwatch.Start();
					// Both images are requested for a new card. A side with no bytes gets no
					// stored image and no new image ID.
					var cardimages = client.GetCard(child.ContactID, true, true);
					getCardStopwatch.Stop();
					Stopwatch addCardStopwatch = new Stopwatch();
					addCardStopwatch.Start();
					cardimages.Card.Sync.Etag = Guid.NewGuid().ToString(); // newguid().tostringは英数字のみエスケープ無しで返ってくる
					cardimages.Card.Sync.ModifiedFlag = false;
					cardimages.Card.Sync.FrontModifiedFlag = false;
					cardimages.Card.Sync.BackModifiedFlag = false;
					if (cardimages.Front != null)
					{
						imgdb.CreateImage(cardimages.Card, true, cardimages.Front);
						cardimages.Card.Sync.FrontImageId = System.Guid.NewGuid().ToString();
					}
					if (cardimages.Back != null)
					{
						imgdb.CreateImage(cardimages.Card, false, cardimages.Back);
						cardimages.Card.Sync.BackImageId = System.Guid.NewGuid().ToString();
					}
					// As in the update pass, the local add comes before ResetSync, so a failure
					// here leaves the mobile record unmarked.
					db.AddCard(cardimages.Card);
					addCardStopwatch.Stop();
					Stopwatch resetSyncStopwatch = new Stopwatch();
					resetSyncStopwatch.Start();
					client.ResetSync(cardimages.Card.Sync);
					resetSyncStopwatch.Stop();
					step++;
					CheckPause(progress, max, step);
					totalPCStopwatch.Stop();
					Console.WriteLine("PCへの追加にかかった時間 = " + totalPCStopwatch.ElapsedMilliseconds);
					Console.WriteLine("内、取得時間 = " + getCardStopwatch.ElapsedMilliseconds);
					Console.WriteLine("内、書き込み時間 = " + addCardStopwatch.ElapsedMilliseconds);
					Console.WriteLine("内、同期情報リセット時間 = " + resetSyncStopwatch.ElapsedMilliseconds);
				}
			}

			writePhaseStopwatch.Stop();
			Console.WriteLine("書き込みフェーズ時間 = " + writePhaseStopwatch.ElapsedMilliseconds);
		}

		/// <summary>
		/// Writes counts, then the names of the records under each operation, to the console. The
		/// trash-move list shows local names looked up by ContactID.
		/// </summary>
		private void PrintSyncs()
		{
			Console.WriteLine("両方のレコード更新時 = " + priority);

			Console.WriteLine("==== 情報 ====");
			Console.WriteLine("　　　" +
				"やさしく名刺ファイリング Mobile" +
				" | " +
				"やさしく名刺ファイリング PRO");
			Console.WriteLine("追加　　　　　　" +
				string.Format("{0,14}", Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Add)) +
				"　　　　　　　　　　" +
				string.Format("{0,14}", Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Add))
				);
			Console.WriteLine("更新　　　　　　" +
				string.Format("{0,14}", Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Update)) +
				"　　　　　　　　　　" +
				string.Format("{0,14}", Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Update))
				);
			Console.WriteLine("削除　　　　　　" +
				string.Format("{0,14}", Counts.GetCount(SyncNode.Child, DisplaySyncOperation.Delete)) +
				"　　　　　　　　　　" +
				string.Format("{0,14}", Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Delete))
				);

			Console.WriteLine("==== 詳細 ====");

			Console.WriteLine("<Mobileに追加するレコード>");
			foreach (Sync parent in parentSyncs)
			{
				if (parent.SyncOperation == SyncOperation.Add
					|| parent.SyncOperation == SyncOperation.Occur)
				{
					PrintRecord(parent.DisplayName, parent.DisplayCompany);
				}
			}

			Console.WriteLine("<Mobileを更新するレコード>");
			foreach (Sync parent in parentSyncs)
			{
				if (parent.SyncOperation == SyncOperation.ParentChange)
				{
					PrintRecord(parent.DisplayName, parent.DisplayCompany);
				}
			}

			Console.WriteLine("<Mobileで削除するレコード>");
			foreach (Sync child in childSyncs)
			{
				if (child.SyncOperation == SyncOperation.ChildRemoval)
				{
					PrintRecord(child.DisplayName, child.DisplayCompany);
				}
			}

			Console.WriteLine("<PROに追加するレコード>");
			foreach (Sync child in childSyncs)
			{
				if (child.SyncOperation == SyncOperation.Add
					| child.SyncOperation == SyncOperation.Occur)
				{
					PrintRecord(child.DisplayName, child.DisplayCompany);
				}
			}

			Console.WriteLine("<PROを更新するレコード>");
			foreach (Sync child in childSyncs)
			{
				if (child.SyncOperation == SyncOperation.ChildChange)
				{
					PrintRecord(child.DisplayName, child.DisplayCompany);
				}
			}

			Console.WriteLine("<PROをゴミ箱に移動するレコード>");
			foreach (Sync child in childSyncs)
			{
				if (child.SyncOperation == SyncOperation.TrashMove)
				{
					var parent = parentSyncs[child.ContactID];
					PrintRecord(parent.DisplayName, parent.DisplayCompany);
				}
			}
		}

		/// <summary>
		/// side true means the front. Equal image IDs return null. If the IDs differ, the mobile ID
		/// is non-empty and the local ID is empty, the method returns the UTF-8 bytes of the marker
		/// DELETE. Any other difference loads the local image through the converter, and
		/// ImageLoadException propagates. For example, mobile "a" with local "" gives DELETE, while
		/// mobile "" with local "b" loads image "b".
		/// </summary>
		private byte[] GetImageForUpdate(Card parent, Sync child, bool side, IImageConverter converter)
		{
			byte[] image = null;
			string childImageId = side ? child.FrontImageId : child.BackImageId;
			string parentImageId = side ? parent.Sync.FrontImageId : parent.Sync.BackImageId;

			if (childImageId == parentImageId)
			{
				if (side)
				{
                    Console.WriteLine("表画像 更新無し");
				}
				else
				{
                    Console.WriteLine("裏画像 更新無し");
				}
			}
			else
			{
				if ((side ? child.FrontImageId.Length : child.BackImageId.Length) >= 1)
				{
					if ((side ? parent.Sync.FrontImageId : parent.Sync.BackImageId) == "")
					{
						image = System.Text.Encoding.UTF8.GetBytes("DELETE");
						if (side)
						{
							Console.WriteLine("表画像 削除");
						}
						else
						{
							Console.WriteLine("裏画像 削除");
						}
					}
				}

				if (image == null)
				{
					image = imgdb.GetImage(parent, side, converter);
					if (side)
					{
						Console.WriteLine("表画像 更新");
					}
					else
					{
						Console.WriteLine("裏画像 更新");
					}
				}
			}

			return image;
		}

		private void PrintRecord(string name, string company)
		{
			Console.WriteLine("{0} {1}", name, company);
		}

		public bool IsPaused()
		{
			return client.IsPaused();
		}

		/// <summary>終了処理</summary>
        public void Finish(bool success, Exception lastError)
		{
			pingTask.Finish();

            // ネットワーク切断・誤動作回避のため例外発生時はFinish呼び出さない
            if (lastError is WifiSyncNetworkException
                || lastError is MobileIsLockedException
                || lastError is OldMobileVersionException
                || lastError is ConnectToOtherServerException)
            {
            }
            else
            {
                try
                {
                    client.Finish(success);
                }
                catch (WifiSync.Error.WifiSyncNetworkException ne)
                {
                    throw ne;
                }
                catch (WifiSync.Error.ConnectToOtherServerException ne)
                {
                    throw ne;
                }
            }

			// 設定ファイルを画面で変更を加える可能性があるので、
			// Disposeは最後
			Dispose();
		}

		/// <summary>
		/// Disposes the card database and the client. pingLogWriter is disposed separately, in
		/// Closed.
		/// </summary>
		public void Dispose()
		{
			db.Dispose();
			client.Dispose();
		}

		/// <summary>
		/// Reports progress first and then throws PausedException if the mobile has paused, so
		/// every pause check also updates the progress callback.
		/// </summary>
		private void CheckPause(SyncProgress.Progress progress, int max, int step)
		{
			progress(max, step);
			if (client.IsPaused())
			{
				throw new PausedException();
			}
		}

		/// <summary>
		/// Reads both sync lists, so it gives meaningful results only after DoLoadPhase.
		/// </summary>
		public SyncList GetDisplaySyncList(SyncNode node, DisplaySyncOperation operation)
		{
            return syncOperationUtil.GetSyncs(parentSyncs, childSyncs, node, operation);
		}

		public void Closed()
		{
			pingLogWriter.Dispose();
		}

		/// <summary>
		/// Chooses the text by ConfirmType. NewExportFileRequired and ChangeMobile have their own
		/// texts, and ChangeMobile gets an extra line over USB. Any other value, ChangePC included,
		/// gets the last message.
		/// </summary>
		public string GetConfirmMessage()
		{
			StringBuilder sb = new StringBuilder();
			if (ConfirmType == WifiSync.Data.ConfirmType.NewExportFileRequired)
			{
				sb.Append("前回同期したデータベースとは異なります。");
				sb.Append("この状態で同期する場合は、スマートフォン側で「別のデータベースと同期」ボタンをタップし");
				sb.Append("「" + USBSyncClient.EXPORT_FILENAME + "」");
				sb.Append("を再作成する必要があります。");
				sb.Append("\n\n");
				sb.Append("また、その操作を行った場合、");
				sb.Append("同期情報が無くなり");
				sb.Append("互いに新規追加する処理になります。");
			}
			else if (ConfirmType == WifiSync.Data.ConfirmType.ChangeMobile)
			{
				sb.Append("前回同期したデータベースとは異なります。");
				sb.Append("この状態で同期を開始すると");
				sb.Append("同期情報が無くなり、");
				sb.Append("互いに新規追加する処理になります。よろしいですか。");

				sb.Append("\n\n");
				sb.AppendLine("以下の処理を行ったやさしく名刺ファイリング Mobile データベースは異なるデータベースとして扱われます。");
				sb.AppendLine("・他のやさしく名刺ファイリング PROデータベースとWiFi同期");
				if (usb)
				{
					sb.AppendLine("・USB同期画面で「別のデータベースと同期」ボタンをタップ");
				}
				sb.AppendLine("・Gmail連絡先と同期");
				sb.AppendLine("・WiFi同期の無効化");
				sb.AppendLine("・名刺データの復元");
				sb.AppendLine("・名刺データの全削除");
			}
			else
			{
				sb.Append("同期対象やさしく名刺ファイリング Mobileデータベースは、他のやさしく名刺ファイリング PROデータベースと同期中です。");
				sb.Append("この状態で同期を開始すると");
				sb.Append("同期情報が無くなり、");
				sb.Append("互いに新規追加する処理になります。よろしいですか。\n");
				sb.Append("※ 復元を行ったやさしく名刺ファイリング PRO データベースは異なるデータベースとして扱われます。");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Over USB both finish messages are identical. Over WiFi, the read-phase message reports
		/// that there was nothing to sync.
		/// </summary>
		public void GetFinishMessageReadPhase(out string title, out string message)
		{
			title = "同期終了";

			if (usb)
			{
				message = "「名刺管理Import.dat」ファイルをデスクトップに作成しました。モバイル側でインポートしてください。" +
					"\n\nインポートしないままの状態でモバイル側レコード編集すると、次回同期時に編集/削除したレコードがもとに戻ることがあります。";
			}
			else
			{
				message = "同期するレコードは存在しません。同期を終了します。";
			}
		}

		public void GetFinishMessageWritePhase(out string title, out string message)
		{
			title = "同期終了";

			if (usb)
			{
				message = "「名刺管理Import.dat」ファイルをデスクトップに作成しました。モバイル側でインポートしてください。" +
					"\n\nインポートしないままの状態でモバイル側レコード編集すると、次回同期時に編集/削除したレコードがもとに戻ることがあります。";
			}
			else
			{
				message = "同期が完了しました。";
			}
		}

		/// <summary>
		/// Types are tested in order, so the first match decides the text. Network errors outside
		/// the save phase get a checklist, and unrecognized errors show their message and stack
		/// trace.
		/// </summary>
		public string GetErrorMessage(SyncPhase phase, Exception lastError)
		{
			var sb = new StringBuilder();

			if (lastError is WifiSyncNetworkException)
			{
				if (phase != SyncPhase.Save)
				{
					sb.AppendLine("やさしく名刺ファイリング Mobileとの通信に失敗しました。以下の点をご確認下さい。");
					sb.AppendLine("・本PCとやさしく名刺ファイリング Mobileが同一ネットワーク内にある。");
					sb.AppendLine("・やさしく名刺ファイリング MobileがWiFi同期画面で待機中の状態になっている。");
					sb.AppendLine("・やさしく名刺ファイリング Mobileに表示されているIPアドレスを正しく入力している。");
                }
                else
                {
                    sb.AppendLine(NETWORK_ERROR_MESSAGE);
                }
			}
			else if (lastError is ConnectToOtherServerException)
			{
                sb.Append("やさしく名刺ファイリング Mobileでは無いソフトウェアと接続しました。");
                sb.Append("IPアドレスが正しく入力されてかつ間にプロキシサーバー等が無いかご確認下さい。");
			}
			else if (lastError is PausedException)
			{
				sb.AppendLine("モバイル側のユーザー操作によって同期が中断されました。");
			}
			else if (lastError is MobileErrorMessageException)
			{
				sb.AppendLine(lastError.Message);
			}
			else if (lastError is MobileIsLockedException)
			{
				sb.AppendLine("他のやさしく名刺ファイリング PROと同期中です。");
			}
			else if (lastError is OldMobileVersionException)
			{
				sb.AppendLine("やさしく名刺ファイリング Mobileのバージョンが古いです。最新バージョンをインストールして下さい。");
			}
			else if (lastError is MobileErrorMessageException)
			{
				sb.AppendLine(lastError.Message);
			}
			else if (lastError is OperationCanceledException)
			{
				sb.AppendLine("同期が中断されました。");
			}
			else if (lastError is WifiSync.USB.Error.InvalidExportFileException)
			{
				sb.AppendLine("「" + USBSyncClient.EXPORT_FILENAME + "」ではありません。" +
					"\n（" + lastError.Message + "）");
			}
			else
			{
				sb.AppendLine("エラー");
				sb.AppendLine(lastError.Message);
				sb.AppendLine(lastError.StackTrace);
			}

			return sb.ToString();
		}
		
	}
}
