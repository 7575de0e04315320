using System;
using System.Linq;
using WifiSync.Data;
using WifiSync.Gmail;
using Xunit;
using static WifiSync.Data.SyncOperation;

namespace WifiSync.Tests
{
    public class SyncRulesTests
    {
        static readonly DateTime Then = new DateTime(2024, 5, 1, 12, 0, 0);

        // A record from a spec: its etag ("-" for none), then flags: M modified, D deleted,
        // T trash, N newer than the other side, X no contactID (otherwise "c1"). null: no record.
        static Sync Record(string spec)
        {
            if (spec == null)
            {
                return null;
            }
            string[] parts = spec.Split(' ');
            string flags = spec.Substring(parts[0].Length);
            return new Sync
            {
                ContactID = flags.Contains('X') ? "" : "c1",
                Etag = parts[0] == "-" ? "" : parts[0],
                ModifiedFlag = flags.Contains('M'),
                Deleted = flags.Contains('D'),
                Trash = flags.Contains('T'),
                LastModified = flags.Contains('N') ? Then.AddHours(1) : Then,
            };
        }

        static SyncList List(params Sync[] syncs)
        {
            var list = new SyncList();
            foreach (Sync sync in syncs.Where(s => s != null))
            {
                list.Add(sync);
            }
            return list;
        }

        static void Decide(SyncOperationUtil util, Priority priority, string parentSpec, string childSpec,
            SyncOperation parentOp, SyncOperation childOp)
        {
            Sync parent = Record(parentSpec), child = Record(childSpec);
            util.SetSyncOperations(priority, List(parent), List(child));
            Assert.Equal(parentOp, parent?.SyncOperation ?? NOOP);
            Assert.Equal(childOp, child?.SyncOperation ?? NOOP);
        }

        [Theory]
        // Both present and alive: same etag means only the child can have changed.
        [InlineData(Priority.NEWER, "a", "a M", NOOP, UPDATE)]
        [InlineData(Priority.NEWER, "a", "a", NOOP, NOOP)]
        // Different etag: the parent changed; a conflict when the child changed too.
        [InlineData(Priority.FIRST, "a N", "b M", NOOP, UPDATE)]
        [InlineData(Priority.SECOND, "a", "b M N", UPDATE, NOOP)]
        [InlineData(Priority.NEWER, "a", "b M N", NOOP, UPDATE)]
        [InlineData(Priority.NEWER, "a N", "b M", UPDATE, NOOP)]
        [InlineData(Priority.FIRST, "a", "b", UPDATE, NOOP)]
        // The child deleted or trashed it.
        [InlineData(Priority.FIRST, "a T", "a D", NOOP, REMOVE)]
        [InlineData(Priority.SECOND, "a", "a T", NOOP, DELELTE)]
        [InlineData(Priority.SECOND, "a", "b D N", ADDTODEVICE, NOOP)]
        [InlineData(Priority.FIRST, "a N", "b D", NOOP, DELELTE)]
        [InlineData(Priority.NEWER, "a", "b D N", NOOP, DELELTE)]
        [InlineData(Priority.NEWER, "a N", "b D", ADDTODEVICE, NOOP)]
        // The parent is in its trash.
        [InlineData(Priority.SECOND, "a T", "a M N", NOOP, DELETE)]
        [InlineData(Priority.FIRST, "a T N", "a M", NOOP, ADDTODEVICE)]
        [InlineData(Priority.NEWER, "a T", "a M N", NOOP, ADDTODEVICE)]
        [InlineData(Priority.NEWER, "a T N", "a M", NOOP, DELETE)]
        [InlineData(Priority.FIRST, "a T", "a", NOOP, DELETE)]
        // The child was synchronized but the parent no longer has it.
        [InlineData(Priority.FIRST, null, "a M", NOOP, SKIP)]
        [InlineData(Priority.NEWER, null, "a M", NOOP, DELETE)]
        [InlineData(Priority.FIRST, null, "a M D", NOOP, REMOVE)]
        [InlineData(Priority.FIRST, null, "a M T", NOOP, REMOVE)]
        [InlineData(Priority.FIRST, null, "a", NOOP, DELETE)]
        // The child has no sync info: the parent re-posts what it knows, else the child is new.
        [InlineData(Priority.NEWER, "a", "-", FIXED, NOOP)]
        [InlineData(Priority.NEWER, null, "-", NOOP, SKIP)]
        [InlineData(Priority.NEWER, null, "- T", NOOP, NOOP)]
        // Only the parent has it: add it to the child, unless it is in the parent's trash.
        [InlineData(Priority.NEWER, "a", null, SKIP, NOOP)]
        [InlineData(Priority.NEWER, "a T", null, NOOP, NOOP)]
        public void OperationsFollowTheRecordsStateAndPriority(Priority priority, string parent, string child,
            SyncOperation parentOp, SyncOperation childOp)
        {
            Decide(new SyncOperationUtil(), priority, parent, child, parentOp, childOp);
        }

        [Theory]
        // For Gmail a contactID alone makes the child synchronized, so it is never FIXED...
        [InlineData("a", "-", UPDATE, NOOP)]
        // ...and an etag without a contactID is a new record.
        [InlineData(null, "a X", NOOP, SKIP)]
        public void GmailTreatsAChildWithAContactIdAsSynchronized(string parent, string child,
            SyncOperation parentOp, SyncOperation childOp)
        {
            Decide(new GmailSyncOperationUtil(), Priority.NEWER, parent, child, parentOp, childOp);
        }

        static SyncList Ops(params (SyncOperation op, int n)[] groups)
        {
            return List(groups.SelectMany(g => Enumerable.Range(0, g.n)
                .Select(i => new Sync { ContactID = Guid.NewGuid().ToString(), SyncOperation = g.op })).ToArray());
        }

        [Fact]
        public void CountsSayWhatHappensToEachNode()
        {
            SyncList parents = Ops((SKIP, 1), (ADDTODEVICE, 1), (UPDATE, 3), (FIXED, 1), (NOOP, 2));
            parents[6].Trash = parents[7].Trash = true;
            SyncList children = Ops((SKIP, 3), (ADDTODEVICE, 1), (UPDATE, 5), (DELELTE, 6), (DELETE, 7),
                (REMOVE, 1), (FIXED, 1), (NOOP, 1));
            var util = new SyncOperationUtil();

            SyncOperationCounts counts = util.GetOperationCounts(parents, children);

            var cells = new[] { SyncNode.Parent, SyncNode.Child }.SelectMany(node =>
                new[] { DisplaySyncOperation.Add, DisplaySyncOperation.Update, DisplaySyncOperation.Delete }
                    .Select(op => counts.GetCount(node, op)));
            Assert.Equal(new[] { 4, 5, 6, 2, 3, 7 }, cells);
            Assert.Equal(2, counts.Trash);
            Assert.Equal(1, counts.UpdateTrash);
            // Every parent card stays; each child SKIP adds one to the parent.
            Assert.Equal(8 + 3, util.GetCardsCount(parents, children));
        }

        [Fact]
        public void LimitKeepsChildDeletesThenOldestParentsThenChildren()
        {
            Sync deleteNew = new Sync { SyncOperation = DELETE, LastModified = Then.AddHours(5) };
            Sync deleteOld = new Sync { SyncOperation = DELETE, LastModified = Then.AddHours(1) };
            Sync childUpdate = new Sync { SyncOperation = UPDATE, LastModified = Then };
            Sync remove = new Sync { SyncOperation = REMOVE, LastModified = Then.AddHours(3) };
            Sync parentNew = new Sync { SyncOperation = UPDATE, LastModified = Then.AddHours(4) };
            Sync parentOld = new Sync { SyncOperation = SKIP, LastModified = Then.AddHours(2) };
            Sync parentIdle = new Sync { LastModified = Then };
            SyncList children = List(deleteNew, deleteOld, childUpdate, remove);
            SyncList parents = List(parentNew, parentOld, parentIdle);

            int total = new SyncOperationUtil().LimitAndSortSyncOperations(parents, children, 3);

            Assert.Equal(5, total);
            Assert.Equal(new[] { childUpdate, deleteOld, remove, deleteNew }, children);
            Assert.Equal(new[] { parentIdle, parentOld, parentNew }, parents);
            Assert.Equal(new[] { DELETE, DELETE, SKIP, NOOP, NOOP, REMOVE },
                new[] { deleteNew, deleteOld, parentOld, parentNew, childUpdate, remove }.Select(s => s.SyncOperation).ToArray());
        }
    }
}
