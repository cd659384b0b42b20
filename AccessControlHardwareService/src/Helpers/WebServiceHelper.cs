/*
 * Wraps the calls to the access web API whose base address comes from the WebApiURL app setting.
 * Every request carries Username and Password headers, plus AuthenticationToken once one has been
 * received. Any AuthenticationToken header in a response replaces the stored token, so the token
 * carries from call to call. Configuration lookups use WebClient GETs. Validate and Heartbeat POST
 * JSON through HttpWebRequest with a 5 second timeout, and _busy makes Heartbeat skip while
 * Validate is running.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceProcess;
using System.Text;
using AccessControlHardwareService.ResponseTypes;
using Meldaren.Common.Logging;
using Meldaren.WebProtocol;
using Newtonsoft.Json.Linq;

namespace AccessControlHardwareService.Helpers
{
    public class WebServiceHelper
    {
        /// <summary>
        /// Always ends in "/" after construction, so endpoint names such as "version" are appended
        /// directly.
        /// </summary>
        private string _apiURL;

        private string _username = "";
        private string _password = "";
        private string _token = "";
        private string _site = "";

        /// <summary>
        /// True only while Validate runs, with finally clearing it. Heartbeat returns null while it
        /// is set.
        /// </summary>
        private bool _busy = false;

        #region Properties
        /// <summary>
        /// Setting this seeds the token for the next request. Any token in a later response
        /// overwrites it.
        /// </summary>
        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }

        public string URL
        {
            get { return _apiURL; }            
        }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// A base of ".../api" becomes ".../api/". If WebApiURL is absent, AppSettings.Get returns
        /// null and EndsWith throws.
        /// </summary>
        internal WebServiceHelper(string userName, string password, string siteId)
        {
            _apiURL = System.Configuration.ConfigurationManager.AppSettings.Get("WebApiURL");

            if (!_apiURL.EndsWith("/"))
            {
                _apiURL = _apiURL + "/";
            }

            _username = userName;
            _password = password;
            _site = siteId;
        }
        #endregion //Constructor

        #region Methods
        /// <summary>
        /// Returns the JSON "Version" field as text. Network or parse errors propagate to the
        /// caller.
        /// </summary>
        internal string Version()
        {
            string url = _apiURL + "version";
            string result = "";

            using (WebClient wc = new WebClient())
            {
                //Add headers
                AddHeaders(wc);

                result = wc.DownloadString(url);

                // Must run after DownloadString, because WebClient fills ResponseHeaders only once
                // a response arrives.
                ExtractToken(wc);

                JObject jsonResult = JObject.Parse(result);

                result = jsonResult["Version"].ToString();                

            }

            return result;
        }

        /// <summary>
        /// Returns the raw JSON that CommsFactory parses. If COMPUTERNAME is unset, the query value
        /// is empty.
        /// </summary>
        internal string GetCommPorts()
        {
            //Com port settings are stored against the name of this computer
            string url = _apiURL + "getconfiguration/ComPorts?computername=" + System.Environment.GetEnvironmentVariable("COMPUTERNAME");
            
            using (WebClient wc = new WebClient())
            {
                //Add headers
                AddHeaders(wc);

                string result = wc.DownloadString(url);
                ExtractToken(wc);

                //Return the raw json result
                return result;
            }
        }

        /// <summary>
        /// Returns the raw JSON without parsing it. Errors propagate to the caller.
        /// </summary>
        internal string GetPelnorexConfig()
        {
            //Pelnorex settings are stored against the site
            string url = _apiURL + "getconfiguration/PelnorexConfig?siteid=" + _site;

            using (WebClient wc = new WebClient())
            {
                //Add headers
                AddHeaders(wc);

                string result = wc.DownloadString(url);
                ExtractToken(wc);

                //Return the raw json result
                return result;
            }
        }

        /// <summary>
        /// Convert.ToBoolean accepts "True" or "False" in any case, and any other text throws
        /// FormatException to the caller.
        /// </summary>
        internal bool IsPelnorexInvoked()
        {
            //Check whether the site has the Pelnorex program invoked
            string url = _apiURL + "getconfiguration/PelnorexInvoked?siteid=" + _site;

            using (WebClient wc = new WebClient())
            {
                //Add headers
                AddHeaders(wc);

                string result = wc.DownloadString(url);
                ExtractToken(wc);

                JObject jsonResult = JObject.Parse(result);

                return Convert.ToBoolean(jsonResult["result"].ToString());
            }
        }

        /// <summary>
        /// Same request and parsing as IsPelnorexInvoked, against the ASPInvoked setting.
        /// </summary>
        internal bool IsASPInvoked()
        {
            //Check whether the site has the ASP program invoked
            string url = _apiURL + "getconfiguration/ASPInvoked?siteid=" + _site;

            using (WebClient wc = new WebClient())
            {
                //Add headers
                AddHeaders(wc);

                string result = wc.DownloadString(url);
                ExtractToken(wc);

                JObject jsonResult = JObject.Parse(result);

                return Convert.ToBoolean(jsonResult["result"].ToString());
            }
        }

        /// <summary>
        /// Prefix "1", board "04" and site "7" give "$1:04:7". With an empty site the result is
        /// "$1:04".
        /// </summary>
        internal string MakeEntryPoint(string swipeReaderPrefix, string boardId)
        {
            string entryPoint = "$" + swipeReaderPrefix + ":" + boardId;
            //The site ID is appended to the entry point when one is set
            if (!string.IsNullOrEmpty(_site))
            {
                entryPoint = entryPoint + ":" + _site;
            }
            return entryPoint;
        }

        /// <summary>
        /// POSTs CardId, EntryPoint and ControllerType. Any exception, such as a timeout, an HTTP
        /// error status or a missing JSON field, is logged and the response is returned with
        /// OpenDoor false. Fields assigned before the failure keep their values.
        /// </summary>
        internal WebServiceResponse Validate(string cardId, string entryPoint, string controllerType)
        {
            string url = _apiURL + "validate";

            WebServiceResponse response = new WebServiceResponse();

            try
            {
                // Set inside try, so the finally block clears it even when the request fails.
                _busy = true;
                
                HttpWebRequest http = MeldarenHttpWebRequest.Create(url);
                // Milliseconds, covering GetRequestStream and GetResponse.
                http.Timeout = 5000;

                AddHeaders(http);
                http.Accept = "application/json";
                http.ContentType = "application/json";
                http.Method = "POST";

                //Build the JSON object
                JObject obj = new JObject();
                obj.Add("CardId", cardId);
                obj.Add("EntryPoint", entryPoint);
                obj.Add("ControllerType", controllerType);

                //Request
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                // ASCIIEncoding replaces any non-ASCII character in the card or entry-point text
                // with '?'.
                byte[] buffer = asciiEncoding.GetBytes(obj.ToString());

                Stream stream = http.GetRequestStream();
                stream.Write(buffer, 0, buffer.Length);
                stream.Close();

                //Response
                WebResponse wr = http.GetResponse();

                // Taken from the headers before the body is read, so the next request already uses
                // the new token.
                ExtractToken(wr);

                Stream receiveStream = wr.GetResponseStream();
                StreamReader reader = new StreamReader(receiveStream);
                string result = reader.ReadToEnd();
                receiveStream.Close();

                JObject jsonResult = JObject.Parse(result);

                //Populate the web service response with the JSON data
                response.OpenDoor = Convert.ToBoolean(jsonResult["OpenDoor"].ToString());
                response.CardId = jsonResult["CardId"].ToString();
                response.EntryPoint = jsonResult["EntryPoint"].ToString();
                response.FullName = jsonResult["FullName"].ToString();
                response.Reason = jsonResult["Reason"].ToString();
                response.Message = jsonResult["Message"].ToString();
                //The web API provides a specific door delay for this user
                response.DoorOpenTime = Convert.ToDecimal(jsonResult["DoorOpenTime"].ToString());
            }
            catch (Exception ex)
            {
                ILogInvoker li = new LogInvoker("Meldaren360 Access");
                li.LogError(ex, "Exception in Validate");
                // Also overrides an OpenDoor of true already parsed before a later field failed.
                response.OpenDoor = false;
            }
            finally
            {
                _busy = false;
            }

            return response;
        }

        /// <summary>
        /// Returns null when skipped because Validate is busy. Otherwise it returns an empty
        /// WebServiceResponse whether or not the POST succeeded, since failures are only logged.
        /// </summary>
        internal WebServiceResponse Heartbeat(System.Collections.Generic.List<string> boardIds)
        {
            ILogInvoker li = new LogInvoker("Meldaren360 Access");

            if (_busy)
            {
                li.LogWarning("_busy set to true - returning null and not recording heartbeats");
                return null;
            }

            string url = _apiURL + "monitor/heartbeat";

            WebServiceResponse response = new WebServiceResponse();

            JArray entryPoints = new JArray();

            // Each string is sent unchanged, giving a body like {"EntryPoints":["$1:04:7"]}.
            foreach (string entryPoint in boardIds)
            {
                entryPoints.Add(entryPoint);
            }            

            try
            {
                HttpWebRequest http = MeldarenHttpWebRequest.Create(url);
                http.Timeout = 5000;
                
                AddHeaders(http);
                http.Accept = "application/json";
                http.ContentType = "application/json";
                http.Method = "POST";

                //Build the JSON object
                JObject obj = new JObject();                
                obj.Add(new JProperty("EntryPoints", entryPoints));

                //Request
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                byte[] buffer = asciiEncoding.GetBytes(obj.ToString());

                Stream stream = http.GetRequestStream();
                stream.Write(buffer, 0, buffer.Length);
                stream.Close();

                //Response
                WebResponse wr = http.GetResponse();

                ExtractToken(wr);

                Stream receiveStream = wr.GetResponseStream();
                StreamReader reader = new StreamReader(receiveStream);
                // The body is read and discarded. Only the token header is used.
                reader.ReadToEnd();
                receiveStream.Close();

            }
            catch (Exception ex)
            {
                li.LogError(ex, "Exception in Heartbeat");
            }

            return response;
        }
        #endregion //Methods

        #region Web Authentication
        /// <summary>
        /// Credentials go on every request. The token is added only once one is held.
        /// </summary>
        private void AddHeaders(WebClient wc)
        {
            wc.Headers.Add("Username", _username);
            wc.Headers.Add("Password", _password);
            if (!string.IsNullOrEmpty(_token))
            {
                wc.Headers.Add("AuthenticationToken", _token);
            }
        }

        private void AddHeaders(HttpWebRequest http)
        {
            http.Headers.Add("Username", _username);
            http.Headers.Add("Password", _password);
            if (!string.IsNullOrEmpty(_token))
            {
                http.Headers.Add("AuthenticationToken", _token);
            }
        }

        /// <summary>
        /// A missing or empty header leaves the previous token in place.
        /// </summary>
        private void ExtractToken(WebClient wc)
        {
            string token = wc.ResponseHeaders["AuthenticationToken"];
            if (!string.IsNullOrEmpty(token))
            {
                _token = token;
            }
        }

        private void ExtractToken(WebResponse response)
        {
            string token = response.Headers["AuthenticationToken"];
            if (!string.IsNullOrEmpty(token))
            {
                _token = token;
            }
        }
        #endregion
    }
}
