/*
 * Holds a card's sync state: ContactID and Etag for matching with the other side, change, delete
 * and trash flags for the record and each picture, remote photo, album, URL and file ids, and
 * display text. The two [XmlIgnore] members live only during a sync run; XmlSerializer drops them,
 * so every copy made by CardDatabase starts at NOOP and false.
 */
using System;
using System.Xml.Serialization;

namespace WifiSync.Data
{
    /// <summary>
    /// 同期情報
    /// </summary>
    public class Sync
    {
        // PCのレコードID
        public int Id { get; set; }
        /// <summary>
        /// An empty ContactID means the record has no contact id yet; FixParentSyncs fills it in,
        /// and SyncList leaves such entries out of its lookup.
        /// </summary>
        public string ContactID { get; set; } = "";
        public string Etag { get; set; } = "";
        public DateTime LastModified { get; set; } = DateTime.Now;
        public bool ModifiedFlag { get; set; }
        public bool Deleted { get; set; }
        public bool Trash { get; set; }
        public bool FrontModifiedFlag { get; set; }
        public bool BackModifiedFlag { get; set; }
        public string FrontImageId { get; set; } = "";
        public string BackImageId { get; set; } = "";
        public string FrontAlbumId { get; set; } = "";
        public string BackAlbumId { get; set; } = "";
        public string FrontImageURL { get; set; } = "";
        public string BackImageURL { get; set; } = "";
        public string FrontFileId { get; set; } = "";
        public string BackFileId { get; set; } = "";
        // 表示用
        public string DisplayName { get; set; } = "";
        public string DisplayCompany { get; set; } = "";
        // 同期処理中だけの情報
        [XmlIgnore]
        public SyncOperation SyncOperation { get; set; }
        [XmlIgnore]
        public bool Finished { get; set; }
    }
}
