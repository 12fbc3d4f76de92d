using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace ApiClientBase
{
    /// <summary>
    /// Content Server API wrapper
    /// </summary>
    public class ApiWrapper
    {
        // API URI - User
        #region private constants
        internal const string LOGIN_URI = @"/api/signin";
        internal const string LOGINEX_URI = @"/api/signinex";
        internal const string LOGOUT_URI = @"/api/signout/post.ashx";
        const string GETUSERID_URL = @"/api/users/all/identity/get.ashx?username={0}";
        const string GET_CHECKEDOUTFOLDERPATH_URI = @"/api/clientcache/all/full/get.ashx?itemid={0}&itemkey=checkoutfolder";
        const string CHECKINDOC_URL = @"/api/upload/document/{0}/{1}/put.ashx";
        const string CHECKIN_AS_DRAFT_URL = @"/api/upload/document/{0}/{1}/put.ashx?checkinasdraft=1";
        const string CANCEL_CHECKOUTDOC_URL = @"/api/cancelcheckout/{0}/{1}/put.ashx";
        const string CHECKOUTDOC_URL = @"/api/checkout/{0}/{1}/put.ashx";
        const string HANDSHAKE_URL = @"/api/handshake/all/full/get.ashx";

        // API URI - DOCS
        const string DOWNLOAD_DOCUMENT_URI = @"/api/download/document/{0}/{1}/get.ashx";

        // API URI - dataBaseId
        const string GET_DB_LIST_URI = @"/api/database/all/full/get.ashx?max-results=-1";

        const string GET_STACK_RELATED_DOC = @"/api/document/{0}/{1}/{2}/-/{3}/get.ashx?start-index={4}&max-results={5}&ParentDataEntityObjectID={6}";
        const string GET_FOLDER_MONITOR_LIST_URI = @"/api/queue/{0}/all/full/get.ashx?max-results=-1";
        const string GET_SUBFOLDER_DOC_WITH_SORT = @"/api/virtualfolder/{0}/{1}/{2}/get.ashx?folderparentid={3}&sort={4}&desc={5}&max-results=500";
        const string GET_FOLDER_DOCUMENT_WITH_SORT = @"/api/document/{0}/all/full/-/virtualfolder/foldername;{1}/get.ashx?&sort={2}&desc={3}&max-results=500";
        const string GET_FOLDER_DOCUMENT_FROM_ID_WITH_SORT = @"/api/document/{0}/all/full/-/virtualfolder/folderid;{1}/get.ashx?&sort={2}&desc={3}&max-results=500";
        const string GET_STACKITEMLIST_ITEMS = @"/api/{0}/{1}/{2}/{3}/get.ashx?start-index={4}&max-results={5}";
        const string GET_STACKITEMLIST_ITEMS_WITH_SORT = @"/api/{0}/{1}/{2}/{3}/get.ashx?start-index={4}&max-results={5}&sort={6}&desc={7}";
        const string GET_SUBFOLDER_DOC = @"/api/virtualfolder/{0}/{1}/{2}/get.ashx?folderparentid={3}&max-results=-1";
        const string GET_FOLDER_DOCUMENT = @"/api/document/{0}/all/full/-/virtualfolder/foldername;{1}/get.ashx?&max-results=500";
        const string GET_FOLDER_DOCUMENT_FROM_ID = @"/api/document/{0}/all/full/-/virtualfolder/folderid;{1}/get.ashx?&max-results=500";
        const string GET_TAG_DOCUMENT = @"/api/document/{0}/all/full/-/tag/tagname;{1}/get.ashx?&max-results=500";
        const string SEARCH_TAG_DOCUMENT = @"/api/document/{0}/all/full/-/tag/tagname;{1}/get.ashx?$title*={2}&max-results=500";
        const string SEARCH_STACKITEM_ITEMS = @"/api/{0}/{1}/{2}/{3}/get.ashx?$title*={4}&max-results=500";
        const string GET_STACKITEMLIST = @"/api/{0}/{1}/{2}/{3}/get.ashx?start-index={4}&max-results={5}";
        const string GET_STACKITEM_ITEM = @"/api/{0}/{1}/{2}/{3}/{4}/get.ashx?start-index={5}&max-results={6}";
        const string GET_TAG_DOCUMENT_WITH_SORT = @"/api/document/{0}/all/full/-/tag/tagname;{1}/get.ashx?&sort={2}&desc={3}&max-results=500";
        const string GET_STACKTYPE_FROM_DISPLAYNAME = @"/api/entitymetadata/{0}/all/identity/get.ashx?entityname={1}";
        const string GET_STACKITEM_ITEMS_FROM_FIELD_VALUE = @"/api/{0}/{1}/{2}/{3}/get.ashx?{4}={5}&max-results=500";

        const string SEARCH_FOLDER_DOCUMENT = @"/api/document/{0}/all/full/-/virtualfolder/foldername;{1}/get.ashx?$title*={2}&max-results=500";
        const string SEARCH_FOLDER_DOCUMENT_FROM_ID = @"/api/document/{0}/all/full/-/virtualfolder/folderid;{1}/get.ashx?$title*={2}&max-results=500";
        const string SEARCH_STACK_RELATED_DOC = @"/api/document/{0}/{1}/{2}/-/{3}/get.ashx?$title*={4}&ParentDataEntityObjectID={5}&max-results=500";
        const string UPLOAD_DOC_URI = @"/api/upload/{0}/{1}/post.ashx";
        const string UPLOAD_CHUNK_DOC_URI = @"/api/upload/{0}/{1}/{2}/post.ashx";
        const string UPDATE_DOC = @"/api/{0}/{1}/all/full/{2}/put.ashx";
        const string ADD_STACK_ITEM = @"/api/{0}/{1}/all/full/post.ashx";
        const string DELETE_ITEM = @"/api/{0}/{1}/all/full/{2}/delete.ashx";
        const string GET_DOC_TYPE = @"/api/entitymetadata/{0}/{1}/{2}/get.ashx?sort=entityname&iscustomentity=true&entitytype=1&max-results=500&desc=0";
        const string GET_ENTITY = @"/api/{0}/{1}/{2}/{3}/get.ashx?start-index={4}&max-results={5}";
        const string SEARCH_ENTITY = @"/api/{0}/{1}/{2}/{3}/get.ashx?$title*={4}&max-results=500";
        const string SEARCH_ENTITY_WITH_SORT = @"/api/{0}/{1}/{2}/{3}/get.ashx?$title*={4}&max-results=500&sort={5}&desc={6}";
        const string GET_ROOTFOLDER_URI = @"/api/virtualfolder/{0}/{1}/{2}/get.ashx?isnull=folderparentid&max-results=500";
        const string GET_STACK_TYPE_URI = @"/api/entitymetadata/{0}/{1}/{2}/get.ashx?sort=schemaname&iscustomentity=true&entitytype=0&max-results=-1";
        const string GET_FILESTORES = @"/api/filestore/{0}/all/full/get.ashx?max-results=-1";
        const string GET_ENTITY_FIELDS = @"/api/attributemetadata/{0}/all/full/get.ashx?alt=xml&entityid={1}&iscustomfield=true&max-results=-1&applysort=0";
        const string GET_ENTITY_WITH_SORT = @"/api/{0}/{1}/{2}/{3}/get.ashx?start-index={4}&max-results={5}&sort={6}&desc={7}";
        const string GET_PUBLIC_FOLDER_URL = @"/api/virtualfolder/{0}/{1}/{2}/get.ashx?alt=xml&FolderDisplayMask=1&max-results=-1";
        const string GET_PRIVATE_FOLDER_URL = @"/api/virtualfolder/{0}/{1}/{2}/get.ashx?alt=xml&FolderDisplayMask=0&max-results=-1";
        const string GET_ENTITY_FIELDS_FROM_NAME = @"/api/attributemetadata/{0}/all/full/get.ashx?alt=xml&displayname={1}&iscustomfield=true&max-results=-1";
        const string CHANGE_USER_PASSWORD = @"/api/users/all/full/put.ashx";
        const string GET_CLIENT_CONFIG = @"/config/{0}";
        const string GET_FILESTORE = @"/api/filestore/{0}/all/full/{1}/get.ashx";
        const string GET_WORKFLOW_TEMPLATES = @"/api/workflowtemplate/all/identity/get.ashx";
        const string GET_WORKFLOW_INSTANCES = @"/api/workflowinstance/all/full/get.ashx";
        const string GET_WORK_ITEM = @"/api/workitem/all/full/get.ashx";
        const string GET_WORK_ITEM_EX = @"/api/vWorkitemsProcess/all/full/get.ashx";
        const string GET_WORK_ITEM_PARAMETERS = @"/api/vWorkitemParameters/all/full/get.ashx";
        const string RESUME_WORKFLOW_INSTANCES = @"/api/workflowinstance/owned/full/put.ashx";
        const string GET_DOCUMENT = @"/api/document/{0}/all/full/{1}/get.ashx";
        const string GET_CLIENT_CACHE_ITEMS = @"/api/clientcache/{0}/all/full/get.ashx";
        const string ADD_CLIENT_CACHE_ITEM = @"/api/clientcache/{0}/all/full/post.ashx";
	    const string GET_USER_PRIVILEGE_ACCESS = @"/api/currentuserprivilege/get.ashx?privilege={0}";
        

        #endregion private constants


        #region class global variables

        private ApiServerTypeEnum meServerType;
        private string msBaseUrl;
        private string msOutputFormat;

        /// <summary>Gets the base URL</summary>
        public string BaseURL
        {
            get { return this.msBaseUrl; }
        }

        /// <summary>Gets the server base instance.</summary>
        public ApiServerBase ServerBase
        {
            get { return this.moServerBase; }
        }

        /// <summary>Gets or sets the output format.</summary>
        public string OutputFormat
        {
            get { return this.msOutputFormat; }
            set { this.msOutputFormat = value; }
        }

        /// <summary>Server base</summary>
        public ApiServerBase moServerBase;

        #endregion class global variables

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="ApiWrapper"/> class.</summary>
        /// <param name="peServerType">Type of the server.</param>
        public ApiWrapper(ApiServerTypeEnum peServerType)
        {
            this.meServerType = peServerType;
            this.msOutputFormat = "xml";
            this.moServerBase = ApiServerBase.GetServerInstance(peServerType);
        }

        /// <summary>Initializes a new instance of the <see cref="ApiWrapper"/> class.</summary>
        /// <param name="peServerType">Type of the server.</param>
        /// <param name="psBaseurl">The Base URL.</param>
        /// <param name="psToken">The token.</param>
        public ApiWrapper(ApiServerTypeEnum peServerType, string psBaseurl, string psToken)
        {
            this.meServerType = peServerType;
            this.msBaseUrl = psBaseurl;
            this.msOutputFormat = "xml";
            this.moServerBase = ApiServerBase.GetServerInstance(peServerType, psBaseurl);
            this.moServerBase.SessionToken = psToken;
        }

        /// <summary>Initializes a new instance of the <see cref="ApiWrapper"/> class.</summary>
        /// <param name="peServerType">Type of the server.</param>
        /// <param name="psBaseurl">The Base URL.</param>
        public ApiWrapper(ApiServerTypeEnum peServerType, string psBaseurl)
        {
            this.meServerType = peServerType;
            this.msBaseUrl = psBaseurl;
            this.msOutputFormat = "xml";
            this.moServerBase = ApiServerBase.GetServerInstance(peServerType, psBaseurl);
        }

        #endregion Constructors

        /// <summary>Gets the entity fields from entity OID.</summary>
        /// <param name="psDBID">The database id.</param>
        /// <param name="psEntityOid">The entity oid.</param>
        /// <returns>string json or xml based on the output specified.</returns>
        public string GetEntityFields(string psDBID, string psEntityOid)
        {
            string sUrl = string.Format(GET_ENTITY_FIELDS, psDBID, psEntityOid);
            return this.moServerBase.ProcessGetRequest(sUrl);
        }
        /// <summary>Deletes the stack item.</summary>
        /// <param name="psDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="psStackOid">The stack item OID.</param>
        public void DeleteStackItem(string psDBID, string psStackName, string psStackOid)
        {
	        string sUrl = string.Format(DELETE_ITEM, psStackName, psDBID, psStackOid);
	        this.moServerBase.ProcessDeleteRequest(sUrl);
        }
        /// <summary>Deletes the document.</summary>
        /// <param name="psDBID">The database id.</param>
        /// <param name="psDocOid">The document oid.</param>
        public void DeleteDocument(string psDBID, string psDocOid)
        {
	        string sUrl = string.Format(DELETE_ITEM, "document", psDBID, psDocOid);
	        sUrl = sUrl + "?alt=" + this.msOutputFormat;
	        this.moServerBase.ProcessDeleteRequest(sUrl);
        }
        /// <summary>
        /// Get the filestores defined
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <returns>String (Json/XML)</returns>
        public string GetFileStores(int piDBID)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_FILESTORES,
                                    piDBID,
                                    "all",
                                    "full");

            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Gets the stack types.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <returns>string Xml/Json </returns>
        public string GetStackTypes(int piDBID)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_STACK_TYPE_URI,
                                    piDBID,
                                    "all",
                                    "full");

            lsRtString = moServerBase.ProcessGetRequest(sUrl);
            return lsRtString;
        }

        /// <summary>
        /// Get the default root folders listing
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <returns>
        /// String (Json/XML)
        /// </returns>
        public string GetRootFolders(int piDBID)
        {
            string lsRtString = null;
            String sUrl = string.Format(GET_ROOTFOLDER_URI, piDBID, "all", "full");
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>
        /// Get the list of Private Folders in the system
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <returns>String (Json/XML)</returns>
        public string GetPrivateFolders(int piDBID)
        {
            string lsRtString = null;
            String sUrl = string.Format(GET_PRIVATE_FOLDER_URL, piDBID, "all", "full");
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);
            return lsRtString;
        }

        /// <summary>
        /// Get the list of Public Folders in the system
        /// </summary>
        /// <returns>String (Json or Xml)</returns>
        /// <param name="piDBID">The database id.</param>
        public string GetPublicFolders(int piDBID)
        {
            string lsRtString = null;
            String sUrl = string.Format(GET_PUBLIC_FOLDER_URL, piDBID, "all", "full");
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);
            return lsRtString;
        }
        /// <summary>Uploads the document.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psDocTypeName">Name of the document type.</param>
        /// <param name="psFileName">Name of the file.</param>
        /// <returns>String(Json/Xml)</returns>
        public string UploadDocument(int piDBID, string psDocTypeName, string psFileName)
        {
	        string sUrl = string.Format(UPLOAD_DOC_URI, psDocTypeName, piDBID);
	        sUrl += (sUrl.Contains("?")) ? ("&alt=" + this.msOutputFormat) : ("?alt=" + this.msOutputFormat);
	        return this.moServerBase.ProcessPostUploadRequest(sUrl, psFileName);
        }
        /// <summary>Searches the document.</summary>
        /// <param name="psDocumentypeName">Name of the document type.</param>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psSearchText">The search text.</param>
        /// <returns>string(Json/Xml)</returns>
        public string SearchDocument(string psDocumentypeName, int piDBID, string psSearchText)
        {
            string lsRtString = null;
            string sUrl = string.Format(SEARCH_ENTITY,
                                    psDocumentypeName,
                                    piDBID,
                                    "all",
                                    "full",
                                    psSearchText
                               );
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }
        /// <summary>Searches the document.</summary>
        /// <param name="psDocumentypeName">Name of the document type.</param>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psSearchText">The search text.</param>
        /// <param name="psSortField">The sort field.</param>
        /// <param name="psSortOrder">The sort order.</param>
        /// <returns>string(Json/Xml)</returns>
        public string SearchDocument(string psDocumentypeName, int piDBID, string psSearchText, string psSortField, string psSortOrder)
        {
            string lsRtString = null;
            string sUrl = string.Format(SEARCH_ENTITY_WITH_SORT,
                                    psDocumentypeName,
                                    piDBID,
                                    "all",
                                    "full",
                                    psSearchText,
                                    psSortField,
                                    psSortOrder
                               );
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }
        /// <summary>Gets the tags.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piStartIdx">The start idx.</param>
        /// <param name="piMaxResult">The max result.</param>
        /// <returns>string(Json/Xml)</returns>
        public string GetTags(int piDBID, int piStartIdx, int piMaxResult)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_STACKITEMLIST_ITEMS,
                                    "tag",
                                    piDBID,
                                    "all",
                                    "full",
                                    piStartIdx,
                                    piMaxResult
                               );
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }
        /// <summary>Gets the doc type related doc.</summary>
        /// <param name="psDocTypeName">Name of the document type.</param>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piStartIdx">The start idx.</param>
        /// <param name="piMaxResult">The max result.</param>
        /// <returns>string (Json/Xml)</returns>
        public string GetDocTypeRelatedDoc(string psDocTypeName, int piDBID, int piStartIdx, int piMaxResult)
        {
            string lsRtString = null;

            string sUrl = String.Format(GET_STACKITEMLIST_ITEMS,
                                    psDocTypeName,
                                    piDBID,
                                    "all",
                                    "full",
                                    piStartIdx,
                                    piMaxResult
                               );
            sUrl = sUrl + "&alt=" + msOutputFormat;
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }
        /// <summary>Gets the doc type related doc.</summary>
        /// <param name="psDocTypeName">Name of the document type.</param>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piStartIdx">The start idx.</param>
        /// <param name="piMaxResult">The max result.</param>
        /// <param name="psSortFieldName">Name of the sort field.</param>
        /// <param name="psSortOrder">The sort order.</param>
        /// <returns>string (Json/Xml)</returns>
        public string GetDocTypeRelatedDoc(string psDocTypeName, int piDBID, int piStartIdx, int piMaxResult, string psSortFieldName, string psSortOrder)
        {
            string lsRtString = null;

            string sUrl = String.Format(GET_STACKITEMLIST_ITEMS_WITH_SORT,
                                    psDocTypeName,
                                    piDBID,
                                    "all",
                                    "full",
                                    piStartIdx,
                                    piMaxResult,
                                    psSortFieldName,
                                    psSortOrder
                               );
            sUrl = sUrl + "&alt=" + msOutputFormat;
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>
        /// Get the document types available in the system
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <returns>String (Json/XML)</returns>
        public string GetDocTypes(int piDBID)
        {
            string lsRtString = null;
            string sUrl = string.Format(GET_DOC_TYPE, piDBID, "all", "full");
            sUrl = sUrl + "&alt=" + msOutputFormat;
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);
            return lsRtString;
        }

        #region User REST send/receive Methods

        /// <summary>
        /// User login using credentials
        /// </summary>
        /// <param name="psUserName">Name of the user.</param>
        /// <param name="psPassword">The user password.</param>
        /// <param name="psAccessLevel">The access level.</param>
        /// <param name="psAppName">The application name.</param>
        /// <returns>
        /// Login Token (String)
        /// </returns>
        /// <exception cref="System.Exception">userid, password and apptypeid cannot be
        ///                                                     null or empty.</exception>
        public string Login(string psUserName, string psPassword, string psAccessLevel, string psAppName)
        {
            return this.moServerBase.Login(psUserName, psPassword, psAccessLevel, psAppName);
        }

        /// <summary>
        /// User login using credentials
        /// </summary>
        /// <param name="psUserName">Name of the user.</param>
        /// <param name="psPassword">The user password.</param>
        /// <param name="psAppName">The application name.</param>
        /// <returns>
        /// XML which contains login user details
        /// </returns>
        /// <exception cref="System.Exception">userid, password and apptypeid cannot be
        ///                                                     null or empty.</exception>
        public string Loginex(string psUserName, string psPassword, string psAppName)
        {
            return this.moServerBase.Loginex(psUserName, psPassword, psAppName);
        }

        /// <summary>
        /// User login using credentials
        /// </summary>
        /// <param name="psUserName">Name of the user.</param>
        /// <param name="psPassword">The user password.</param>
        /// <param name="psAccessLevel">The access level.</param>
        /// <param name="psAppName">The application name.</param>
        /// <returns>
        /// XML which contains login user details
        /// </returns>
        /// <exception cref="System.Exception">userid, password and apptypeid cannot be
        ///                                                     null or empty.</exception>
        public string Loginex(string psUserName, string psPassword, string psAccessLevel, string psAppName)
        {
            return this.moServerBase.Loginex(psUserName, psPassword, psAccessLevel, psAppName);
        }

        /// <summary>
        /// User log out using the token which was obtained while
        /// performing the login operation
        /// </summary>
        public void Logout()
        {
            this.moServerBase.Logout();
        }


        /// <summary>
        /// Get the OID for a give username. The OID is required for performing 
        /// certain actions like setting Check-Out folder. This method uses Identity
        /// Object respresentation.
        /// </summary>
        /// <param name="psUsername">Name of the user.</param>
        /// <returns>String (OID)</returns>
        public string GetUserIDFromUserName(string psUsername)
        {
            String sUrl = string.Format(GETUSERID_URL, psUsername);
            String sXml = this.moServerBase.ProcessGetRequest(sUrl);
            return GetNodeValue(sXml, "oid");
        }

        /// <summary>
        /// Gets the user full name from user name.
        /// </summary>
        /// <param name="psUsername">Name of the user.</param>
        /// <returns>String (UserFullName)</returns>
        public string GetUserFullNameFromUserName(string psUsername)
        {
            String sUrl = string.Format(GETUSERID_URL, psUsername);
            String sXml = this.moServerBase.ProcessGetRequest(sUrl);
            return GetNodeValue(sXml, "name");
        }

        /// <summary>Changes the user password.</summary>
        /// <param name="psUserName">Name of the user.</param>
        /// <param name="psOldPassword">The old password.</param>
        /// <param name="psNewPassword">The new password.</param>
        /// <returns> string(Json/Xml) based on the output specified</returns>
        public string ChangeUserPassword(string psUserName, string psOldPassword, string psNewPassword)
        {
	        this.GetUserIDFromUserName(psUserName);
	        string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
						    "<user><oldpassword>" + psOldPassword + "</oldpassword>" +
						    "<newpassword>" + psNewPassword + "</newpassword></user>";

	        String sUrl = string.Format(CHANGE_USER_PASSWORD, lsUpdateString);
	        return this.moServerBase.ProcessPutRequest(sUrl, lsUpdateString);
        }
        #endregion User REST send/receive Methods


        /// <summary>
        /// Associate a Document to a Stack item (Upload the Doc + Update Doc with embedded Stack item OID)
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStackItemOID">The stack item OID.</param>
        /// <param name="psFileName">Name of the file.</param>
        /// <param name="psFileVersionName">Name of the file version.</param>
        /// <param name="psFileTitle">The file title.</param>
        /// <returns>
        /// String (Json/Xml)
        /// </returns>
        public string RelateDocumentToStackItem(int piDBID, string psStackName, int piStackItemOID, string psFileName, string psFileVersionName, string psFileTitle)
        {
            string lsRtString = null;
            string sUrl = String.Format(UPLOAD_DOC_URI, "document", piDBID);

            lsRtString = moServerBase.ProcessPostUploadRequest(sUrl,
                                                               psFileName,
                                                                psFileVersionName);

            var oid = GetNodeValue(lsRtString, "oid");

            string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                    "<document>" +
                                    "<title>" + psFileTitle + "</title>" +
                                    "<boundtostack typecodename=\"" + psStackName + "\" oid=\"" + piStackItemOID.ToString() + "\" />" +
                                    "<extended_attributes />" +
                                    "</document>";

            sUrl = String.Format(UPDATE_DOC, "document", piDBID, oid);
            lsRtString = moServerBase.ProcessPutRequest(sUrl, lsUpdateString);

            return lsRtString;
        }

        /// <summary>
        /// Associate a Document to a Stack item (Upload the Doc + Update Doc with embedded Stack item OID)
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStackItemOID">The stack item OID.</param>
        /// <param name="psFileName">Name of the file.</param>
        /// <param name="psDocTitle">The document title.</param>
        /// <param name="pbIsEncrypted">If set to <c>true</c> [pb is encrypted].</param>
        /// <returns>
        /// String (Json/Xml)
        /// </returns>
        public string RelateDocumentToStackItem(int piDBID, string psStackName, int piStackItemOID, string psFileName, string psDocTitle, bool pbIsEncrypted)
        {
            string lsRtString = null;
            string sUrl = String.Format(UPLOAD_DOC_URI, "document", piDBID);

            lsRtString = moServerBase.ProcessPostUploadRequest(sUrl,
                                                               psFileName
                                                              );

            var oid = GetNodeValue(lsRtString, "oid");

            string lsUpdateString = string.Empty;

            if (pbIsEncrypted)
            {
                lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                            "<document>" +
                            "<title>" + XmlEncode(psDocTitle) + "</title><pagecount>-2</pagecount>" +
                            "<boundtostack typecodename=\"" + XmlEncode(psStackName) + "\" oid=\"" + piStackItemOID.ToString() + "\" />" +
                            "<extended_attributes />" +
                            "</document>";
            }
            else
            {
                lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                            "<document>" +
                            "<title>" + XmlEncode(psDocTitle) + "</title>" +
                            "<boundtostack typecodename=\"" + XmlEncode(psStackName) + "\" oid=\"" + piStackItemOID.ToString() + "\" />" +
                            "<extended_attributes />" +
                            "</document>";
            }


            sUrl = String.Format(UPDATE_DOC, "document", piDBID, oid);
            lsRtString = moServerBase.ProcessPutRequest(sUrl, lsUpdateString);

            return lsRtString;
        }

        /// <summary>Relates the new document to stack item.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStackItemOID">The stack item OID.</param>
        /// <param name="psFileName">Name of the file.</param>
        /// <returns>string(Json/Xml)</returns>
        public string RelateNewDocumentToStackItem(int piDBID, string psStackName, int piStackItemOID, string psFileName)
        {
	        string sUrl = string.Format(UPLOAD_DOC_URI, "document", piDBID);
	        string lsRtString = this.moServerBase.ProcessPostUploadRequest(sUrl, psFileName);

	        string oid = GetNodeValue(lsRtString, "oid");
	        string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
								    "<document>" +
								    "<boundtostack typecodename=\"" + psStackName + "\" oid=\"" + piStackItemOID.ToString() + "\" />" +
								    "<extended_attributes />" +
								    "</document>";

	        sUrl = string.Format(UPDATE_DOC, "document", piDBID, oid);
	        lsRtString = this.moServerBase.ProcessPutRequest(sUrl, lsUpdateString);
	        return lsRtString;
        }
        /// <summary>Relates the existing document to stack item.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStackItemOID">The REST compatible stack item OID.</param>
        /// <param name="lsOID">The LS oid.</param>
        /// <returns>String (Json/Xml)</returns>
        public string RelateExistingDocumentToStackItem(int piDBID, string psStackName, int piStackItemOID, string lsOID)
        {
	        string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
								    "<document>" +
								    "<boundtostack typecodename=\"" + psStackName + "\" oid=\"" + piStackItemOID.ToString() + "\" />" +
								    "<extended_attributes />" +
								    "</document>";

	        string sUrl = string.Format(UPDATE_DOC, "document", piDBID, lsOID);
	        return  this.moServerBase.ProcessPutRequest(sUrl, lsUpdateString);
        }

        /// <summary>
        /// Associate a new Document to a Tag (Upload the Doc + Update Doc with the tag name)
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psTagName">Name of the tag.</param>
        /// <param name="psFileName">Name of the file.</param>
        /// <returns>
        /// String (Json/Xml)
        /// </returns>
        public string RelateNewDocumentToTag(int piDBID, string psTagName, string psFileName)
        {
            string lsRtString = null;
            string sUrl = String.Format(UPLOAD_DOC_URI, "document", piDBID);

            lsRtString = moServerBase.ProcessPostUploadRequest(sUrl, psFileName);

            var oid = GetNodeValue(lsRtString, "oid");

            string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                        "<document>" +
                                        "<tags>" + psTagName + "</tags>" +
                                        "</document>";

            sUrl = String.Format(UPDATE_DOC, "document", piDBID, oid);
            lsRtString = moServerBase.ProcessPutRequest(sUrl, lsUpdateString);

            return lsRtString;
        }

        /// <summary>Relates the existing document to tag.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psTagName">Name of the tag.</param>
        /// <param name="lsOID">The REST compatible OID.</param>
        /// <returns>String (Json/Xml)</returns>
        public string RelateExistingDocumentToTag(int piDBID, string psTagName, string lsOID)
        {
	        string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
								    "<document>" +
								    "<tags>" + psTagName + "</tags>" +
								    "</document>";

	        string sUrl = string.Format(UPDATE_DOC, "document", piDBID, lsOID);
	        return this.moServerBase.ProcessPutRequest(sUrl, lsUpdateString);
        }

        /// <summary>Relates the new document to folder.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piFolderOID">The folder oid.</param>
        /// <param name="psFileName">Name of the file.</param>
        /// <returns>string(Json/Xml)</returns>
        public string RelateNewDocumentToFolder(int piDBID, int piFolderOID, string psFileName)
        {
	        string sUrl = string.Format(UPLOAD_DOC_URI, "document", piDBID);
	        string lsRtString = this.moServerBase.ProcessPostUploadRequest(sUrl, psFileName);

	        string oid = GetNodeValue(lsRtString, "oid");
	        string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
								    "<document>" +
								    "<boundtofolder oid=\"" + piFolderOID.ToString() + "\" />" +
								    "</document>";

	        sUrl = string.Format(UPDATE_DOC, "document", piDBID, oid);
	        lsRtString = this.moServerBase.ProcessPutRequest(sUrl, lsUpdateString);
	        return lsRtString;
        }

        /// <summary>Relates the existing document to folder.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piFolderOID">The folder oid.</param>
        /// <param name="lsOID">The REST compatible OID.</param>
        /// <returns>string(Json/Xml)</returns>
        public string RelateExistingDocumentToFolder(int piDBID, int piFolderOID, string lsOID)
        {
	        string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
								    "<document>" +
								    "<boundtofolder oid=\"" + piFolderOID.ToString() + "\" />" +
								    "</document>";

	        string sUrl =  string.Format(UPDATE_DOC, "document", piDBID, lsOID);
	        return this.moServerBase.ProcessPutRequest(sUrl, lsUpdateString);
        }
        /// <summary>Gets the stack related doc.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStart_Index">The piStart_Index.</param>
        /// <param name="piMaxResult">The PI max result.</param>
        /// <param name="piStackItemOID">The PI stack item OID.</param>
        /// <returns>string(Json/Xml)</returns>
        public string GetStackRelatedDoc(int piDBID, string psStackName, int piStart_Index, int piMaxResult, int piStackItemOID)
        {
            string lsRtString = null;
	        string sUrl = string.Format(GET_STACK_RELATED_DOC, piDBID, "all", "full", psStackName, piStart_Index, piMaxResult, piStackItemOID);
	        lsRtString = this.moServerBase.ProcessGetRequest(sUrl);
	        return lsRtString;
        }
        /// <summary>Gets the stack related doc.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStart_Index">The piStart_Index.</param>
        /// <param name="piMaxResult">The PI max result.</param>
        /// <param name="piStackItemOID">The PI stack item OID.</param>
        /// <param name="psSortFieldName">Name of the sort field.</param>
        /// <param name="psSortOrder">The sort order.</param>
        /// <returns>String(Json/Xml)</returns>
        public string GetStackRelatedDoc(int piDBID, string psStackName, int piStart_Index, int piMaxResult, int piStackItemOID, string psSortFieldName, string psSortOrder)
        {
            string lsRtString = null;
	        string sUrl = string.Format(@"/api/document/{0}/{1}/{2}/-/{3}/get.ashx?start-index={4}&max-results={5}&ParentDataEntityObjectID={6}&sort={7}&desc={8}", piDBID, "all", "full", psStackName, piStart_Index, piMaxResult, piStackItemOID, psSortFieldName, psSortOrder);
	        lsRtString = this.moServerBase.ProcessGetRequest(sUrl);
	        return lsRtString;
        }
        /// <summary>Gets the stack related doc.</summary>
        /// <param name="poOutStream">The output stream.</param>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStart_Index">The piStart_Index.</param>
        /// <param name="piMaxResult">The PI max result.</param>
        /// <param name="piStackItemOID">The PI stack item OID.</param>
        public void GetStackRelatedDoc(Stream poOutStream, int piDBID, string psStackName, int piStart_Index, int piMaxResult, int piStackItemOID)
        {
	        string sUrl = string.Format(GET_STACK_RELATED_DOC, piDBID, "all", "full", psStackName, piStart_Index, piMaxResult, piStackItemOID);
	        this.moServerBase.ProcessGetRequest(poOutStream, sUrl);
        }

        /// <summary>Searches the stack related doc.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="psSearchText">The search text.</param>
        /// <param name="piStackItemOID">The PI stack item OID.</param>
        /// <returns>String(Json/Xml)</returns>
        public string SearchStackRelatedDoc(int piDBID, string psStackName, string psSearchText, int piStackItemOID)
        {
            string lsRtString = null;
            string sUrl = string.Format(SEARCH_STACK_RELATED_DOC,
                                    piDBID,
                                    "all",
                                    "full",
                                    psStackName,
                                    psSearchText,
                                    piStackItemOID
                               );
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Gets the sub folders.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piParentFolderID">The parent folder id.</param>
        /// <returns>String(Json/Xml)</returns>
        public string GetSubFolders(int piDBID, int piParentFolderID)
        {
            string lsRtString = null;
	        string sUrl = string.Format(GET_SUBFOLDER_DOC, piDBID, "all", "full", piParentFolderID);
	        lsRtString = this.moServerBase.ProcessGetRequest(sUrl);
	        return lsRtString;
        }

        /// <summary>Gets the sub folders.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piParentFolderID">The parent folder id.</param>
        /// <param name="psSortFieldName">Name of the sort field.</param>
        /// <param name="psSortOrder">The sort order.</param>
        /// <returns>String(Json/Xml)</returns>
        public string GetSubFolders(int piDBID, int piParentFolderID, string psSortFieldName, string psSortOrder)
        {
            string lsRtString = null;
	        string sUrl = string.Format(GET_SUBFOLDER_DOC_WITH_SORT, piDBID, "all", "full", piParentFolderID, psSortFieldName, psSortOrder);
	        lsRtString = this.moServerBase.ProcessGetRequest(sUrl);
	        return lsRtString;
        }

        /// <summary>Get Documents belonging to a Folder</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psFolderName">Name of the folder.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string GetFolderDocuments(int piDBID, string psFolderName)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_FOLDER_DOCUMENT, piDBID, psFolderName);
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Get Documents belonging to a Folder</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piFolderID">The folder id.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string GetFolderDocuments(int piDBID, int piFolderID)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_FOLDER_DOCUMENT_FROM_ID, piDBID, piFolderID);
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Get Documents belonging to a Folder</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piFolderName">Name of the folder.</param>
        /// <param name="psSortFieldName">Name of the sort field.</param>
        /// <param name="psSortOrder">The sort order.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string GetFolderDocuments(int piDBID, string piFolderName, string psSortFieldName, string psSortOrder)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_FOLDER_DOCUMENT_WITH_SORT, piDBID, piFolderName, psSortFieldName, psSortOrder);
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Get Documents belonging to a Folder</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piFolderID">The folder id.</param>
        /// <param name="psSortFieldName">Name of the sort field.</param>
        /// <param name="psSortOrder">The sort order.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string GetFolderDocuments(int piDBID, int piFolderID, string psSortFieldName, string psSortOrder)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_FOLDER_DOCUMENT_FROM_ID_WITH_SORT, piDBID, piFolderID, psSortFieldName, psSortOrder);
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        #region Search Support

        /// <summary>Search Stack Item</summary>
        /// <param name="piDBID">The database id</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="psSearchText">The search text.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string SearchStackItem(int piDBID, string psStackName, string psSearchText)
        {
            string lsRtString = null;
            string sUrl = string.Format(SEARCH_STACKITEM_ITEMS,
                                    psStackName,
                                    piDBID,
                                    "all",
                                    "full",
                                    psSearchText
                               );
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Search Documents belonging to a Folder</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piFolderName">Name of the folder.</param>
        /// <param name="psSearchText">The search text.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string SearchFolderDocuments(int piDBID, string piFolderName, string psSearchText)
        {
            string lsRtString = null;
            string sUrl = String.Format(SEARCH_FOLDER_DOCUMENT, piDBID, piFolderName, psSearchText);
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Search Documents belonging to a Folder</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piFolderID">The folder id.</param>
        /// <param name="psSearchText">The search text.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string SearchFolderDocuments(int piDBID, int piFolderID, string psSearchText)
        {
            string lsRtString = null;
            string sUrl = String.Format(SEARCH_FOLDER_DOCUMENT_FROM_ID, piDBID, piFolderID, psSearchText);
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }
        #endregion Search Support

        /// <summary>
        /// Get list of Stack Items
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStart_Index">The piStart_Index.</param>
        /// <param name="piMaxResult">The PI max result.</param>
        /// <returns>String (Json/Xml)</returns>
        public string GetStackItems(int piDBID, string psStackName, int piStart_Index, int piMaxResult)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_STACKITEMLIST_ITEMS,
                                    psStackName,
                                    piDBID,
                                    "all",
                                    "full",
                                    piStart_Index,
                                    piMaxResult
                               );
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>
        /// Get list of Stack Items
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStart_Index">The piStart_Index.</param>
        /// <param name="piMaxResult">The PI max result.</param>
        /// <param name="psSortFieldName">Name of the sort field.</param>
        /// <param name="psSortOrder">The sort order.</param>
        /// <returns>String (Json/Xml)</returns>
        public string GetStackItems(int piDBID, string psStackName, int piStart_Index, int piMaxResult, string psSortFieldName, string psSortOrder)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_STACKITEMLIST_ITEMS_WITH_SORT,
                                    psStackName,
                                    piDBID,
                                    "all",
                                    "full",
                                    piStart_Index,
                                    piMaxResult,
                                    psSortFieldName,
                                    psSortOrder
                               );
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>
        /// Get Stack Item details specific the stack item identified
        /// </summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStackIemOid">The PI stack item OID.</param>
        /// <param name="piStart_Index">The piStart_Index.</param>
        /// <param name="piMaxResult">The PI max result.</param>
        /// <returns>
        /// String (Json/Xml)
        /// </returns>
        public string GetStackItemFromOid(int piDBID, string psStackName, int piStackIemOid, int piStart_Index, int piMaxResult)
        {
            string lsRtString = null;
            string sUrl = string.Format(GET_STACKITEM_ITEM,
                                    psStackName,
                                    piDBID,
                                    "all",
                                    "full",
                                    piStackIemOid,
                                    piStart_Index,
                                    piMaxResult
                               );
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>
        /// Get Stack Item details specific the stack item identified
        /// </summary>
        /// <param name="loStm">The stream object.</param>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="piStackIemOid">The PI stack item OID.</param>
        /// <param name="piStart_Index">The piStart_Index.</param>
        /// <param name="piMaxResult">The PI max result.</param>
        public void GetStackItemFromOid(Stream loStm, int piDBID, string psStackName, int piStackIemOid, int piStart_Index, int piMaxResult)
        {
            string sUrl = string.Format(GET_STACKITEM_ITEM,
                                    psStackName,
                                    piDBID,
                                    "all",
                                    "full",
                                    piStackIemOid,
                                    piStart_Index,
                                    piMaxResult
                               );
            moServerBase.ProcessGetRequest(loStm, sUrl);

        }

        /// <summary>Get Documents belonging to a Tag</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piTagName">Name of the tag.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string GetTagDocuments(int piDBID, string piTagName)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_TAG_DOCUMENT, piDBID, piTagName);
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Get Documents belonging to a Tag</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piTagName">Name of the tag.</param>
        /// <param name="psSortFieldName">Name of the sort field.</param>
        /// <param name="psSortOrder">The sort order.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string GetTagDocuments(int piDBID, string piTagName, string psSortFieldName, string psSortOrder)
        {
            string lsRtString = null;
            string sUrl = String.Format(GET_TAG_DOCUMENT_WITH_SORT, piDBID, piTagName, psSortFieldName, psSortOrder);
            lsRtString = moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Searches the tag documents.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="piTagName">Name of the tag.</param>
        /// <param name="psSearchText">The search text.</param>
        /// <returns>
        /// String (Json/Xml) based on the output specified
        /// </returns>
        public string SearchTagDocuments(int piDBID, string piTagName, string psSearchText)
        {
            string lsRtString = null;
            string sUrl = string.Format(SEARCH_TAG_DOCUMENT,
                                    piDBID,
                                    piTagName,
                                    psSearchText
                               );
            lsRtString = this.moServerBase.ProcessGetRequest(sUrl);

            return lsRtString;
        }

        /// <summary>Gets the full path of the Check Out folder for the user using
        /// username.</summary>
        /// <param name="psUsername">Name of the user.</param>
        /// <returns>String (Path)</returns>
        public string GetCheckOutFolderPath(string psUsername)
        {
	        string sUrl = string.Format(GET_CHECKEDOUTFOLDERPATH_URI, GetUserIDFromUserName(psUsername));
	        string sXml = this.moServerBase.ProcessGetRequest(sUrl);
	        return GetNodeValue(sXml, "itemvalue");
        }

        /// <summary>Gets the check out folder path using the OID of the user </summary>
        /// <param name="piUserID">User ID (OID)</param>
        /// <returns>String (Path)</returns>
        public string GetCheckOutFolderPath(int piUserID)
        {
	        string sUrl = string.Format(GET_CHECKEDOUTFOLDERPATH_URI, piUserID);
	        string sXml = this.moServerBase.ProcessGetRequest(sUrl);
	        return GetNodeValue(sXml, "itemvalue");
        }

        /// <summary>Checks the in document.</summary>
        /// <param name="psDocID">The document id.</param>
        /// <param name="psDBID">The database id.</param>
        /// <param name="psFileName">Name of the file.</param>
        public void CheckInDocument(string psDocID, string psDBID, string psFileName)
        {
	        string sUrl = string.Format(CHECKINDOC_URL, psDBID, psDocID);
	        this.moServerBase.ProcessPutUploadRequest(sUrl, psFileName);
        }

        /// <summary>Checks the in document as draft.</summary>
        /// <param name="psDocID">The document id.</param>
        /// <param name="psDBID">The database id.</param>
        /// <param name="psFileName">Name of the file.</param>
        public void CheckInDocumentAsDraft(string psDocID, string psDBID, string psFileName)
        {
	        string sUrl = string.Format(CHECKIN_AS_DRAFT_URL, psDBID, psDocID);
	        this.moServerBase.ProcessPutUploadRequest(sUrl, psFileName);
        }

        /// <summary>Cancels the check out document.</summary>
        /// <param name="psDocID">The document id.</param>
        /// <param name="psDBID">The database id.</param>
        /// <returns>The result of the action request.</returns>
        public bool CancelCheckOutDocument(string psDocID, string psDBID)
        {
            string sUrl = string.Format(CANCEL_CHECKOUTDOC_URL, psDBID, psDocID);
	        return this.moServerBase.ProcessPutActionRequest(sUrl);
        }
        /// <summary>Checks the out document.</summary>
        /// <param name="psDocID">The document id.</param>
        /// <param name="psDBID">The database id.</param>
        /// <returns>The result of the action request.</returns>
        public bool CheckOutDocument(string psDocID, string psDBID)
        {
	        string sUrl = string.Format(CHECKOUTDOC_URL, psDBID, psDocID);
	        return this.moServerBase.ProcessPutActionRequest(sUrl);
        }
        /// <summary>Handshakes the specified server URL.</summary>
        /// <param name="psBaseUrl">The base URL.</param>
        /// <param name="pFetchLicenceInfo">if set to <c>true</c> [fetch licence information].</param>
        /// <param name="pAppName">Name of the application.</param>
        /// <returns>String (Json/Xml)</returns>
        public string Handshake(string psBaseUrl, bool pFetchLicenceInfo = false, string pAppName = "")
        {
            // add server url to handshake URI
            string sUri = HANDSHAKE_URL.Insert(0, psBaseUrl);

	        if (pFetchLicenceInfo)
	        {
		        sUri = sUri + "?lic=" + "1" + "&app=" + pAppName;
	        }
	        string lsRtString = this.moServerBase.ProcessHandShakeRequest(sUri);

	        this.msBaseUrl = psBaseUrl;
	        ((ApiRemoteServer)this.moServerBase).BaseUrl = psBaseUrl;
	        return lsRtString;
        }

        /// <summary>Gets the client configuration.</summary>
        /// <param name="psKey">The ps key.</param>
        /// <returns></returns>
        public string GetClientConfig(string psKey = "")
        {
	        string sUri = string.Format(GET_CLIENT_CONFIG, psKey);
	        return this.moServerBase.ProcessClientConfigRequest(sUri);
        }
        /// <summary>Gets the database list.</summary>
        /// <returns>String (Json/Xml)</returns>
        public string GetDBList()
        {
	        string sUrl = GET_DB_LIST_URI;
	        sUrl = sUrl + "&alt=" + this.msOutputFormat;
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Get all stack items satisfying a given field value</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="psFieldName">Name of the field.</param>
        /// <param name="psFieldValue">The field value.</param>
        /// <returns>String (Json/Xml)</returns>
        public string GetStackItemsFromFieldValue(int piDBID, string psStackName, string psFieldName, string psFieldValue)
        {
	        string sUrl = string.Format(GET_STACKITEM_ITEMS_FROM_FIELD_VALUE, psStackName, piDBID, "all", "full", psFieldName, psFieldValue);
            return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Gets the item list from a field value and returns a Stream</summary>
        /// <param name="poOutStm">The output stm.</param>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="psFieldName">Name of the field.</param>
        /// <param name="psFieldValue">The field value.</param>
        public void GetStackItemsFromFieldValue(Stream poOutStm, int piDBID, string psStackName, string psFieldName, string psFieldValue)
        {
	        string sUrl = string.Format(GET_STACKITEM_ITEMS_FROM_FIELD_VALUE, psStackName, piDBID, "all", "full", psFieldName, psFieldValue);
	        this.moServerBase.ProcessGetRequest(poOutStm, sUrl);
        }

        /// <summary>Gets the type OID from display name.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <returns>String (Json/Xml)</returns>
        public string GetStackTypeFromDisplayName(int piDBID, string psStackName)
        {
	        string sUrl = string.Format(GET_STACKTYPE_FROM_DISPLAYNAME, piDBID, psStackName);
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Adds the stack item.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="psXml">The XML.</param>
        /// <returns>String (Json/Xml)</returns>
        public string AddStackItem(int piDBID, string psStackName, string psXml)
        {
	        string sUrl = string.Format(ADD_STACK_ITEM, psStackName, piDBID);
	        return this.moServerBase.ProcessPostRequest(sUrl, psXml);
        }

        /// <summary>Adds the stack item.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="poXml">The XML.</param>
        /// <returns>string (Json/Xml)</returns>
        public string AddStackItem(int piDBID, string psStackName, Stream poXml)
        {
	        string sUrl =  string.Format(ADD_STACK_ITEM, psStackName, piDBID);
	        return this.moServerBase.ProcessPostRequest(sUrl, poXml);
        }

        /// <summary>Adds the stack related document.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <param name="psStackName">Name of the stack.</param>
        /// <param name="psXml">The ps XML.</param>
        /// <returns>String (Json/Xml)</returns>
        public string AddStackRelatedDocument(int piDBID, string psStackName, string psXml)
        {
	        string sUrl = string.Format(ADD_STACK_ITEM, psStackName, piDBID);
	        return this.moServerBase.ProcessPostRequest(sUrl, psXml);
        }


        /// <summary>Downloads the document.</summary>
        /// <param name="psDestPath">The destination folder path.</param>
        /// <param name="piOid">The doc-id.</param>
        /// <param name="piDbId">The database id.</param>
        /// <param name="psFileName">Name of the file.</param>
        /// <returns>KeyValuePair (Filename, Full Path)</returns>
        public KeyValuePair<string, string> DownloadDocument(string psDestPath, int piOid, int piDbId, string psFileName)
        {
	        string sUrl = string.Format(DOWNLOAD_DOCUMENT_URI, piDbId, piOid);

	        return this.moServerBase.ProcessDownloadRequest(sUrl, psDestPath, psFileName);
        }

        /// <summary>Downloads the document.</summary>
        /// <param name="psDestPath">The destination folder path.</param>
        /// <param name="psOid">The OID.</param>
        /// <param name="psDbId">The database id.</param>
        /// <param name="psFileName">Name of the file.</param>
        /// <returns>String (The full path)</returns>
        public string DownloadDocument(string psDestPath, string psOid, string psDbId, string psFileName)
        {
	        string sUrl = string.Format(DOWNLOAD_DOCUMENT_URI, psDbId, psOid);
	        return this.moServerBase.ProcessDownloadRequest(sUrl, psDestPath, psFileName).Key;
        }

        /// <summary>Gets the folder monitor folders.</summary>
        /// <param name="piDBID">The database id.</param>
        /// <returns>String (Json/Xml)</returns>
        public string GetFolderMonitorFolders(int piDBID)
        {
	        string sUrl = string.Format(GET_FOLDER_MONITOR_LIST_URI, piDBID);
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>
        /// Gets the filestore path for a given filestore OID
        /// </summary>
        /// <param name="piFileStoreId">The file store id.</param>
        /// <param name="piDbId">The PI db id.</param>
        /// <returns>String (The file-store path)</returns>
        public string GetFileStorePath(string piFileStoreId, string piDbId)
        {
	        string sUrl = string.Format(GET_FILESTORE, piDbId, piFileStoreId);
	        string sXml = this.moServerBase.ProcessGetRequest(sUrl);
	        return GetNodeValue(sXml, "filestorepath");
        }

        /// <summary>
        /// Gets the document full path for a given document ID
        /// </summary>
        /// <param name="piOid">The pi oid.</param>
        /// <param name="piDbId">The PI db id.</param>
        /// <returns>String (The document full path)</returns>
        public string GetDocumentFullPath(string piOid, string piDbId)
        {
            var dbId = piDbId.ToString();
            var oId = piOid.ToString();

	        string sUrl = string.Format(GET_DOCUMENT, dbId, oId);
	        string sXml = this.moServerBase.ProcessGetRequest(sUrl);

	        var docPath = GetNodeValue(sXml, "path");
	        var docFileName = GetNodeValue(sXml, "version_filename");
	        var docFileStoreId = GetNodeAttributeValue(sXml, "filestore", "oid");

	        sUrl = string.Format(GET_FILESTORE, dbId, docFileStoreId);
	        sXml = this.moServerBase.ProcessGetRequest(sUrl);

	        var filestorePath = GetNodeValue(sXml, "filestorepath");
	        return System.IO.Path.Combine(System.IO.Path.Combine(filestorePath.Remove(filestorePath.LastIndexOf('\\')), docPath), docFileName);
        }


        /// <summary>Gets the workflow definitions.</summary>
        /// <returns>string (Json/Xml)</returns>
        public string GetWorkflowDefinitions()
        {
	        string sUrl = GET_WORKFLOW_TEMPLATES;
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Gets the state of the process instances per the specified url query.</summary>
        /// <param name="psUrlQuery">The ps URL query.</param>
        /// <returns>string (Json/Xml)</returns>
        public string GetProcessInstances(string psUrlQuery)
        {
	        string sUrl = GET_WORKFLOW_INSTANCES + psUrlQuery;
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Gets the work items per the specified url query.</summary>
        /// <param name="psUrlQuery">The ps URL query.</param>
        /// <returns>String Json/Xml</returns>
        public string GetWorkItems(string psUrlQuery)
        {
	        string sUrl = GET_WORK_ITEM + psUrlQuery;
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Gets the work items per the specified url query.</summary>
        /// <param name="psUrlQuery">The ps URL query.</param>
        /// <returns>String Json/Xml</returns>
        public string GetWorkItemsEx(string psUrlQuery)
        {
	        string sUrl = GET_WORK_ITEM_EX + psUrlQuery;
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Gets the work items Parameters per the specified url query.</summary>
        /// <param name="psUrlQuery">The ps URL query.</param>
        /// <returns>String Json/Xml</returns>
        public string GetWorkItemParameters(string psUrlQuery)
        {
	        string sUrl = GET_WORK_ITEM_PARAMETERS + psUrlQuery;
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Pauses the workflow instance.</summary>
        /// <param name="piProcessId">The pi process id.</param>
        /// <returns>String (Json/Xml)</returns>
        public string PauseWorkflowInstance(int piProcessId)
        {
	        string sUrl = RESUME_WORKFLOW_INSTANCES;
	        string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
									"<process><oid>" + piProcessId.ToString() + "</oid><state>1</state></process>";

	        return this.moServerBase.ProcessPutRequest(sUrl, lsUpdateString);
        }

        /// <summary>Resumes the workflow instance.</summary>
        /// <param name="piProcessId">The pi process id.</param>
        /// <returns>String (Json/Xml)</returns>
        public string ResumeWorkflowInstance(int piProcessId)
        {
        	string sUrl = RESUME_WORKFLOW_INSTANCES;
        	string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
        							"<process><oid>" + piProcessId.ToString() + "</oid><state>2</state></process>";
        
        	return this.moServerBase.ProcessPutRequest( sUrl, lsUpdateString);
        }

        /// <summary>Cancels the workflow instance.</summary>
        /// <param name="piProcessId">The pi process id.</param>
        /// <returns>String (json/xml)</returns>
        public string CancelWorkflowInstance(int piProcessId)
        {
	        string sUrl = RESUME_WORKFLOW_INSTANCES;
	        string lsUpdateString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
									"<process><oid>" + piProcessId.ToString() + "</oid><state>3</state></process>";

	        return this.moServerBase.ProcessPutRequest(sUrl, lsUpdateString);
        }

        /// <summary>Gets the document.</summary>
        /// <param name="piOid">The pi oid.</param>
        /// <param name="piDbId">The pi db id.</param>
        /// <returns>String (Json/Xml)</returns>
        public string GetDocument(string piOid, string piDbId)
        {
	        string sUrl = string.Format(GET_DOCUMENT, piDbId, piOid);
	        if (sUrl.Contains("?"))
	        { sUrl = sUrl + "&alt=" + this.msOutputFormat; }
	        else
	        { sUrl = sUrl + "?alt=" + this.msOutputFormat; }

	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Gets the client cache item.</summary>
        /// <param name="piDBID">The pi database ID.</param>
        /// <param name="psUrlQuery">The ps URL query.</param>
        /// <returns>String (Json/Xml)</returns>
        public string GetClientCacheItems(int piDBID, string psUrlQuery)
        {
	        string sUrl = string.Format(GET_CLIENT_CACHE_ITEMS, piDBID) + psUrlQuery;
	        return this.moServerBase.ProcessGetRequest(sUrl);
        }

        /// <summary>Adds the client cache item.</summary>
        /// <param name="piDBID">The pi database ID.</param>
        /// <param name="psItemType">Type of the item.</param>
        /// <param name="psItemId">The ps item id.</param>
        /// <param name="psItemKey">The ps item key.</param>
        /// <param name="psItemValue">The ps item value.</param>
        /// <returns>String (the OID :Json/Xml)</returns>
        public string AddClientCacheItem(int piDBID, string psItemType, string psItemId, string psItemKey, string psItemValue)
        {
	        string sUrl = string.Format(ADD_CLIENT_CACHE_ITEM, piDBID);
	        string lsUploadString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
								        "<clientcache>" +
								        "<itemtype>" + psItemType + "</itemtype>" +
								        "<itemid>" + psItemId + "</itemid>" +
								        "<itemkey>" + psItemKey + "</itemkey>" +
								        "<itemvalue><![CDATA[" + psItemValue + "]]></itemvalue>" +
								        "</clientcache>";

	        return this.moServerBase.ProcessPostRequest(sUrl, lsUploadString);
        }

	    /// <summary>Determines whether privilege available.</summary>
		///  <param name="piPrivilegeId">The privilege id.</param>
	    /// <returns><c>true</c> if the specified privilege is available; otherwise, <c>false</c>.</returns>
	    public bool IsPrivilegeAvailable(int piPrivilegeId)
	    {
		    string sUrl = string.Format(GET_USER_PRIVILEGE_ACCESS, piPrivilegeId);

		    string sXml = this.moServerBase.ProcessGetRequest(sUrl);

		    // create instance for XML document
		    System.Xml.XmlDocument oXML = new System.Xml.XmlDocument();
		    oXML.LoadXml(sXml);

		    // get value of access node(0 & 1)
		    int iPrivilege;
		    int.TryParse(oXML.SelectSingleNode("/response/userprivilege/access").InnerText, out iPrivilege);

		    return Convert.ToBoolean(iPrivilege);
	    }

	    /// <summary>Gets the response summary.</summary>
        /// <param name="psXML">The XML.</param>
        /// <returns>ResponseSummary</returns>
        public ResponseSummary GetResponseSummary(string psXML)
        {
            ResponseSummary loResponseSummary = new ResponseSummary();
            if (!string.IsNullOrEmpty(psXML))
            {
                System.Xml.XmlDocument oXML = new System.Xml.XmlDocument();
                oXML.LoadXml(psXML);

                XmlNodeList sNode = oXML.GetElementsByTagName("summary");
                if (sNode.Count != 0)
                {
                    loResponseSummary.ListType = sNode[0].Attributes["listtype"].Value;
                    loResponseSummary.ListItemType = sNode[0].Attributes["listitemtype"].Value;
                    loResponseSummary.StartIndex = Convert.ToInt32(sNode[0].Attributes["start_index"].Value);
                    loResponseSummary.MaxResults = Convert.ToInt32(sNode[0].Attributes["max_results"].Value);
                    loResponseSummary.ReturnCount = Convert.ToInt32(sNode[0].Attributes["returned"].Value);
                }
            }

            return loResponseSummary;
        }

        /// <summary>Gets the value of the first node with the given name from the response XML.</summary>
        /// <param name="psXML">The XML.</param>
        /// <param name="psNodeName">Name of the node.</param>
        /// <returns>String (node value)</returns>
        public string GetNodeValue(string psXML, string psNodeName)
            {
            string sOid = "0";
            if (!string.IsNullOrEmpty(psXML))
            {
                System.Xml.XmlDocument oXML = new System.Xml.XmlDocument();
                oXML.LoadXml(psXML);

                XmlNodeList sNode = oXML.GetElementsByTagName(psNodeName);
                if (sNode.Count != 0)
                {
                    sOid = sNode[0].InnerText;
                }
            }

            return sOid;
        }

        /// <summary>Gets the node attribute value.</summary>
        /// <param name="psXML">The ps XML.</param>
        /// <param name="psNodeName">Name of the ps node.</param>
        /// <param name="psAtributeName">Name of the ps atribute.</param>
        /// <returns></returns>
        public string GetNodeAttributeValue(string psXML, string psNodeName, string psAtributeName)
	    {
		    string sValue = "0";

            System.Xml.XmlDocument oXML = new System.Xml.XmlDocument();
            oXML.LoadXml(psXML);

            XmlNodeList sNode = oXML.GetElementsByTagName(psNodeName);
            if (sNode.Count != 0)
            {
                sValue = sNode[0].Attributes[psAtributeName].Value;
            }

		    return sValue;
        }


        /// <summary>
        /// XML encodes a string using XmlWriter
        /// </summary>
        public static string XmlEncode(string value)
            {
            XmlWriterSettings settings = new XmlWriterSettings()
                {
                ConformanceLevel = ConformanceLevel.Fragment
                };

            StringBuilder output = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(output, settings))
                {
                writer.WriteString(value);
                }
            return output.ToString();
            }

    }

}
