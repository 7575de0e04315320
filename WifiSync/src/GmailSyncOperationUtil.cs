/*
 * Decides, for two SyncLists matched by ContactID, which sync operation each record gets, then
 * counts, lists and caps those operations. SetSyncOperations must run first: it pairs each child
 * with the parent of the same ContactID and, where Etags or modification states disagree, lets
 * Priority pick the outcome, FIRST and SECOND fixing it and any other value deferring to the newer
 * LastModified. Operations are stored on the Sync objects, which the counting, listing and
 * limiting methods then read. GmailSyncOperationUtil changes only how a child counts as
 * synchronized and drops the pairing of unsynchronized children.
 */
using System;
using WifiSync.Data;

namespace WifiSync
{
    public class SyncOperationUtil
    {
        /// <summary>
        /// Records whose case matches no branch keep the SyncOperation they came in with.
        /// </summary>
        public void SetSyncOperations(Priority priority, SyncList parents, SyncList children)
        {
            foreach (Sync child in children)
            {
                if (IsChildSychronized(child))
                {
                    if (parents.HasContactID(child.ContactID))
                    {
                        Sync parent = parents[child.ContactID];
                        // A deleted or trashed child takes precedence over a trashed parent; the
                        // parent's Trash flag matters only when the child is live.
                        if (child.Deleted || child.Trash)
                        {
                            SetSyncOperationDelete(priority, parent, child);
                        }
                        else if (parent.Trash)
                        {
                            SetSyncOperationTrash(priority, parent, child);
                        }
                        else
                        {
                            SetSyncOperationUpdate(priority, parent, child);
                        }
                    }
                    else if (child.ModifiedFlag && !child.Deleted && !child.Trash)
                    {
                        if (priority == Priority.FIRST)
                        {
                            child.SyncOperation = SyncOperation.SKIP;
                        }
                        else
                        {
                            child.SyncOperation = SyncOperation.DELETE;
                        }
                    }
                    else if (child.Deleted || child.Trash)
                    {
                        child.SyncOperation = SyncOperation.REMOVE;
                    }
                    else
                    {
                        child.SyncOperation = SyncOperation.DELETE;
                    }
                }
                else if (!FixChild(parents, child) && !child.Trash)
                {
                    child.SyncOperation = SyncOperation.SKIP;
                }
            }
            // A live parent with no child of the same ContactID gets SKIP; trashed parents keep
            // their operation.
            foreach (Sync parent in parents)
            {
                if (!parent.Trash && !children.HasContactID(parent.ContactID))
                {
                    parent.SyncOperation = SyncOperation.SKIP;
                }
            }
        }

        /// <summary>
        /// With equal Etags only a modified child needs UPDATE. With differing Etags an unmodified
        /// child leaves the parent to be updated, while a modified one lets priority decide; with
        /// neither FIRST nor SECOND the child wins only if strictly newer, so child 10:05 against
        /// parent 10:00 marks the child UPDATE and equal times mark the parent.
        /// </summary>
        private void SetSyncOperationUpdate(Priority priority, Sync parent, Sync child)
        {
            if (child.Etag == parent.Etag)
            {
                if (child.ModifiedFlag)
                {
                    child.SyncOperation = SyncOperation.UPDATE;
                }
            }
            else
            {
                if (child.ModifiedFlag)
                {
                    if (priority == Priority.SECOND)
                    {
                        parent.SyncOperation = SyncOperation.UPDATE;
                    }
                    else if (priority == Priority.FIRST)
                    {
                        child.SyncOperation = SyncOperation.UPDATE;
                    }
                    else if (child.LastModified > parent.LastModified)
                    {
                        child.SyncOperation = SyncOperation.UPDATE;
                    }
                    else
                    {
                        parent.SyncOperation = SyncOperation.UPDATE;
                    }
                }
                else
                {
                    parent.SyncOperation = SyncOperation.UPDATE;
                }
            }
        }

        /// <summary>
        /// A trashed parent turns the child into REMOVE. Otherwise equal Etags mark the child
        /// DELELTE, and differing Etags go to priority, where SECOND, or another priority with a
        /// parent at least as new, marks the parent ADDTODEVICE instead.
        /// </summary>
        private void SetSyncOperationDelete(Priority priority, Sync parent, Sync child)
        {
            if (parent.Trash)
            {
                child.SyncOperation = SyncOperation.REMOVE;
            }
            else
            {
                if (parent.Etag == child.Etag)
                {
                    child.SyncOperation = SyncOperation.DELELTE;
                }
                else
                {
                    if (priority == Priority.SECOND)
                    {
                        parent.SyncOperation = SyncOperation.ADDTODEVICE;
                    }
                    else if (priority == Priority.FIRST)
                    {
                        child.SyncOperation = SyncOperation.DELELTE;
                    }
                    else if (child.LastModified > parent.LastModified)
                    {
                        child.SyncOperation = SyncOperation.DELELTE;
                    }
                    else
                    {
                        parent.SyncOperation = SyncOperation.ADDTODEVICE;
                    }
                }
            }
        }

        /// <summary>
        /// Reached when the parent is trashed and the child live: an unmodified child becomes
        /// DELETE; a modified one becomes ADDTODEVICE under FIRST, or under a priority other than
        /// SECOND when strictly newer than the parent, and DELETE otherwise.
        /// </summary>
        private void SetSyncOperationTrash(Priority priority, Sync parent, Sync child)
        {
            if (child.ModifiedFlag)
            {
                if (priority == Priority.SECOND)
                {
                    child.SyncOperation = SyncOperation.DELETE;
                }
                else if (priority == Priority.FIRST)
                {
                    child.SyncOperation = SyncOperation.ADDTODEVICE;
                }
                else if (child.LastModified > parent.LastModified)
                {
                    child.SyncOperation = SyncOperation.ADDTODEVICE;
                }
                else
                {
                    child.SyncOperation = SyncOperation.DELETE;
                }
            }
            else
            {
                child.SyncOperation = SyncOperation.DELETE;
            }
        }

        /// <summary>
        /// Parents plus SKIP children: 5 parents and 2 children marked SKIP give 7.
        /// </summary>
        public int GetCardsCount(SyncList parents, SyncList children)
        {
            int count = parents.Size;
            foreach (Sync child in children)
            {
                if (child.SyncOperation == SyncOperation.SKIP)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Parent SKIP and ADDTODEVICE count as LOCAL adds and parent UPDATE as a LOCAL update;
        /// child SKIP and ADDTODEVICE count as WEBSYNC adds, UPDATE as a WEBSYNC update, DELELTE as
        /// a WEBSYNC delete and DELETE as a LOCAL delete. Trash counts trashed parents whatever
        /// their operation, and UpdateTrash counts child ADDTODEVICE.
        /// </summary>
        public SyncOperationCounts GetOperationCounts(SyncList parents, SyncList children)
        {
            SyncOperationCounts counts = new SyncOperationCounts();
            foreach (Sync parent in parents)
            {
                if ((parent.SyncOperation == SyncOperation.SKIP) || (parent.SyncOperation == SyncOperation.ADDTODEVICE))
                {
                    counts.IncreaseCount(SyncNode.LOCAL, DisplaySyncOperation.Add);
                }
                else if (parent.SyncOperation == SyncOperation.UPDATE)
                {
                    counts.IncreaseCount(SyncNode.LOCAL, DisplaySyncOperation.Update);
                }
                if (parent.Trash)
                {
                    counts.Trash++;
                }
            }
            foreach (Sync child in children)
            {
                if (child.SyncOperation == SyncOperation.SKIP)
                {
                    counts.IncreaseCount(SyncNode.WEBSYNC, DisplaySyncOperation.Add);
                }
                else if (child.SyncOperation == SyncOperation.UPDATE)
                {
                    counts.IncreaseCount(SyncNode.WEBSYNC, DisplaySyncOperation.Update);
                }
                else if (child.SyncOperation == SyncOperation.ADDTODEVICE)
                {
                    counts.IncreaseCount(SyncNode.WEBSYNC, DisplaySyncOperation.Add);
                    counts.UpdateTrash++;
                }
                else if (child.SyncOperation == SyncOperation.DELELTE)
                {
                    counts.IncreaseCount(SyncNode.WEBSYNC, DisplaySyncOperation.Delete);
                }
                else if (child.SyncOperation == SyncOperation.DELETE)
                {
                    counts.IncreaseCount(SyncNode.LOCAL, DisplaySyncOperation.Delete);
                }
            }
            return counts;
        }

        /// <summary>
        /// Returns the records behind each count of GetOperationCounts using the same operation
        /// tests; any operation other than Add or Update selects the delete lists.
        /// </summary>
        public SyncList GetSyncs(SyncList parents, SyncList children, SyncNode node, DisplaySyncOperation operation)
        {
            SyncList syncs = new SyncList();
            if (node == SyncNode.WEBSYNC)
            {
                if (operation == DisplaySyncOperation.Add)
                {
                    foreach (Sync child in children)
                    {
                        if ((child.SyncOperation == SyncOperation.SKIP) || (child.SyncOperation == SyncOperation.ADDTODEVICE))
                        {
                            syncs.Add(child);
                        }
                    }
                }
                else if (operation == DisplaySyncOperation.Update)
                {
                    foreach (Sync child in children)
                    {
                        if (child.SyncOperation == SyncOperation.UPDATE)
                        {
                            syncs.Add(child);
                        }
                    }
                }
                else
                {
                    foreach (Sync child in children)
                    {
                        if (child.SyncOperation == SyncOperation.DELELTE)
                        {
                            // A WEBSYNC delete lists the matching parent, not the child; DELELTE
                            // is assigned here only by SetSyncOperationDelete, which runs only for
                            // a child whose parent exists.
                            syncs.Add(parents[child.ContactID]);
                        }
                    }
                }
            }
            else
            {
                if (operation == DisplaySyncOperation.Add)
                {
                    foreach (Sync parent in parents)
                    {
                        if (parent.SyncOperation == SyncOperation.SKIP || parent.SyncOperation == SyncOperation.ADDTODEVICE)
                        {
                            syncs.Add(parent);
                        }
                    }
                }
                else if (operation == DisplaySyncOperation.Update)
                {
                    foreach (Sync parent in parents)
                    {
                        if (parent.SyncOperation == SyncOperation.UPDATE)
                        {
                            syncs.Add(parent);
                        }
                    }
                }
                else
                {
                    foreach (Sync child in children)
                    {
                        if (child.SyncOperation == SyncOperation.DELETE)
                        {
                            syncs.Add(child);
                        }
                    }
                }
            }
            return syncs;
        }

        /// <summary>
        /// Sorts both lists, then grants at most limit operations in a fixed order: child DELETEs,
        /// then each parent not NOOP, then children not NOOP, REMOVE or DELETE; anything past the
        /// limit becomes NOOP, and REMOVE children are neither counted nor capped. Returns the
        /// number seen before capping: limit 3 with 2 child DELETEs, 2 parent operations and 1
        /// child UPDATE keeps the deletes and the first parent, sets the rest to NOOP and returns
        /// 5.
        /// </summary>
        public int LimitAndSortSyncOperations(SyncList parents, SyncList children, int limit)
        {
            parents.Sort();
            children.Sort();
            int count = 0;
            int opeCount = 0;
            foreach (Sync child in children)
            {
                if (child.SyncOperation == SyncOperation.DELETE)
                {
                    opeCount++;
                    if (count >= limit)
                    {
                        child.SyncOperation = SyncOperation.NOOP;
                    }
                    else
                    {
                        count++;
                    }
                }
            }
            foreach (Sync parent in parents)
            {
                if (parent.SyncOperation != SyncOperation.NOOP)
                {
                    opeCount++;
                    if (count >= limit)
                    {
                        parent.SyncOperation = SyncOperation.NOOP;
                    }
                    else
                    {
                        count++;
                    }
                }
            }
            foreach (Sync child in children)
            {
                // DELETE children were handled by the first pass, so they are excluded here to
                // avoid counting them twice.
                if ((child.SyncOperation != SyncOperation.NOOP) && (child.SyncOperation != SyncOperation.REMOVE) && (child.SyncOperation != SyncOperation.DELETE))
                {
                    opeCount++;
                    if (count >= limit)
                    {
                        child.SyncOperation = SyncOperation.NOOP;
                    }
                    else
                    {
                        count++;
                    }
                }
            }
            return opeCount;
        }

        /// <summary>
        /// The base rule treats a child with a nonempty Etag as already synchronized.
        /// </summary>
        protected virtual bool IsChildSychronized(Sync sync)
        {
            if (sync.Etag.Length >= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the parent with the child's ContactID as FIXED and reports whether one existed;
        /// the child's own operation is left unchanged.
        /// </summary>
        protected virtual bool FixChild(SyncList parents, Sync child)
        {
            if (parents.HasContactID(child.ContactID))
            {
                Sync parent = parents[child.ContactID];
                parent.SyncOperation = SyncOperation.FIXED;
                return true;
            }
            return false;
        }
    }
}

namespace WifiSync.Gmail
{
    public class GmailSyncOperationUtil : SyncOperationUtil
    {
        /// <summary>
        /// A child counts as synchronized once it carries a ContactID, whatever its Etag.
        /// </summary>
        protected override bool IsChildSychronized(Sync sync)
        {
            if (sync.ContactID.Length >= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Never pairs an unsynchronized child with a parent, so no parent is marked FIXED and such
        /// children become SKIP unless trashed.
        /// </summary>
        protected override bool FixChild(SyncList parents, Sync child)
        {
            return false;
        }
    }
}
