/*
 * Talks to a remote HTTP service through HttpWebRequest and implements every abstract call of
 * ApiServerBase. Most methods put BaseUrl in front of a relative path and build the request with
 * CreateWebRequest. They add the session token as a Consumer-Token header and return the reply as
 * text, a file or a status. Login and Loginex fill SessionToken from a response header, so one of
 * them, or the constructor taking a token, has to run before token-bearing calls. In most methods
 * a WebException that carries a reply becomes an ApiException with the body and HTTP status; one
 * without a reply keeps only its message.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System;
using System.Collections.Generic;

namespace ApiClientBase
{
    /// <summary>
    /// BaseUrl and the inherited SessionToken are read on every call and can be changed between
    /// calls, so each call uses whatever server and session the instance holds at that moment.
    /// </summary>
    public class ApiRemoteServer : ApiServerBase
    {
		/// <summary>
		/// Sign-in path for Login. It is joined to BaseUrl by plain concatenation with no slash
		/// added or removed, so a BaseUrl that ends in a slash gives a doubled slash.
		/// </summary>
		private const string LOGIN_URI = @"/api/signin/post.ashx";
		/// <summary>
		/// Sign-in path for Loginex, joined to BaseUrl in the same way.
		/// </summary>
		private const string LOGINEX_URI = @"/api/signinex/post.ashx";
		/// <summary>
		/// HTTP 308 as an int, compared with the numeric status in UploadChunk, where a 308 reply
		/// is returned without its body being read.
		/// </summary>
		private const int HTTP_PERMANENT_REDIRECT = 308;

		#region Properties
        /// <summary>
        /// Left empty by the parameterless constructor. In that case ProcessGetRequest(string) and
        /// ProcessClientConfigRequest return an empty string without sending anything.
        /// </summary>
        private string msBaseUrl;
        /// <summary>
        /// Plain read/write wrapper with no validation; a new value takes effect from the next
        /// call.
        /// </summary>
        public string BaseUrl
        {
            get
            {
                return msBaseUrl;
            }
            set
            {
                msBaseUrl = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// BaseUrl starts empty, and the implicit base constructor leaves SessionToken empty too,
        /// so both must be filled before calls give a usable address and token.
        /// </summary>
        public ApiRemoteServer()
        {
            msBaseUrl = string.Empty;
        }
        /// <summary>
        /// The token stays empty until Login or Loginex stores one.
        /// </summary>
        public ApiRemoteServer(string psBaseUrl)
        {
            msBaseUrl = psBaseUrl;
        }

        /// <summary>
        /// Hands an existing token to the base class, so token-bearing calls work without signing
        /// in first.
        /// </summary>
        public ApiRemoteServer(string psBaseUrl, string psToken)
            : base(psToken)
        {
            msBaseUrl = psBaseUrl;
        }
        #endregion

		#region Rest Api methods
		// Get the response string from POST method to the specified server url
        public override string ProcessPostRequest(string psRequestUrl, System.IO.Stream poXml)
        {
			// requestUrl includes all of the parameters and values. REST does this becuase it essentially 
			// treats parameters as part of the uri. This is called "query string encoding".
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);

            string result = string.Empty;
            // CreateWebRequest already adds pre-authentication with the process's default network
            // credentials; the settings below come on top of that.
            System.Net.HttpWebRequest _request = CreateWebRequest(psRequestUrl);
            _request.Method = "POST";
            _request.KeepAlive = false;
			// 5 * 60 * 1000 = 300000 ms, five minutes, for GetRequestStream and GetResponse. The
			// same limit is used by every call here that sends a large body.
			_request.Timeout = 5 * 60 * 1000;
            // Carries the token from Login, Loginex or a constructor; it is sent as it stands.
            _request.Headers.Add("Consumer-Token", SessionToken);
            _request.Headers.Set("Pragma", "no-cache");
            _request.ContentType = "text/xml";
            // The body is buffered whole, so the stream must support Length and Seek. It is
            // rewound first, so a stream the caller has just written is still sent from its start.
            byte[] _data = new byte[poXml.Length];
			poXml.Seek(0, SeekOrigin.Begin);
            poXml.Read(_data, 0, _data.Length);
			// ContentLength must match the bytes written to the request stream, and HttpWebRequest
			// fails on a mismatch.
			_request.ContentLength = _data.Length;
			// The request stream is opened and written before the try, so connection errors at
			// this point reach the caller as the original exception, not as ApiException.
			using (Stream reqStream = _request.GetRequestStream()) {
				reqStream.Write(_data, 0, _data.Length);
				reqStream.Close();
			}
			try
			{
				// GetResponse throws WebException for error statuses such as 4xx and 5xx, so only
				// successful replies get past this line.
				using (HttpWebResponse _response = _request.GetResponse() as HttpWebResponse)
				{
					// The whole reply is read into one string. Binary data is handled by the
					// stream overload of ProcessGetRequest and by ProcessDownloadRequest.
					StreamReader reader = new StreamReader(_response.GetResponseStream());
					result = reader.ReadToEnd();
					reader.Close();
					_response.Close();
				}
			}
			catch (System.Net.WebException webException)
			{
				// A null Response means no HTTP reply arrived at all, for example after a timeout
				// or a failed connection, so there is no status or body to report.
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					// The body of an error reply is read in full and becomes the ApiException
					// text, together with the numeric status.
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							// Throwing inside the using blocks still disposes the reader and the
							// response on the way out.
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				// Reached only when no reply was available, so the ApiException has the
				// WebException message and no status code.
				throw new ApiException(webException.Message);
			}
            return result;
        }

        public override string ProcessPostRequest(string psRequestUrl, string psXml)
        {
			// requestUrl includes all of the parameters and values. REST does this becuase it essentially 
			// treats parameters as part of the uri. This is called "query string encoding".
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
            
			string result = string.Empty;
            System.Net.HttpWebRequest _request = CreateWebRequest(psRequestUrl);
            _request.Method = "POST";
            _request.KeepAlive = false;
			_request.Timeout = 5 * 60 * 1000;
            _request.Headers.Add("Consumer-Token", SessionToken);
            _request.Headers.Set("Pragma", "no-cache");
            _request.ContentType = "text/xml";
			// The XML is encoded as UTF-8, so ContentLength counts bytes, not characters; a
			// character such as é adds two bytes.
			byte[] _data = System.Text.Encoding.UTF8.GetBytes(psXml);
			_request.ContentLength = _data.Length;
			// The request stream is closed before GetResponse is called inside this block, so the
			// body is complete before the reply is awaited.
			using (Stream _stream_reqStream = _request.GetRequestStream())
			{
				_stream_reqStream.Write(_data, 0, _data.Length);
				_stream_reqStream.Close();
            
				// Response
				try
				{
					using (HttpWebResponse _response = _request.GetResponse() as HttpWebResponse)
					{
						using (StreamReader reader = new StreamReader(_response.GetResponseStream()))
						{
							result = reader.ReadToEnd();
							_response.Close();
							reader.Close();
						}
					}
				}
				catch (System.Net.WebException webException)
				{
					if (webException.Response != null)
					{
						string sErrorContent = string.Empty;
						using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
						{
							int errorNumber = 0;
							// The optional sdkerrornumber header supplies a third ApiException
							// value. When the header is absent the number stays 0.
							if (webResponse.Headers.Get("sdkerrornumber") != null)
							{
								errorNumber = Convert.ToInt32(webResponse.Headers["sdkerrornumber"]);
							}
							using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
							{
								int errorCode = (int)webResponse.StatusCode;
								sErrorContent = respStream.ReadToEnd();
								respStream.Close();
								webResponse.Close();
								// Only this overload passes the server's error number along with
								// the status code and body.
								throw new ApiException(sErrorContent, errorCode, errorNumber);
							}
						}
					}
					throw new ApiException(webException.Message);
				}
			}

			return result;
        }
        
		/// <summary>
		/// Every call builds its request here. WebRequest.Create picks the request type from the
		/// URL scheme. PreAuthenticate with DefaultNetworkCredentials sends the current process
		/// identity, and after the first successful authentication later requests carry it without
		/// waiting for a challenge.
		/// </summary>
		private static HttpWebRequest CreateWebRequest(string psRequestUrl)
        {
            HttpWebRequest _request = WebRequest.Create(psRequestUrl) as HttpWebRequest;
            _request.PreAuthenticate = true;
            _request.Credentials = CredentialCache.DefaultNetworkCredentials;
            return _request;
        }

		/// <summary>
		/// Login with the default access level
		/// </summary>
		/// <param name="psUserName"></param>
		/// <param name="psPassword"></param>
		/// <returns>sign-in response content</returns>
		public override string Loginex(string psUserName, string psPassword, string psAppName)
		{
			// Forwards with the access level string default; the three-argument Login does the
			// same for the other sign-in path.
			return Loginex(psUserName, psPassword, "default", psAppName);
		}
		// Login to use inside accessLevel
		public override string Loginex(string psUserName, string psPassword, string psAccessLevel, string psAppName)
		{
			// Assigned only on success; every failure path throws instead of returning.
			string result;
			try
			{
				// No Consumer-Token is sent here, because this is the call that produces one.
				string requestUri = LOGINEX_URI.Insert(0, BaseUrl);
				System.Net.HttpWebRequest _req = CreateWebRequest(requestUri);
				// ContentLength 0 sends an empty POST; the credentials travel only in headers.
				_req.ContentLength = 0;
				_req.Method = "POST";
				// EscapeUriString percent-encodes characters outside the URI set, so a user name
				// such as a b is sent as a%20b. Login sends the same values without this step.
				_req.Headers.Add("Username", Uri.EscapeUriString(psUserName));
				_req.Headers.Add("Password", Uri.EscapeUriString(psPassword));
				_req.Headers.Add("AccessLevel", psAccessLevel);
				_req.Headers.Add("RememberMe", "false");
				_req.Headers.Add("AppId", psAppName);
                _req.Headers.Add("Action", "SignIn");
				// 50000 ms, fifty seconds, much shorter than the five-minute limit on data calls.
				_req.Timeout = 50000;
				
				using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
				{
					// Stores the token for all later calls. WebHeaderCollection returns null for a
					// missing header, and that null then becomes SessionToken.
					this.SessionToken = webResp.Headers["Consumer-Token"];
					using (StreamReader reader = new StreamReader(webResp.GetResponseStream()))
					{
						result = reader.ReadToEnd();
						reader.Close();
						webResp.Close();
					}
				}
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							// An exception thrown from this catch is not caught by the catch
							// (Exception) below, so callers receive the status code intact.
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}

				throw new ApiException(webException.Message);
			}
			catch (Exception ex)
			{
				// Covers other failures inside the try, such as an invalid URI or a rejected
				// header value, and keeps only their message.
				throw new ApiException(ex.Message);
			}

			return result;
		}
		/// <summary>
		/// Login with the default access level
		/// </summary>
		/// <param name="psUserName"></param>
		/// <param name="psPassword"></param>
		/// <returns>sign-in response content</returns>
        public override string Login(string psUserName, string psPassword, string psAppName)
        {
            // Same forwarding as the three-argument Loginex, but to LOGIN_URI.
            return this.Login(psUserName, psPassword, "default", psAppName);
        }
        // Get the response string from POST method to the specified server url
        public override string Login(string psUserName, string psPassword, string psAccessLevel, string psAppName)
        {
            string result;
			try
            {
				string requestUri = LOGIN_URI.Insert(0, BaseUrl);
                System.Net.HttpWebRequest _req = ApiRemoteServer.CreateWebRequest(requestUri);
                _req.ContentLength = 0;
                _req.Method = "POST";
                // Header values go out unescaped. No Timeout is set, so the HttpWebRequest default
                // applies.
                _req.Headers.Add("Username", psUserName);
                _req.Headers.Add("Password", psPassword);
				_req.Headers.Add("AccessLevel", psAccessLevel);
				_req.Headers.Add("RememberMe", "false");
                _req.Headers.Add("AppId", psAppName);
                _req.Headers.Add("Action", "SignIn");
				
                using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
                {
                    // Captures the token the same way as Loginex; the response body becomes the
                    // return value.
                    this.SessionToken = webResp.Headers["Consumer-Token"];
					using (StreamReader reader = new StreamReader(webResp.GetResponseStream()))
					{
						HttpStatusCode httpStatusCode = webResp.StatusCode;
						result = reader.ReadToEnd();
						reader.Close();
					}
                }

            }
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}

				throw new ApiException(webException.Message);
			}
			catch (Exception ex)
			{
				throw new ApiException(ex.Message);
			}	

            return result;
        }

        // Logout from the server (no need to pass sessione because it's the same of login).
        public override void Logout()
        {
			// The sign-out path is written inline rather than as a constant, and SessionToken
			// identifies the session being ended.
			string requestUri = "/api/signout/post.ashx".Insert(0, BaseUrl);
            System.Net.HttpWebRequest _req = ApiRemoteServer.CreateWebRequest(requestUri);
            _req.ContentLength = 0;
            _req.Method = "POST";
            _req.PreAuthenticate = true;
            _req.Credentials = CredentialCache.DefaultNetworkCredentials;
            _req.Headers.Add("Consumer-Token", SessionToken);
            _req.Headers.Add("Action", "SignOut");
			try
			{
				// The empty using only disposes the reply: success means GetResponse did not
				// throw. SessionToken keeps its value afterwards.
				using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
				{
				}
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}
        }
        // Get the response string from GET method to the specified server url
        public override string ProcessGetRequest(string psRequestUrl)
        {
            // With no BaseUrl this returns an empty string and sends nothing, which callers cannot
            // tell apart from an empty reply.
            if (string.IsNullOrEmpty(BaseUrl))
                return String.Empty;

            string result = string.Empty;
            
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
			HttpWebRequest _req = CreateWebRequest(psRequestUrl);
            _req.Method = "GET";
            _req.Headers.Add("Consumer-Token", SessionToken);
			try
			{
				using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
				{
					// StreamReader decodes with its default, UTF-8 with byte-order-mark detection.
					StreamReader _reader = new StreamReader(webResp.GetResponseStream());
					result = _reader.ReadToEnd();
				}
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}
			
			return result;
        }

		// Get data as stream
		public override void ProcessGetRequest(System.IO.Stream poStm, string psRequestUrl)
		{
			// Unlike the string overload there is no empty-BaseUrl check, so the path is joined to
			// whatever BaseUrl holds.
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
			HttpWebRequest _req = CreateWebRequest(psRequestUrl);
			_req.Method = "GET";
			_req.Headers.Add("Consumer-Token", SessionToken);
			try
			{
				using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
				{
					StreamReader _reader = new StreamReader(webResp.GetResponseStream());
					// CopyTo reads the raw response stream beneath the reader, so the bytes reach
					// poStm undecoded, written from its current position and not rewound. With a
					// null poStm the request is still sent and the body is dropped.
					if (poStm != null)
						_reader.BaseStream.CopyTo(poStm);
					_reader.Close();
				}
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}
		}

		/// <summary>
		/// Uses psRequestUrl as the full address, with no BaseUrl prefix and no Consumer-Token, so
		/// it can run before BaseUrl or a session exists.
		/// </summary>
		public override string ProcessHandShakeRequest(string psRequestUrl)
		{
			string result = string.Empty;
			HttpWebRequest _req = CreateWebRequest(psRequestUrl);
			_req.Method = "GET";
			try
			{
				using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
				{
				StreamReader _reader = new StreamReader(webResp.GetResponseStream());
				result = _reader.ReadToEnd();
				}
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}
			
			return result;
		}

		/// <summary>
		/// Gets the BaseUrl prefix like data calls but is sent without Consumer-Token. An empty
		/// BaseUrl returns an empty string and no request is made.
		/// </summary>
		public override string ProcessClientConfigRequest(string psRequestUrl)
		{
			if (string.IsNullOrEmpty(BaseUrl))
				return String.Empty;
			
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
			string result = string.Empty;
			HttpWebRequest _req = CreateWebRequest(psRequestUrl);
			_req.Method = "GET";
			try
			{
				using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
				{
					StreamReader _reader = new StreamReader(webResp.GetResponseStream());
					result = _reader.ReadToEnd();
				}
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}
			
			return result;
		}


        /// <summary>
        /// Returns the text after lsKey up to the next semicolon, trimmed of quotes, spaces and
        /// tabs, or an empty string when lsKey is absent. Example: for attachment;
        /// filename="a.txt"; size=3 with key filename=, the key is found at index 12. Reading
        /// starts at 12 + 9 = 21 and collects "a.txt" up to the semicolon, which is trimmed to
        /// a.txt.
        /// </summary>
        internal string ParsetContentDisposition(string psContentDisposition, string lsKey)
        {
            string lsCD_FileName = string.Empty;
            int liNdx = 0;
            // Only the header is lower-cased, so lsKey matches only when it is passed in lower
            // case. The index is then used on the original string, which has the same length for
            // ASCII text.
            liNdx = psContentDisposition.ToLower().IndexOf(lsKey, liNdx);
            if (liNdx < 0)
                return lsCD_FileName;
            int liNdx2 = liNdx + lsKey.Length;

            // Copies one character at a time until a semicolon or the end of the header, so a
            // value with nothing after it runs to the end.
            for (int liNdx3 = liNdx2; liNdx3 < psContentDisposition.Length; liNdx3++)
            {
                if (psContentDisposition[liNdx3] == ';')
                    break;
                else
                    lsCD_FileName += psContentDisposition[liNdx3].ToString();
            }

            if (!string.IsNullOrEmpty(lsCD_FileName))
            {
                // Removes double quotes, single quotes, spaces and tabs from both ends, so both
                // quoting styles and stray padding are handled.
                string strTrim = "\"' \t";
                lsCD_FileName = lsCD_FileName.Trim(strTrim.ToCharArray());
            }

            return lsCD_FileName;
        }

        /// <summary>
        /// Returns application/octet-stream for any argument. The upload methods pass a file
        /// extension and send the result as Upload-Content-Type.
        /// </summary>
        public string GetMimeType(string psFileName)
        {
            return "application/octet-stream";
        }

        /// <summary>
        /// Opens a chunked upload session and reports the outcome as an HTTP status code instead of
        /// throwing. psUploadUrl is a format string whose {0} is filled with createsession, and it
        /// is used without BaseUrl. On success the server's Upload-SessionId and
        /// Upload-MaxChunkSize headers come back through the out parameters.
        /// </summary>
        private int CreateUploadSession(string psUploadUrl, string psToken, string psUploadFileName, string psContentLength, string psContentType, out string psUploadSessionId, out int plMaxChunkSize)
        {
            int liStatusCode = (int)HttpStatusCode.OK;
            psUploadSessionId = string.Empty;
            plMaxChunkSize = 0;

            // A null or empty token returns 401 at once with no request sent; the out values stay
            // empty and 0.
            if (string.IsNullOrEmpty(psToken))
                return (int)HttpStatusCode.Unauthorized;

            // string.Format runs before the try, so a format error here is thrown rather than
            // turned into a status code.
            HttpWebRequest _req = CreateWebRequest(string.Format(psUploadUrl, "createsession"));
            _req.Method = "POST";
            _req.PreAuthenticate = true;
            _req.Headers.Add("Consumer-Token", psToken);
            _req.Headers.Add("Upload-Content-FileName", psUploadFileName);
            _req.Headers.Add("Upload-Content-Length", psContentLength);
            _req.Headers.Add("Upload-Content-Type", psContentType);
            _req.ContentLength = 0;

			try
			{
				using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
				{
					psUploadSessionId = webResp.Headers["Upload-SessionId"];
					int liMaxChunkSize = 0;
					// TryParse leaves 0 when the header is missing or not a number; a header of
					// 65536 gives plMaxChunkSize 65536.
					int.TryParse(webResp.Headers["Upload-MaxChunkSize"], out liMaxChunkSize);
					plMaxChunkSize = liMaxChunkSize;
					liStatusCode = (int)webResp.StatusCode;
				}
			}

            catch (System.Net.WebException webException)
            {
                string sError = string.Empty;
                // 500 stands for a failure with no HTTP reply and is replaced by the real status
                // when a reply is attached.
                liStatusCode = (int)HttpStatusCode.InternalServerError;

				// A using over a null reference is allowed in C#; disposal is simply skipped.
				using (HttpWebResponse webResp = webException.Response as HttpWebResponse)
				{
					if (webResp != null)
					{
						liStatusCode = (int)webResp.StatusCode;

						StreamReader _reader = new StreamReader(webResp.GetResponseStream());
						sError = _reader.ReadToEnd();
						webResp.Close();
					}
				}
                return liStatusCode;
            }
            catch
            {
                // Any other exception from sending the request or reading the headers is also
                // reported as 500.
                liStatusCode = (int)HttpStatusCode.InternalServerError;
                return liStatusCode;
            }
            return liStatusCode;
        }

        /// <summary>
        /// Sends one chunk by PUT to psUploadUrl with psUploadSessionId put into its {0}, and
        /// returns the status code. psRange goes out as Content-Range to place pbytes within the
        /// file. After a 308 reply psResponse stays empty; any other reply puts its body in
        /// psResponse.
        /// </summary>
        private int UploadChunk(string psUploadUrl, string psToken, string psUploadSessionId, string psRange, ref byte[] pbytes, out string psResponse)
        {
            psResponse = string.Empty;
            // Starts at 500 so that a failure with no reply reports 500.
            int liStatusCode = (int)(HttpStatusCode.InternalServerError);

            // Same early 401 as CreateUploadSession when there is no token.
            if (string.IsNullOrEmpty(psToken))
                return (int)HttpStatusCode.Unauthorized;

            HttpWebRequest _request = CreateWebRequest(string.Format(psUploadUrl, psUploadSessionId));
            _request.Method = "PUT";
            _request.KeepAlive = false;
			_request.Timeout = 5 * 60 * 1000;
            _request.PreAuthenticate = true;
            _request.Headers.Add("Consumer-Token", psToken);
            _request.ContentType = "application/octet-stream";
            // The whole array is sent as one chunk, so ContentLength is its full length.
            _request.ContentLength = pbytes.Length;
            _request.Headers.Add("Content-Range", psRange);
            _request.Headers.Add("Delay-Activate", "true");
            _request.Headers.Set("Pragma", "no-cache");

            try
            {
                using (Stream _stream_reqStream = _request.GetRequestStream())
                {
                    _stream_reqStream.Write(pbytes, 0, pbytes.Length);
                    _stream_reqStream.Close();

					using (HttpWebResponse webResp = _request.GetResponse() as HttpWebResponse)
					{
						liStatusCode = (int)webResp.StatusCode;
						// A 308 body is not read; every other status, success included, has its
						// body read into psResponse.
						if (liStatusCode != HTTP_PERMANENT_REDIRECT)
						{
							StreamReader _reader = new StreamReader(webResp.GetResponseStream());
							psResponse = _reader.ReadToEnd();
							webResp.Close();
						}
					}
                }
            }
            catch (System.Net.WebException webException)
            {
                string sError = string.Empty;
				using (HttpWebResponse webResp = webException.Response as HttpWebResponse)
				{
					if (webResp != null)
					{
						liStatusCode = (int)webResp.StatusCode;
						if (liStatusCode != HTTP_PERMANENT_REDIRECT)
						{
							StreamReader _reader = new StreamReader(webResp.GetResponseStream());
							psResponse = _reader.ReadToEnd();
							webResp.Close();
						}
					}
					
					// Non-308 errors return here, including a failure with no reply, which still
					// holds 500. A 308 raised as an exception falls through to the final return
					// with 308.
					if (liStatusCode != HTTP_PERMANENT_REDIRECT)
					{
						return liStatusCode;
					}
				}
            }
            catch
            {
                liStatusCode = (int)HttpStatusCode.InternalServerError;
                return liStatusCode;
            }
            return liStatusCode;
        }

        /// <summary>
        /// Uploads a whole local file in one POST. lsFileTitle, not the file's own name, goes into
        /// Upload-Content-FileName; the two-argument overload uses Path.GetFileName instead.
        /// </summary>
        public override string ProcessPostUploadRequest(string psRequestUrl, string psFilePath, string lsFileTitle)
        {

            psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
            string result = string.Empty;
            System.Net.HttpWebRequest _request = CreateWebRequest(psRequestUrl);
            _request.Method = "POST";
            _request.KeepAlive = false;
            _request.Timeout = 5 * 60 * 1000;

            // FileInfo.Length throws when the file does not exist. That and the file read happen
            // before the try, so such errors reach the caller unwrapped.
            FileInfo oFileInfo = new FileInfo(psFilePath);
            _request.Headers.Add("Consumer-Token", SessionToken);
            _request.Headers.Add("Upload-Content-FileName", lsFileTitle);
            _request.Headers.Add("Upload-Content-Length", oFileInfo.Length.ToString());
            _request.Headers.Add("Upload-Content-Type", GetMimeType(oFileInfo.Extension));
            _request.Headers.Set("Pragma", "no-cache");
            _request.ContentType = "application/octet-stream";
            byte[] _data;
            using (FileStream strm = new FileStream(psFilePath, FileMode.Open, FileAccess.Read))
            {
                // The file is read into memory in full, so its size is bounded by what a single
                // byte array can hold.
                _data = new byte[strm.Length];
                strm.Read(_data, 0, _data.Length);
                strm.Close();
            }
            _request.ContentLength = _data.Length;

            // The body is written and the stream closed before the try, so GetResponse below sees
            // a complete body.
            using (Stream _stream_reqStream = _request.GetRequestStream())
            {
                _stream_reqStream.Write(_data, 0, _data.Length);
                _stream_reqStream.Close();
            }

            try
            {
                using (HttpWebResponse webResp = _request.GetResponse() as HttpWebResponse)
                {
                    StreamReader _reader = new StreamReader(webResp.GetResponseStream());
                    result = _reader.ReadToEnd();
                }
            }
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}

            return result;
        }

        /// <summary>
        /// Same as the three-argument overload, except that the file name header comes from the
        /// path and the reply is read inside the request-stream block.
        /// </summary>
        public override string ProcessPostUploadRequest(string psRequestUrl, string psFilePath)
        {
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
            string result = string.Empty;
            System.Net.HttpWebRequest _request = CreateWebRequest(psRequestUrl);
            _request.Method = "POST";
            _request.KeepAlive = false;
			_request.Timeout = 5 * 60 * 1000;

            FileInfo oFileInfo = new FileInfo(psFilePath);
            _request.Headers.Add("Consumer-Token", SessionToken);
            _request.Headers.Add("Upload-Content-FileName", Path.GetFileName(psFilePath));
            _request.Headers.Add("Upload-Content-Length", oFileInfo.Length.ToString());
            _request.Headers.Add("Upload-Content-Type", GetMimeType(oFileInfo.Extension));
            _request.Headers.Set("Pragma", "no-cache");
            _request.ContentType = "application/octet-stream";
            byte[] _data;
            using (FileStream strm = new FileStream(psFilePath, FileMode.Open, FileAccess.Read))
            {
                _data = new byte[strm.Length];
                strm.Read(_data, 0, _data.Length);
                strm.Close();
            }
            _request.ContentLength = _data.Length;

            using (Stream _stream_reqStream = _request.GetRequestStream())
            {
                _stream_reqStream.Write(_data, 0, _data.Length);
                _stream_reqStream.Close();
				
				try
				{
					using (HttpWebResponse webResp = _request.GetResponse() as HttpWebResponse)
					{
						StreamReader _reader = new StreamReader(webResp.GetResponseStream());
						result = _reader.ReadToEnd();
						_reader.Close();
						webResp.Close();
					}	
				}
				catch (System.Net.WebException webException)
				{
					if (webException.Response != null)
					{
						string sErrorContent = string.Empty;
						using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
						{
							using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
							{
								int errorCode = (int)webResponse.StatusCode;
								sErrorContent = respStream.ReadToEnd();
								respStream.Close();
								webResponse.Close();
								throw new ApiException(sErrorContent, errorCode);
							}
						}
					}
					throw new ApiException(webException.Message);
				}
            }
            return result;
        }

        /// <summary>
        /// PUT counterpart of the two-argument ProcessPostUploadRequest, with the same headers and
        /// a body holding the whole file.
        /// </summary>
        public override string ProcessPutUploadRequest(string psRequestUrl, string psFileName)
        {
            psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
            string result = string.Empty;
            System.Net.HttpWebRequest _request = CreateWebRequest(psRequestUrl);
            _request.Method = "PUT";
            _request.KeepAlive = false;
            _request.Timeout = 5 * 60 * 1000;

            FileInfo oFileInfo = new FileInfo(psFileName);
            _request.Headers.Add("Consumer-Token", SessionToken);
            _request.Headers.Add("Upload-Content-FileName", Path.GetFileName(psFileName));
            _request.Headers.Add("Upload-Content-Length", oFileInfo.Length.ToString());
            _request.Headers.Add("Upload-Content-Type", GetMimeType(oFileInfo.Extension));
            _request.Headers.Set("Pragma", "no-cache");
            _request.ContentType = "application/octet-stream";

            byte[] _data;
            using (FileStream strm = new FileStream(psFileName, FileMode.Open, FileAccess.Read))
            {
                _data = new byte[strm.Length];
                strm.Read(_data, 0, _data.Length);
                strm.Close();
            }
            _request.ContentLength = _data.Length;
            using (Stream _stream_reqStream = _request.GetRequestStream())
            {
                _stream_reqStream.Write(_data, 0, _data.Length);
                _stream_reqStream.Close();

            }
			try
			{
				using (HttpWebResponse webResp = _request.GetResponse() as HttpWebResponse)
				{
					StreamReader reader = new StreamReader(webResp.GetResponseStream());
					result = reader.ReadToEnd();
					reader.Close();
					webResp.Close();
				}	
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}
           
            return result;
        }

        /// <summary>
        /// PUT with an XML body, built like the string overload of ProcessPostRequest but without
        /// reading the sdkerrornumber header.
        /// </summary>
        public override string ProcessPutRequest(string psRequestUrl, string psUpdateXML)
        {
			// requestUrl includes all of the parameters and values. REST does this becuase it essentially 
			// treats parameters as part of the uri. This is called "query string encoding".
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
            string result = string.Empty;
            System.Net.HttpWebRequest _request = CreateWebRequest(psRequestUrl);
            _request.Method = "PUT";
            _request.KeepAlive = false;
			_request.Timeout = 5 * 60 * 1000;
            _request.Headers.Add("Consumer-Token", SessionToken);
            _request.Headers.Set("Pragma", "no-cache");
            _request.ContentType = "text/xml";
            byte[] _data = System.Text.Encoding.UTF8.GetBytes(psUpdateXML);
            _request.ContentLength = _data.Length;

            using(Stream _stream_reqStream = _request.GetRequestStream())
            {
                _stream_reqStream.Write(_data, 0, _data.Length);
                _stream_reqStream.Close();

				try
				{
					using (HttpWebResponse webResp = _request.GetResponse() as HttpWebResponse)
					{
						StreamReader reader = new StreamReader(webResp.GetResponseStream());
						result = reader.ReadToEnd();
						webResp.Close();
						reader.Close();
					}
				}
				catch (System.Net.WebException webException)
				{
					if (webException.Response != null)
					{
						string sErrorContent = string.Empty;
						using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
						{
							using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
							{
								int errorCode = (int)webResponse.StatusCode;
								sErrorContent = respStream.ReadToEnd();
								respStream.Close();
								webResponse.Close();
								throw new ApiException(sErrorContent, errorCode);
							}
						}
					}
					throw new ApiException(webException.Message);
				}
            }
			return result;
        }
        /// <summary>
        /// Sends an empty PUT and returns true only for status 200. A reply such as 204 No Content
        /// returns false, and error statuses throw ApiException.
        /// </summary>
        public override bool ProcessPutActionRequest(string psRequestUrl)
        {
            bool result = false;
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
            string resultXml = string.Empty;
            System.Net.HttpWebRequest _request = CreateWebRequest(psRequestUrl);
            _request.Method = "PUT";
            _request.KeepAlive = false;
            _request.Timeout = 5 * 60 * 1000;
            // ContentLength 0 states that the PUT has no body, since no request stream is written.
            _request.ContentLength = 0;
            _request.Headers.Add("Consumer-Token", SessionToken);
			try
			{
				using (HttpWebResponse webResp = _request.GetResponse() as HttpWebResponse)
				{
					// Set the result status 
					result = webResp.StatusCode == HttpStatusCode.OK;
				}	
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}

            return result;
        }

		/// <summary>
		/// Saves the reply body as a file in psDestFilePath. It returns the full path as Key and
		/// the file name used as Value.
		/// </summary>
		public override KeyValuePair<string, string> ProcessDownloadRequest(string psRequestUrl, string psDestFilePath, string psFileName)
        {
			// requestUrl includes all of the parameters and values. REST does this becuase it essentially 
			// treats parameters as part of the uri. This is called "query string encoding".
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
			HttpWebRequest _req = CreateWebRequest(psRequestUrl);
            _req.Method = "GET";
			string outFilePath = string.Empty;
			_req.Headers.Add("Consumer-Token", SessionToken);
			try
			{
				using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
				{
					// When psFileName is null or empty and the reply has Content-Disposition, the
					// name comes from its filename= part. Path.GetFileName keeps only the last
					// path segment of that name.
					if (string.IsNullOrEmpty(psFileName) && !string.IsNullOrEmpty(webResp.Headers["Content-Disposition"]))
					{
						psFileName = Path.GetFileName(ParsetContentDisposition(webResp.Headers["Content-Disposition"], "filename="));
					}
					// Joined with a backslash, so a folder C:\tmp and the name a.txt give
					// C:\tmp\a.txt.
					outFilePath = psDestFilePath + "\\" + psFileName;
					// Copies in 4096-byte blocks until Read returns 0, so the whole file is never
					// held in memory at once.
					byte[] buffer = new byte[4096];
					int bytesRead;
					// FileMode.Create overwrites an existing file of that name, and FileShare.Read
					// lets others read it while it is being written.
					using (FileStream outFileStream = new FileStream(outFilePath, FileMode.Create, 
						FileAccess.ReadWrite, FileShare.Read))
					{
						Stream s1 = webResp.GetResponseStream();
						do
						{
							bytesRead = s1.Read(buffer, 0, 4096);
							if (bytesRead > 0)
							{
								outFileStream.Write(buffer, 0, bytesRead);
							}
						} while (bytesRead > 0);
                        s1.Close();
						outFileStream.Close();
					}
				}	
			}
			catch (System.Net.WebException webException)
			{
				if (webException.Response != null)
				{
					string sErrorContent = string.Empty;
					using (HttpWebResponse webResponse = webException.Response as HttpWebResponse)
					{
						using (StreamReader respStream = new StreamReader(webResponse.GetResponseStream()))
						{
							int errorCode = (int)webResponse.StatusCode;
							sErrorContent = respStream.ReadToEnd();
							respStream.Close();
							webResponse.Close();
							throw new ApiException(sErrorContent, errorCode);
						}
					}
				}
				throw new ApiException(webException.Message);
			}
			// Value may differ from the argument when the name was taken from the header.
			return new KeyValuePair<string, string>(outFilePath, psFileName);
        }

        /// <summary>
        /// Sends DELETE and disposes the reply; success means GetResponse returned.
        /// </summary>
        public override void ProcessDeleteRequest(string psRequestUrl)
        {
			psRequestUrl = psRequestUrl.Insert(0, BaseUrl);
            HttpWebRequest _req = CreateWebRequest(psRequestUrl);
            _req.Method = "DELETE";
            _req.Headers.Add("Consumer-Token", SessionToken);
            // There is no catch here, so a WebException reaches the caller as it is rather than as
            // ApiException.
            using (HttpWebResponse webResp = _req.GetResponse() as HttpWebResponse)
            {
            }
        }
		#endregion
    }
}
