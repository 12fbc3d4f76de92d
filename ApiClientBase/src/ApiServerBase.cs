using System.IO;
using System.Collections.Generic;

namespace ApiClientBase
{
    /// <summary>
    /// base class for any api server implementation
    /// </summary>
    public abstract class ApiServerBase
    {
        private string msSessionToken;

        #region Abstract methods (remote or local logic)

		/// <summary>
		/// Signs in and keeps the session token.
		/// </summary>
		/// <param name="psUserName"></param>
		/// <param name="psPassword"></param>
		/// <param name="psAppName"></param>
        /// <returns></returns>
        public abstract string Loginex(string psUserName, string psPassword, string psAppName);
		/// <summary>
		/// Signs in and keeps the session token.
		/// </summary>
		/// <param name="psUserName"></param>
		/// <param name="psPassword"></param>
		/// <param name="psAccessLevel"></param>
		/// <param name="psAppName"></param>
        /// <returns></returns>
        public abstract string Loginex(string psUserName, string psPassword, string psAccessLevel, string psAppName);

		/// <summary>
		/// Signs in and keeps the session token.
		/// </summary>
		/// <param name="psUserName"></param>
		/// <param name="psPassword"></param>
		/// <param name="psAppName"></param>
		/// <returns></returns>
		public abstract string Login(string psUserName, string psPassword, string psAppName);
		/// <summary>
		/// Signs in and keeps the session token.
		/// </summary>
		/// <param name="psUserName"></param>
		/// <param name="psPassword"></param>
		/// <param name="psAccessLevel"></param>
		/// <param name="psAppName"></param>
		/// <returns></returns>
		public abstract string Login(string psUserName, string psPassword, string psAccessLevel, string psAppName);

		/// <summary>
		/// Logs out of the server using a session token.
		/// </summary>
		public abstract void Logout();
		/// <summary>
		/// Returns data based on the query string.
		/// </summary>
		/// <param name="psRequestUrl"></param>
		/// <returns></returns>
        public abstract string ProcessGetRequest(string psRequestUrl);
		/// <summary>
		/// Get data as stream
		/// </summary>
		/// <param name="poOutStm"></param>
		/// <param name="psRequestUrl"></param>
        public abstract void ProcessGetRequest(Stream poOutStm, string psRequestUrl);
		/// <summary>
		/// Put the file to Storage server
		/// </summary>
		/// <param name="psRequestUrl"></param>
		/// <param name="psFileName"></param>
		/// <returns>outStr</returns>
        public abstract string ProcessPutUploadRequest(string psRequestUrl, string psFileName);
		/// <summary>
		/// Do put method using the specified request Url.
		/// </summary>
		/// <param name="psRequestUrl"></param>
		/// <returns></returns>
        public abstract bool ProcessPutActionRequest(string psRequestUrl);
		/// <summary>
		/// Process the handshake request
		/// </summary>
		/// <param name="psRequestUrl"></param>
		/// <returns></returns>
		public abstract string ProcessHandShakeRequest(string psRequestUrl);
		/// <summary>
		/// Process the clientconfig request
		/// </summary>
		/// <param name="psRequestUrl"></param>
		/// <returns></returns>
		public abstract string ProcessClientConfigRequest(string psRequestUrl);
		/// <summary>
		/// Do download in specified destination file path
		/// </summary>
		/// <param name="psRequestUrl">request query string</param>
		/// <param name="psDestFilePath">destination file path</param>
		/// <param name="psFileName">file name</param>
		/// <returns>saved file path and file name</returns>
        public abstract KeyValuePair<string, string> ProcessDownloadRequest(string psRequestUrl, string psDestFilePath, string psFileName);
		/// <summary>
		/// Use the given requestUrl to process the PUT request with the given updating XML
		/// </summary>
		/// <param name="psRequestUrl"></param>
		/// <param name="psUpdateXML"></param>
		/// <returns></returns>
		public abstract string ProcessPutRequest(string psRequestUrl, string psUpdateXML);
		/// <summary>
		/// Do post the file to the server
		/// </summary>
		/// <param name="psRequestUrl">request query string</param>
		/// <param name="psFilePath">local file path</param>
		/// <returns>response</returns>
        public abstract string ProcessPostUploadRequest(string psRequestUrl, string psFilePath);
		/// <summary>
		/// Do post with the XML content to the server
		/// </summary>
		/// <param name="psRequestUrl"></param>
		/// <param name="poXml"></param>
		/// <returns>result</returns>
        public abstract string ProcessPostRequest(string psRequestUrl, Stream poXml);
		/// <summary>
		/// Do post with the XML content to the server
		/// </summary>
		/// <param name="psRequestUrl"></param>
		/// <param name="psXml">XML content</param>
		/// <returns>POST response</returns>
		public abstract string ProcessPostRequest(string psRequestUrl, string psXml);
		/// <summary>
		/// Do delete method to the server
		/// </summary>
		/// <param name="psRequestUrl"></param>
        public abstract void ProcessDeleteRequest(string psRequestUrl);
		/// <summary>
		/// Do post the file to the server with the given file title
		/// </summary>
		/// <param name="psRequestUrl">request query string</param>
		/// <param name="psFilePath">local file path</param>
		/// <param name="lsFileTitle">file name sent to the server</param>
		/// <returns>response</returns>
        public abstract string ProcessPostUploadRequest(string psRequestUrl, string psFilePath, string lsFileTitle);
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the server with an empty session token
        /// </summary>
        public ApiServerBase()
        {
            msSessionToken = string.Empty;
        }

        /// <summary>
        /// To create custom SessionToken from your hosting environment
        /// </summary>
        /// <param name="psToken">token</param>
        public ApiServerBase(string psToken)
        {
            msSessionToken = psToken;
        }
        #endregion

        #region SessionToken

        public string SessionToken
        {
            get
            {
                return msSessionToken;
            }
            set
            {
                msSessionToken = value;
            }
        }
        #endregion

        #region Static Methods

        public static ApiServerBase GetServerInstance(ApiServerTypeEnum peApiServerType)
        {
            return GetServerInstance(peApiServerType, string.Empty);
        }

        public static ApiServerBase GetServerInstance(ApiServerTypeEnum peApiServerType, string psBaseUrl)
        {
            ApiServerBase roApiServerBase = null;

            switch (peApiServerType)
            {
                case ApiServerTypeEnum.REMOTE:
                    roApiServerBase = new ApiRemoteServer(psBaseUrl);
                    break;
                default:
                    break;
            }

            return roApiServerBase;
        }

        public static ApiServerBase GetServerInstance(ApiServerTypeEnum peApiServerType, string psBaseUrl, string psToken)
        {
            ApiServerBase roApiServerBase = null;

            switch (peApiServerType)
            {
                case ApiServerTypeEnum.REMOTE:
                    roApiServerBase = new ApiRemoteServer(psBaseUrl, psToken);
                    break;
                default:
                    break;
            }

            return roApiServerBase;
        }
        #endregion

   
    }

}
