/*
 * Builds a getAuthenticationToken request from a base URL, bridge ID and conference ID, then sends
 * it as a GET with optional Basic credentials. 302 replies are followed by calling GetWebUrl again
 * on the Location URI. On a 2xx reply, two response headers are joined with the IDs into a launch
 * URL written to the caller's webUrl. GetModeratorLaunchUrl is the entry point and returns the
 * HTTP status. GetWebUrl maps a timeout to 408, and the entry point turns any exception GetWebUrl
 * throws into 0.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace LorraLin
{
    public class HttpRequestHelper
    {
        private CookieContainer CookieJar = new CookieContainer();

        public HttpStatusCode GetModeratorLaunchUrl(string urlContext, string bridgeId, string conferenceId, string userId,string password, ref string webUrl)
        {
            MeetMeLogger log = MeetMeLogger.GetInstance();
            // The password is masked as XXXXXX in the log; only the other identifiers are written
            // in clear.
            log.LogEvent("HttpRequestHelper::GetModeratorLaunchUrl", "Enter", "UrlContext = " + urlContext + "; BridgeId = " + bridgeId + "; ConferenceId = " + conferenceId + "; UserId = " + userId + "Password = XXXXXX", LogType.log_debug);
            string requestUrl = urlContext;

            // Adds the path separator only when it is missing. For example, urlContext "ctx" with
            // bridgeId 7 and conferenceId 9 becomes
            // "ctx/getAuthenticationToken?bridgeId=7&conferenceId=9".
            if (!urlContext.EndsWith("/"))
            {
                requestUrl += "/";
            }

            requestUrl = requestUrl + "getAuthenticationToken?bridgeId=" + bridgeId;
            requestUrl = requestUrl + "&conferenceId=" + conferenceId;
    
            Uri RequestUri = new Uri(requestUrl);
            log.LogEvent("HttpRequestHelper::GetModeratorLaunchUrl", "Created Uri from requestUrl", requestUrl, LogType.log_debug);
            // The handler accepts a server certificate only when the SSL policy check reported no
            // errors.
            System.Net.ServicePointManager.ServerCertificateValidationCallback +=
            (se, cert, chain, sslerror) =>
            {return sslerror == SslPolicyErrors.None;};

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(RequestUri);
            webRequest.CookieContainer = CookieJar;
            log.LogEvent("HttpRequestHelper::GetModeratorLaunchUrl", "Calling GetWebUrl", RequestUri.AbsoluteUri, LogType.log_debug);
            HttpStatusCode status;
            try
            {
                status = GetWebUrl(RequestUri, userId, password, bridgeId, conferenceId, ref webUrl);
            }
            catch (Exception ex)
            {
                log.LogEvent("HttpRequestHelper::GetModeratorLaunchUrl", "Connection failed", ex.StackTrace + ex.Message, LogType.log_debug);
                // Any exception GetWebUrl throws ends here, including the plain exception it
                // raises for non-timeout web errors. Callers therefore receive 0, which is no
                // named HttpStatusCode member, and must treat it as a failed connection.
                return 0;
            }
            log.LogEvent("HttpRequestHelper::GetModeratorLaunchUrl", "Return status code", status.ToString(), LogType.log_debug);
            return status;
        }

        private HttpStatusCode GetWebUrl(Uri RequestUri, string userId, string password,string bridgeId, string conferenceId, ref string webUrl)
        {
            MeetMeLogger log = MeetMeLogger.GetInstance();
            try
            {
                log.LogEvent("HttpRequestHelper::GetWebUrl", "Enter", "", LogType.log_debug);
                System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                 (se, cert, chain, sslerror) =>
                 {return sslerror == SslPolicyErrors.None;};
                // Sets the protocol list process-wide, so TLS 1.0, 1.1 and 1.2 all stay enabled
                // for every later request in the process, not just this one.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(RequestUri); 
                
                // Credentials are built per request because the cache is keyed by the request URI.
                // A redirect target therefore needs its own cache, which the recursive call
                // supplies.
                SetCredentials(userId, password, ref webRequest, ref RequestUri);

                webRequest.UserAgent = "MeetMeOutlookPlugin";
                webRequest.KeepAlive = true;
                webRequest.Headers.Set("Pragma", "no-cache");
                webRequest.Timeout = 10000; //10 seconds
                webRequest.Method = "GET";

                log.LogEvent("HttpRequestHelper::GetWebUrl", "Calling HttpWebRequest's GetResponse method", "", LogType.log_debug);

                // Automatic redirects are off so that a 302 reaches the check below and is
                // followed by hand.
                webRequest.AllowAutoRedirect = false;
                HttpWebResponse httpResponse = (HttpWebResponse)webRequest.GetResponse();
                log.LogEvent("HttpRequestHelper::GetWebUrl", "webRequest.GetResponse returned", "", LogType.log_debug);

                HttpStatusCode status = httpResponse.StatusCode;
                string url;
                Uri redirectUri;
                // Only 302 is followed. Other 3xx codes fall through to the range check and are
                // returned to the caller as non-success statuses.
                if (httpResponse.StatusCode == HttpStatusCode.Found)
                {
                    url = httpResponse.Headers["Location"];
                    log.LogEvent("HttpRequestHelper::GetWebUrl", "Got 302 Moved Temporarily: Now new url is:", url, LogType.log_debug);
                    // The Location value must be an absolute URI for this constructor. A relative
                    // value throws, and the outer catch rethrows it, so the caller sees status 0.
                    redirectUri = new Uri(url);
                    log.LogEvent("HttpRequestHelper::GetWebUrl", "Created updated Uri in case of 302 ", url, LogType.log_debug);
                    httpResponse.Close();
                    // Each hop passes webUrl through by reference, so only the final 2xx response
                    // fills it in.
                    return GetWebUrl(redirectUri, userId, password,bridgeId, conferenceId, ref webUrl);
                }

                // Anything outside 200–299 is returned unchanged without setting webUrl, for
                // example 301 or 304.
                if ((int)status < 200 || (int)status > 299)
                {
                    log.LogEvent("HttpRequestHelper::GetWebUrl", "HttpResponse is an error", "Status Code: " + status.ToString(), LogType.log_error);
                    httpResponse.Close();
                    return status;
                }

                string redirectionUrl;
                string redirectionToken;
                try
                {
                    redirectionUrl = httpResponse.Headers["BW_REDIRECTION_URL"];
                    redirectionToken = httpResponse.Headers["BW_REDIRECTION_TOKEN"];
                    // Header values that are missing come back null and are concatenated as empty
                    // text. Example: URL "R", token "T", bridge 7, conference 9 gives
                    // "R/?token=T&bridgeId=7&conferenceId=9".
                    webUrl = redirectionUrl + "/?token=" + redirectionToken + "&bridgeId=" + bridgeId + "&conferenceId=" + conferenceId;

                    log.LogEvent("HttpRequestHelper::GetWebUrl", "Closing http response and returing","Status Code: " + status.ToString(), LogType.log_debug);
                    httpResponse.Close();
                    return status;
                }
                catch (Exception ex)
                {
                    if (httpResponse != null)
                    {
                        httpResponse.Close();
                    }
                    log.LogEvent("HttpRequestHelper::GetWebUrl", "Exception occured", ex.StackTrace + status.ToString(), LogType.log_error);
                    throw ex;
                }

            }
            catch (WebException we)
            {
                // GetResponse reports error statuses such as 4xx and 5xx as a WebException. Those
                // land here instead of at the range check, and the response is closed before
                // deciding what to return.
                if (we.Response != null)
                {
                    we.Response.Close();
                }
                // After the 10-second timeout, 408 is returned instead of throwing, so the caller
                // gets a real status code rather than 0.
                if (we.Status == WebExceptionStatus.Timeout)
                {
                    log.LogEvent("HttpRequestHelper::GetWebUrl", "Exception occured. Return request timed out", "Request timed out", LogType.log_error);
                    return HttpStatusCode.RequestTimeout;
                }
                log.LogEvent("HttpRequestHelper::GetWebUrl", "Exception occured", we.StackTrace, LogType.log_error);
                throw new Exception("WebException");
                
            }
            catch (Exception ex)
            {
                log.LogEvent("HttpRequestHelper::GetWebUrl", "Unknown Exception occured", ex.StackTrace + ex.Message, LogType.log_error);
                throw ex;
            }
        }

        private void SetCredentials(string userId,string password, ref HttpWebRequest webRequest, ref Uri URL)
        {
            // Credentials are attached only when userId has more than one character. Otherwise the
            // request is sent anonymously.
            if (userId.Length > 1)
            {
                NetworkCredential myNetworkCredential = new NetworkCredential(userId, password);
                CredentialCache myCredentialCache = new CredentialCache();
                // Registers the Basic scheme for this URI prefix, so the credentials are offered
                // only for requests under it.
                myCredentialCache.Add(URL, "Basic", myNetworkCredential);
                webRequest.Credentials = myCredentialCache;
            }
        }
    }
}
