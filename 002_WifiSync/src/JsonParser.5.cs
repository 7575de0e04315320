using WifiSync.Data;

namespace WifiSync
{
	public partial class JsonParser
	{
		private Access ToAccess(Access a, dynamic json)
		{
			Access access = a;
			access.Place = json.place;
			Access access2 = a;
			access2.Tel1 = json.tel1;
			Access access3 = a;
			access3.Tel2 = json.tel2;
			Access access4 = a;
			access4.Tel3 = json.tel3;
			Access access5 = a;
			access5.Tel4 = json.tel4;
			Access access6 = a;
			access6.Zip = json.zip;
			Access access7 = a;
			access7.Country = json.country;
			Access access8 = a;
			access8.Address1 = json.address1;
			Access access9 = a;
			access9.Address2 = json.address2;
			Access access10 = a;
			access10.Address3 = json.address3;
			Access access11 = a;
			access11.Address4 = json.address4;
			Access access12 = a;
			access12.AddressOrder = (int)json.addressOrder;
			Access access13 = a;
			access13.Fax = json.fax;
			Access access14 = a;
			access14.Email = json.email;
			Access access15 = a;
			access15.Url = json.url;
			return a;
		}
	}
}
