using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using WifiSync.Data;
using Codeplex.Data;
using System.Linq.Expressions;
using System.Threading;
using WifiSync.Error;
using WifiSync.Log;


namespace WifiSync {
    public class WifiSyncClient : ISyncClient, IDisposable
    {
        /// <summary>
        /// Fixed port appended to the host in every request URL. The device side has to listen on
        /// the same number.
        /// </summary>
        readonly int Port = 52868;
        /// <summary>
        /// Sent as the version query parameter on every call. CatchError maps a 404 to
        /// OldMobileVersionException.
        /// </summary>
        readonly int Version = 1;
        WSConverter converter = new WSConverter();
        private string host;
        /// <summary>
        /// Per-attempt log opened in the constructor, written by AddLog and closed by Dispose.
        /// </summary>
        LogWriter lw;

        public WifiSyncClient(string host,string databasePath)
        {
            this.host = host;
            lw = new LogWriter(databasePath, "query.txt");
        }


        public void Start()
        {
            // No retry and the 30-second timeout, so an unreachable device fails after a single
            // attempt.
            Response res = Request("/start?version=" + Version, "GET", null, false, false);
            Console.WriteLine("StatusCode = " + res.StatusCode);
            if (res.StatusCode == 200)
            {

            }
            else if (res.StatusCode == 403)
            {
                // A 403 is handled here instead of in CatchError, which has no 403 branch and
                // would throw NotImplementedException.
                throw new MobileIsLockedException();
            }
            else
            {
                CatchError(res);
            }
        }

        public void Finish(bool success)
        {
            Response res = Request("/finish?version=" + Version, "GET", null, false,false);
            if (res.StatusCode == 200)
            {

            }
            else
            {
                CatchError(res);
            }
        }

        public void SetDatabaseID(string dbid)
        {
            // Builds the body {"dbid": ...} from an empty dynamic JSON object, then serializes it
            // with ToString.
            dynamic obj = DynamicJson.Parse("{}");
            obj.dbid = dbid;
            Response res = Request("/database?version=" + Version, "PUT",WSUtils.ToBytes(obj.ToString()),false,false);
            if (res.StatusCode == 200)
            {

            }
            else
            {
                CatchError(res);
            }
        }


        public void PostCard(Card card, byte[] front, byte[] back)
        {
            
            byte[] body = converter.ConvertCard(card, front, back);
            // Uses the 60-second timeout and retries, because card bodies can hold both images. A
            // retry re-sends the whole PUT.
            Response res = Request("/cards?version=" + Version+"&contactId="+WSUtils.Escape(card.Sync.ContactID), "PUT", body,true,true);
            if(res.StatusCode == 200)
            {
            }else{
                CatchError(res);
            }
        }

        /// <summary>
        /// Requests the images of one contact. Each flag becomes 1 or 0, e.g. front=true,
        /// back=false gives "...&amp;front=1&amp;back=0".
        /// </summary>
        public CardImages GetCard(string contactId, bool front, bool back)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("/cards?version=");
            sb.Append(Version);
            sb.Append("&contactId=");
            sb.Append(WSUtils.Escape(contactId));
            sb.Append("&front=");
            if (front == true) sb.Append("1"); else sb.Append("0");
            sb.Append("&back=");
            if (back == true) sb.Append("1"); else sb.Append("0");


            Response res = Request(sb.ToString(),"GET",null,true,true);
            if(res.StatusCode == 200)
            {
                return converter.ConvertCardImages(res.Body);
            }
            else
            {
                CatchError(res);
                // CatchError always throws, so this throw exists only to give the method a path
                // that compiles without a return value.
                throw new ApplicationException("未到達コードです。");
            }
        }

        public void DeleteCard(string contactID)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("/cards?version=");
            sb.Append(Version);
            sb.Append("&contactId=");
            sb.Append(WSUtils.Escape(contactID));

            Response res = Request(sb.ToString(), "DELETE", null,true,true);
            if(res.StatusCode == 200)
            {
            }
            else
            {
                CatchError(res);
                throw new ApplicationException("未到達コードです。");
            }

        }

        public MobileDatabase GetDatabase()
        {
            // Short timeout, but retried. The 200 body is JSON with platform, dbid and processing
            // fields.
            Response res = Request("/database?version=" + Version, "GET", null,false,true);
            if (res.StatusCode == 200)
            {
                String mobileJson = WSUtils.ToString(res.Body);
                dynamic obj = DynamicJson.Parse(mobileJson);
                MobilePlatform platform;
                // Only the exact strings "android" and "ios" are accepted. Any other value,
                // including different casing, throws instead of picking a default.
                if(obj.platform == "android"){
                    platform = MobilePlatform.Android;
                }else if(obj.platform == "ios"){
                    platform = MobilePlatform.IOS;
                }else{
                    throw new ApplicationException("platformパラメータが間違っている");
                }
                return new MobileDatabase(obj.dbid,obj.processing,platform);
            }else{
                CatchError(res);
                throw new ApplicationException("未到達コードです。");
            }
        }

        public SyncList GetSyncList()
        {
            // Without a contactId, GET /cards returns the full sync list that the converter
            // parses.
            Response res = Request("/cards?version=" + Version, "GET", null,true,true);
            if (res.StatusCode == 200)
            {
               return  converter.ConvertSyncList(res.Body);
            }
            else
            {
                CatchError(res);
                throw new ApplicationException("未到達コードです。");
            }
        }

        public bool IsPaused(){
            Response res = Request("/pause?version=" + Version, "GET", null,false,true);
            if (res.StatusCode == 200)
            {
                String ret = WSUtils.ToString(res.Body);
                dynamic json = DynamicJson.Parse(ret);
                // Returns the paused field directly. A body without a boolean there surfaces as a
                // dynamic binding or conversion error, not as a WifiSync exception.
                return json.paused;
            }
            else
            {
                CatchError(res);
                throw new ApplicationException("未到達コードです。");
            }
        }

         public void ResetSync(Sync sync)
        {
            dynamic obj = DynamicJson.Parse("{}");
            // The body carries the etag and both image ids, and the contact is identified through
            // the escaped query parameter.
            obj.etag = sync.Etag;
            obj.image1PhotoID = sync.FrontImageId;
            obj.image2PhotoID = sync.BackImageId;
            Response res = Request("/resetsync?version=" + Version+"&contactId="+WSUtils.Escape(sync.ContactID), "PUT", WSUtils.ToBytes(obj.ToString()),false,true);
            if(res.StatusCode == 200)
            {
            }
            else{
                CatchError(res);
            }
        }
    
        /// <summary>
        /// Always throws. A lost connection is checked first, then 404 and 500. For 500 the body
        /// must be JSON with a message field. Every other code, such as 400, ends in
        /// NotImplementedException.
        /// </summary>
        private void CatchError(Response res)
        {
            // Only the path where every attempt is used up sets Connected to false explicitly.
            if (!res.Connected)
            {
                throw new WifiSyncNetworkException();
            }
            else if (res.StatusCode == 404)
            {
                throw new OldMobileVersionException();
            }
            else if (res.StatusCode == 500)
            {
                string resultJsonString = WSUtils.ToString(res.Body);
                dynamic resultJsonObj = DynamicJson.Parse(resultJsonString);
                throw new MobileErrorMessageException(resultJsonObj.message);
            }else{
                throw new NotImplementedException();
            }
        }

        public Response Request(string url, string method, byte[] body, bool longTimeOut, bool retry) {
            Response response = new Response();

            // With retry there are 3 attempts and a 10-second pause before the second and third.
            // With the long timeout, the worst case is roughly 3×60 + 2×10 = 200 seconds.
            int maxCount = retry ? 3 : 1;
            for (int retryCount = 0; retryCount < maxCount; retryCount++)
            {
                if (retryCount >= 1)
                {
                    Thread.Sleep(10*1000);
                }
                // A new HttpWebRequest is created on each attempt because one instance cannot be
                // sent twice.
                var req = (HttpWebRequest)WebRequest.Create("http://" + host + ":" + Port + url);
                if (longTimeOut)
                {
                    req.Timeout = 60*1000;
                }else
                {
                    req.Timeout = 30*1000;
                }
                req.Method = method;
                string message = "";
                HttpWebResponse webRes;
                try
                {

                    if (body != null)
                    {
                        using (var reqStream = req.GetRequestStream())
                        {
                            reqStream.Write(body, 0, body.Length);
                        }
                    }
                    webRes = (HttpWebResponse)req.GetResponse();
                }
                catch (WebException e)
                {
                    message = e.Message;
                    // A WebException from an HTTP error status still carries the response, so
                    // 4xx/5xx replies reach the status mapping below. For a transport failure it
                    // is null and the attempt simply ends.
                    webRes = (HttpWebResponse)e.Response;
                    AddLog(retryCount, method, url, "Write WebException", message);
                }
                catch (IOException)
                {
                    webRes = null;
                    AddLog(retryCount, method, url, "Write IOException", message);
                }
                catch (NotSupportedException)
                {
                    webRes = null;
                    AddLog(retryCount, method, url, "Write NotSupportedException", message);
                }
                catch (ObjectDisposedException)
                {
                    webRes = null;
                    AddLog(retryCount, method, url, "Write ObjectDisposedException", message);
                }
                catch (Exception e)
                {
                    webRes = null;
                    AddLog(retryCount, method, url, "Write "+e.GetType().FullName, e.Message);
                }

                if (webRes != null)
                {
                    string server = webRes.GetResponseHeader("Server");
                    // A reply whose Server header differs from this exact value is treated as
                    // another service on the port. It throws right away, without trying again.
                    if (server != "YMFM")
                    {
                        AddLog(retryCount, method, url, "Other Server", "");

                        webRes.Close();
                        throw new ConnectToOtherServerException();
                    }

                    // Only 200, 400, 403 and 404 keep their meaning. Every other status, e.g. 401
                    // or 503, is reported as 500, which sends CatchError to parse a JSON message
                    // from the body.
                    switch (webRes.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            response.StatusCode = 200;
                            break;
                        case System.Net.HttpStatusCode.BadRequest:
                            response.StatusCode = 400;
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            response.StatusCode = 404;
                            break;
                        case System.Net.HttpStatusCode.Forbidden:
                            response.StatusCode = 403;
                            break;
                        default:
                            response.StatusCode = 500;
                            break;
                    }
                    try
                    {
                        using (var resStream = webRes.GetResponseStream())
                        {
                            // Reads in 16 KB chunks until Read returns 0, so bodies of any size
                            // are fully collected before the response is returned.
                            MemoryStream memoryStream = new MemoryStream();
                            byte[] buffer = new byte[16384];
                            while (true)
                            {
                                int len = resStream.Read(buffer, 0, buffer.Length);
                                if (len == 0) break;
                                memoryStream.Write(buffer, 0, len);
                            }
                            response.Body = memoryStream.ToArray();
                        }
                        AddLog(retryCount, method, url, "OK", "");
                        // The request and response bodies go to the query log only on a successful
                        // read. Failed attempts appear only in lw.
                        QueryLogUtils.AddLog(url, method, response.StatusCode,body,response.Body);
                        return response;
                    }
                    catch (IOException e)

                    {
                        AddLog(retryCount, method, url, "Read IOException", e.Message);
                        // A failure while reading the body moves on to the next attempt, which
                        // sends the request again. On the last attempt it falls through to the
                        // disconnected result.
                        continue;
                    }
                    catch (NotSupportedException e)
                    {
                        AddLog(retryCount, method, url, "Read NotSupportedException", e.Message);
                        continue;
                    }
                    catch (ObjectDisposedException e)
                    {
                        AddLog(retryCount, method, url, "Read ObjectDisposedException", e.Message);
                        continue;
                    }
                    catch (WebException e)
                    {
                        AddLog(retryCount, method, url, "Read WebException", e.Message);
                        continue;
                    }
                    catch(Exception e){
                        AddLog(retryCount, method, url, "Read "+e.GetType().FullName, e.Message);
                        continue;
                    }


                }
            }
            // Reached when no attempt produced a readable response. Status 0 together with
            // Connected=false makes CatchError throw WifiSyncNetworkException.
            response.StatusCode = 0;
            response.Connected = false;
            return response;
        }

        private void AddLog(int retry, string method, string url, string result, string errorMessage)
        {
            StringBuilder builder = new StringBuilder();
            // One entry per attempt, e.g. "1 GET /cards?version=1 Read IOException", followed by
            // the error message on the next line.
            builder.AppendLine(retry + " " + method + " " + url + " " + result);
            builder.Append(errorMessage);
            lw.AddLog(builder.ToString());
        }
        public void Dispose()
        {
            lw.Dispose();
        }
    }
}
