/*
 * Exchanges an OAuth 2.0 authorization code for a refresh token. It posts a form-encoded request
 * to Google's token endpoint and reads refresh_token from the JSON reply with DynamicJson. An HTTP
 * error status, or a missing or empty token, becomes ERROR_AUTHENTICATION_FAILED, and any other
 * network failure becomes ERROR_INTERNET_CONNECTION.
 */
using System;
using System.Text;
using System.Web;
using System.Net;
using System.Configuration;

using Codeplex.Data;

namespace WifiSync.Gmail
{
    public class RefreshTokenManager
    {
        //クライアントID
        private const string CLIENT_ID = "YOUR_CLIENT_ID.apps.googleusercontent.com";

        //クライアントシークレット
        private const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";

        //リダイレクトURI
        private const string REDIRECT_URI = "urn:ietf:wg:oauth:2.0:oob";

        //authorization codeからrefresh tokenを取得する
        public string GetRefreshToken(string code, string redirectUri = REDIRECT_URI)
        {

            string tokenEndpoint = ConfigurationManager.AppSettings["GoogleAccountsUrl"] + "/o/oauth2/token";

            StringBuilder builder = new StringBuilder();

            // Each value is URL-encoded so that characters such as '/' or '&' cannot break the
            // form body. Under OAuth, redirect_uri must equal the one used to obtain the code, or
            // the exchange is refused.
            builder.Append("code=");
            builder.Append(encode(code));
            builder.Append("&");
            builder.Append("client_id=");
            builder.Append(encode(CLIENT_ID));
            builder.Append("&");
            builder.Append("client_secret=");
            builder.Append(encode(CLIENT_SECRET));
            builder.Append("&");
            builder.Append("redirect_uri=");
            builder.Append(encode(redirectUri));
            builder.Append("&");
            builder.Append("grant_type=authorization_code");

            WebClient client = new WebClient();
            client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            try
            {
                string s = client.UploadString(tokenEndpoint, builder.ToString());

                dynamic d = DynamicJson.Parse(s);
                string refreshToken = d.refresh_token;

                // A reply with a null or empty token is treated as a failed authentication and is
                // never returned.
                if (refreshToken == null)
                {
                    throw new GmailException(GmailException.ERROR_AUTHENTICATION_FAILED);
                }

                if (refreshToken.Length == 0)
                {
                    throw new GmailException(GmailException.ERROR_AUTHENTICATION_FAILED);
                    
                }
                
                return refreshToken;
                
            }
            catch (WebException e)
            {
                // ProtocolError means the server answered with an HTTP error status, such as 400
                // for a rejected code; other statuses mean no answer arrived. Exceptions other
                // than WebException pass through unchanged.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    throw new GmailException(GmailException.ERROR_AUTHENTICATION_FAILED);
                }
                else
                {
                    throw new GmailException(GmailException.ERROR_INTERNET_CONNECTION);
                }
                
            }
            finally
            {
                client.Dispose();
            }
        }

        //urlencodeをする
        private string encode(string str)
        {
            return HttpUtility.UrlEncode(str);

        }
    }
}
