/*
 * Writes one contact block into a DynamicJson node and supplies the text cleaner that ToJson uses
 * on most string fields. Every string goes through RemoveControlCharacter while AddressOrder stays
 * a number; the JSON names here are the ones ToAccess reads back, so changing one side alone
 * breaks the round trip.
 */
using System.Runtime.Serialization.Json;
using System.Text;

using MelreVia;
using WifiSync.Data;

namespace WifiSync {
    public partial class JsonParser {
        private void MakeJsonAccess(dynamic json, Access a) {
            json.place = RemoveControlCharacter(a.Place);
            json.tel1 = RemoveControlCharacter(a.Tel1);
            json.tel2 = RemoveControlCharacter(a.Tel2);
            json.tel3 = RemoveControlCharacter(a.Tel3);
            json.tel4 = RemoveControlCharacter(a.Tel4);
            json.zip = RemoveControlCharacter(a.Zip);
            json.country = RemoveControlCharacter(a.Country);
            json.address1 = RemoveControlCharacter(a.Address1);
            json.address2 = RemoveControlCharacter(a.Address2);
            json.address3 = RemoveControlCharacter(a.Address3);
            json.address4 = RemoveControlCharacter(a.Address4);
            json.addressOrder = a.AddressOrder;
            json.fax = RemoveControlCharacter(a.Fax);
            json.email = RemoveControlCharacter(a.Email);
            json.url = RemoveControlCharacter(a.Url);
        }
        
        /// <summary>
        /// Null becomes an empty string; every char at or below 0x1F, including tab, CR and LF, is
        /// dropped and all others are kept. Example: "a\tb\r\n" gives "ab".
        /// </summary>
        public string RemoveControlCharacter(string str) {
            if (str == null) {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            foreach (char c in str) {
                if (c > 0x1F) {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

    }
}
