/*
 * Helpers shared by the sync tests. They write a card database as XML into a fresh temp folder,
 * run one complete sync through an ISyncManager, and make sample cards and one-colour JPEGs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;
using WifiSync.Data;
using Xunit;

// The mobile stand-in and the sign-in stand-in listen on fixed ports.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WifiSync.Tests
{
    static class TestData
    {
        // A new database in a new temporary folder; the path uses '\' as the host hands it over.
        public static string NewDatabase(string password, params Card[] cards)
        {
            string dir = NewFolder();
            // Cards get ids 1 to n in argument order, overwriting Sync.Id, and NextId continues
            // after them; with no cards NextId is 1.
            var store = new CardDatabase.Store { Password = password, NextId = cards.Length + 1 };
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].Sync.Id = i + 1;
                store.Cards.Add(cards[i]);
            }
            using (var file = File.Create(Path.Combine(dir, "cards.db")))
            {
                new XmlSerializer(typeof(CardDatabase.Store)).Serialize(file, store);
            }
            return dir + "\\cards.db";
        }

        // One sync as MainWindow runs it: start, database check, load, write, finish.
        public static SyncOperationCounts Sync(ISyncManager manager)
        {
            // The manager is disposed even when a phase throws; Counts is read inside the using,
            // before disposal.
            using (manager)
            {
                // FixParentSyncs runs ahead of Start; the progress callbacks of the load and write
                // phases are ignored.
                manager.FixParentSyncs();
                manager.Start();
                manager.DoDatabaseCheckPhase();
                manager.DoLoadPhase((max, step) => { });
                manager.DoWritePhase((max, step) => { });
                manager.Finish(true, null);
                return manager.Counts;
            }
        }

        public static string NewFolder()
        {
            // The "N" GUID format gives 32 hex digits without hyphens, so each call gets a new,
            // distinct folder.
            string dir = Path.Combine(Path.GetTempPath(), "wifisync-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static Card NewCard(string family, string given, string company)
        {
            var card = new Card();
            // The family name goes into FName and the given name into LName.
            card.Main.FName = family;
            card.Main.LName = given;
            card.Main.CName = company;
            return card;
        }

        /// <summary>
        /// Returns the JPEG bytes of a 40x20 image in one colour, so tests can compare images byte
        /// for byte.
        /// </summary>
        public static byte[] Jpeg(Color color)
        {
            using (var bitmap = new Bitmap(40, 20))
            using (var output = new MemoryStream())
            {
                // Graphics is disposed before Save so the drawing is finished when the bitmap is
                // encoded.
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(color);
                }
                bitmap.Save(output, ImageFormat.Jpeg);
                return output.ToArray();
            }
        }
    }
}
