/*
 * Defines the card record as plain classes with public getters and setters and non-null defaults:
 * Card groups the name and company, two contact blocks of the same shape, a meeting note, marks
 * and flags, sync state, Gmail-only fragments and the two picture references. Every string starts
 * empty and every nested object is created up front, so code that reads .Length or .Data on a new
 * card needs no null checks. CardDatabase stores and copies these classes with XmlSerializer,
 * while JsonParser maps the same properties to JSON names by hand, so a new property reaches the
 * file at once but reaches JSON only when both ToJson and ToCard change.
 */
using System;
using System.Collections.Generic;

namespace WifiSync.Data
{
    /// <summary>
    /// 名刺
    /// </summary>
    public class Card
    {
        /// <summary>
        /// When the stored XML lacks an element, XmlSerializer leaves the default object made here
        /// in place, so a file without a part still loads with an empty one.
        /// </summary>
        public Main Main { get; set; } = new Main();
        /// <summary>
        /// Both contact blocks go through the same JsonParser helpers, under the JSON names
        /// addressA and addressB.
        /// </summary>
        public Access AccessA { get; set; } = new Access();
        public Access AccessB { get; set; } = new Access();
        public Meet Meet { get; set; } = new Meet();
        public Other Other { get; set; } = new Other();
        public Sync Sync { get; set; } = new Sync();
        /// <summary>
        /// JsonParser reads and writes this list only when AllFieldsFlag is set.
        /// </summary>
        public List<GoogleNative> GoogleNatives { get; set; } = new List<GoogleNative>();
        // 受信データの言語識別
        public int RecLanguage { get; set; }
        // 表画像
        public CardImage Front { get; set; } = new CardImage();
        // 裏画像
        public CardImage Back { get; set; } = new CardImage();
        // 顔写真保存形式
        public int ImageType { get; set; }
        // 名刺画像保存形式
        public int RecSide { get; set; }
        // 名刺画像圧縮処理の有無
        public bool ImageCompress { get; set; }
        // 認識データ
        public string RcgData { get; set; } = "";
    }

    /// <summary>
    /// 氏名・会社
    /// </summary>
    public class Main
    {
        public string FName { get; set; } = "";
        public string LName { get; set; } = "";
        public string FNameR { get; set; } = "";
        public string LNameR { get; set; } = "";
        /// <summary>
        /// Carried as a plain number by JsonParser, with no check on its range.
        /// </summary>
        public int NameOrder { get; set; }
        public string CName { get; set; } = "";
        public string CNameR { get; set; } = "";
        public string Title { get; set; } = "";
        public string Assign { get; set; } = "";
        public string GroupName { get; set; } = "";
        public bool Check { get; set; }
    }

    /// <summary>
    /// 連絡先（アドレスA、アドレスB）
    /// </summary>
    public class Access
    {
        public string Place { get; set; } = "";
        public string Tel1 { get; set; } = "";
        public string Tel2 { get; set; } = "";
        public string Tel3 { get; set; } = "";
        public string Tel4 { get; set; } = "";
        public string Zip { get; set; } = "";
        public string Country { get; set; } = "";
        public string Address1 { get; set; } = "";
        public string Address2 { get; set; } = "";
        public string Address3 { get; set; } = "";
        public string Address4 { get; set; } = "";
        public int AddressOrder { get; set; }
        public string Fax { get; set; } = "";
        public string Email { get; set; } = "";
        public string Url { get; set; } = "";
    }

    /// <summary>
    /// 面会
    /// </summary>
    public class Meet
    {
        /// <summary>
        /// The meeting date is free text, unlike the DateTime fields in Other, and goes to JSON
        /// unchanged apart from control characters.
        /// </summary>
        public string Date { get; set; } = "";
        public string Place { get; set; } = "";
        public string Subject { get; set; } = "";
        public string Remark { get; set; } = "";
        public string Memo { get; set; } = "";
    }

    /// <summary>
    /// その他
    /// </summary>
    public class Other
    {
        /// <summary>
        /// The eight marks are independent flags, copied one to one to mark1 through mark8 in JSON.
        /// </summary>
        public bool Mark1 { get; set; }
        public bool Mark2 { get; set; }
        public bool Mark3 { get; set; }
        public bool Mark4 { get; set; }
        public bool Mark5 { get; set; }
        public bool Mark6 { get; set; }
        public bool Mark7 { get; set; }
        public bool Mark8 { get; set; }
        public string Creator { get; set; } = "";
        public string Prefix { get; set; } = "";
        public string Skype { get; set; } = "";
        /// <summary>
        /// Both dates default to the time the object is constructed; JsonParser sends them as
        /// millisecond counts.
        /// </summary>
        public DateTime UpdateDate { get; set; } = DateTime.Now;
        public DateTime RegisterDate { get; set; } = DateTime.Now;
        public int Rank { get; set; }
        public bool Cocoa { get; set; }
        public bool IPhone { get; set; }
        public bool Android { get; set; }
        public bool Tokai { get; set; }
    }

    /// <summary>
    /// 名刺画像（表・裏）
    /// </summary>
    public class CardImage
    {
        // 回転角度
        public int Deg { get; set; }
        // ImageDatabase上の画像のキー
        public string Data { get; set; } = "";
    }
}
