using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Serialization;
using GoogleSignInStub;
using WifiSync.Data;
using WifiSync.Gmail;
using Xunit;

namespace WifiSync.Tests
{
    public class GmailTests
    {
        [Fact]
        public void SyncAddsUpdatesAndDeletesBothWays()
        {
            string gmail = TestData.NewFolder();
            Environment.SetEnvironmentVariable("YMGC_DIR", gmail);
            NativeYmgc.SetRefreshTokenDirect("token");
            byte[] red = TestData.Jpeg(Color.Red);
            byte[] blue = TestData.Jpeg(Color.Blue);
            File.WriteAllBytes(Path.Combine(gmail, "f1"), red);
            var parser = new JsonParser { AllFieldsFlag = true };
            File.WriteAllText(Path.Combine(gmail, "contacts.json"), "{\"account\": \"me@example.com\", \"contacts\": ["
                + parser.ToJson(Contact("Sato", "c1", "f1")) + "," + parser.ToJson(Contact("Ito", "c2", "")) + "]}");

            string dbPath = TestData.NewDatabase("pw", TestData.NewCard("Suzuki", "Taro", "PC"), TestData.NewCard("Tanaka", "Jiro", "PC"));
            SetGooglePriority(dbPath, Priority.PropriorityParent);
            using (var db = new CardDatabase(dbPath, "pw"))
            {
                Card suzuki = db.GetCard(1);
                // Passing true here matches FrontFileId later, because the blue picture is what
                // Gmail serves for Suzuki's front file.
                new ImageDatabase(dbPath).CreateImage(suzuki, true, blue);
                db.UpdateCard(suzuki);
            }
            string settings = TestData.NewFolder();

            // The first sync starts with no state in the empty settings folder. Each side gains
            // the other's two cards, and the state file is written for the second run.
            SyncOperationCounts first = TestData.Sync(new GmailSyncManager(dbPath, "pw", settings));

            Assert.Equal(2, first.GetCount(SyncNode.Parent, DisplaySyncOperation.Add));
            Assert.Equal(2, first.GetCount(SyncNode.Child, DisplaySyncOperation.Add));
            Assert.True(File.Exists(Path.Combine(settings, "GmailSync.json")));
            List<Card> pc = Pc(dbPath);
            Card pcSato = Find(pc, "Sato");
            Assert.Equal("c1", pcSato.Sync.ContactID);
            Assert.Equal(red, new ImageDatabase(dbPath).GetImage(pcSato, true, new GmailImageConverter()));
            var ymgc = new Ymgc();
            List<Card> contacts = ymgc.ListContacts(1, 50);
            Assert.Equal(4, contacts.Count);
            Card gSuzuki = Find(contacts, "Suzuki");
            Assert.Equal(blue, ymgc.DownloadFile(gSuzuki.Sync.FrontFileId));
            Assert.Equal(gSuzuki.Sync.ContactID, Find(pc, "Suzuki").Sync.ContactID);

            // Both sides change Suzuki (the database's priority lets the PC win, though its change is older),
            // Gmail changes Sato and deletes Ito, the PC trashes Tanaka.
            using (var db = new CardDatabase(dbPath, "pw"))
            {
                Card suzuki = Find(Pc(db), "Suzuki");
                suzuki.Main.CName = "PC edit";
                // The flag marks the card as changed on the PC side, so the second sync sees a
                // conflict with the Gmail edit.
                suzuki.Sync.ModifiedFlag = true;
                suzuki.Sync.LastModified = new DateTime(2000, 1, 1);
                db.UpdateCard(suzuki);
                db.TrashCard(Find(Pc(db), "Tanaka").Sync.Id);
            }
            gSuzuki.Main.CName = "Gmail edit";
            ymgc.UpdateContactsWithImages(gSuzuki, null, false, null, false);
            Card gSato = Find(contacts, "Sato");
            gSato.Main.CName = "Gmail Sato";
            ymgc.UpdateContactsWithImages(gSato, null, false, null, false);
            ymgc.DeleteContactWithImages(Find(contacts, "Ito"));

            // The second sync reuses the same settings folder, so it works from the state saved by
            // the first.
            TestData.Sync(new GmailSyncManager(dbPath, "pw", settings));

            contacts = ymgc.ListContacts(1, 50);
            // Ito, deleted in Gmail, and Tanaka, trashed on the PC, are both gone from Gmail.
            Assert.Equal(new[] { "Sato", "Suzuki" }, contacts.Select(c => c.Main.FName).OrderBy(n => n));
            Assert.Equal("PC edit", Find(contacts, "Suzuki").Main.CName);
            pc = Pc(dbPath);
            // The PC still lists all four cards. Ito is trashed, and both Ito and Tanaka lose
            // their Gmail contact IDs.
            Assert.Equal(4, pc.Count);
            Card pcSuzuki = Find(pc, "Suzuki");
            Assert.Equal("PC edit", pcSuzuki.Main.CName);
            Assert.False(pcSuzuki.Sync.ModifiedFlag);
            Assert.Equal(Find(contacts, "Suzuki").Sync.Etag, pcSuzuki.Sync.Etag);
            pcSato = Find(pc, "Sato");
            Assert.Equal("Gmail Sato", pcSato.Main.CName);
            // Gmail's edit to Sato left its picture alone, so the red picture is still what the PC
            // holds.
            Assert.Equal(red, new ImageDatabase(dbPath).GetImage(pcSato, true, new GmailImageConverter()));
            Assert.True(Find(pc, "Ito").Sync.Trash);
            Assert.Equal("", Find(pc, "Ito").Sync.ContactID);
            Assert.Equal("", Find(pc, "Tanaka").Sync.ContactID);
        }

        [Fact]
        public async Task SignInCodeIsExchangedOnceForARefreshToken()
        {
            var server = new SignInServer(18085);
            server.Start();
            try
            {
                // The test expects the connectivity check to succeed while the sign-in server
                // runs. The test below expects it to fail when the server is not running.
                Assert.True(new InternetConnectedState().IsInternetConnected());
                using (var receiver = new AuthCodeReceiver())
                {
                    receiver.Start();
                    // A browser may open a connection to the receiver and close it without a request.
                    new System.Net.Sockets.TcpClient("127.0.0.1", new Uri(receiver.RedirectURI).Port).Close();
                    // The browser's part: follow the sign-in's redirect to the receiver.
                    Task<string> browser = Task.Run(() => new WebClient().DownloadString(
                        "http://127.0.0.1:18085/o/oauth2/auth?response_type=code&redirect_uri=" + Uri.EscapeDataString(receiver.RedirectURI)));
                    // This gets the code from the redirect the browser task sent. The browser task
                    // is then awaited so that its request has finished.
                    string code = receiver.GetAuthCode();
                    await browser;
                    var tokens = new RefreshTokenManager();

                    // The same code works once. A second exchange with it must fail with the
                    // authentication error.
                    Assert.NotEmpty(tokens.GetRefreshToken(code, receiver.RedirectURI));
                    var e = Assert.Throws<GmailException>(() => tokens.GetRefreshToken(code, receiver.RedirectURI));
                    Assert.Equal(GmailException.ERROR_AUTHENTICATION_FAILED, e.GetErrorCode());
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TokenExchangeWithoutTheServerIsAConnectionError()
        {
            Assert.False(new InternetConnectedState().IsInternetConnected());
            // With no sign-in server on port 18085, the exchange must report a connection error
            // rather than an authentication error.
            var e = Assert.Throws<GmailException>(() => new RefreshTokenManager().GetRefreshToken("code", "http://127.0.0.1:1/"));
            Assert.Equal(GmailException.ERROR_INTERNET_CONNECTION, e.GetErrorCode());
        }

        private static Card Contact(string family, string contactID, string fileId)
        {
            Card card = TestData.NewCard(family, "", "Gmail");
            card.Sync.ContactID = contactID;
            // The etag is derived from the contact ID so that each contact starts with its own
            // etag.
            card.Sync.Etag = contactID + "-etag";
            card.Sync.FrontFileId = fileId;
            return card;
        }

        private static Card Find(IEnumerable<Card> cards, string family)
        {
            // Single throws when no card or more than one card has the family name, so the names
            // in each test must be unique.
            return cards.Single(c => c.Main.FName == family);
        }

        private static List<Card> Pc(CardDatabase db)
        {
            // The cards are read through the sync list. Trashed cards such as Ito are still
            // counted, as the four-card check shows.
            return db.SyncList.Select(s => db.GetCard(s.Id)).ToList();
        }

        private static List<Card> Pc(string dbPath)
        {
            using (var db = new CardDatabase(dbPath, "pw"))
            {
                return Pc(db);
            }
        }

        private static void SetGooglePriority(string dbPath, Priority priority)
        {
            // The database path may use backslashes. Switching to the platform's separator lets
            // the XML file open on any OS.
            string path = dbPath.Replace('\\', Path.DirectorySeparatorChar);
            var xml = new XmlSerializer(typeof(CardDatabase.Store));
            CardDatabase.Store store;
            using (var file = File.OpenRead(path))
            {
                store = (CardDatabase.Store)xml.Deserialize(file);
            }
            // This adds a Google server entry with the given priority straight to the database
            // file, and File.Create below overwrites the old contents.
            store.Servers.Add(new CardDatabase.Server { Id = CardDatabase.ServerGoogle, Priority = priority });
            using (var file = File.Create(path))
            {
                xml.Serialize(file, store);
            }
        }
    }
}
