// Stand-in for the native Gmail-contacts library and the Google contacts behind it: the contacts
// live in the folder named by the environment variable YMGC_DIR, as card JSON in contacts.json
// ({"account": "...", "contacts": [...]}) and one picture file per fileId beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WifiSync.Gmail
{
    public static class NativeYmgc
    {
        // Return codes: the values of WifiSync.Gmail.GmailException (this assembly cannot reference it).
        private const int SUCCESS = 0;
        private const int ERROR_AUTHENTICATION_FAILED = 5;
        private const int NOT_FOUND = 9;

        private static string refreshToken = "";
        private static List<string> cache = new List<string>();

        public static int SetRefreshTokenDirect(string token)
        {
            refreshToken = token ?? "";
            return SUCCESS;
        }

        public static int GetGoogleAccount(StringBuilder account, int size)
        {
            if (refreshToken.Length == 0)
            {
                return ERROR_AUTHENTICATION_FAILED;
            }
            account.Append((string)Load()["account"]);
            return SUCCESS;
        }

        public static int GetContactsCount(out int count)
        {
            count = 0;
            if (refreshToken.Length == 0)
            {
                return ERROR_AUTHENTICATION_FAILED;
            }
            count = Contacts(Load()).Count;
            return count == 0 ? NOT_FOUND : SUCCESS;
        }

        public static int ListContacts(int index, int size)
        {
            cache.Clear();
            if (refreshToken.Length == 0)
            {
                return ERROR_AUTHENTICATION_FAILED;
            }
            cache.AddRange(Contacts(Load()).Skip(index - 1).Take(size).Select(ToBase64));
            return SUCCESS;
        }

        public static int GetCachedContactsSize()
        {
            return cache.Count;
        }

        public static int GetCachedContact(int i, StringBuilder contact, int size)
        {
            if (refreshToken.Length == 0)
            {
                return ERROR_AUTHENTICATION_FAILED;
            }
            contact.Append(cache[i]);
            return SUCCESS;
        }

        public static int CreateContactWithImages(string json64, string front64, string back64, StringBuilder result, int size)
        {
            if (refreshToken.Length == 0)
            {
                return ERROR_AUTHENTICATION_FAILED;
            }
            JObject store = Load();
            JObject card = FromBase64(json64);
            JObject sync = (JObject)card["sync"];
            sync["contactID"] = Guid.NewGuid().ToString();
            foreach (string key in new[] { "image1AlbumID", "image2AlbumID", "image1PhotoID", "image2PhotoID" })
            {
                sync[key] = "";
            }
            sync["image1FileId"] = SaveFile(front64);
            sync["image2FileId"] = SaveFile(back64);
            Stamp(sync);
            Contacts(store).Add(card);
            Save(store);
            result.Append(ToBase64(card));
            return SUCCESS;
        }

        public static int UpdateContactWithImages(string json64, string front64, int deleteFront, string back64, int deleteBack, StringBuilder result, int size)
        {
            if (refreshToken.Length == 0)
            {
                return ERROR_AUTHENTICATION_FAILED;
            }
            JObject store = Load();
            JObject card = FromBase64(json64);
            JObject sync = (JObject)card["sync"];
            JToken old = Find(store, (string)sync["contactID"]);
            if (old == null)
            {
                return NOT_FOUND;
            }
            sync["image1FileId"] = ReplaceFile((string)old["sync"]["image1FileId"], front64, deleteFront);
            sync["image2FileId"] = ReplaceFile((string)old["sync"]["image2FileId"], back64, deleteBack);
            Stamp(sync);
            old.Replace(card);
            Save(store);
            result.Append(ToBase64(card));
            return SUCCESS;
        }

        public static int DeleteContactWithImages(string json64)
        {
            if (refreshToken.Length == 0)
            {
                return ERROR_AUTHENTICATION_FAILED;
            }
            JObject store = Load();
            JToken old = Find(store, (string)FromBase64(json64)["sync"]["contactID"]);
            if (old == null)
            {
                return NOT_FOUND;
            }
            DeleteFile((string)old["sync"]["image1FileId"]);
            DeleteFile((string)old["sync"]["image2FileId"]);
            old.Remove();
            Save(store);
            return SUCCESS;
        }

        public static int GetDownloadURL(string albumId, string photoId, StringBuilder url, int size)
        {
            // The stand-in keeps no albums.
            return refreshToken.Length == 0 ? ERROR_AUTHENTICATION_FAILED : NOT_FOUND;
        }

        public static int DownloadFile(string fileId, StringBuilder data, int size)
        {
            if (refreshToken.Length == 0)
            {
                return ERROR_AUTHENTICATION_FAILED;
            }
            if (string.IsNullOrEmpty(fileId) || !File.Exists(FilePath(fileId)))
            {
                return NOT_FOUND;
            }
            data.Append(Convert.ToBase64String(File.ReadAllBytes(FilePath(fileId))));
            return SUCCESS;
        }

        private static string FilePath(string name)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("YMGC_DIR"), name);
        }

        private static JObject Parse(string json)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(json));
            reader.DateParseHandling = DateParseHandling.None;
            return (JObject)JToken.ReadFrom(reader);
        }

        private static JObject Load()
        {
            return Parse(File.ReadAllText(FilePath("contacts.json"), Encoding.UTF8));
        }

        private static void Save(JObject store)
        {
            File.WriteAllText(FilePath("contacts.json"), store.ToString(Formatting.Indented));
        }

        private static JArray Contacts(JObject store)
        {
            return (JArray)store["contacts"];
        }

        private static JToken Find(JObject store, string contactID)
        {
            return Contacts(store).FirstOrDefault(c => (string)c["sync"]["contactID"] == contactID);
        }

        private static JObject FromBase64(string json64)
        {
            return Parse(Encoding.UTF8.GetString(Convert.FromBase64String(json64)));
        }

        private static string ToBase64(JToken card)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(card.ToString(Formatting.None)));
        }

        private static void Stamp(JObject sync)
        {
            sync["etag"] = Guid.NewGuid().ToString();
            sync["lastModified"] = ((DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks) / 10000).ToString();
            sync["updated"] = false;
            sync["image1Updated"] = false;
            sync["image2Updated"] = false;
        }

        // Stores a picture under a new fileId; "" for no picture.
        private static string SaveFile(string data64)
        {
            if (string.IsNullOrEmpty(data64))
            {
                return "";
            }
            string fileId = Guid.NewGuid().ToString("N");
            File.WriteAllBytes(FilePath(fileId), Convert.FromBase64String(data64));
            return fileId;
        }

        private static string ReplaceFile(string fileId, string data64, int delete)
        {
            if (string.IsNullOrEmpty(data64) && delete != 1)
            {
                return fileId ?? "";
            }
            DeleteFile(fileId);
            return SaveFile(data64);
        }

        private static void DeleteFile(string fileId)
        {
            if (!string.IsNullOrEmpty(fileId))
            {
                File.Delete(FilePath(fileId));
            }
        }
    }
}
