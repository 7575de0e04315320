/*
 * Serializes a Card into the JSON text ToCard reads, building a DynamicJson object group by group
 * from an empty one. Text fields pass through RemoveControlCharacter, numbers and booleans go in
 * as they are, and DateTimes become millisecond counts written as strings. With AllFieldsFlag set,
 * the output also carries the record id, the trash flag, the album, URL and file ids and the
 * GoogleNatives; without it those keys are absent, which matches what ToCard reads under the same
 * flag.
 */
using System;
using Codeplex.Data;
using WifiSync.Data;

namespace WifiSync
{
    public partial class JsonParser
    {
        public string ToJson( Card card )
        {
            dynamic json = DynamicJson.Parse( "{}" );
            // Each group is set to an empty object first, so the nested assignments that follow
            // have a node to land on.
            json.main       = new Object();
            json.main.firstName  = RemoveControlCharacter( card.Main.FName );
            json.main.lastName   = RemoveControlCharacter( card.Main.LName );
            json.main.firstNameRuby = RemoveControlCharacter( card.Main.FNameR );
            json.main.lastNameRuby  = RemoveControlCharacter( card.Main.LNameR );
            json.main.nameOrder     = card.Main.NameOrder;
            json.main.companyName   = RemoveControlCharacter( card.Main.CName );
            json.main.companyNameRuby = RemoveControlCharacter( card.Main.CNameR );
            json.main.title      = RemoveControlCharacter( card.Main.Title );
            json.main.assign     = RemoveControlCharacter( card.Main.Assign );
            json.main.group      = RemoveControlCharacter( card.Main.GroupName );
            json.main.check      = card.Main.Check;

            json.addressA   = new Object();
            json.addressB   = new Object();
            // MakeJsonAccess writes into the nodes just created, so they must exist before these
            // calls.
            MakeJsonAccess( json.addressA, card.AccessA );
            MakeJsonAccess( json.addressB, card.AccessB );

            json.meet       = new Object();
            json.meet.date  = RemoveControlCharacter( card.Meet.Date );
            json.meet.place = RemoveControlCharacter( card.Meet.Place );
            json.meet.subject = RemoveControlCharacter( card.Meet.Subject );
            json.meet.remark  = RemoveControlCharacter( card.Meet.Remark );
            json.meet.memo    = RemoveControlCharacter( card.Meet.Memo );

            json.other      = new Object();
            json.other.mark1     = card.Other.Mark1;
            json.other.mark2     = card.Other.Mark2;
            json.other.mark3     = card.Other.Mark3;
            json.other.mark4     = card.Other.Mark4;
            json.other.mark5     = card.Other.Mark5;
            json.other.mark6     = card.Other.Mark6;
            json.other.mark7     = card.Other.Mark7;
            json.other.mark8     = card.Other.Mark8;
            json.other.creator   = RemoveControlCharacter( card.Other.Creator );
            json.other.prefix    = RemoveControlCharacter( card.Other.Prefix );
            json.other.skype     = RemoveControlCharacter( card.Other.Skype );
            // Written as strings because ToCard reads them back through long.Parse.
            json.other.updateDate   = ToMilliseconds( card.Other.UpdateDate ).ToString();
            json.other.createDate   = ToMilliseconds( card.Other.RegisterDate ).ToString();
            json.other.rank      = card.Other.Rank;
            json.other.cocoa     = card.Other.Cocoa;
            json.other.iPhone    = card.Other.IPhone;
            json.other.android   = card.Other.Android;
            json.other.tokai     = card.Other.Tokai;

            json.sync        = new Object();
            json.sync.lastModified    = ToMilliseconds( card.Sync.LastModified ).ToString();
            json.sync.etag            = RemoveControlCharacter( card.Sync.Etag );
            json.sync.contactID       = RemoveControlCharacter( card.Sync.ContactID );
            json.sync.image1PhotoID   = RemoveControlCharacter( card.Sync.FrontImageId );
            json.sync.image2PhotoID   = RemoveControlCharacter( card.Sync.BackImageId );
            json.sync.updated         = card.Sync.ModifiedFlag;
            json.sync.deleted         = card.Sync.Deleted;
            json.sync.image1Updated   = card.Sync.FrontModifiedFlag;
            json.sync.image2Updated   = card.Sync.BackModifiedFlag;

            if( AllFieldsFlag )
            {
                // The record id is written both here and as the top-level Id below.
                json.sync.id              = card.Sync.Id;
                json.sync.trash           = card.Sync.Trash;
                // Always 0, the NOOP value, whatever SyncOperation the card holds during a run.
                json.sync.syncOperation   = 0;
                // These strings are copied as they are, without RemoveControlCharacter.
                json.sync.image1AlbumID   = card.Sync.FrontAlbumId;
                json.sync.image2AlbumID   = card.Sync.BackAlbumId;
                json.sync.image1URL       = card.Sync.FrontImageURL;
                json.sync.image2URL       = card.Sync.BackImageURL;
                // The download URL keys repeat the image URLs; ToCard does not read them.
                json.sync.image1DownloadURL = card.Sync.FrontImageURL;
                json.sync.image2DownloadURL = card.Sync.BackImageURL;
                json.sync.image1FileId      = card.Sync.FrontFileId;
                json.sync.image2FileId      = card.Sync.BackFileId;

                // The array of empty objects is assigned first and then filled by index, so
                // nativeGoogles has exactly one entry per GoogleNative, in list order, and is an
                // empty array when there are none.
                object[] googleNativeData = new object[card.GoogleNatives.Count];
                for( int i = 0; i < googleNativeData.Length; ++i )
                {
                    googleNativeData[i] = new Object();
                }
                json.nativeGoogles = googleNativeData;

                for( int t = 0; t < card.GoogleNatives.Count; ++t )
                {
                    GoogleNative native = card.GoogleNatives[t];

                    json.nativeGoogles[t].position = native.Position;
                    json.nativeGoogles[t].xml      = native.XML;
                }

                // The recognized key is always written empty, and RcgData is not sent.
                json.recognized = "";
                json.Id = card.Sync.Id;
            }
            // These language and image settings are written in both modes.
            json.language       = card.RecLanguage;
            json.image1Degree   = card.Front.Deg;
            json.image2Degree   = card.Back.Deg;
            json.imageType      = card.ImageType;
            json.recSide        = card.RecSide;
            json.recCompress    = card.ImageCompress;

            // ToString yields the JSON text of the whole object.
            return json.ToString();
        }
    }
}
