/*
 * Runs one contact sync between Gmail contacts (the parent node) and the local card database (the
 * child node), through phases the caller drives in order. Start opens the card and image
 * databases, and DoDatabaseCheckPhase reads the Gmail count, the local sync list and the priority.
 * DoLoadPhase loads the Gmail cards and sets each record's operation, then DoWritePhase applies
 * the operations in a fixed order. A Finished flag on each sync record lets a repeated write phase
 * skip completed work. Image failures are gathered in DeficitSyncs1 and DeficitSyncs2 for display,
 * and locked-contact failures are counted and reported only at the end.
 */
using System;
using System.Net;
using System.IO;
using WifiSync.Data;
using WifiSync.Error;
using WifiSync.Gmail.Analytics;
using static WifiSync.SyncProgress;

namespace WifiSync.Gmail
{
	public class GmailSyncManager: ISyncManager, IDisposable
	{
		/// <summary>
		/// Cap passed to LimitAndSortSyncOperations in DoLoadPhase.
		/// </summary>
		private static readonly int MAX_SYNC_COUNT = 500;
		/// <summary>
		/// DoLoadPhase throws CardNumberOverException when the card count computed from both sync
		/// lists exceeds this.
		/// </summary>
		private static readonly int MAX_CARD_COUNT = 5000;

		private string dbPath;
		private string password;
		private string settingsDir;
		private CardDatabase db = null;
		private ImageDatabase imageDB = null;
		
		/// <summary>
		/// Built from parentCards in LoadParents, so it stays null until DoLoadPhase runs.
		/// </summary>
		private SyncList parentSyncs;
		private SyncList childSyncs;
		
		/// <summary>
		/// Holds the database priority for Google with the parent and child values swapped (see
		/// DoDatabaseCheckPhase).
		/// </summary>
		private Priority priority;
		
		// Gmail連絡先側の同期失敗レコード
		public SyncList DeficitSyncs1 { get; private set; }
		
		public string Deficit1Message
		{
			get
			{
				return "以下のレコードは、同期に失敗しました。レコード情報が破損している可能性がありますので、Gmail連絡先のレコードを確認してください。\n\nやさしく名刺ファイリングにあるレコードの場合は、次回同期時に新たにGmail連絡先へ追加します。Gmail連絡先のレコードは削除してください。";
			}
		}
		
		// パソコン用同期失敗レコード
		public string Deficit2Message
		{
			get
			{
				return "以下のレコードは、画像の読み込みに失敗したため、\nレコード情報のみを同期しました";
			}
		}
		
		public SyncList DeficitSyncs2 { get; private set; }
		
		/// <summary>
		/// Counts child-side updates rejected with GmailException.LOCKED; DoWritePhase throws one
		/// combined LOCKED error after all other work when this is at least 1.
		/// </summary>
		private int lockedCount = 0;

		private Ymgc ymgc = new Ymgc();
		private SyncOperationUtil syncOperationUtil = new GmailSyncOperationUtil();

		private GmailLoadParentsHandler loadParentsHandler = new GmailLoadParentsHandler();
		/// <summary>
		/// Gmail cards keyed by contact ID, filled by LoadParents and looked up by ContactID
		/// throughout DoWritePhase.
		/// </summary>
		private CardList parentCards = new CardList();

		public GmailSyncManager(string dbPath, string password, string settingsDir) {
			this.dbPath = dbPath;
			this.password = password;
			this.settingsDir = settingsDir;

			Counts = new SyncOperationCounts();
			DeficitSyncs1 = new SyncList();
			DeficitSyncs2 = new SyncList();
		}
		
		public void Load() {
		}
		
		public string WindowTitle {
			get {
				return "Gmail連絡先 同期";
			}
		}

		public string GetNodeName(SyncNode node) {
			if (node == SyncNode.Parent) {
				return "Gmail連絡先";
			} else {
				return "やさしく名刺ファイリングPRO";
			}
		}

		public bool ReverseDisplay {
			get {
				return true;
			}
		}

		public void FixParentSyncs() {
		}

		public void Start() {
			// Must run before the check, load and write phases, which all use db and imageDB.
			db = new CardDatabase(dbPath, password);
			imageDB = new ImageDatabase(dbPath);
		}
		
		public void DoDatabaseCheckPhase() {
			// Gmail連絡先の件数を取得
			GmailUtil.TryTriple(
				delegate() {
					// Passes a null progress callback with zero max and step, since no progress
					// bar is shown yet in this phase.
					loadParentsHandler.Count = ymgc.GetContactsCount();
				},
				null,
				0, 0
			);
			
			// パソコン側のデータを取得
			childSyncs = db.SyncList;
			priority = db.GetPriority(CardDatabase.ServerGoogle);
			
			// Swaps PropriorityChild and PropriorityParent before the value reaches
			// SetSyncOperations; any other priority value passes unchanged.
			if (priority == Priority.PropriorityChild) {
				priority = Priority.PropriorityParent;
			} else if (priority == Priority.PropriorityParent) {
				priority = Priority.PropriorityChild;
			}
			
			// Gmail 同期数
			GmailSettings settings = new GmailSettings(settingsDir);
			IAnalyticsHandler analytics = new EmptyAnalyticsHandler();
			analytics.Post(settings.ClientId, childSyncs.Size);
		}
		
		public bool LoadPhaseProgress {
			get {
				return true;
			}
		}
		
		public bool Restartable {
			get {
				return true;
			}
		}

		public void DoLoadPhase(Progress progress) {
			// Must run first, because it fills parentCards and parentSyncs, which the calls below
			// read.
			LoadParents(progress);
			
			// 同期操作を設定
			syncOperationUtil.SetSyncOperations(priority, parentSyncs, childSyncs);
			// 同期数をMAX_SYNC_COUNTまでに制限し、並べ替える
			syncOperationUtil.LimitAndSortSyncOperations(parentSyncs, childSyncs, MAX_SYNC_COUNT);
			// 同期数表示用の件数を取得する
			Counts = syncOperationUtil.GetOperationCounts(parentSyncs, childSyncs);
			
			// 連絡先数を取得
			int cardCount = syncOperationUtil.GetCardsCount(parentSyncs, childSyncs);

			// Local trash-child operations are applied here, in the load phase, before the
			// card-count check. If that check throws, these deletions and unlinks are already
			// saved.
			foreach(Sync sync in childSyncs) {
				if (sync.SyncOperation == SyncOperation.TrashChild) {
					Card card = db.GetCard(sync.Id);
					// A deleted card is removed together with both its front and back images;
					// otherwise only its Gmail link is cleared and the card is kept.
					if (sync.Deleted) {
						db.DeleteCard(sync.Id);
						imageDB.DeleteImage(card, true);
						imageDB.DeleteImage(card, false);
					} else {
						ResetSync(card.Sync);
						db.UpdateCard(card);
					}
				}
			}

			if (cardCount > MAX_CARD_COUNT) {
				throw new CardNumberOverException(MAX_CARD_COUNT, parentSyncs.Size, Counts.Trash, Counts.GetCount(SyncNode.Parent, DisplaySyncOperation.Add), Counts.UpdateTrash);
			}
		}
		
		public void DoWritePhase(Progress progress) {
			// The progress maximum is the operation total from DoLoadPhase. step advances once per
			// processed record, including records skipped as Finished, so a rerun reports the same
			// positions.
			int count = Counts.Sum();
			int step = 0;
			progress(count, step);

			GmailImageConverter imageConverter = new GmailImageConverter();

			// Deletions come first: TrashParent removes the Gmail contact and then the local card
			// or its link, while Trash touches only the local side.
			foreach(Sync child in childSyncs) {
				if (child.SyncOperation == SyncOperation.TrashParent) {
					if (!child.Finished) {
						Card parentCard = parentCards[child.ContactID];
						GmailUtil.TryTriple(
							delegate() {
								ymgc.DeleteContactWithImages(parentCard);
							},
							progress,
							count,
							step
						);

						// The Gmail contact is deleted before the local change, so a failure in
						// the TryTriple call leaves the local card and the unfinished flag
						// unchanged.
						Card card = db.GetCard(child.Id);
						if (child.Deleted) {
							db.DeleteCard(child.Id);
							imageDB.DeleteImage(card);
						} else {
							ResetSync(card.Sync);
							db.UpdateCard(card);
						}
						child.Finished = true;

					}
					step++;
					progress(count, step);
				} else if (child.SyncOperation == SyncOperation.Trash) {
					if (!child.Finished) {
						Card card = db.GetCard(child.Id);
						if (child.Deleted) {
							db.DeleteCard(child.Id);
							imageDB.DeleteImage(card);
						} else {
							ResetSync(card.Sync);
							// Unlike TrashParent, a kept card is also marked Trash after its link
							// is cleared.
							card.Sync.Trash = true;
							db.UpdateCard(card);
						}
					}
					child.Finished = true;
					step++;
					progress(count, step);
				}
			}
			
			// コンタクトのUPDATEのうち、パソコンからの更新を反映させる
			foreach(Sync sync in childSyncs) {
				if (sync.SyncOperation == SyncOperation.Update || sync.SyncOperation ==  SyncOperation.UpdateTrash) {
					if (!sync.Finished) {
						bool imageFailFlag = false;
						Card parentCard = parentCards[sync.ContactID];
						
						Card childCard = db.GetCard(sync.Id);
						byte[] frontData = null;
						bool deleteFront = false;
						byte[] backData = null;
						bool deleteBack = false;
						
						// Images are read only when flagged as modified. A null result means the
						// local image was removed, so Gmail is asked to delete it.
						if (sync.FrontModifiedFlag) {
							try {
								frontData = imageDB.GetImage(childCard, true, imageConverter);
								if (frontData == null) {
									deleteFront = true;
								}
							} catch(ImageLoadException) {
								imageFailFlag = true;
							}
						}
						if (sync.BackModifiedFlag) {
							try {
								backData = imageDB.GetImage(childCard, false, imageConverter);
								if (backData == null) {
									deleteBack = true;
								}
							} catch(ImageLoadException) {
								imageFailFlag = true;
							}
						}

						// Gmail連絡先IDを反映させます。
						childCard.Sync.Etag = parentCard.Sync.Etag;
						childCard.Sync.FrontAlbumId = parentCard.Sync.FrontAlbumId;
						childCard.Sync.BackAlbumId = parentCard.Sync.BackAlbumId;
						childCard.Sync.FrontImageId = parentCard.Sync.FrontImageId;
						childCard.Sync.BackImageId = parentCard.Sync.BackImageId;
						childCard.Sync.FrontFileId = parentCard.Sync.FrontFileId;
						childCard.Sync.BackFileId = parentCard.Sync.BackFileId;
						childCard.Sync.FrontImageURL = parentCard.Sync.FrontImageURL;
						childCard.Sync.BackImageURL = parentCard.Sync.BackImageURL;
						
						// Gmail-only data held in GoogleNatives is appended to the local card, so
						// it is sent back with the update.
						foreach(GoogleNative googleNative in parentCard.GoogleNatives) {
							childCard.GoogleNatives.Add(googleNative);
						}

						Card newCard = null;
						try {
							GmailUtil.TryTriple(
								delegate() {
									newCard = ymgc.UpdateContactsWithImages(childCard, frontData, deleteFront, backData, deleteBack);
								},
								progress,
								count,
								step
							);
							// PostCard keeps the local id, recognition data and image data on the
							// card returned by Gmail and clears the modified flags before it is
							// saved.
							PostCard(childCard, newCard);
							db.UpdateCard(newCard);
						} catch (GmailException e) {
							// A locked contact is counted and skipped, and its sync is still
							// marked Finished. Any other GmailException propagates and leaves the
							// sync unfinished for a restart.
							if (e.GetErrorCode() == GmailException.LOCKED) {
								++lockedCount;
							} else {
								throw;
							}
						}
						
						if (imageFailFlag) {
							DeficitSyncs2.Add(sync);
						}
						
						sync.Finished = true;
					}
					step++;
					progress(count, step);
				}
			}
			
			// コンタクトのUPDATEのうち、Gmail連絡先からの更新を反映する
			foreach(Sync sync in parentSyncs) {
				if (sync.SyncOperation == SyncOperation.Update || sync.SyncOperation == SyncOperation.UpdateTrash) {
					if (!sync.Finished) {
						Sync childSync = childSyncs[sync.ContactID];
						Card childCard = db.GetCard(childSync.Id);
						Card parentCard = parentCards[sync.ContactID];
						
						byte[] frontData = null;
						byte[] backData = null;
						
						bool frontDeleted = false;
						bool backDeleted = false;
						
						bool imageFailFlag = false;
						
						// ここから画像ダウンロード
						try {
							// The image is downloaded only when the Gmail ids differ from the
							// local ones or the local image was modified. Otherwise frontData
							// stays null and frontDeleted stays false.
							GetImageForUpdate(sync.FrontAlbumId, sync.FrontImageId, sync.FrontFileId, childSync.FrontAlbumId, childSync.FrontImageId, childSync.FrontFileId, childSync.FrontModifiedFlag, progress, count, step, out frontData, out frontDeleted);
						} catch (ImageLoadException) {
							imageFailFlag = true;
						}
						try {
							GetImageForUpdate(sync.BackAlbumId, sync.BackImageId, sync.BackFileId, childSync.BackAlbumId, childSync.BackImageId, childSync.BackFileId, childSync.BackModifiedFlag, progress, count, step, out backData, out backDeleted);
						} catch (ImageLoadException) {
							imageFailFlag = true;
						}
						
						// Clearing the Gmail card's link means the saved local record is no longer
						// tied to that contact, so it is added to Gmail again on a later sync.
						if (imageFailFlag) {
							DeficitSyncs1.Add(sync);
							DeficitSyncs2.Add(sync);
							ResetSync(parentCard.Sync);
						}
						
						// The Gmail card overwrites the local one but keeps the local id,
						// recognition data and image data.
						parentCard.Sync.Id = childCard.Sync.Id;
						parentCard.RcgData = childCard.RcgData;
						parentCard.Front.Data = childCard.Front.Data;
						parentCard.Back.Data = childCard.Back.Data;
						
						if (childCard.ImageCompress) {
							parentCard.Main.Check = true;
							parentCard.ImageCompress = true;
						}

						// Each side is handled by the first case that applies: a downloaded image
						// replaces the stored one, a removed Gmail image deletes it, and otherwise
						// a card marked compressed while the local card is not gets its stored
						// image compressed.
						if (frontData != null) {
							imageDB.DeleteImage(parentCard, true);
							imageDB.CreateImage(parentCard, true, frontData);
						} else if (frontDeleted) {
							imageDB.DeleteImage(parentCard, true);
						} else if (!childCard.ImageCompress && parentCard.ImageCompress) {
							imageDB.CompressImage(parentCard, true);
						}
						
						if (backData != null) {
							imageDB.DeleteImage(parentCard, false);
							imageDB.CreateImage(parentCard, false, backData);
						} else if (backDeleted) {
							imageDB.DeleteImage(parentCard, false);
						} else if (!childCard.ImageCompress && parentCard.ImageCompress) {
							imageDB.CompressImage(parentCard, false);
						}

						db.UpdateCard(parentCard);
						sync.Finished = true;
					}
					step++;
					progress(count, step);
				}
			}
			
			// Createの場合
			foreach(Sync sync in childSyncs) {
				if (sync.SyncOperation == SyncOperation.Create) {
					if (!sync.Finished) {
						Card card = db.GetCard(sync.Id);
						bool imageFailFlag = false;
						byte[] frontData = null;
						byte[] backData = null;
						// ローカルのデータがあるかどうかを探す
						try {
							frontData = imageDB.GetImage(card, true, imageConverter);
						} catch (ImageLoadException) {
							imageFailFlag = true;
						}
						try {
							backData = imageDB.GetImage(card, false, imageConverter);
						} catch (ImageLoadException) {
							imageFailFlag = true;
						}
						
						if (imageFailFlag) {
							DeficitSyncs2.Add(sync);
						}
						
						Card newCard = null;
						// Googleにコンタクトを画像とともに作成
						GmailUtil.TryTriple(
							delegate() {
								newCard = ymgc.CreateContactsWithImages(card, frontData, backData);
							},
							progress,
							count,
							step
						);
						PostCard(card, newCard);
						db.UpdateCard(newCard);
						
						sync.Finished = true;
						
					}
					step++;
					progress(count, step);
				}
			}
			
			// Googleから同期を行う
			foreach(Sync sync in parentSyncs) {
				if (sync.SyncOperation == SyncOperation.Create) {
					if (!sync.Finished) {
						bool imageFailFlag = false;
						Card parentCard = parentCards[sync.ContactID];
						byte[] frontData = null;
						byte[] backData = null;
						bool frontDeleted = false;
						bool backDeleted = false;
						try {
							GetImageForUpdate(sync.FrontAlbumId, sync.FrontImageId, sync.FrontFileId, "", "", "", false, progress, count, step, out frontData, out frontDeleted);
						} catch (ImageLoadException) {
							imageFailFlag = true;
						}
						try {
							GetImageForUpdate(sync.BackAlbumId, sync.BackImageId, sync.BackFileId, "", "", "", false, progress, count, step, out backData, out backDeleted);
						} catch (ImageLoadException) {
							imageFailFlag = true;
						}
						
						if (imageFailFlag) {
							DeficitSyncs1.Add(sync);
							DeficitSyncs2.Add(sync);
							ResetSync(parentCard.Sync);
						}
						// frontData and backData can be null here when the card has no image or
						// the download failed.
						imageDB.CreateImage(parentCard, true, frontData);
						imageDB.CreateImage(parentCard, false, backData);
						db.AddCard(parentCard);
						sync.Finished = true;
					}
					step++;
					progress(count, step);
				}
			}
			
			// Thrown last, so every other operation is applied first and the error reports the
			// total number of locked contacts.
			if (lockedCount >= 1) {
				throw new GmailException(GmailException.LOCKED, lockedCount);
			}
		}
		
		/// <summary>
		/// 親データベースから画像を取得する処理
		/// </summary>
		/// <param name="parentAlbumId">親データベースのアルバムID</param>
		/// <param name="parentPhotoId">親データベースの画像ID</param>
		/// <param name="parentFileId">親データベースのファイルID</param>
		/// <param name="childAlbumId">子データベースのアルバムID</param>
		/// <param name="childPhotoId">子データベースの画像ID</param>
		/// <param name="childFileId">子データベースのファイルID</param>
		/// <param name="imageUpdateFlag">子データベースでの画像の更新フラグ</param>
		/// <param name="progress">プログレスバー進捗状態</param>
		/// <param name="max">プログレスバー最大値</param>
		/// <param name="step">プログレスバー現在値</param>
		/// <param name="data">画像データ</param>
		/// <param name="deleteFlag">削除フラグ</param>
		private void GetImageForUpdate(string parentAlbumId, string parentPhotoId, string parentFileId, string childAlbumId, string childPhotoId, string childFileId, bool imageUpdateFlag, Progress progress, int max, int step, out byte[] data, out bool deleteFlag) {
			// Example: with parent and child ids both "a", "p", "" and no local modification,
			// nothing is fetched and nothing is deleted.
			if (!imageUpdateFlag && parentAlbumId == childAlbumId && parentPhotoId ==  childPhotoId && parentFileId == childFileId) {
				data = null;
				deleteFlag = false;
				return;
			}
			// All three Gmail ids are empty while the local ones differ, so the image was removed
			// on the Gmail side.
			if (parentAlbumId== "" && parentPhotoId == "" && parentFileId == "") {
				data = null;
				deleteFlag = true;
				return;
			}
			// Googleからのダウンロードを行う
			if (parentAlbumId != "" && parentPhotoId != "") {
				try {
					string downloadURL = null;
					// Download also wraps its request in TryTriple, so the download here is nested
					// inside two TryTriple calls.
					GmailUtil.TryTriple(
						delegate() {
							downloadURL = ymgc.GetDownloadURL(parentAlbumId, parentPhotoId);
						},
						progress,
						max,
						step
					);
					byte[] data_ = null;
					GmailUtil.TryTriple(
						delegate() {
							data_ = Download(downloadURL, progress, max, step);
						},
						progress,
						max,
						step
					);
					data = data_;
					deleteFlag = false;
				} catch (GmailException e) {
					// A missing image becomes ImageLoadException, which callers record as a
					// deficit; every other GmailException propagates and stops the write phase.
					if (e.GetErrorCode() == GmailException.NOT_FOUND) {
						throw new ImageLoadException();
					} else {
						throw;
					}
				}
			} else {
				try {
					byte[] data_ = null;
					GmailUtil.TryTriple(
						delegate() {
							data_ = ymgc.DownloadFile(parentFileId);
						},
						progress,
						max,
						step
					);
					data = data_;
					deleteFlag = false;
				} catch (GmailException e) {
					if (e.GetErrorCode() == GmailException.NOT_FOUND) {
						throw new ImageLoadException();
					} else {
						throw;
					}
				}
			}
		}
		
		/// <summary>
		/// URLより画像ファイルを取得する
		/// </summary>
		/// <returns>取得した画像ファイル</returns>
		/// <param name="url">URL</param>
		/// <param name="progress">プログレスバー進捗状態</param>
		/// <param name="max">プログレスバー最大値</param>
		/// <param name="step">プログレスバー現在値</param>
		private byte[] Download(string url, Progress progress, int max, int step)
		{

			byte[] outData = null;

			GmailUtil.TryTriple(
				delegate() {
					try {
						WebRequest req = WebRequest.Create(url);
						// The timeout is 30000 ms. The body is copied in 16384-byte chunks into
						// memory until Read returns 0.
						req.Timeout = 30000;
						HttpWebResponse res = (HttpWebResponse)req.GetResponse();
						if (res.StatusCode == HttpStatusCode.OK) {
							using (Stream istream = res.GetResponseStream()) {
								MemoryStream mstream = new MemoryStream();
								byte[] buffer_m = new byte[16384];
								while(true) {
									int len = istream.Read(buffer_m, 0, buffer_m.Length);
									if (len == 0)
										break;
									mstream.Write( buffer_m, 0, len );
								}
								outData = mstream.ToArray();
							}
						} else if (res.StatusCode == HttpStatusCode.NotFound) {
							// A 404 becomes ImageLoadException, so callers treat it as a missing
							// image; any other non-OK status becomes a temporary-error
							// GmailException.
							throw new ImageLoadException();
						} else {
							throw new GmailException(GmailException.ERROR_TEMPORARY_ERROR, 0);
						}
					} catch(WebException e) {
						// 404などの応答はGetResponseが例外で返す
						HttpWebResponse errorRes = e.Response as HttpWebResponse;
						if (errorRes != null && errorRes.StatusCode == HttpStatusCode.NotFound) {
							throw new ImageLoadException();
						}
						// A WebException without a 404 response, such as a timeout or a lost
						// connection, becomes an internet-connection GmailException, and so does
						// an IOException while reading.
						throw new GmailException(GmailException.ERROR_INTERNET_CONNECTION, 0);
					} catch(IOException) {
						throw new GmailException(GmailException.ERROR_INTERNET_CONNECTION, 0);
					}
				},
				progress,
				max,
				step
			);
			return outData;
		}

		/// <summary>
		/// 子データベースの同期情報を取得した親データベースの情報に置き換える
		/// </summary>
		/// <param name="before">子データベースの情報</param>
		/// <param name="after">親データベースの情報</param>
		private void PostCard(Card before, Card after) {
			// Gmail's returned card supplies the contact link fields. The local id, recognition
			// data and image data come from the card that was sent.
			after.Sync.Id = before.Sync.Id;
			after.Sync.ModifiedFlag = false;
			after.Sync.FrontModifiedFlag = false;
			after.Sync.BackModifiedFlag = false;
			after.RcgData = before.RcgData;
			after.Front.Data = before.Front.Data;
			after.Back.Data = before.Back.Data;
		}
		
		/// <summary>
		/// Syncの情報をリセットする
		/// </summary>
		/// <param name="sync">リセットする情報</param>
		private void ResetSync(Sync sync) {
			// Clears every Gmail link field and the modified flags. Id, Trash and the image URLs
			// are left as they are.
			sync.ContactID = "";
			sync.Etag = "";
			sync.FrontAlbumId = "";
			sync.BackAlbumId = "";
			sync.FrontImageId = "";
			sync.BackImageId = "";
			sync.FrontFileId = "";
			sync.BackFileId = "";
			sync.ModifiedFlag = false;
			sync.FrontModifiedFlag = false;
			sync.BackModifiedFlag = false;

		}

		/// <summary>
		/// 親データベースのデータの読み込みを行う
		/// </summary>
		/// <param name="progress">プログレスバー進捗状態</param>
		private void LoadParents(Progress progress) {
			// 親データベースメンバーの読み込み
			loadParentsHandler.Load(progress);
			
			// 親データベースをリストに追加
			foreach(Card card in loadParentsHandler.ParentCards) {
				// Cards are appended to the existing parentCards without clearing it first.
				parentCards.Add(card);
			}
			
			parentSyncs = parentCards.ToSyncList();
		}

		public SyncOperationCounts Counts { get; private set; }

		public void Finish(bool success, Exception lastError) {
		}

		/// <summary>
		/// Builds the preview lists. Parent-node entries come from local syncs that change Gmail,
		/// and child-node adds and updates come from Gmail syncs.
		/// </summary>
		public SyncList GetDisplaySyncList(SyncNode node, DisplaySyncOperation operation) {
			SyncList ret = new SyncList();
			if (node == SyncNode.Parent) {
				if (operation == DisplaySyncOperation.Add) {
					foreach(Sync sync in childSyncs) {
						if (sync.SyncOperation == SyncOperation.Create) {
							ret.Add(sync);
						}
					}
				} else if (operation == DisplaySyncOperation.Update) {
					foreach(Sync sync in childSyncs) {
						// Only plain Update is listed here, although DoWritePhase also pushes
						// UpdateTrash records.
						if (sync.SyncOperation == SyncOperation.Update) {
							ret.Add(sync);
						}
					}
				} else if (operation == DisplaySyncOperation.Delete) {
					foreach(Sync sync in childSyncs) {
						if (sync.SyncOperation == SyncOperation.TrashParent) {
							ret.Add(sync);
						}
					}
				}
			} else {
				if (operation == DisplaySyncOperation.Add) {
					foreach(Sync sync in parentSyncs) {
						if (sync.SyncOperation == SyncOperation.Create ||
						    sync.SyncOperation == SyncOperation.UpdateTrash) {
							ret.Add(sync);
						}
					}
				} else if (operation == DisplaySyncOperation.Update) {
					foreach(Sync sync in parentSyncs) {
						if (sync.SyncOperation == SyncOperation.Update) {
							ret.Add(sync);
						}
					}
				} else if (operation == DisplaySyncOperation.Delete) {
					// Local deletions come from childSyncs, because Trash operations are set on
					// local records.
					foreach(Sync sync in childSyncs) {
						if (sync.SyncOperation == SyncOperation.Trash) {
							ret.Add(sync);
						}
					}
				}
			}
			return ret;
		}

		public bool IsPaused() {
			return false;
		}
		
		public void Closed() {
		}
		
		public string GetErrorMessage(SyncPhase phase, Exception lastError) {
			if (lastError is OperationCanceledException) {
				return "同期が中断されました。";
			}
			if (lastError is GmailException) {
				GmailException e = (GmailException)lastError;
				int code = e.GetErrorCode();
				int cnt = e.Count;

				// A GmailException with a code known to MessageOutput gets that text. A null
				// result falls through to the full exception text, which is also logged.
				string message = MessageOutput.ToMessage(code, cnt, 0);
				if (message != null) {
					ODS.OutputDebugString(message);
					return message;
				}
			}
			string msg = lastError.ToString();
			ODS.OutputDebugString(msg);
			return msg;
		}

		public string GetConfirmMessage() {
			return "";
		}

		public void GetFinishMessageReadPhase(out string title, out string message) {
			title = "同期終了";
			message = "同期するレコードは存在しません。同期を終了します。";
		}

		public void GetFinishMessageWritePhase(out string title, out string message) {
			title = "同期完了";
			message = "同期が完了しました。";
		}

		public void Dispose() {
			// Only the card database is released, and only if Start created it.
			if (db != null) {
				db.Dispose();
			}
		}

		public ConfirmType ConfirmType {
			get {
				return ConfirmType.No;
			}
		}
	}
}
