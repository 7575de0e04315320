/*
 * Tallies sync operations in six integer slots, each addressed by adding a SyncNode value to a
 * DisplaySyncOperation value. Two separate trash counters sit alongside the slots.
 */
using System.Collections.Generic;

namespace WifiSync.Data {
    public class SyncOperationCounts {
        public int UpdateTrash {
            get;
            set;
        }

        public int Trash {
            get;
            set;
        }

        private List<int> counts = new List<int>();

        public SyncOperationCounts() {
            for (int i = 0; i < 6; i++) {
                this.counts.Add(0);
            }
            this.UpdateTrash = 0;
            this.Trash = 0;
        }

        /// <summary>
        /// The slot index is the sum of the two enum values. A sum outside 0–5 makes the list
        /// indexer throw.
        /// </summary>
        public void SetCount(SyncNode node, DisplaySyncOperation operation, int count) {
            this.counts[(int)node + (int)operation] = count;
        }

        public void IncreaseCount(SyncNode node, DisplaySyncOperation operation) {
            this.counts[(int)node + (int)operation]++;
        }

        public int GetCount(SyncNode node, DisplaySyncOperation operation) {
            return this.counts[(int)node + (int)operation];
        }

        /// <summary>
        /// Adds up only the six slots. UpdateTrash and Trash are not part of the total.
        /// </summary>
        public int Sum() {
            var sum = 0;

            foreach (var count in this.counts) {
                sum = sum + count;
            }

            return sum;
        }
    }
}
