/*
 * Converts between DateTime and milliseconds since the Unix epoch by way of UTC ticks, writing
 * each result to the console.
 */
using System;

namespace MelreVia
{
    class ConvertDateTime
    {
        // DataTime から Milliseconds への変換（UTCに変換して計算）
        public long ConvertDateTimeToMilliseconds(DateTime inputTime)
        {
            try
            {
                // A value of Unspecified kind is treated as local time here; a Utc value passes
                // through unchanged.
                DateTime dt_UTC = inputTime.ToUniversalTime();
                DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                // There are 10,000 ticks per millisecond, so one second past the epoch is
                // 10,000,000 ticks and gives 1000; integer division drops sub-millisecond parts.
                long info = (dt_UTC.Ticks - dt1970.Ticks) / 10000;

                System.Console.WriteLine("DataTimeToMilliseconds: {0}", info);
                return info;
            }
            catch (Exception)
            {
                //Error処理
                System.Console.WriteLine("ConvertMilliseconds - SyncView.cs");
                System.Console.WriteLine("DataTimeを変換できていません。");
                return -1;
            }
        }

        // Milliseconds から DataTime への変換（ローカルタイムに変換してある）
        public DateTime ConvertMillisecondsToDateTime(long inputData)
        {
            DateTime unixTimeStampEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Reverses the scaling above; a result outside DateTime's range throws, and nothing
            // here catches it.
            DateTime unixTimeStampStart = new DateTime(unixTimeStampEpoch.Ticks + inputData * 10000, DateTimeKind.Utc);

            DateTime from_dt = unixTimeStampStart.ToLocalTime();

            System.Console.WriteLine("MillisecondsToDataTime: {0}", from_dt);
            return from_dt;
        }
    }
}
