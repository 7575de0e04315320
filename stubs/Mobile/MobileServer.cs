/*
 * Stand-in for the mobile app: its WiFi sync server (the HTTP
 * side that WifiSyncClient talks to) and its USB export file (what USBSyncClient reads).
 *
 * The phone's records live in FOLDER, re-read on every request and saved after every change,
 * so they can be edited by hand while the server runs:
 *   FOLDER/mobile.json
 *     {
 *       "dbid": "",             the PC database it syncs with; "" = never synced
 *       "platform": "android",  or "ios"
 *       "paused": false,        true = the user paused the sync on the phone
 *       "cards": [ ... ]        each card as JsonParser.ToJson writes it (every field present)
 *     }
 *   FOLDER/<contactID>_front.jpg, FOLDER/<contactID>_back.jpg   the pictures
 * A card's "sync" block: contactID (unique), etag ("" = never synced), lastModified (ms since
 * 1970 UTC, a string), updated, deleted, image1PhotoID, image2PhotoID, image1Updated,
 * image2Updated.
 * Changes as the phone makes them: edit a card: "updated": true and a newer "lastModified";
 * a new card: a new contactID and "etag": ""; delete a card: "deleted": true; change a
 * picture: replace the file, set image1Updated (front) or image2Updated (back) and "updated".
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MobileStub
{
    public class MobileServer
    {
        public static readonly int Port = 52868;

        private static readonly string[] ListFields = { "contactID", "etag", "updated", "deleted",
            "image1PhotoID", "image2PhotoID", "image1Updated", "image2Updated" };
        private static readonly string[] Flags = { "updated", "image1Updated", "image2Updated" };
        private static readonly string[] ResetFields = { "etag", "image1PhotoID", "image2PhotoID" };

        private string folder;
        private HttpListener listener;
        private bool started;

        public MobileServer(string folder)
        {
            this.folder = folder;
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        public static void Export(string folder, string file)
        {
            MobileServer mobile = new MobileServer(folder);
            JObject db = mobile.Load();
            JObject header = new JObject
            {
                ["type"] = "YMFM_sync_usb_export",
                ["version"] = 1,
                ["syncId"] = Guid.NewGuid().ToString(),
                ["dbid"] = db["dbid"]
            };
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("header", ToBytes(header.ToString()));
                zip.AddEntry("cards", ToBytes(mobile.List(db).ToString()));
                foreach (JObject card in db["cards"])
                {
                    zip.AddEntry("card_" + (string)card["sync"]["contactID"], mobile.CardBody(card, true, true));
                }
                zip.Save(file);
            }
        }

        private void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // Stop
                }
                try
                {
                    int status = 200;
                    byte[] body;
                    try
                    {
                        body = Handle(context.Request, ref status);
                    }
                    catch (Exception e)
                    {
                        status = 500;
                        body = ToBytes(new JObject { ["message"] = e.Message }.ToString());
                    }
                    HttpListenerResponse res = context.Response;
                    res.StatusCode = status;
                    res.Headers["Server"] = "YMFM";
                    res.ContentType = "application/json; charset=utf-8";
                    res.ContentLength64 = body.Length;
                    res.OutputStream.Write(body, 0, body.Length);
                    res.Close();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
            }
        }

        private byte[] Handle(HttpListenerRequest req, ref int status)
        {
            MemoryStream input = new MemoryStream();
            req.InputStream.CopyTo(input);
            string id = req.QueryString["contactId"];
            JObject db = Load();
            JArray cards = (JArray)db["cards"];
            switch (req.HttpMethod + " " + req.Url.AbsolutePath)
            {
                case "GET /start":
                    if (started)
                    {
                        status = 403;
                    }
                    started = true;
                    return new byte[0];
                case "GET /finish":
                    started = false;
                    return new byte[0];
                case "GET /database":
                    return ToBytes(new JObject { ["dbid"] = db["dbid"], ["processing"] = false, ["platform"] = db["platform"] }.ToString());
                case "GET /pause":
                    return ToBytes(new JObject { ["paused"] = db["paused"] }.ToString());
                case "GET /cards":
                    if (id == null)
                    {
                        return ToBytes(List(db).ToString());
                    }
                    return CardBody(Find(db, id, true), req.QueryString["front"] == "1", req.QueryString["back"] == "1");
                case "PUT /database":
                    db["dbid"] = JObject.Parse(ToString(input.ToArray()))["dbid"];
                    foreach (JObject card in cards.ToList())
                    {
                        JObject sync = (JObject)card["sync"];
                        if ((bool)sync["deleted"])
                        {
                            Remove(card);
                        }
                        else
                        {
                            sync["etag"] = "";
                            ClearFlags(sync);
                        }
                    }
                    break;
                case "PUT /cards":
                    PutCard(db, id, input.ToArray());
                    break;
                case "DELETE /cards":
                    Remove(Find(db, id, true));
                    break;
                case "PUT /resetsync":
                    JObject reset = JObject.Parse(ToString(input.ToArray()));
                    JObject target = (JObject)Find(db, id, true)["sync"];
                    foreach (string name in ResetFields)
                    {
                        target[name] = reset[name];
                    }
                    ClearFlags(target);
                    break;
                default:
                    status = 404;
                    return new byte[0];
            }
            Save(db);
            return new byte[0];
        }

        // body: "<json> <front> <back>\n", the card JSON, the front and back pictures
        private void PutCard(JObject db, string id, byte[] input)
        {
            int newline = Array.IndexOf(input, (byte)'\n');
            int[] lengths = Encoding.ASCII.GetString(input, 0, newline).Split(' ').Select(int.Parse).ToArray();
            JObject card = JObject.Parse(Encoding.UTF8.GetString(input, newline + 1, lengths[0]));
            JObject sync = (JObject)card["sync"];
            sync["contactID"] = id;
            sync["deleted"] = false;
            ClearFlags(sync);
            int pos = newline + 1 + lengths[0];
            PutPicture(id, 1, input.Skip(pos).Take(lengths[1]).ToArray());
            PutPicture(id, 2, input.Skip(pos + lengths[1]).Take(lengths[2]).ToArray());
            JObject old = Find(db, id, false);
            if (old != null)
            {
                old.Replace(card);
            }
            else
            {
                ((JArray)db["cards"]).Add(card);
            }
        }

        // side 1 = front, 2 = back; no bytes = keep the picture, "DELETE" = remove it; the photo
        // ids stay as the card sent them
        private void PutPicture(string id, int side, byte[] data)
        {
            if (data.Length == 0)
            {
                return;
            }
            if (Encoding.ASCII.GetString(data) == "DELETE")
            {
                File.Delete(PicturePath(id, side));
            }
            else
            {
                File.WriteAllBytes(PicturePath(id, side), data);
            }
        }

        private byte[] CardBody(JObject card, bool front, bool back)
        {
            string id = (string)card["sync"]["contactID"];
            byte[] json = ToBytes(card.ToString(Formatting.None));
            byte[] frontData = front ? ReadPicture(id, 1) : new byte[0];
            byte[] backData = back ? ReadPicture(id, 2) : new byte[0];
            byte[] header = ToBytes(json.Length + " " + frontData.Length + " " + backData.Length + "\n");
            return header.Concat(json).Concat(frontData).Concat(backData).ToArray();
        }

        private JArray List(JObject db)
        {
            JArray list = new JArray();
            foreach (JObject card in db["cards"])
            {
                JObject sync = (JObject)card["sync"];
                JObject main = (JObject)card["main"];
                JObject item = new JObject();
                foreach (string name in ListFields)
                {
                    item[name] = sync[name];
                }
                item["lastModified"] = (string)sync["lastModified"];
                item["displayName"] = ConnectName((int)main["nameOrder"], (string)main["lastName"], (string)main["firstName"]);
                item["displayCompany"] = main["companyName"];
                list.Add(item);
            }
            return list;
        }

        // WSUtils.ConnectName: the family name (FName = "firstName") first for order 0
        private static string ConnectName(int nameOrder, string lname, string fname)
        {
            string[] parts = nameOrder == 0 ? new[] { fname, lname } : new[] { lname, fname };
            return string.Join(" ", parts.Where(p => p != ""));
        }

        private static void ClearFlags(JObject sync)
        {
            foreach (string name in Flags)
            {
                sync[name] = false;
            }
        }

        private JObject Find(JObject db, string id, bool required)
        {
            JObject card = db["cards"].Cast<JObject>().FirstOrDefault(c => (string)c["sync"]["contactID"] == id);
            if (card == null && required)
            {
                throw new ApplicationException("名刺が見つかりません: " + id);
            }
            return card;
        }

        private void Remove(JObject card)
        {
            string id = (string)card["sync"]["contactID"];
            File.Delete(PicturePath(id, 1));
            File.Delete(PicturePath(id, 2));
            card.Remove();
        }

        private string PicturePath(string id, int side)
        {
            return Path.Combine(folder, id + (side == 1 ? "_front.jpg" : "_back.jpg"));
        }

        private byte[] ReadPicture(string id, int side)
        {
            string path = PicturePath(id, side);
            return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        private JObject Load()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(folder, "mobile.json")));
        }

        private void Save(JObject db)
        {
            File.WriteAllText(Path.Combine(folder, "mobile.json"), db.ToString(Formatting.Indented));
        }

        private static byte[] ToBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        private static string ToString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
    }
}
