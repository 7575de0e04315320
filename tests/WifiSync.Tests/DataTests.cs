/*
 * Checks the card data layer on its own: a Card is turned into JSON and back, and the result is
 * compared as XML. It also checks that bad card headers are refused, that sync-list entries get
 * their dates, and that the Gmail picture converter passes or rejects bytes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using WifiSync.Data;
using WifiSync.Error;
using WifiSync.Gmail;
using Xunit;

namespace WifiSync.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Comparing the XmlSerializer text of two cards compares every serialized property at
        /// once, down through nested parts and lists.
        /// </summary>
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
            // Every part gets values that differ from part to part. With index i, a string
            // property P becomes "P" + i, an int becomes i plus the length of P, and a DateTime
            // uses second i and a millisecond equal to the length of P. For example, part 2's
            // Title is "Title2". Properties of other types are left as they were.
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
            // The test expects these fields to come back as 0 and empty strings, so the expected
            // card is set to match before it is serialized.
            card.Sync.Id = 0;
            card.Sync.DisplayName = card.Sync.DisplayCompany = "";
            card.Front.Deg = 90;
            card.Back.Deg = 270;
            card.GoogleNatives.Add(new GoogleNative { Position = 4, XML = "<a b=\"c\"/>" });
            card.Main.Title = "Ti\r\ntle\u0001";
            var parser = new JsonParser { AllFieldsFlag = allFields };
            string json = parser.ToJson(card);
            card.Main.Title = "Title";
            // Without AllFieldsFlag, the test expects these sync fields and the GoogleNatives list
            // not to survive the round trip, so the expected card drops them too.
            if (!allFields)
            {
                card.Sync.Trash = false;
                card.Sync.FrontAlbumId = card.Sync.BackAlbumId = card.Sync.FrontImageURL = card.Sync.BackImageURL = "";
                card.Sync.FrontFileId = card.Sync.BackFileId = "";
                card.GoogleNatives.Clear();
            }
            Assert.Equal(Xml(card), Xml(parser.ToCard(json)));
        }

        [Theory]
        [InlineData("2 0\n{}")]
        [InlineData("2 x 0\n{}")]
        [InlineData("0 0 0\n")]
        [InlineData("2 -1 0\n{}")]
        [InlineData("2 0 1\n{}")]
        public void BadCardHeaderIsRefused(string data)
        {
            // Each case is a header line followed by a body: a missing field, a non-number, an
            // empty body, a negative value and a nonzero last value. Every one of them must throw.
            Assert.Throws<ApplicationException>(() => new WSConverter().ConvertCardImages(WSUtils.ToBytes(data)));
        }

        [Fact]
        public void SyncListWithoutLastModifiedTakesNow()
        {
            const string item = "{\"contactID\":\"c$\",\"etag\":\"\",\"updated\":true,\"deleted\":false,"
                + "\"image1Updated\":false,\"image2Updated\":false";
            var parser = new JsonParser();
            // Only c2 carries lastModified, so c1 shows what ToSyncList does when that field is
            // missing.
            SyncList list = parser.ToSyncList("[" + item.Replace("$", "1") + "}," + item.Replace("$", "2")
                + ",\"lastModified\":\"1700000000000\"}]");
            Assert.InRange(list["c1"].LastModified, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Equal(parser.ToDateTime(1700000000000), list["c2"].LastModified);
        }

        [Fact]
        public void GmailPicturesPassJpegAndRefuseDamagedData()
        {
            var jpegs = new GmailImageConverter();
            byte[] jpeg = TestData.Jpeg(Color.Red);
            // Valid JPEG bytes must come back unchanged, null gives null, and bytes that are not
            // an image throw.
            Assert.Equal(jpeg, jpegs.Convert(jpeg, 0));
            Assert.Null(jpegs.Convert(null, 0));
            Assert.Throws<ImageLoadException>(() => jpegs.Convert(new byte[] { 1, 2, 3 }, 0));
        }
    }
}
