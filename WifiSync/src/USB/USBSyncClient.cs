/*
 * Reads a sync export ZIP, validates its JSON header, and then writes the resulting changes into a
 * separate import ZIP on the desktop. Start must run first, because it opens the export archive
 * and stores the syncId and dbid from its header. GetSyncList and GetCard then read the named
 * entries from that archive. ResetSync, DeleteCard and PostCard each add one entry to the import
 * archive and increase a counter. Finish either writes the header with that count or deletes the
 * import file, and then releases both archives.
 */
using System;
using System.Text;
using Ionic.Zip;
using System.IO;
using Codeplex.Data;

namespace WifiSync.USB
{
    public class USBSyncClient : ISyncClient
    {
        /// <summary>
        /// Path to the export ZIP; it is opened only when Start runs.
        /// </summary>
        private string exportFilePath;
        private ZipFile exportZip;
        private ZipFile importZip;
        private String dbid;
        private String syncId;
        /// <summary>
        /// Number of entries added by ResetSync, DeleteCard and PostCard; AddHeader writes it into
        /// the import header as count.
        /// </summary>
        private int count;

        private WSConverter converter = new WSConverter();

        public static readonly string EXPORT_FILENAME = "名刺管理Export.dat";
        public static readonly string IMPORT_FILENAME = "名刺管理Import.dat";

        /// <summary>
        /// Version written into the import header; Start accepts any export version above zero.
        /// </summary>
        private static readonly int VERSION = 1;

        public USBSyncClient(string exportFilePath)
        {
            this.exportFilePath = exportFilePath;
        }

        public void Start()
        {
            try
            {
                // A file that cannot be read as a ZIP surfaces as InvalidExportFileException
                // rather than ZipException.
                exportZip = new ZipFile(exportFilePath);
            }
            catch (ZipException )
            {
                throw new Error.InvalidExportFileException("ZIPファイルではありません");
            }

            ZipEntry header = exportZip["header"];
            if (header == null)
            {
                throw new Error.InvalidExportFileException("headerがありません");
            }

            byte[] buf = ToByteArray(header);
            String headerStr = WSUtils.ToString(buf);
            dynamic headerObj = DynamicJson.Parse(headerStr);
            // The header must be JSON whose type equals the export marker and whose version is
            // positive, so a version of 0 is rejected.
            if ("YMFM_sync_usb_export" != headerObj.type)
            {
                throw new Error.InvalidExportFileException("typeが間違っています");
            }
            int version = (int)headerObj.version;
            if (version <= 0)
            {
                throw new Error.InvalidExportFileException("versionが間違っています");
            }
            // Both values are written unchanged into the import header; SetDatabaseID can replace
            // dbid later.
            syncId = (String)headerObj.syncId;
            dbid = (String)headerObj.dbid;
            ODS.OutputDebugString("dbid = " + dbid);
        }

        /// <summary>
        /// Copies the whole entry into memory before any parsing.
        /// </summary>
        private byte[] ToByteArray(ZipEntry entry)
        {
            using (Stream stream = entry.OpenReader())
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public void Dispose()
        {
            ODS.OutputDebugString("USBSyncClient#Dispose");

            if (this.exportZip!=null) {
                this.exportZip.Dispose();
                this.exportZip = null;
            }
            if (this.importZip != null)
            {
                this.importZip.Dispose();
                this.importZip = null;
            }
        }

        /// <summary>
        /// On success, MakeImportFile ensures the archive exists even when nothing changed, so a
        /// header with count 0 is still written. On failure, the import file is closed and deleted.
        /// Dispose runs in both cases.
        /// </summary>
        public void Finish(bool success)
        {
            if (success)
            {
                MakeImportFile();
                AddHeader(); // 最後にHeader
            }
            else
            {
                if (importZip != null)
                {
                    importZip.Dispose();
                    importZip = null;
                }
                string path = String.Format("{0}\\{1}", Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), IMPORT_FILENAME);
                File.Delete(path);
            }

            Dispose();
        }

        public MobileDatabase GetDatabase()
        {
            // dbid comes from the export header, or from SetDatabaseID if that was called
            // afterwards.
            return new MobileDatabase(dbid, false, MobilePlatform.IOS);
        }

        public Data.SyncList GetSyncList()
        {
            ZipEntry cards = exportZip["cards"];
            if (cards == null)
            {
                throw new Error.InvalidExportFileException("cardsがありません");
            }

            byte[] buf = ToByteArray(cards);
            return converter.ConvertSyncList(buf);
        }

        public bool IsPaused()
        {
            return false;
        }

        public void SetDatabaseID(String dbid)
        {
            this.dbid = dbid;
        }

        public Data.CardImages GetCard(String contactId, bool front, bool back)
        {
            // Each card's images are stored in the export archive under "card_" followed by the
            // contact ID.
            ZipEntry entry = exportZip["card_" + contactId];

            byte[] buf = ToByteArray(entry);
            return converter.ConvertCardImages(buf);
        }

        /// <summary>
        /// Creates the archive lazily. On the first call, any existing file at the desktop path is
        /// deleted, so entries start from an empty archive.
        /// </summary>
        private void MakeImportFile()
        {
            if (importZip==null)
            {
                string path = String.Format("{0}\\{1}", Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), IMPORT_FILENAME);
                File.Delete(path);
                importZip = new ZipFile(path);
            }
        }

        private void AddHeader()
        {
            ODS.OutputDebugString("AddHeader");
            dynamic header = DynamicJson.Parse("{}");
            header.type = "YMFM_sync_usb_import";
            header.version = VERSION;
            header.syncId = syncId;
            header.dbid = dbid;
            header.count = count;
            AddString("header", header.ToString());
        }

        /// <summary>
        /// The archive is saved after every entry, so the file on disk grows with each change
        /// rather than only at Finish.
        /// </summary>
        private void AddByteArray(String name, byte[] data)
        {
            importZip.AddEntry(name, data);
            this.importZip.Save();
        }

        private void AddString(String name, String str)
        {
            AddByteArray(name, Encoding.UTF8.GetBytes(str));
        }

        public void ResetSync(WifiSync.Data.Sync sync)
        {
            ODS.OutputDebugString("ResetSync " + sync.ContactID);
            MakeImportFile();

            dynamic obj = DynamicJson.Parse("{}");
            obj.etag = sync.Etag;
            obj.image1PhotoID = sync.FrontImageId;
            obj.image2PhotoID = sync.BackImageId;
            // The entry name carries the contact ID, and the JSON body holds the etag and both
            // photo IDs.
            AddString("resetsync_" + sync.ContactID, obj.ToString());
            count++;
        }

        public void DeleteCard(String contactID)
        {
            ODS.OutputDebugString("DeleteCard " + contactID);
            MakeImportFile();
            // A deletion is expressed only by the entry name; the body is empty.
            AddString("card_DELETE_" + contactID, "");
            count++;
        }

        public void PostCard(WifiSync.Data.Card card, byte[] front, byte[] back)
        {
            ODS.OutputDebugString("PostCard " + card.Sync.ContactID);
            MakeImportFile();
            byte[] buf = converter.ConvertCard(card, front, back);
            // The entry holds the converter's encoding of the card together with its front and
            // back image bytes.
            AddByteArray("card_PUT_" + card.Sync.ContactID, buf);
            count++;
        }
    }
}
