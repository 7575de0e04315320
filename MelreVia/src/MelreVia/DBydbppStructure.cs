/*
 * Declares the fixed-layout records that carry address-book cards, groups, visit entries and sync
 * bookkeeping across the native boundary. C# structs default to sequential layout, so field order
 * here is the native field order, and reordering or resizing a field shifts every later offset.
 * Each text field is a byte array marshaled inline at exactly its SizeConst length, so the null
 * arrays of a new instance must be allocated at that length before marshaling. Booleans are forced
 * to one byte with U1 instead of the four-byte default. Table nests one record of each kind with
 * an operation flag, and Parent and Child share the same field layout.
 */
using System;
using System.Runtime.InteropServices;

namespace MelreVia
{
    // Visit 構造体
    public struct VisitTable
    {
        // 予定日
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Date;
        // 場所
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] Place;
        // 件名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 901)]
        public byte[] Subject;
        // 備考
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] Remark;
        // メモ
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 601)]
        public byte[] Memo;
    }

    // Card 構造体
    public struct CardTable
    {
        // 請求書送付先
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] CNameR;
        // 作成日
        public Int64 CreateDate;
        // 変更日
        public Int64 OfficialDate;
        // 順番
        public Int32 Rank;
        // チェック
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Check;
        // 保留
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Trash;
        // 会社名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] CName;
        // 役職名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] Prefix;
        // 部署
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 451)]
        public byte[] Assign;
        // 肩書き
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 451)]
        public byte[] Title;
        // 備考
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 421)]
        public byte[] Creator;
        // メールマーク
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Mark1;
        // ＦＡＸマーク
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Mark2;
        // 会社マーク
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Mark3;
        // 事業所マーク
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Mark4;
        // 自宅マーク
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Mark5;
        // 携帯マーク
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Mark6;
        // その他マーク
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Mark7;
        // 顔写真マーク
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Mark8;
        // 顔写真キャッシュ
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE1_DATA;
        // 名刺画像キャッシュ
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE2_DATA;
        // 顔写真回転角度
        public Int32 IMAGE1_DEG;
        // 名刺画像回転角度
        public Int32 IMAGE2_DEG;
        // 同期チェック用
        public Int32 SendCheck1;
        // 同期チェック用
        public Int32 SendCheck2;
        // 同期チェック用
        public Int32 SendCheck3;
        // 受信データの言語識別
        public Int32 RecLanguage;
        // 姓（ローマ字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] FName;
        // 名（ローマ字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] LName;
        // 姓（ふりがな）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] FNameR;
        // 名（ふりがな）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] LNameR;
        // 姓名順序
        public Int32 NameOrder;
        // 削除同期予約
        [MarshalAs(UnmanagedType.U1)]
        public Boolean DeleteSyncReserve;
        // 顔写真保存形式
        public Int32 ImageType;
        // 名刺画像保存形式
        public Int32 RecSide;
        // 名刺画像圧縮処理の有無
        [MarshalAs(UnmanagedType.U1)]
        public Boolean ImageCompress;
        // コンタクトデータ上書き防止フラグ（トラスト用）
        [MarshalAs(UnmanagedType.U1)]
        public Boolean SyncModified;
    }
    // GroupTable 構造体
    public struct GroupTable
    {
        // グループ名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] Name;
    }

    // アドレス帳種類
    public enum AddressType
    {
        // アドレスA
        AddressA,
        // アドレスB
        AddressB
    }

    // CardSync 構造体
    public struct CardSyncTable
    {
        // レコード番号
        public Int32 RecNo;
        // 各サーバ上でのコンタクトID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] ContactsID;
        // サーバ上のタイムスタンプ
        public Int64 LastModified;
        // 更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean ModifiedFlag;
        // コンタクトIDに対応するEtag
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] Etag;
        // 写真イメージ更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean IMAGE1_ModifiedFlag;
        // 画像イメージ更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean IMAGE2_ModifiedFlag;
        // 写真イメージに対応するAlbumID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE1_AlbumID;
        // 画像イメージに対応するAlbumID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE2_AlbumID;
        // 写真イメージに対応するイメージID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE1_ImageID;
        // 画像イメージに対応するイメージID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE2_ImageID;
        // 写真データを格納するURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE1_URL;
        // 画像データを格納するURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE2_URL;
        // 写真データをダウンロードするためのURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE1_DownloadURL;
        // 画像データをダウンロードするためのURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE2_DownloadURL;
    }

    // Table 構造体
    public struct Table
    {
        // 同期用オペレーションフラグ
        public Int32 syncOperationFlag;
        // アドレス帳種類
        public AddressType addressType;
        // CardSync HDB
        public CardSyncTable cardSyncTable;
        // カードHDB
        public CardTable cardTable;
        // グループHDB
        public GroupTable groupTable;
        // Visit HDB
        public VisitTable visitTable;
    }

    // 更新同期　親（本体） テーブル
    public struct Parent
    {
        // 同期用オペレーションフラグ
        public Int32 syncOperationFlag;
        // レコード番号
        public Int32 RecNo;
        // 各サーバ上でのコンタクトID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] ContactsID;
        // サーバ上のタイムスタンプ
        public Int64 LastModified;
        // 更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean ModifiedFlag;
        // コンタクトIDに対応するEtag
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] Etag;
        // 写真イメージ更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean IMAGE1_ModifiedFlag;
        // 画像イメージ更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean IMAGE2_ModifiedFlag;
        // 写真イメージに対応するAlbumID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE1_AlbumID;
        // 画像イメージに対応するAlbumID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE2_AlbumID;
        // 写真イメージに対応するイメージID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE1_ImageID;
        // 画像イメージに対応するイメージID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE2_ImageID;
        // 写真データを格納するURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE1_URL;
        // 画像データを格納するURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE2_URL;
        // 写真データをダウンロードするためのURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE1_DownloadURL;
        // 画像データをダウンロードするためのURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE2_DownloadURL;
        // 姓（ローマ字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] FName;
        // 名（ローマ字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] LName;
        // 姓名順序
        public Int32 NameOrder;
        // 会社名（ローマ字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] CName;
        // 保留
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Trash;
        // 削除同期予約
        [MarshalAs(UnmanagedType.U1)]
        public Boolean DeleteSyncReserve;
        // コンタクトデータ上書き防止フラグ（トラスト用）
        [MarshalAs(UnmanagedType.U1)]
        public Boolean SyncModified;

    }
    // 更新同期　子（ログ）テーブル
    public struct Child
    {
        // 同期用オペレーションフラグ
        public Int32 syncOperationFlag;
        // レコード番号
        public Int32 RecNo;
        // 各サーバ上でのコンタクトID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] ContactsID;
        // サーバ上のタイムスタンプ
        public Int64 LastModified;
        // 更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean ModifiedFlag;
        // コンタクトIDに対応するEtag
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] Etag;
        // 写真イメージ更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean IMAGE1_ModifiedFlag;
        // 画像イメージ更新フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean IMAGE2_ModifiedFlag;
        // 写真イメージに対応するAlbumID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE1_AlbumID;
        // 画像イメージに対応するAlbumID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE2_AlbumID;
        // 写真イメージに対応するイメージID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE1_ImageID;
        // 画像イメージに対応するイメージID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IMAGE2_ImageID;
        // 写真データを格納するURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE1_URL;
        // 画像データを格納するURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE2_URL;
        // 写真データをダウンロードするためのURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE1_DownloadURL;
        // 画像データをダウンロードするためのURL
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] IMAGE2_DownloadURL;
        // 姓（ローマ字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] FName;
        // 名（ローマ字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 151)]
        public byte[] LName;
        // 姓名順序
        public Int32 NameOrder;
        // 会社名（ローマ字）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 301)]
        public byte[] CName;
        // 保留
        [MarshalAs(UnmanagedType.U1)]
        public Boolean Trash;
        // 削除同期予約
        [MarshalAs(UnmanagedType.U1)]
        public Boolean DeleteSyncReserve;
        // コンタクトデータ上書き防止フラグ（トラスト用）
        [MarshalAs(UnmanagedType.U1)]
        public Boolean SyncModified;
    }

    /// <summary>
    /// Carries the counters of one sync run: add, update and delete counts for Parent records and
    /// for their Child log records, plus the total operation count and a processing limit. It holds
    /// only plain value fields, so unlike the other records it needs no array setup before
    /// marshaling. The one-byte limitFlag is followed by Int32 fields, so default alignment pads it
    /// to four bytes. That puts limitFlag at offset 0, limitCount at 4, totalOps at 8 and the six
    /// counters at offsets 12 through 32, giving 36 bytes in all.
    /// </summary>
    public struct SyncInfo
    {
        // 処理上限フラグ
        [MarshalAs(UnmanagedType.U1)]
        public Boolean limitFlag;

        // 処理上限数
        public Int32 limitCount;

        // 総処理対象件数
        public Int32 totalOps;

        // 本体の追加件数
        public Int32 parentAddCount;

        // ログの追加件数
        public Int32 childAddCount;

        // 本体の更新件数
        public Int32 parentUpdateCount;

        // ログの更新件数
        public Int32 childUpdateCount;

        // 本体の削除件数
        public Int32 parentDeleteCount;

        // ログの削除件数
        public Int32 childDeleteCount;
    };
}
