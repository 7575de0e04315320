/*
 * Holds contact cards and bridges them to a native contacts library and to log files. CardList
 * keeps cards in insertion order and indexes those with a nonempty ContactID for lookup. Ymgc
 * passes each card to NativeYmgc as Base64 of its UTF-8 JSON, reads results from StringBuilder
 * buffers, decodes them back into cards and turns every non-success code into a GmailException.
 * The log classes build paths next to the database file and append timestamped lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using WifiSync.Data;

namespace WifiSync.Gmail
{
    public class CardList : IEnumerable<Card>
    {
        /// <summary>
        /// Every card goes into the list, but only one with a nonempty ContactID is indexed; a
        /// second card with an already indexed ContactID makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public void Add(Card card)
        {
            list.Add(card);
            if (card.Sync.ContactID.Length >= 1)
            {
                map.Add(card.Sync.ContactID, card);
            }
        }

        /// <summary>
        /// Removes by position, shifting later cards down one index, and drops the ContactID entry
        /// so the map stays in step with the list.
        /// </summary>
        public void RemoveAt(int i)
        {
            Card card = list[i];
            list.RemoveAt(i);
            if (card.Sync.ContactID.Length >= 1)
            {
                map.Remove(card.Sync.ContactID);
            }
        }

        public Card this[int i]
        {
            get
            {
                return list[i];
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown or empty ContactID, so check with
        /// HasContactID first.
        /// </summary>
        public Card this[string contactID]
        {
            get
            {
                return map[contactID];
            }
        }

        public bool HasContactID(string contactID)
        {
            if (map.ContainsKey(contactID))
            {
                return true;
            }
            return false;
        }

        public int Size
        {
            get
            {
                return list.Count;
            }
        }

        public IEnumerator<Card> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets each card's Sync display name, joined from the name order, last and first names,
        /// and its company name, then adds it to the new SyncList in list order.
        /// </summary>
        public SyncList ToSyncList()
        {
            SyncList syncList = new SyncList();
            Sync sync;
            foreach (Card card in list)
            {
                sync = card.Sync;
                sync.DisplayName = WSUtils.ConnectName(card.Main.NameOrder, card.Main.LName, card.Main.FName);
                sync.DisplayCompany = card.Main.CName;
                syncList.Add(sync);
            }
            return syncList;
        }

        private List<Card> list = new List<Card>();
        private Dictionary<string, Card> map = new Dictionary<string, Card>();
    }
}

namespace WifiSync.Gmail
{
    public class Ymgc
    {
        /// <summary>
        /// Buffer capacity in characters, 2 × 1024 × 1024 = 2,097,152, for native calls that return
        /// a card or file as Base64 text.
        /// </summary>
        private static readonly int CARD_BUFFER_SIZE = 2 * 1024 * 1024;

        private JsonParser parser = new JsonParser();

        public Ymgc()
        {
            parser.AllFieldsFlag = true;
        }

        public String GetGoogleAccount()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(64 * 1024);
            int errorCode = NativeYmgc.GetGoogleAccount(sb, sb.Capacity);
            CheckErrorCode(errorCode);
            return sb.ToString();
        }

        /// <summary>
        /// A NOT_FOUND code means there are no contacts and yields 0 instead of an exception.
        /// </summary>
        public int GetContactsCount()
        {
            int retsize;
            int errorCode = NativeYmgc.GetContactsCount(out retsize);
            if (errorCode == GmailException.NOT_FOUND)
            {
                return 0;
            }
            CheckErrorCode(errorCode);
            return retsize;
        }

        /// <summary>
        /// NativeYmgc.ListContacts must run first because it fills a native cache; the cache is
        /// then read back entry by entry and each entry decoded into a Card, so the result holds as
        /// many cards as GetCachedContactsSize reports.
        /// </summary>
        public List<Card> ListContacts(int index, int size)
        {
            List<Card> cardList = new List<Card>();
            int errorCode = NativeYmgc.ListContacts(index, size);
            CheckErrorCode(errorCode);
            int cached = NativeYmgc.GetCachedContactsSize();
            for (int i = 0; i < cached; i++)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(CARD_BUFFER_SIZE);
                NativeYmgc.GetCachedContact(i, sb, sb.Capacity);
                Card card = ToCard(sb);
                cardList.Add(card);
            }
            return cardList;
        }

        /// <summary>
        /// A null image is sent as an empty string; the native call writes the created contact into
        /// the buffer, which is decoded into the returned Card.
        /// </summary>
        public Card CreateContactsWithImages(Card card, byte[] frontData, byte[] backData)
        {
            string frontBase64 = "";
            if (frontData != null)
            {
                frontBase64 = Convert.ToBase64String(frontData);
            }
            string backBase64 = "";
            if (backData != null)
            {
                backBase64 = Convert.ToBase64String(backData);
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder(CARD_BUFFER_SIZE);
            int errorCode = NativeYmgc.CreateContactWithImages(ToBase64JSON(card), frontBase64, backBase64, sb, sb.Capacity);
            CheckErrorCode(errorCode);
            Card newCard = ToCard(sb);
            return newCard;
        }

        /// <summary>
        /// Images are encoded as in CreateContactsWithImages; deleteFront and deleteBack go to the
        /// native call as 1 or 0, and the updated contact is decoded from the buffer and returned.
        /// </summary>
        public Card UpdateContactsWithImages(Card card, byte[] frontData, bool deleteFront, byte[] backData, bool deleteBack)
        {
            string frontBase64 = "";
            if (frontData != null)
            {
                frontBase64 = Convert.ToBase64String(frontData);
            }
            string backBase64 = "";
            if (backData != null)
            {
                backBase64 = Convert.ToBase64String(backData);
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder(CARD_BUFFER_SIZE);
            int errorCode = NativeYmgc.UpdateContactWithImages(ToBase64JSON(card), frontBase64, deleteFront ? 1 : 0, backBase64, deleteBack ? 1 : 0, sb, sb.Capacity);
            CheckErrorCode(errorCode);
            Card newCard = ToCard(sb);
            return newCard;
        }

        public void DeleteContactWithImages(Card card)
        {
            string json = ToBase64JSON(card);
            int errorCode = NativeYmgc.DeleteContactWithImages(json);
            CheckErrorCode(errorCode);
        }

        public string GetDownloadURL(string albumId, string photoId)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(65563);
            int errorCode = NativeYmgc.GetDownloadURL(albumId, photoId, sb, sb.Capacity);
            CheckErrorCode(errorCode);
            return sb.ToString();
        }

        /// <summary>
        /// The native call returns the file as Base64 text, decoded here to raw bytes; invalid
        /// Base64 makes Convert.FromBase64String throw FormatException.
        /// </summary>
        public byte[] DownloadFile(string fileId)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(CARD_BUFFER_SIZE);
            int errorCode = NativeYmgc.DownloadFile(fileId, sb, sb.Capacity);
            CheckErrorCode(errorCode);
            byte[] data = Convert.FromBase64String(sb.ToString());
            return data;
        }

        /// <summary>
        /// The exception carries the native code so callers such as GmailUtil.TryTriple can tell
        /// retryable codes from others.
        /// </summary>
        private void CheckErrorCode(int errorCode)
        {
            if (errorCode != GmailException.SUCCESS)
            {
                throw new GmailException(errorCode, 0);
            }
        }

        /// <summary>
        /// Reverses ToBase64JSON: Base64 text to bytes, bytes to a UTF-8 string, JSON to a Card.
        /// </summary>
        private Card ToCard(System.Text.StringBuilder sb)
        {
            byte[] data = Convert.FromBase64String(sb.ToString());
            string json = System.Text.Encoding.UTF8.GetString(data);
            Card card = parser.ToCard(json);
            return card;
        }

        private string ToBase64JSON(Card card)
        {
            string str = parser.ToJson(card);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            string json = Convert.ToBase64String(bytes);
            return json;
        }
    }
}

namespace WifiSync.Log
{
    public class LogUtil
    {
        /// <summary>
        /// Takes everything before the last backslash as the folder, so C:\data\cards.db gives
        /// C:\data\syncLog.csv; a path with no backslash makes Substring(0, -1) throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string MakeLogPath(string dbPath)
        {
            int pos = dbPath.LastIndexOf('\\');
            string logDir = dbPath.Substring(0, pos);
            return logDir + "\\syncLog.csv";
        }
    }
}

namespace WifiSync.Log
{
    class LogWriter : ILogWriter, IDisposable
    {
        private String logPath;

        private StreamWriter writer;

        /// <summary>
        /// Only sets the path used by the three-argument AddLog; no writer is opened, so the
        /// one-argument AddLog writes nothing for this instance.
        /// </summary>
        public LogWriter(String dbPath)
        {
            logPath = WifiSync.Log.LogUtil.MakeLogPath(dbPath);
        }

        /// <summary>
        /// データベースと同じフォルダにWifiSyncLogフォルダがある時だけ、その中のfileNameに書き込む
        /// </summary>
        public LogWriter(String dbPath, String fileName)
        {
            int pos = dbPath.LastIndexOf('\\');
            String logDir = (dbPath.Substring(0, pos) + "\\WifiSyncLog").Replace('\\', Path.DirectorySeparatorChar);
            Enabled = Directory.Exists(logDir);
            if (Enabled)
            {
                // Opens the file for appending in UTF-8 with AutoFlush on, so each line reaches
                // the file as soon as it is written.
                writer = new StreamWriter(Path.Combine(logDir, fileName), true, Encoding.UTF8);
                writer.AutoFlush = true;
            }
        }

        public bool Enabled { get; private set; }

        public void AddLog(String message)
        {
            // Locking on the instance keeps writes from racing Dispose; once Dispose has cleared
            // writer, further messages are dropped.
            lock (this)
            {
                if (writer != null)
                {
                    writer.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:ffff") + " " + message);
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// Opens, appends one CSV line to and closes logPath on every call; logPath is set only by
        /// the single-argument constructor.
        /// </summary>
        public void AddLog(String klass, String func, String message)
        {
            FileStream fs = new FileStream(logPath, FileMode.Append);
            using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
            {
                DateTime d = DateTime.Now;
                String format = "yyyy/MM/dd HH:mm:ss:ffff";
                String date = d.ToString(format);
                StringBuilder sb = new StringBuilder();
                sb.Append(date);
                sb.Append(",");
                sb.Append(klass);
                sb.Append(",");
                sb.Append(func);
                sb.Append(",");
                // Escapes line breaks and commas so a message stays in one CSV field: a,b followed
                // by a newline becomes a\cb\n with a literal backslash-n.
                message = message.Replace("\n", "\\n");
                message = message.Replace("\r", "\\r");
                message = message.Replace(",", "\\c");
                sb.Append(message);
                sw.WriteLine(sb.ToString());
            }
        }
    }
}

namespace WifiSync.Log
{
    public class LogWriterFactory
    {
        /// <summary>
        /// Ignores dbPath and always returns a NoLogWriter, whose AddLog discards the message.
        /// </summary>
        public static ILogWriter GetInstance(String dbPath)
        {
            return new NoLogWriter();
        }
    }
}

namespace WifiSync.Log
{
    class NoLogWriter : ILogWriter
    {
        public void AddLog(String klass, String func, String message)
        {
        }
    }
}
