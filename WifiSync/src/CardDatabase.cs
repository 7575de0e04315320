/*
 * Stands in for the card database of the PC application that launches this program; its engine
 * can't be had, so the database is kept here in its plainest working form: one XML file at the
 * given path holding the password, the cards and, per sync server, the account, refresh token
 * and priority. Pictures are kept apart by ImageDatabase. Every change is saved at once, and
 * callers always get copies, so a card changes only through UpdateCard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using MelreVia;
using WifiSync.Data;
using WifiSync.Gmail;

namespace WifiSync
{
    /// <summary>
    /// The file handle stays open from the constructor until Dispose, and the whole Store lives in
    /// memory; each mutating method edits store and then Save rewrites the file, so after any such
    /// call returns the file holds the full state.
    /// </summary>
    public class CardDatabase : IDisposable
    {
        // 同期サーバの種類
        public const int ServerWifi = 0;
        /// <summary>
        /// These are the ids passed to the server methods below; GetServer also accepts any other
        /// int and makes an entry for it.
        /// </summary>
        public const int ServerGoogle = 1;

        /// <summary>
        /// データベースファイルの内容
        /// </summary>
        public class Store
        {
            public string Password { get; set; } = "";
            public int NextId { get; set; } = 1;
            public List<Card> Cards { get; set; } = new List<Card>();
            public List<Server> Servers { get; set; } = new List<Server>();
        }

        /// <summary>
        /// 同期サーバごとの設定
        /// </summary>
        public class Server
        {
            public int Id { get; set; }
            public string Account { get; set; } = "";
            public string RefreshToken { get; set; } = "";
            public Priority Priority { get; set; }
        }

        /// <summary>
        /// Built once per type and shared by every instance.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(Store));
        private static XmlSerializer cardSerializer = new XmlSerializer(typeof(Card));

        /// <summary>
        /// Null after Dispose; every method that calls Save needs it, so none of them may run after
        /// Dispose.
        /// </summary>
        private FileStream stream;
        private Store store;

        public CardDatabase(string path, string password)
        {
            // Turns backslashes into the platform separator, so a path such as demo\cards.db also
            // resolves on systems that use '/'.
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            // A missing file raises DataBaseException; no new database is created.
            if (!File.Exists(path))
            {
                throw new DataBaseException(DataBaseException.ERROR_DATABASE_NONE);
            }
            // FileShare.ReadWrite lets other handles open the same file for reading and writing
            // while this one is held.
            stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            store = (Store)serializer.Deserialize(stream);
            // The comparison is exact and case-sensitive; on a mismatch the stream is closed
            // before throwing, so the failed constructor leaves no open handle.
            if (store.Password != password)
            {
                Dispose();
                throw new UnauthorizedAccessException("データベースのパスワードが違います。");
            }
        }

        /// <summary>
        /// For an unknown server this returns an empty string, after GetServer adds an entry that
        /// stays unsaved until some later Save.
        /// </summary>
        public string GetSynchronizeAccount(int server)
        {
            return GetServer(server).Account;
        }

        public void SetSynchronizeAccount(int server, string account)
        {
            GetServer(server).Account = account;
            Save();
        }

        public string GetSynchronizeRefreshToken(int server)
        {
            return GetServer(server).RefreshToken;
        }

        public void SetSynchronizeAccountAndRefreshToken(int server, string account, string refreshToken)
        {
            GetServer(server).Account = account;
            GetServer(server).RefreshToken = refreshToken;
            Save();
        }

        /// <summary>
        /// A server never set before reports NEWER, the enum's zero value.
        /// </summary>
        public Priority GetPriority(int server)
        {
            return GetServer(server).Priority;
        }

        /// <summary>
        /// 全レコードの同期情報（表示名、会社名付き）
        /// </summary>
        public SyncList SyncList
        {
            // Each card is copied before it goes into the CardList, so the Sync objects in the
            // returned SyncList can be changed without touching store.
            get
            {
                CardList cards = new CardList();
                foreach (Card card in store.Cards)
                {
                    cards.Add(Copy(card));
                }
                return cards.ToSyncList();
            }
        }

        public Card GetCard(int id)
        {
            // IndexOf throws DataBaseException when no card has this id.
            return Copy(store.Cards[IndexOf(id)]);
        }

        public void AddCard(Card card)
        {
            // The id is written into the caller's card before it is copied, so the caller learns
            // it; ids come from NextId and are not reused after DeleteCard. Example: with NextId 5
            // the card gets 5 and NextId becomes 6.
            card.Sync.Id = store.NextId++;
            store.Cards.Add(Copy(card));
            Save();
        }

        public void UpdateCard(Card card)
        {
            // The card's Sync.Id chooses the slot; the whole stored card is replaced, not merged.
            store.Cards[IndexOf(card.Sync.Id)] = Copy(card);
            Save();
        }

        public void DeleteCard(int id)
        {
            // Removes the card for good, whereas TrashCard keeps it and only sets Sync.Trash.
            store.Cards.RemoveAt(IndexOf(id));
            Save();
        }

        public void TrashCard(int id)
        {
            store.Cards[IndexOf(id)].Sync.Trash = true;
            Save();
        }

        /// <summary>
        /// WiFi同期の前にPC（親）の同期情報を整える
        /// コンタクトIDの無いレコードには新しいコンタクトIDとEtagを、更新されたレコードには新しいEtagを付ける
        /// </summary>
        public void FixParentSyncs()
        {
            // A card without a ContactID gets both a new ContactID and a new Etag, and because of
            // the else its ModifiedFlag is left as it was; a card with a ContactID gets a new Etag
            // only when ModifiedFlag is set, and the flag is then cleared.
            foreach (Card card in store.Cards)
            {
                if (card.Sync.ContactID.Length == 0)
                {
                    card.Sync.ContactID = Guid.NewGuid().ToString();
                    card.Sync.Etag = Guid.NewGuid().ToString();
                }
                else if (card.Sync.ModifiedFlag)
                {
                    card.Sync.Etag = Guid.NewGuid().ToString();
                    card.Sync.ModifiedFlag = false;
                }
            }
            // Saves once after the loop, even when no card changed.
            Save();
        }

        public void Dispose()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        private Server GetServer(int id)
        {
            // A missing server is created with an empty account and token and NEWER priority, and
            // it is added to store in memory only.
            Server server = store.Servers.Find(s => s.Id == id);
            if (server == null)
            {
                server = new Server { Id = id };
                store.Servers.Add(server);
            }
            return server;
        }

        private int IndexOf(int id)
        {
            int index = store.Cards.FindIndex(c => c.Sync.Id == id);
            if (index < 0)
            {
                throw new DataBaseException(DataBaseException.ERROR_DATABASE_RECORD_NONE);
            }
            return index;
        }

        private void Save()
        {
            // Truncating first means a shorter new document leaves no bytes of the old one behind.
            stream.SetLength(0);
            serializer.Serialize(stream, store);
            // Pushes the buffered bytes to the file before the method returns.
            stream.Flush();
        }

        /// <summary>
        /// Makes a deep copy by an XML round trip: all serialized members are duplicated, while the
        /// [XmlIgnore] members SyncOperation and Finished come back as NOOP and false.
        /// </summary>
        private static Card Copy(Card card)
        {
            using (var buffer = new MemoryStream())
            {
                cardSerializer.Serialize(buffer, card);
                buffer.Position = 0;
                return (Card)cardSerializer.Deserialize(buffer);
            }
        }
    }
}
