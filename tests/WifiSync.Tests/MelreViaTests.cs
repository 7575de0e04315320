/*
 * Checks the marshalled layout of the MelreVia structs through Marshal.SizeOf and
 * Marshal.OffsetOf. It also checks round trips of the character-code and date converters, the
 * labels ObjectTable loads per table name, and that LogWriter keeps each entry on one line. The
 * layout asserts pin exact byte positions, so reordering, retyping or repacking a field fails
 * here.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using MelreVia;
using ObroLor.Log;
using Xunit;

namespace WifiSync.Tests
{
    public class MelreViaTests
    {
        /// <summary>
        /// Byte offset of the named field in T's unmanaged layout; Marshal.OffsetOf throws
        /// ArgumentException if T has no field by that name.
        /// </summary>
        static int Off<T>(string field) => (int)Marshal.OffsetOf(typeof(T), field);

        [Fact]
        public void SyncInfoIs36BytesWithPaddedFlag()
        {
            Assert.Equal(36, Marshal.SizeOf(typeof(SyncInfo)));
            // limitCount at 4 means limitFlag takes four bytes. parentAddCount at 12 and
            // childDeleteCount at 32 leave bytes 16 to 31 between them, and the size of 36 makes
            // childDeleteCount the last four bytes.
            Assert.Equal(new[] { 0, 4, 8, 12, 32 }, new[] { "limitFlag", "limitCount", "totalOps", "parentAddCount", "childDeleteCount" }.Select(Off<SyncInfo>));
        }

        [Fact]
        public void RecordsMarshalTextAtSizeConstAndBooleansAsOneByte()
        {
            Assert.Equal(151, Marshal.SizeOf(typeof(GroupTable)));
            Assert.Equal(264, Off<Parent>("LastModified"));
            // The two image flags sit one byte apart, so booleans here are marshalled as one byte
            // rather than the default four-byte BOOL.
            Assert.Equal(1, Off<Parent>("IMAGE2_ModifiedFlag") - Off<Parent>("IMAGE1_ModifiedFlag"));
            Assert.Equal(Marshal.SizeOf(typeof(Parent)), Marshal.SizeOf(typeof(Child)));
            // Parent and Child must match byte for byte: the same size, and every Parent field at
            // the same offset in Child.
            Assert.All(typeof(Parent).GetFields(), f => Assert.Equal(Off<Parent>(f.Name), Off<Child>(f.Name)));
        }

        [Fact]
        public void TableNestsAddressTypeAndCardSyncTableLaidOutLikeParent()
        {
            var sync = typeof(CardSyncTable).GetFields().Select(f => f.Name).ToArray();
            Assert.Equal(typeof(Parent).GetFields().Skip(1).Take(15).Select(f => f.Name), sync);
            // Offsets must match Parent only from the third shared field onward.
            Assert.All(sync.Skip(2), f => Assert.Equal(Off<Parent>(f), Off<CardSyncTable>(f)));
            Assert.Equal(2760, Marshal.SizeOf(typeof(CardSyncTable)));
            // cardTable starts right after the 2760-byte cardSyncTable: 8 + 2760 = 2768.
            Assert.Equal(new[] { 4, 8, 8 + 2760 }, new[] { "addressType", "cardSyncTable", "cardTable" }.Select(Off<Table>));
        }

        [Fact]
        public void JapaneseTextSurvivesEveryConversion()
        {
            var code = new ConvertCharacterCode();
            // Mixes kanji, full-width Latin and ASCII; each conversion works string to string and
            // must give back an equal string.
            const string text = "山田太郎 株式会社ＡＢＣ abc";
            Assert.Equal(text, code.ConvertUtf16ToUtf8(text));
            Assert.Equal(text, code.ConvertUtf8ToUtf16(text));
            Assert.Equal(text, code.ConvertUtf8ToSjis(text));
        }

        [Fact]
        public void MillisecondsCountFromUtcEpochAndRoundTrip()
        {
            var conv = new ConvertDateTime();
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            Assert.Equal(0, conv.ConvertDateTimeToMilliseconds(epoch));
            // The result is compared after ToUniversalTime, so the returned DateTime may be in
            // local time.
            Assert.Equal(epoch, conv.ConvertMillisecondsToDateTime(0).ToUniversalTime());
            // The trailing 123 checks that milliseconds survive the round trip.
            Assert.Equal(1700000000123, conv.ConvertDateTimeToMilliseconds(conv.ConvertMillisecondsToDateTime(1700000000123)));
        }

        [Fact]
        public void ObjectTableLabelsBothTables()
        {
            var table = new ObjectTable();
            // GetTableName replaces fieldName in place, so each check reads the array left by the
            // latest call.
            table.GetTableName("AddressTable");
            Assert.Equal(21, table.fieldName.Length);
            Assert.Equal("電話番号2", table.fieldName[20]);
            table.GetTableName("CardTable");
            Assert.Equal(52, table.fieldName.Length);
            Assert.Equal("圧縮フラグ", table.fieldName[50]);
        }

        [Fact]
        public void LogWriterKeepsEachEntryOnOneLine()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string db = dir + "\\cards.db", log = LogUtil.MakeLogPath(db);
            try
            {
                // Two writers append to one file. In the message, a comma becomes \c and CR and LF
                // become the literal text \r\n, so the entry keeps its comma-separated fields on
                // one line.
                new LogWriter(db).AddLog("K", "F", "a,b\r\nc");
                new LogWriter(db).AddLog("K", "F", "d");
                string[] lines = File.ReadAllLines(log);
                Assert.Equal(2, lines.Length);
                Assert.EndsWith(",K,F,a\\cb\\r\\nc", lines[0]);
            }
            finally
            {
                // The log is deleted on its own because MakeLogPath chooses its location, not dir.
                File.Delete(log);
                Directory.Delete(dir, true);
            }
        }
    }
}
