/*
 * Maps a table name to an array of display labels in the public fieldName field, which callers
 * read after calling GetTableName; null entries are positions without a label.
 */
using System.Windows.Forms;

namespace MelreVia
{
    public class ObjectTable
    {
        public string[] fieldName;

        /// <summary>
        /// Any name other than the two below leaves fieldName as it was, or null if it was never
        /// set.
        /// </summary>
        public void GetTableName(string tableName)
        {

            //表示項目の指定
            if (tableName == "AddressTable")
            {
                fieldName = new string[] { "レコードNo", "ページNo","場所", "郵便番号", "住所1", "住所2", "電話番号", "携帯番号", "内線", "FAX", "E-mail", "URL", "SkypeID", "国", "アドレス1", "アドレス2", "アドレス3", "アドレス4", null, null, "電話番号2" };
            }
            else if (tableName == "CardTable")
            {
                fieldName = new string[] {
                 "レコードNo", null,
                 "社名読み", null, null, null, null, null,
                 null, null, null, null, null, null, null, null, null, null,
                 null, null, null, null, null, null, null, null, null, null,
                 null, null, null, null, null, null, null, null, null, null,
                 null,null,null,"名", "性", "名読み", "性読み", "氏名連結順序", null, null, null, null, "圧縮フラグ", null
                };
            }


        }
    }
}
