/*
 * Turns a JSON array of sync records into a SyncList, and converts between DateTime and
 * milliseconds since 1970 UTC. ToSyncList walks the parsed array and copies each item's fields
 * into a new Sync. It reads lastModified, a string of milliseconds, through ToDateTime.
 * ToMilliseconds is the inverse of ToDateTime.
 */
using System;
using System.Dynamic;
using System.Web;

using Codeplex.Data;

using WifiSync.Data;

namespace WifiSync
{
    public partial class JsonParser
    {
        public SyncList ToSyncList(string jsonString)
        {
            var result = DynamicJson.Parse(jsonString);

            SyncList syncList = new SyncList();

            foreach (var item in result)
            {
                Sync sync = new Sync();
                sync.ContactID = item.contactID;
                sync.Etag = item.etag;
                sync.ModifiedFlag = item.updated;
                sync.Deleted = item.deleted;
                try
                {
                    // lastModified is parsed from a string. A missing value (null) or non-numeric
                    // text falls back to the current local time instead of failing the whole list.
                    sync.LastModified = this.ToDateTime(long.Parse(item.lastModified));
                }
                catch (System.FormatException)
                {
                    sync.LastModified = DateTime.Now;
                }
                catch (ArgumentNullException)
                {
                    sync.LastModified = DateTime.Now;
                }
                sync.FrontImageId = item.image1PhotoID;
                sync.BackImageId = item.image2PhotoID;
                sync.FrontModifiedFlag = item.image1Updated;
                sync.BackModifiedFlag = item.image2Updated;
                sync.DisplayName = item.displayName;
                sync.DisplayCompany = item.displayCompany;

                syncList.Add(sync);
            }
            return syncList;
        }

        public DateTime ToDateTime(long inputData)
        {
            DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // One millisecond is 10,000 ticks, so an input of 1000 gives 1970-01-01 00:00:01 UTC
            // before the conversion to local time.
            DateTime tmpTime = new DateTime(baseTime.Ticks + (inputData * 10000), DateTimeKind.Utc);

            DateTime localTime = tmpTime.ToLocalTime();

            return localTime;
        }

        public long ToMilliseconds(DateTime inputTime)
        {
            DateTime t1 = inputTime.ToUniversalTime();
            DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Integer division drops sub-millisecond ticks. ToUniversalTime treats an Unspecified
            // input as local time.
            long milli = (t1.Ticks - baseTime.Ticks) / 10000;

            return milli;
        }
    }
}
