/*
 * Builds a new Card from JSON in the shape ToJson writes: DynamicJson parses the text, then each
 * field is copied by name into Main, both contact blocks, Meet, Other, Sync and the image
 * settings. Dates arrive as strings of milliseconds and pass through long.Parse and ToDateTime.
 * The trash flag, the album, URL and file ids and GoogleNatives are read only when AllFieldsFlag
 * is set; otherwise they keep their Card defaults. Sync.Id, the display texts and the image keys
 * are not set here.
 */
using System;
using WifiSync.Data;
using Codeplex.Data;  // Codeplex.Data.DynamicJson  


namespace WifiSync
{
    public partial class JsonParser
    {
        public Card ToCard(String jsonString)
        {
            Card cd = new Card();

            dynamic jsonobj = DynamicJson.Parse(jsonString);

            cd.Main.FName = jsonobj.main.firstName;
            cd.Main.LName = jsonobj.main.lastName;
            cd.Main.FNameR = jsonobj.main.firstNameRuby;
            cd.Main.LNameR = jsonobj.main.lastNameRuby;
            // The cast turns the parsed JSON number into the int the property needs; bool and
            // string fields are assigned as they come.
            cd.Main.NameOrder = (int)jsonobj.main.nameOrder;
            cd.Main.CName = jsonobj.main.companyName;
            cd.Main.CNameR = jsonobj.main.companyNameRuby;
            cd.Main.Title = jsonobj.main.title;
            cd.Main.Assign = jsonobj.main.assign;
            cd.Main.GroupName = jsonobj.main.group;
            cd.Main.Check = jsonobj.main.check;

            ToAccess(cd.AccessA, jsonobj.addressA);
            ToAccess(cd.AccessB, jsonobj.addressB);

            cd.Meet.Date = jsonobj.meet.date;
            cd.Meet.Place = jsonobj.meet.place;
            cd.Meet.Subject = jsonobj.meet.subject;
            cd.Meet.Remark = jsonobj.meet.remark;
            cd.Meet.Memo = jsonobj.meet.memo;


            cd.Other.Mark1 = jsonobj.other.mark1;
            cd.Other.Mark2 = jsonobj.other.mark2;
            cd.Other.Mark3 = jsonobj.other.mark3;
            cd.Other.Mark4 = jsonobj.other.mark4;
            cd.Other.Mark5 = jsonobj.other.mark5;
            cd.Other.Mark6 = jsonobj.other.mark6;
            cd.Other.Mark7 = jsonobj.other.mark7;
            cd.Other.Mark8 = jsonobj.other.mark8;
            cd.Other.Creator = jsonobj.other.creator;
            cd.Other.Prefix = jsonobj.other.prefix;            
            cd.Other.Skype = jsonobj.other.skype;
            // ToJson writes these dates as strings, so they are parsed with long.Parse, which
            // throws FormatException when the text is not a whole number.
            cd.Other.UpdateDate = ToDateTime(long.Parse(jsonobj.other.updateDate));
            cd.Other.RegisterDate = ToDateTime(long.Parse(jsonobj.other.createDate));
            cd.Other.Rank = (int)(jsonobj.other.rank);
            cd.Other.Cocoa = jsonobj.other.cocoa;
            cd.Other.IPhone = jsonobj.other.iPhone;
            cd.Other.Android = jsonobj.other.android;
            cd.Other.Tokai = jsonobj.other.tokai;

            cd.Sync.LastModified = ToDateTime(long.Parse(jsonobj.sync.lastModified));
            // An empty contactID leaves the card out of SyncList's ContactID lookup, and
            // FixParentSyncs will give it a new one.
            cd.Sync.ContactID = jsonobj.sync.contactID;
            cd.Sync.Etag = jsonobj.sync.etag;
            // The JSON key updated maps to ModifiedFlag, and image1 and image2 mean the front and
            // back pictures.
            cd.Sync.ModifiedFlag = jsonobj.sync.updated;
            cd.Sync.Deleted = jsonobj.sync.deleted;
            cd.Sync.FrontModifiedFlag = jsonobj.sync.image1Updated;
            cd.Sync.BackModifiedFlag = jsonobj.sync.image2Updated;
            cd.Sync.FrontImageId = jsonobj.sync.image1PhotoID;
            cd.Sync.BackImageId = jsonobj.sync.image2PhotoID;
            if (AllFieldsFlag)
            {
                cd.Sync.Trash = jsonobj.sync.trash;
                cd.Sync.FrontAlbumId = jsonobj.sync.image1AlbumID;
                cd.Sync.BackAlbumId = jsonobj.sync.image2AlbumID;
                cd.Sync.FrontImageURL = jsonobj.sync.image1URL;
                cd.Sync.BackImageURL = jsonobj.sync.image2URL;
                cd.Sync.FrontFileId = jsonobj.sync.image1FileId;
                cd.Sync.BackFileId = jsonobj.sync.image2FileId;

                GoogleNative googleNative;
                // Each nativeGoogles element becomes a new GoogleNative, appended in array order
                // to the card's list, which starts empty.
                foreach (var native in jsonobj.nativeGoogles)
                {
                    googleNative = new GoogleNative();
                    googleNative.Position = (int)native.position;
                    googleNative.XML = native.xml;
                    cd.GoogleNatives.Add(googleNative);
                }
            }

            // These language and image settings are read in both modes.
            cd.RecLanguage = (int)jsonobj.language;
            cd.Front.Deg = (int)jsonobj.image1Degree;
            cd.Back.Deg = (int)jsonobj.image2Degree;
            cd.ImageType = (int)jsonobj.imageType;
            cd.RecSide = (int)jsonobj.recSide;
            cd.ImageCompress = jsonobj.recCompress;

            return cd;
        }
    }
}
