/*
 * Keeps syncs in insertion order for position lookup and enumeration, plus a dictionary keyed by
 * ContactID. Syncs with an empty ContactID are listed but not mapped, and a repeated ContactID
 * remaps to the later sync while both stay in the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace WifiSync.Data
{
    /// <summary>
    /// 同期情報のリスト（コンタクトIDでも引ける）
    /// </summary>
    public class SyncList : IEnumerable<Sync>
    {
        public void Add(Sync sync)
        {
            list.Add(sync);
            if (sync.ContactID.Length >= 1)
            {
                map[sync.ContactID] = sync;
            }
        }

        public Sync this[int i]
        {
            get
            {
                return list[i];
            }
        }

        public Sync this[string contactID]
        {
            get
            {
                // A ContactID that is not in the map throws KeyNotFoundException, so callers test
                // with HasContactID first.
                return map[contactID];
            }
        }

        public bool HasContactID(string contactID)
        {
            return map.ContainsKey(contactID);
        }

        public int Size
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// 更新日時の古い順に並べ替える
        /// </summary>
        public void Sort()
        {
            // Only the list is reordered, so positions taken before the sort no longer match;
            // List.Sort is unstable, so syncs with equal LastModified may swap places.
            list.Sort((a, b) => a.LastModified.CompareTo(b.LastModified));
        }

        public IEnumerator<Sync> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        private List<Sync> list = new List<Sync>();
        private Dictionary<string, Sync> map = new Dictionary<string, Sync>();
    }
}
