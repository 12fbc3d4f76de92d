/*
 * Holds event name constants and private helpers that find the server's public address and post
 * data to it. GetServerURL reads a JSON config file and falls back to a local default on any
 * failure. ProcessPostRequest builds a request through CreateWebRequest and writes the body
 * synchronously. It then starts the response asynchronously, and FinishWebRequest completes it on
 * a callback.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace renvevex
{
    internal static class modEventSink
    {
        // Event names
        public const string EVENT_DOCUMENT_ADD = "documentadd";
        public const string EVENT_DOCUMENT_DELETE = "documentdelete";
        public const string EVENT_DOCUMENT_DELETE_FROM_ARCHIVE = "documentdeletefromarchive";
        public const string EVENT_DOCUMENT_MARKED_FOR_DELETION = "documentmarkedfordeletion";
        public const string EVENT_DOCUMENT_CHECKIN = "documentcheckin";
        public const string EVENT_DOCUMENT_TAG_ADD = "documenttagadd";
        public const string EVENT_DOCUMENT_TAG_REMOVE = "documenttagremove";
        public const string EVENT_DOCUMENT_FOLDER_ADD = "documentfolderadd";
        public const string EVENT_DOCUMENT_FOLDER_REMOVE = "documentfolderremove";
        public const string EVENT_USER_PASSWORD_CHANGED = "userpasswordchanged";
        public const string EVENT_LOGIN = "login";

        private const string key_SERVERURL = "serverUrl";
        /// <summary>
        /// JSON property that GetServerURL looks for inside the config object.
        /// </summary>
        private const string key_PUBLIC_SERVERURL = "serverUrlPublic";

        /// <summary>
        /// Posts the event as JSON (event name, user, application and the caller's data) to the
        /// public server URL of the session's config folder, with the session's tenant and ticket.
        /// The response is awaited on a callback; a server that cannot be reached is logged and
        /// does not stop the operation that raised the event.
        /// </summary>
        public static void RegisterEvent(CSessionContext pSessionCtx, string pEventName, Dictionary<string, string> pMoreData)
        {
            JObject oEvent = new JObject();
            oEvent["event"] = pEventName;
            oEvent["user"] = pSessionCtx.WhoAmI.UserName;
            oEvent["app"] = pSessionCtx.AppName;
            oEvent["data"] = JObject.FromObject(pMoreData ?? new Dictionary<string, string>());
            try
            {
                ProcessPostRequest(GetServerURL(pSessionCtx.ConfigFolder), pSessionCtx.TenantName, pSessionCtx.Ticket.TicketID, oEvent.ToString(Newtonsoft.Json.Formatting.None), "application/json");
            }
            catch (Exception ex)
            {
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "RegisterEvent|" + pEventName);
            }
        }

        /// <summary>
        /// Retrieve ServerURL parameter from app.config file
        /// </summary>
        /// <param name="pConfigFolder"></param>
        /// <returns></returns>
        private static string GetServerURL(string pConfigFolder)
        {
            // This default is returned when the file is missing, the JSON is invalid, config is
            // absent or not an object, or the value is empty, because the catch below swallows
            // every failure.
            string sReturn = "http://localhost:5511";
            // A folder of C:\cfg gives C:\cfg\app.config, and the file is parsed as JSON.
            string sAppConfigPath = $"{pConfigFolder}\\app.config";

            try
            {
                JObject jsonContent = JObject.Parse(File.ReadAllText(sAppConfigPath));
                JObject jsonConfig = (JObject)jsonContent["config"];

                if(jsonConfig != null && jsonConfig[key_PUBLIC_SERVERURL] != null)
                {
                    string psServerURLCurrent = jsonConfig[key_PUBLIC_SERVERURL].ToObject<string>();

                    if(!string.IsNullOrEmpty(psServerURLCurrent))
                        sReturn = psServerURLCurrent;
                }
            }
            catch
            {
                // Protected
            }

            return sReturn;
        }

        private static HttpWebRequest CreateWebRequest(string psRequestUrl)
        {
            // Only http and https URLs yield an HttpWebRequest, and other schemes give null from
            // the as cast.
            HttpWebRequest oRequest = WebRequest.Create(psRequestUrl) as HttpWebRequest;
            // Sends the running process's default Windows credentials, with PreAuthenticate
            // letting them go out once the server has asked for them.
            oRequest.PreAuthenticate = true;
            oRequest.Credentials = CredentialCache.DefaultNetworkCredentials;

            return oRequest;
        }

        private static string ProcessPostRequest(string psRequestUrl, string pTenantName, string pConsumerToken, string psData, string psDataContentType)
        {
            string sReturn = string.Empty;

            HttpWebRequest oRequest = CreateWebRequest(psRequestUrl);
            oRequest.Method = "POST";
            oRequest.KeepAlive = false;
            oRequest.Timeout = 300000; //Default 100000
            oRequest.Headers.Add("Consumer-Token", pConsumerToken);
            oRequest.Headers.Set("Pragma", "no-cache");
            // Consumer-Token is always added, but Tenant is sent only for a non-empty name.
            if(!string.IsNullOrEmpty(pTenantName))
                oRequest.Headers.Add("Tenant", pTenantName);

            oRequest.ContentType = psDataContentType;

            // ContentLength counts UTF-8 bytes, not characters, so "é" is one character but two
            // bytes.
            byte[] byteData = Encoding.UTF8.GetBytes(psData);
            oRequest.ContentLength = byteData.Length;
            // The body is fully written and the stream closed before the response is started.
            using(Stream oStream = oRequest.GetRequestStream())
            {
                oStream.Write(byteData, 0, byteData.Length);
                oStream.Close();
            }
            try
            {
                // A WebException thrown synchronously here is rethrown below as an Exception
                // carrying the server's body text, or the original message when no response
                // exists.
                oRequest.BeginGetResponse(new AsyncCallback(FinishWebRequest), oRequest);
            }
            // the response is a error message 
            catch(WebException e)
            {
                if(e.Response != null)
                {
                    string sWebresponse = string.Empty;
                    using(HttpWebResponse oWebResponse = e.Response as HttpWebResponse)
                    {
                        int iReturnCode = 0;

                        // A non-numeric sdkerrornumber header makes Convert.ToInt32 throw before
                        // the body is read.
                        if(oWebResponse.Headers.Get("sdkerrornumber") != null)
                            iReturnCode = Convert.ToInt32(oWebResponse.Headers["sdkerrornumber"]);

                        StreamReader readStream = new StreamReader(oWebResponse.GetResponseStream());

                        sWebresponse = readStream.ReadToEnd();
                        readStream.Close();

                        oWebResponse.Close();

                        throw new Exception(sWebresponse);
                    }
                }
                throw new Exception(e.Message);
            }

            // sReturn is never reassigned, so a normal return is always an empty string.
            return sReturn;
        }

        private static void FinishWebRequest(IAsyncResult result)
        {
            // Runs on the callback started in ProcessPostRequest and recovers the request from
            // AsyncState. Error statuses surface here from EndGetResponse, outside the caller's
            // catch.
            HttpWebRequest oWebRequest = result.AsyncState as HttpWebRequest;
            try
            {
                using(HttpWebResponse response = oWebRequest.EndGetResponse(result) as HttpWebResponse)
                {
                }
            }
            catch(WebException e)
            {
                if(e.Response != null)
                    e.Response.Close();
            }
        }
    }
}
