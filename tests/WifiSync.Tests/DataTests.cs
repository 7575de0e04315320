using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MelreVia;
using WifiSync.Data;
using WifiSync.Error;
using WifiSync.Gmail;
using Xunit;

namespace WifiSync.Tests
{
    public class DataTests
    {
        static string Xml(Card card)
        {
            var text = new StringWriter();
            new XmlSerializer(typeof(Card)).Serialize(text, card);
            return text.ToString();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CardJsonRoundTripKeepsEveryFieldItCarries(bool allFields)
        {
            var card = new Card { RecLanguage = 2, ImageType = 1, RecSide = 3, ImageCompress = true };
            object[] parts = { card.Main, card.AccessA, card.AccessB, card.Meet, card.Other, card.Sync };
            for (int i = 0; i < parts.Length; i++)
            {
                // Every string, bool, int and date its own value (dates to the millisecond, as sent).
                foreach (var p in parts[i].GetType().GetProperties())
                {
                    Type t = p.PropertyType;
                    object v = t == typeof(string) ? p.Name + i : t == typeof(bool) ? true
                        : t == typeof(int) ? i + p.Name.Length : t == typeof(DateTime)
                        ? new DateTime(2020, 1, 2, 3, 4, i, p.Name.Length, DateTimeKind.Local) : (object)null;
                    if (v != null)
                    {
                        p.SetValue(parts[i], v);
                    }
                }
            }
            card.Sync.Id = 0;
            card.Sync.DisplayName = card.Sync.DisplayCompany = "";
            card.Front.Deg = 90;
            card.Back.Deg = 270;
            card.GoogleNatives.Add(new GoogleNative { Position = 4, XML = "<a b=\"c\"/>" });
            card.Main.Title = "Ti\r\ntle\u0001";
            var parser = new JsonParser { AllFieldsFlag = allFields };
            string json = parser.ToJson(card);
            card.Main.Title = "Title";
            if (!allFields)
            {
                card.Sync.Trash = false;
                card.Sync.FrontAlbumId = card.Sync.BackAlbumId = card.Sync.FrontImageURL = card.Sync.BackImageURL = "";
                card.Sync.FrontFileId = card.Sync.BackFileId = "";
                card.GoogleNatives.Clear();
            }
            Assert.Equal(Xml(card), Xml(parser.ToCard(json)));
        }

        [Fact]
        public void ConvertedCardComesBackWithItsPictures()
        {
            var converter = new WSConverter();
            byte[] front = { 1, (byte)'\n', 2 };
            CardImages got = converter.ConvertCardImages(converter.ConvertCard(TestData.NewCard("山田", "", ""), front, null));
            Assert.Equal("山田", got.Card.Main.FName);
            Assert.Equal(front, got.Front);
            Assert.Null(got.Back);
        }

        [Theory]
        [InlineData("2 0\n{}")]
        [InlineData("2 x 0\n{}")]
        [InlineData("0 0 0\n")]
        [InlineData("2 -1 0\n{}")]
        [InlineData("2 0 1\n{}")]
        public void BadCardHeaderIsRefused(string data)
        {
            Assert.Throws<ApplicationException>(() => new WSConverter().ConvertCardImages(WSUtils.ToBytes(data)));
        }

        [Fact]
        public void SyncListWithoutLastModifiedTakesNow()
        {
            const string item = "{\"contactID\":\"c$\",\"etag\":\"\",\"updated\":true,\"deleted\":false,"
                + "\"image1Updated\":false,\"image2Updated\":false";
            var parser = new JsonParser();
            SyncList list = parser.ToSyncList("[" + item.Replace("$", "1") + "}," + item.Replace("$", "2")
                + ",\"lastModified\":\"1700000000000\"}]");
            Assert.InRange(list["c1"].LastModified, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Equal(parser.ToDateTime(1700000000000), list["c2"].LastModified);
        }

        [Fact]
        public void DatabaseKeepsItsChangesAcrossAReopen()
        {
            Card modified = TestData.NewCard("Smith", "John", "Acme"), synced = TestData.NewCard("Sato", "", "");
            modified.Main.NameOrder = 1;
            modified.Sync = new Sync { ContactID = "c2", Etag = "e2", ModifiedFlag = true };
            synced.Sync = new Sync { ContactID = "c3", Etag = "e3" };
            string path = TestData.NewDatabase("pw", TestData.NewCard("Yamada", "Taro", "Co"), modified, synced);
            using (var db = new CardDatabase(path, "pw"))
            {
                db.SetSynchronizeAccountAndRefreshToken(CardDatabase.ServerGoogle, "me", "token");
                db.SetSynchronizeAccount(CardDatabase.ServerWifi, "phone");
                db.FixParentSyncs();
                Card added = TestData.NewCard("New", "", "");
                db.AddCard(added);
                db.TrashCard(added.Sync.Id);
                Card copy = db.GetCard(1);
                copy.Main.CName = "Changed";
                Assert.Equal("Co", db.GetCard(1).Main.CName);
                db.UpdateCard(copy);
            }
            using (var db = new CardDatabase(path, "pw"))
            {
                Assert.Equal(new[] { "me", "token", "phone", "" }, new[] {
                    db.GetSynchronizeAccount(CardDatabase.ServerGoogle), db.GetSynchronizeRefreshToken(CardDatabase.ServerGoogle),
                    db.GetSynchronizeAccount(CardDatabase.ServerWifi), db.GetSynchronizeRefreshToken(CardDatabase.ServerWifi) });
                Sync[] s = db.SyncList.ToArray();
                Assert.Equal(new[] { "Yamada Taro", "John Smith", "Sato", "New" }, s.Select(x => x.DisplayName));
                Assert.Equal(new[] { "Changed", "Acme", "", "" }, s.Select(x => x.DisplayCompany));
                Assert.Equal(new[] { 1, 2, 3, 4 }, s.Select(x => x.Id));
                // FixParentSyncs: a new contactID and etag, a new etag for a change, the rest as it was.
                Assert.True(s[0].ContactID.Length > 0 && s[0].Etag.Length > 0);
                Assert.True(s[1].ContactID == "c2" && s[1].Etag != "e2" && !s[1].ModifiedFlag);
                Assert.Equal("e3", s[2].Etag);
                Assert.True(s[3].Trash);
            }
        }

        [Fact]
        public void DatabaseRefusesWrongPasswordMissingFileAndMissingRecord()
        {
            string path = TestData.NewDatabase("pw", new Card());
            Assert.Throws<UnauthorizedAccessException>(() => new CardDatabase(path, "other"));
            var none = Assert.Throws<DataBaseException>(() => new CardDatabase(path + ".gone", "pw"));
            Assert.Equal(DataBaseException.ERROR_DATABASE_NONE, none.getErrorCode());
            using (var db = new CardDatabase(path, "pw"))
            {
                db.DeleteCard(1);
                var missing = Assert.Throws<DataBaseException>(() => db.GetCard(1));
                Assert.Equal(DataBaseException.ERROR_DATABASE_RECORD_NONE, missing.getErrorCode());
            }
        }

        [Fact]
        public void ImagesAreStoredUnderNewKeysAndReadBackOrRefused()
        {
            string path = TestData.NewDatabase("pw");
            var images = new ImageDatabase(path);
            var jpegs = new GmailImageConverter();
            var card = new Card();
            byte[] jpeg = TestData.Jpeg(Color.Red);
            images.CreateImage(card, true, jpeg);
            images.CreateImage(card, false, null);
            string key = card.Front.Data;
            string file = Path.Combine(Path.GetDirectoryName(path.Replace('\\', '/')), "cards_images", key);
            Assert.Equal(jpeg, images.GetImage(card, true, jpegs));
            Assert.Null(images.GetImage(card, false, jpegs));
            images.DeleteImage(card, true);
            Assert.Equal("", card.Front.Data);
            Assert.False(File.Exists(file));
            card.Front.Data = key;
            Assert.Throws<ImageLoadException>(() => images.GetImage(card, true, jpegs));
            // A damaged picture is refused the same way.
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            Assert.Throws<ImageLoadException>(() => images.GetImage(card, true, jpegs));
        }
    }
}
