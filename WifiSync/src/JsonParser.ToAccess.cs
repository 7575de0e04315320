/*
 * Copies the contact fields of a DynamicJson node into the given Access and returns that same
 * instance; ToCard calls it for both address blocks.
 */
using WifiSync.Data;

namespace WifiSync
{
	public partial class JsonParser
	{
		private Access ToAccess(Access a, dynamic json)
		{
			a.Place = json.place;
			a.Tel1 = json.tel1;
			a.Tel2 = json.tel2;
			a.Tel3 = json.tel3;
			a.Tel4 = json.tel4;
			a.Zip = json.zip;
			a.Country = json.country;
			a.Address1 = json.address1;
			a.Address2 = json.address2;
			a.Address3 = json.address3;
			a.Address4 = json.address4;
			a.AddressOrder = (int)json.addressOrder;
			a.Fax = json.fax;
			a.Email = json.email;
			a.Url = json.url;
			return a;
		}
	}
}
