/*
 * Calls the library's public classes as a caller would and prints what they return.
 */
using System;
using System.Runtime.InteropServices;
using MelreVia;
using ObroLor.Log;

namespace MelreVia.Example
{
    class Program
    {
        static void Main()
        {
            // 文字コード変換
            ConvertCharacterCode code = new ConvertCharacterCode();
            string text = "山田太郎 Yamada";
            // Each of the three calls gets the same source string, so the lines show what each
            // method makes of one input rather than a chain of conversions.
            Console.WriteLine("UTF-16 -> UTF-8: " + code.ConvertUtf16ToUtf8(text));
            Console.WriteLine("UTF-8 -> UTF-16: " + code.ConvertUtf8ToUtf16(text));
            Console.WriteLine("UTF-8 -> SJIS:   " + code.ConvertUtf8ToSjis(text));

            // 表示項目名
            ObjectTable table = new ObjectTable();
            foreach (string name in new[] { "AddressTable", "CardTable" })
            {
                // The return value is ignored; the loop then reads table.fieldName after the call
                // and drops null slots, so only filled entries are joined with commas.
                table.GetTableName(name);
                Console.WriteLine(name + ": " + string.Join(", ", Array.FindAll(table.fieldName, f => f != null)));
            }

            // 同期件数をバイト列に変換して戻す
            SyncInfo info = new SyncInfo { limitFlag = true, limitCount = 100, totalOps = 3, parentAddCount = 2 };
            // Marshal.SizeOf gives the unmanaged size of SyncInfo, padding included, which is also
            // the length of the block allocated and the array dumped below.
            int size = Marshal.SizeOf(typeof(SyncInfo));
            byte[] bytes = new byte[size];
            // The unmanaged block is released in the finally clause, so it is freed even when
            // marshalling throws.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                // 詰め物のバイトを0にしてから書き込む
                Marshal.Copy(bytes, 0, ptr, size);
                // The last argument is false because the block holds no earlier structure whose
                // contents would need releasing first.
                Marshal.StructureToPtr(info, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
                Marshal.Copy(bytes, 0, ptr, size);
                // Reading back from the same block shows that the field values survive the round
                // trip.
                SyncInfo back = (SyncInfo)Marshal.PtrToStructure(ptr, typeof(SyncInfo));
                // Only the first 16 bytes are dumped, so this call needs size to be at least 16.
                Console.WriteLine("SyncInfo: {0} bytes [{1}] -> limit {2} {3}, total {4}, parentAdd {5}",
                    size, BitConverter.ToString(bytes, 0, 16), back.limitFlag, back.limitCount, back.totalOps, back.parentAddCount);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            // DB例外
            try
            {
                // The exception is thrown and caught here only to print the code it carries.
                throw new DataBaseException(DataBaseException.ERROR_DATABASE_RECORD_NONE);
            }
            catch (DataBaseException e)
            {
                Console.WriteLine("DataBaseException: " + e.getErrorCode());
            }

            // ログ
            ILogWriter log = LogWriterFactory.GetInstance("demo\\cards.db");
            log.AddLog("Program", "Main", "done, 1 line");
            // Only the runtime type name of the writer that GetInstance returned is printed.
            Console.WriteLine("Log: " + log.GetType().Name + " accepted an entry");
        }
    }
}
