/*
 * Reads all contacts twice in pages of 50, starting at index 1. The first pass fills ParentCards
 * and the second collects only each card's Sync. The two passes must match in size and, position
 * by position, in ContactID and Etag; otherwise a locked-read GmailException is thrown. Progress
 * runs from 0 to Count/2 during the first pass and from Count/2 to Count during the second.
 */
using System;
using System.Collections.Generic;
using WifiSync.Data;

namespace WifiSync.Gmail {
    public class GmailLoadParentsHandler {
        public int Count { get; set; }
        public CardList ParentCards { get; private set; }

        private Ymgc ymgc = new Ymgc();
        private int index = 1;
        private SyncList secondSyncs = new SyncList();
        /// <summary>
        /// Set once the first pass completes. Together with index it persists across Load calls, so
        /// a later Load skips the first pass and continues the second pass from the current index.
        /// </summary>
        private bool lockedCheck;

        private int progressValue;

        public GmailLoadParentsHandler() {
            this.Count = 0;
            this.ParentCards = new CardList();
        }

        public void Load(SyncProgress.Progress progress) {
            // Count is the expected contact total. At zero, nothing is fetched and ParentCards
            // stays empty.
            if (Count == 0) {
                return;
            }

            var LIST_CONTACTS_SIZE = 50;

            progress(Count, this.progressValue);

            if (!lockedCheck) {
                while (true) {
                    var cards = new List<Card>();
                    GmailUtil.TryTriple(() => {
                        cards = this.ymgc.ListContacts(this.index, LIST_CONTACTS_SIZE);
                    }, progress, Count, progressValue);

                    if (cards.Count == 0) {
                        break;
                    }

                    foreach (var card in cards) {
                        this.ParentCards.Add(card);
                    }

                    index += LIST_CONTACTS_SIZE;

                    // Example with Count = 120: after pages ending at index 51, 101 and 151,
                    // progress becomes 25, 50 and then Count/2 = 60.
                    if (Count > index) {
                        this.progressValue = index / 2;
                    } else {
                        this.progressValue = Count / 2;
                    }

                    progress(Count, this.progressValue);
                }
                this.lockedCheck = true;
                // Rewinding to 1 makes the second pass re-read from the first contact.
                this.index = 1;
            }

            while (true) {
                var cards = new List<Card>();
                GmailUtil.TryTriple(() => {
                    cards = this.ymgc.ListContacts(this.index, LIST_CONTACTS_SIZE);
                }, progress, Count, progressValue);

                if (cards.Count == 0) {
                    break;
                }

                foreach (var card in cards) {
                    secondSyncs.Add(card.Sync);
                }

                index += LIST_CONTACTS_SIZE;

                // Example with Count = 120: index 51 gives (120+50)/2 = 85, index 101 gives 110,
                // and index 151 caps progress at 120.
                if (Count >= index) {
                    this.progressValue = (Count + index - 1) / 2;
                } else {
                    this.progressValue = Count;
                }

                progress(Count, this.progressValue);
            }

            // If the parent is created or deleted during the process of acquiring the contact,
            // it is a conflict
            if (this.ParentCards.Size != secondSyncs.Size) {
                throw new GmailException(OutputCode.ERROR_LOCKED_READ_PHASE, 0);
            }

            // Compares each position in order, so contacts reordered between passes also count as
            // a conflict.
            for (int i = 0; i < this.ParentCards.Size; i++) {
                var firstParent = this.ParentCards[i].Sync;
                var secondParent = secondSyncs[i];

                if (firstParent.ContactID != secondParent.ContactID ||
                    firstParent.Etag != secondParent.Etag) {
                    throw new GmailException(OutputCode.ERROR_LOCKED_READ_PHASE, 0);
                }
            }
        }
    }
}
