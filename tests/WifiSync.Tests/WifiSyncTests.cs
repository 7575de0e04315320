/*
 * End-to-end tests of both sync paths. The Wi-Fi path runs against a MobileServer serving a copy
 * of the sample phone data. The USB path reads an export file and writes the import file on the
 * desktop. The Wi-Fi test syncs twice: first a full exchange, then edits on both sides that the
 * second run must carry across. Other tests point WifiSyncClient at MobileServer, a bare
 * HttpListener on the same port, or nothing, and check the exception each answer raises; others
 * feed USBSyncClient broken export files. The helpers read and change the PC database and the
 * phone's mobile.json directly between syncs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Ionic.Zip;
using MobileStub;
using Newtonsoft.Json.Linq;
using WifiSync.Data;
using WifiSync.Error;
using WifiSync.USB;
using WifiSync.USB.Error;
using Xunit;

namespace WifiSync.Tests
{
    public class WifiSyncTests
    {
        [Fact]
        public void WifiSyncAddsChangesAndDeletesBothWays()
        {
            byte[] red = TestData.Jpeg(Color.Red);
            string db = TestData.NewDatabase("pw", TestData.NewCard("山田", "太郎", "山田商会"),
                TestData.NewCard("伊藤", "花子", "伊藤商店"), TestData.NewCard("中村", "一郎", "中村工業"));
            // Gives card 1 the red JPEG so the first sync has an image to carry to the phone.
            Edit(db, 1, (c, card) => new ImageDatabase(db).CreateImage(card, true, red));
            string phone = PhoneFolder();
            var mobile = new MobileServer(phone);
            mobile.Start();
            try
            {
                // false and an address select the Wi-Fi path; the USB test passes true and an
                // export file path instead.
                SyncOperationCounts counts = TestData.Sync(new WifiSyncManager(db, "pw", false, "127.0.0.1"));
                // Order is parent add, update, delete, then child add, update, delete. The seven
                // phone cards afterwards are the three database cards plus the four the phone
                // already held.
                Assert.Equal(new[] { 4, 0, 0, 3, 0, 0 }, Counted(counts));
                Assert.Equal(7, PhoneCards(phone).Count);
                // On the phone an image is stored as the card's ContactID plus _front.jpg; the
                // image set above must arrive unchanged.
                Assert.Equal(red, File.ReadAllBytes(Path.Combine(phone, PcCard(db, "山田").Sync.ContactID + "_front.jpg")));
                // In the other direction, the image stored for a phone card must equal the phone's
                // file once read through the Android converter.
                Assert.Equal(File.ReadAllBytes(Path.Combine(phone, "mobile-0001_front.jpg")), new ImageDatabase(db)
                    .GetImage(PcCard(db, "佐藤"), true, new WifiSyncImageConverter(MobilePlatform.Android)));

                Edit(db, 2, (c, card) =>
                {
                    card.Main.CName = "伊藤物産";
                    card.Sync.ModifiedFlag = true;
                    // The card with id 3 is trashed through the same open database before card 2
                    // is saved.
                    c.TrashCard(3);
                });
                EditPhone(phone, "鈴木", (main, sync) =>
                {
                    main["companyName"] = "青空ソフト株式会社";
                    sync["updated"] = true;
                    // lastModified is the current time as a string of Unix milliseconds, so this
                    // phone edit is the newest change.
                    sync["lastModified"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                });
                // The phone card is only flagged deleted; it stays in mobile.json.
                EditPhone(phone, "田中", (main, sync) => sync["deleted"] = true);
                counts = TestData.Sync(new WifiSyncManager(db, "pw", false, "127.0.0.1"));

                Assert.Equal(new[] { 0, 1, 1, 0, 1, 1 }, Counted(counts));
                Assert.Equal("青空ソフト株式会社", PcCard(db, "鈴木").Main.CName);
                // The card deleted on the phone still exists on the PC, but in its trash.
                Assert.True(PcCard(db, "田中").Sync.Trash);
                JArray cards = PhoneCards(phone);
                Assert.Equal("伊藤物産", (string)PhoneCard(cards, "伊藤")["main"]["companyName"]);
                Assert.Null(PhoneCard(cards, "中村"));
                Assert.Null(PhoneCard(cards, "田中"));
                // Both the PC-trashed card and the phone-deleted card are gone from the phone,
                // leaving 5 of the 7.
                Assert.Equal(5, cards.Count);
            }
            finally
            {
                mobile.Stop();
            }
        }

        [Fact]
        public void UsbSyncWritesImportFile()
        {
            string db = TestData.NewDatabase("pw", TestData.NewCard("山田", "太郎", "山田商会"));
            string export = Path.Combine(TestData.NewFolder(), "export.dat");
            // Writes the sample phone data into the export file that the USB path reads.
            MobileServer.Export(PhoneFolder(), export);
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Directory.CreateDirectory(desktop);
            // The import file goes to the real desktop under a fixed name, so an existing one is
            // saved now and restored in finally.
            string import = Path.Combine(desktop, USBSyncClient.IMPORT_FILENAME);
            // the user's own import file, kept as it was
            byte[] users = File.Exists(import) ? File.ReadAllBytes(import) : null;
            try
            {
                TestData.Sync(new WifiSyncManager(db, "pw", true, export));
                using (ZipFile zip = ZipFile.Read(import))
                {
                    JObject header = JObject.Parse(new StreamReader(zip["header"].OpenReader()).ReadToEnd());
                    Assert.Equal("YMFM_sync_usb_import", (string)header["type"]);
                    // 5 matches the one card entry for the PC card plus four resetsync entries,
                    // one per phone card.
                    Assert.Equal(5, (int)header["count"]);
                    Assert.NotNull(zip["card_PUT_" + PcCard(db, "山田").Sync.ContactID]);
                    Assert.All(new[] { 1, 2, 3, 4 }, i => Assert.NotNull(zip["resetsync_mobile-000" + i]));
                }
            }
            finally
            {
                File.Delete(import);
                if (users != null)
                {
                    File.WriteAllBytes(import, users);
                }
            }
        }

        [Theory]
        [InlineData("locked", typeof(MobileIsLockedException))]
        [InlineData("old", typeof(OldMobileVersionException))]
        [InlineData("error", typeof(MobileErrorMessageException))]
        [InlineData("other", typeof(ConnectToOtherServerException))]
        [InlineData("none", typeof(WifiSyncNetworkException))]
        public void ClientTurnsAnswersIntoErrors(string answer, Type expected)
        {
            var client = new WifiSyncClient("127.0.0.1", "demo\\cards.db");
            var mobile = new MobileServer(PhoneFolder());
            var other = new HttpListener();
            // locked and error need the real MobileServer. old and other need a listener on
            // MobileServer.Port that answers once. none leaves the port unbound so the connection
            // fails.
            bool stub = answer == "locked" || answer == "error";
            if (stub)
            {
                mobile.Start();
            }
            else if (answer != "none")
            {
                other.Prefixes.Add("http://127.0.0.1:" + MobileServer.Port + "/");
                other.Start();
                // Answer handles one request on a pool thread so this thread can make the client
                // call.
                ThreadPool.QueueUserWorkItem(_ => Answer(other, answer == "old"));
            }
            try
            {
                if (answer == "locked")
                {
                    // The first Start succeeds; the second, inside Assert.Throws, must hit
                    // MobileIsLockedException.
                    client.Start();
                }
                // For error, the call asks for a card id the phone does not have; every other case
                // calls Start.
                Action call = answer == "error" ? () => client.GetCard("unknown", true, true) : (Action)client.Start;
                Exception e = Assert.Throws(expected, call);
                if (answer == "error")
                {
                    Assert.Equal("名刺が見つかりません: unknown", e.Message);
                }
            }
            finally
            {
                if (stub)
                {
                    mobile.Stop();
                }
                // Close also ends a pending GetContext in Answer with an exception, which Answer
                // ignores.
                other.Close();
            }
        }

        [Theory]
        [InlineData(null, "ZIPファイルではありません")]
        [InlineData("cards", "headerがありません")]
        [InlineData("header", "typeが間違っています")]
        public void UsbStartRejectsInvalidExportFile(string entry, string message)
        {
            string path = Path.Combine(TestData.NewFolder(), "export.dat");
            if (entry == null)
            {
                File.WriteAllText(path, "not a zip");
            }
            else
            {
                using (var zip = new ZipFile())
                {
                    // Even a header whose type equals the import file's type is rejected, so an
                    // export file must carry some other type.
                    zip.AddEntry(entry, Encoding.UTF8.GetBytes("{\"type\": \"YMFM_sync_usb_import\", \"version\": 1}"));
                    zip.Save(path);
                }
            }
            var client = new USBSyncClient(path);
            Assert.Equal(message, Assert.Throws<InvalidExportFileException>(() => client.Start()).Message);
            client.Dispose();
        }

        /// <summary>
        /// Flattens counts in the order the expected arrays use: parent add, update, delete, then
        /// child add, update, delete.
        /// </summary>
        private static int[] Counted(SyncOperationCounts counts)
        {
            return new[] { SyncNode.Parent, SyncNode.Child }.SelectMany(node =>
                new[] { DisplaySyncOperation.Add, DisplaySyncOperation.Update, DisplaySyncOperation.Delete }
                    .Select(op => counts.GetCount(node, op))).ToArray();
        }

        /// <summary>
        /// Loads one card by id, lets edit change it and use the open database for calls such as
        /// TrashCard, then saves the card with UpdateCard.
        /// </summary>
        private static void Edit(string db, int id, Action<CardDatabase, Card> edit)
        {
            using (var cards = new CardDatabase(db, "pw"))
            {
                Card card = cards.GetCard(id);
                edit(cards, card);
                cards.UpdateCard(card);
            }
        }

        private static Card PcCard(string db, string family)
        {
            using (var cards = new CardDatabase(db, "pw"))
            {
                // Single throws unless exactly one display name starts with the given family name.
                return cards.GetCard(cards.SyncList.Single(s => s.DisplayName.StartsWith(family)).Id);
            }
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so the samples are
        /// found in the source tree, two folders up under stubs/data/mobile, not beside the build
        /// output.
        /// </summary>
        private static string PhoneFolder([CallerFilePath] string source = "")
        {
            string sample = Path.Combine(Path.GetDirectoryName(source), "..", "..", "stubs", "data", "mobile");
            // Each call copies the samples into a new folder, so a test's edits never touch the
            // originals.
            string folder = TestData.NewFolder();
            foreach (string file in Directory.GetFiles(sample))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            return folder;
        }

        private static JArray PhoneCards(string phone)
        {
            return (JArray)JObject.Parse(File.ReadAllText(Path.Combine(phone, "mobile.json")))["cards"];
        }

        private static JToken PhoneCard(JArray cards, string family)
        {
            // The family name is compared with main.firstName; the null returned when no card
            // matches is what the deletion checks expect.
            return cards.FirstOrDefault(c => (string)c["main"]["firstName"] == family);
        }

        private static void EditPhone(string phone, string family, Action<JToken, JToken> edit)
        {
            JObject json = JObject.Parse(File.ReadAllText(Path.Combine(phone, "mobile.json")));
            JToken card = PhoneCard((JArray)json["cards"], family);
            // Throws if no card has that family name, since card is then null.
            edit(card["main"], card["sync"]);
            File.WriteAllText(Path.Combine(phone, "mobile.json"), json.ToString());
        }

        // a server that is not the phone (no "Server: YMFM"), or an old phone (404)
        private static void Answer(HttpListener listener, bool oldMobile)
        {
            try
            {
                // Only one request is handled before the method returns.
                HttpListenerContext context = listener.GetContext();
                context.Response.StatusCode = oldMobile ? 404 : 200;
                if (oldMobile)
                {
                    context.Response.Headers["Server"] = "YMFM";
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                // closed by the test
            }
        }
    }
}
