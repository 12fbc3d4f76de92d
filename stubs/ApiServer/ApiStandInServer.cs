// Stand-in for the remote DMS REST server that ApiClientBase talks to. It is NOT that server:
// a small HttpListener program on 127.0.0.1 that keeps its store in memory and answers the calls the
// client makes (XML over HTTP, ".ashx" endpoints, the "Consumer-Token" header) from what clients sent it.
// Users and databases are given on the command line:
//   mono ApiServer.exe --port 8085 --user admin:secret[:privilege,privilege] --database 1:Main
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ApiServerStandIn
{
    public class ApiStandInServer : IDisposable
    {
        private static readonly string[] maReservedKeys = { "start-index", "max-results", "sort", "desc", "alt", "applysort", "lic", "app", "ParentDataEntityObjectID", "checkinasdraft" };

        private readonly HttpListener moListener = new HttpListener();
        private readonly Dictionary<string, string> moPasswords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, HashSet<int>> moPrivileges = new Dictionary<string, HashSet<int>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> moSessions = new Dictionary<string, string>();
        private readonly Dictionary<string, List<XElement>> moStore = new Dictionary<string, List<XElement>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, byte[]> moContent = new Dictionary<string, byte[]>();
        private readonly object moLock = new object();
        private Thread moThread;
        private int miNextOid = 1;

        public string BaseUrl { get; private set; }

        public ApiStandInServer(int piPort)
        {
            BaseUrl = "http://127.0.0.1:" + piPort;
            moListener.Prefixes.Add(BaseUrl + "/");
        }

        public void AddUser(string psName, string psPassword, params int[] paPrivileges)
        {
            moPasswords[psName] = psPassword;
            moPrivileges[psName] = new HashSet<int>(paPrivileges);
            Add("users", new XElement("user", new XElement("oid", NextOid()), new XElement("username", psName), new XElement("name", psName)));
        }

        public void AddDatabase(int piId, string psName)
        {
            Add("database", new XElement("database", new XElement("oid", piId), new XElement("name", psName)));
        }

        public void Start()
        {
            moListener.Start();
            moThread = new Thread(Listen) { IsBackground = true };
            moThread.Start();
        }

        public void Dispose()
        {
            moListener.Close();
        }

        private void Listen()
        {
            while (moListener.IsListening)
            {
                HttpListenerContext loContext;
                try { loContext = moListener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(loContext));
            }
        }

        private string NextOid()
        {
            return (miNextOid++).ToString();
        }

        private List<XElement> Items(string psEntity)
        {
            List<XElement> loItems;
            if (!moStore.TryGetValue(psEntity, out loItems))
            {
                loItems = new List<XElement>();
                moStore[psEntity] = loItems;
            }
            return loItems;
        }

        private void Add(string psEntity, XElement poItem)
        {
            lock (moLock) Items(psEntity).Add(poItem);
        }

        private static XElement Field(XElement poItem, string psName)
        {
            return poItem.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, psName, StringComparison.OrdinalIgnoreCase));
        }

        private static string Value(XElement poItem, string psName)
        {
            XElement loField = Field(poItem, psName);
            return loField == null ? string.Empty : loField.Value;
        }

        private static void SetValue(XElement poItem, string psName, object poValue)
        {
            XElement loField = Field(poItem, psName);
            if (loField == null) poItem.Add(new XElement(psName, poValue));
            else loField.Value = poValue.ToString();
        }

        private class Reply
        {
            public int Status = 200;
            public string Xml = string.Empty;
            public byte[] Bytes;
            public string FileName;
            public string Token;
        }

        private static Reply Error(int piStatus, string psMessage)
        {
            return new Reply { Status = piStatus, Xml = new XElement("response", new XElement("error", psMessage)).ToString(SaveOptions.DisableFormatting) };
        }

        private static Reply Ok(XElement poContent)
        {
            return new Reply { Xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + poContent.ToString(SaveOptions.DisableFormatting) };
        }

        private void Handle(HttpListenerContext poContext)
        {
            HttpListenerRequest loReq = poContext.Request;
            HttpListenerResponse loResp = poContext.Response;
            Reply loReply;
            try
            {
                byte[] laBody;
                using (MemoryStream loMem = new MemoryStream())
                {
                    loReq.InputStream.CopyTo(loMem);
                    laBody = loMem.ToArray();
                }
                lock (moLock) loReply = Route(loReq, laBody);
            }
            catch (Exception ex)
            {
                loReply = Error(500, ex.Message);
            }
            loResp.StatusCode = loReply.Status;
            if (loReply.Token != null) loResp.Headers.Add("Consumer-Token", loReply.Token);
            byte[] laOut = loReply.Bytes;
            if (laOut != null)
            {
                loResp.ContentType = "application/octet-stream";
                loResp.AddHeader("Content-Disposition", "attachment; filename=\"" + loReply.FileName + "\"");
            }
            else
            {
                loResp.ContentType = "text/xml";
                laOut = Encoding.UTF8.GetBytes(loReply.Xml);
            }
            loResp.ContentLength64 = laOut.Length;
            loResp.OutputStream.Write(laOut, 0, laOut.Length);
            loResp.Close();
        }

        private Reply Route(HttpListenerRequest poReq, byte[] paBody)
        {
            string[] laSegs = poReq.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (laSegs.Length < 3 || laSegs[0] != "api" || !laSegs[laSegs.Length - 1].EndsWith(".ashx", StringComparison.OrdinalIgnoreCase))
                return Error(404, "Unknown request " + poReq.Url.AbsolutePath);
            string lsVerb = Path.GetFileNameWithoutExtension(laSegs[laSegs.Length - 1]).ToLowerInvariant();
            string[] laParts = laSegs.Skip(1).Take(laSegs.Length - 2).ToArray();
            string lsEntity = laParts[0].ToLowerInvariant();
            var loQuery = poReq.QueryString;

            if (lsEntity == "signin" || lsEntity == "signinex")
            {
                string lsUser = poReq.Headers["Username"] ?? string.Empty;
                string lsPassword = poReq.Headers["Password"] ?? string.Empty;
                if (lsEntity == "signinex")
                {
                    lsUser = Uri.UnescapeDataString(lsUser);
                    lsPassword = Uri.UnescapeDataString(lsPassword);
                }
                string lsKnown;
                if (!moPasswords.TryGetValue(lsUser, out lsKnown) || lsKnown != lsPassword)
                    return Error(401, "Invalid user name or password");
                string lsToken = Guid.NewGuid().ToString("N");
                moSessions[lsToken] = lsUser;
                XElement loUser = Items("users").First(u => string.Equals(Value(u, "username"), lsUser, StringComparison.OrdinalIgnoreCase));
                Reply loReply = Ok(new XElement("response", new XElement(loUser), new XElement("accesslevel", poReq.Headers["AccessLevel"]), new XElement("appid", poReq.Headers["AppId"])));
                loReply.Token = lsToken;
                return loReply;
            }
            if (lsEntity == "handshake")
            {
                XElement loShake = new XElement("handshake", new XElement("databases", Items("database").Count));
                if (loQuery["lic"] == "1") loShake.Add(new XElement("app", loQuery["app"]));
                return Ok(new XElement("response", loShake));
            }

            string lsCaller;
            if (!moSessions.TryGetValue(poReq.Headers["Consumer-Token"] ?? string.Empty, out lsCaller))
                return Error(401, "Not signed in");

            switch (lsEntity)
            {
                case "signout":
                    moSessions.Remove(poReq.Headers["Consumer-Token"]);
                    return Ok(new XElement("response"));
                case "currentuserprivilege":
                    int liPrivilege;
                    int.TryParse(loQuery["privilege"], out liPrivilege);
                    return Ok(new XElement("response", new XElement("userprivilege", new XElement("privilege", liPrivilege),
                        new XElement("access", moPrivileges[lsCaller].Contains(liPrivilege) ? 1 : 0))));
                case "upload":
                    return lsVerb == "post" ? Upload(poReq, paBody, laParts[1], laParts[2], lsCaller) : CheckIn(poReq, paBody, laParts[2], laParts[3], lsCaller);
                case "download":
                    {
                        XElement loDoc = FindDocument(laParts[2], laParts[3]);
                        if (loDoc == null) return Error(404, "Document not found");
                        return new Reply { Bytes = moContent[Value(loDoc, "oid")], FileName = Value(loDoc, "version_filename") };
                    }
                case "checkout":
                case "cancelcheckout":
                    {
                        XElement loDoc = FindDocument(laParts[1], laParts[2]);
                        if (loDoc == null) return Error(404, "Document not found");
                        string lsHolder = Value(loDoc, "checkedoutby");
                        if (lsEntity == "checkout" ? (lsHolder != string.Empty && lsHolder != lsCaller) : lsHolder != lsCaller)
                            return Error(409, lsHolder == string.Empty ? "Document is not checked out" : "Document is checked out by " + lsHolder);
                        SetValue(loDoc, "checkedoutby", lsEntity == "checkout" ? lsCaller : string.Empty);
                        return Ok(new XElement("response", new XElement(loDoc)));
                    }
                case "users":
                    if (lsVerb == "put") return ChangePassword(paBody, lsCaller);
                    break;
            }
            return Entity(lsEntity, lsVerb, laParts.Skip(1).ToArray(), loQuery, paBody, lsCaller);
        }

        private XElement FindDocument(string psDb, string psOid)
        {
            return Items("document").FirstOrDefault(d => Value(d, "oid") == psOid && Value(d, "dbid") == psDb);
        }

        private bool IsDatabase(string psDb)
        {
            return Items("database").Any(d => Value(d, "oid") == psDb);
        }

        private Reply Upload(HttpListenerRequest poReq, byte[] paBody, string psDocType, string psDb, string psCaller)
        {
            if (!IsDatabase(psDb)) return Error(404, "Database not found");
            string lsFileName = poReq.Headers["Upload-Content-FileName"] ?? "document";
            string lsOid = NextOid();
            XElement loDoc = new XElement("document",
                new XElement("oid", lsOid), new XElement("dbid", psDb), new XElement("doctype", psDocType),
                new XElement("title", Path.GetFileNameWithoutExtension(lsFileName)), new XElement("version_filename", lsFileName),
                new XElement("mimetype", poReq.Headers["Upload-Content-Type"]), new XElement("size", paBody.Length),
                new XElement("version", 1), new XElement("isdraft", 0), new XElement("createdby", psCaller), new XElement("checkedoutby", string.Empty));
            Items("document").Add(loDoc);
            moContent[lsOid] = paBody;
            return Ok(new XElement("response", new XElement(loDoc)));
        }

        private Reply CheckIn(HttpListenerRequest poReq, byte[] paBody, string psDb, string psOid, string psCaller)
        {
            XElement loDoc = FindDocument(psDb, psOid);
            if (loDoc == null) return Error(404, "Document not found");
            if (Value(loDoc, "checkedoutby") != psCaller) return Error(409, "Document is not checked out by " + psCaller);
            bool lbDraft = poReq.QueryString["checkinasdraft"] == "1";
            moContent[psOid] = paBody;
            SetValue(loDoc, "version_filename", poReq.Headers["Upload-Content-FileName"] ?? Value(loDoc, "version_filename"));
            SetValue(loDoc, "size", paBody.Length);
            SetValue(loDoc, "isdraft", lbDraft ? 1 : 0);
            if (!lbDraft)
            {
                SetValue(loDoc, "version", int.Parse(Value(loDoc, "version")) + 1);
                SetValue(loDoc, "checkedoutby", string.Empty);
            }
            return Ok(new XElement("response", new XElement(loDoc)));
        }

        private Reply ChangePassword(byte[] paBody, string psCaller)
        {
            XElement loBody = XElement.Parse(Encoding.UTF8.GetString(paBody));
            if (moPasswords[psCaller] != Value(loBody, "oldpassword")) return Error(401, "Old password is wrong");
            moPasswords[psCaller] = Value(loBody, "newpassword");
            return Ok(new XElement("response"));
        }

        // /api/{entity}[/{db}]/{scope}/{projection}[/{oid} | /-/{relation}...]/{verb}.ashx
        private Reply Entity(string psEntity, string psVerb, string[] paRest, System.Collections.Specialized.NameValueCollection poQuery, byte[] paBody, string psCaller)
        {
            string lsDb = null;
            int liDb;
            if (paRest.Length > 0 && int.TryParse(paRest[0], out liDb))
            {
                lsDb = paRest[0];
                if (!IsDatabase(lsDb)) return Error(404, "Database not found");
                paRest = paRest.Skip(1).ToArray();
            }
            paRest = paRest.Skip(2).ToArray();
            string lsOid = paRest.Length > 0 && paRest[0] != "-" ? paRest[0] : null;
            string[] laRelation = paRest.Length > 1 && paRest[0] == "-" ? paRest.Skip(1).ToArray() : new string[0];

            List<XElement> loItems = Items(psEntity);
            IEnumerable<XElement> loScope = loItems.Concat(psEntity == "document" ? Enumerable.Empty<XElement>() : Items("document").Where(d => string.Equals(Value(d, "doctype"), psEntity, StringComparison.OrdinalIgnoreCase)));
            if (lsDb != null) loScope = loScope.Where(i => Value(i, "dbid") == lsDb || Field(i, "dbid") == null);

            switch (psVerb)
            {
                case "post":
                    {
                        XElement loItem = XElement.Parse(Encoding.UTF8.GetString(paBody));
                        SetValue(loItem, "oid", NextOid());
                        if (lsDb != null) SetValue(loItem, "dbid", lsDb);
                        SetValue(loItem, "createdby", psCaller);
                        loItems.Add(loItem);
                        return Ok(new XElement("response", new XElement(loItem)));
                    }
                case "put":
                    {
                        XElement loBody = XElement.Parse(Encoding.UTF8.GetString(paBody));
                        string lsKey = lsOid ?? Value(loBody, "oid");
                        XElement loItem = loScope.FirstOrDefault(i => Value(i, "oid") == lsKey);
                        if (loItem == null) return Error(404, psEntity + " " + lsKey + " not found");
                        foreach (XElement loField in loBody.Elements().Where(e => e.Name.LocalName != "oid"))
                        {
                            XElement loOld = Field(loItem, loField.Name.LocalName);
                            if (loOld != null) loOld.Remove();
                            loItem.Add(new XElement(loField));
                        }
                        return Ok(new XElement("response", new XElement(loItem)));
                    }
                case "delete":
                    {
                        XElement loItem = loScope.FirstOrDefault(i => Value(i, "oid") == lsOid);
                        if (loItem == null) return Error(404, psEntity + " " + lsOid + " not found");
                        string lsHolder = Value(loItem, "checkedoutby");
                        if (lsHolder != string.Empty && lsHolder != psCaller) return Error(409, "Checked out by " + lsHolder);
                        Items(loItem.Name.LocalName == "document" ? "document" : psEntity).Remove(loItem);
                        moContent.Remove(lsOid);
                        return Ok(new XElement("response"));
                    }
                case "get":
                    if (lsOid != null)
                    {
                        XElement loItem = loScope.FirstOrDefault(i => Value(i, "oid") == lsOid);
                        if (loItem == null) return Error(404, psEntity + " " + lsOid + " not found");
                        return Ok(new XElement("response", new XElement(loItem)));
                    }
                    return List(psEntity, Filter(loScope, laRelation, poQuery), poQuery);
            }
            return Error(405, "Unknown verb " + psVerb);
        }

        private IEnumerable<XElement> Filter(IEnumerable<XElement> poItems, string[] paRelation, System.Collections.Specialized.NameValueCollection poQuery)
        {
            if (paRelation.Length > 0)
            {
                string[] laKey = paRelation.Length > 1 ? paRelation[1].Split(new[] { ';' }, 2) : new[] { string.Empty, string.Empty };
                string lsValue = laKey.Length > 1 ? laKey[1] : string.Empty;
                switch (paRelation[0].ToLowerInvariant())
                {
                    case "virtualfolder":
                        HashSet<string> loFolders = laKey[0] == "foldername"
                            ? new HashSet<string>(Items("virtualfolder").Where(f => Value(f, "foldername") == lsValue || Value(f, "name") == lsValue).Select(f => Value(f, "oid")))
                            : new HashSet<string> { lsValue };
                        poItems = poItems.Where(i => Field(i, "boundtofolder") != null && loFolders.Contains((string)Field(i, "boundtofolder").Attribute("oid")));
                        break;
                    case "tag":
                        poItems = poItems.Where(i => Value(i, "tags").Split(',', ';').Select(t => t.Trim()).Contains(lsValue));
                        break;
                    default:
                        string lsParent = poQuery["ParentDataEntityObjectID"];
                        poItems = poItems.Where(i => Field(i, "boundtostack") != null
                            && string.Equals((string)Field(i, "boundtostack").Attribute("typecodename"), paRelation[0], StringComparison.OrdinalIgnoreCase)
                            && (lsParent == null || (string)Field(i, "boundtostack").Attribute("oid") == lsParent));
                        break;
                }
            }
            foreach (string lsKey in poQuery.AllKeys.Where(k => !string.IsNullOrEmpty(k) && !maReservedKeys.Contains(k, StringComparer.OrdinalIgnoreCase)))
            {
                string lsValue = poQuery[lsKey];
                if (lsKey == "isnull")
                    poItems = poItems.Where(i => Value(i, lsValue) == string.Empty);
                else if (lsKey.StartsWith("$") && lsKey.EndsWith("*"))
                    poItems = poItems.Where(i => Value(i, lsKey.Substring(1, lsKey.Length - 2)).IndexOf(lsValue, StringComparison.OrdinalIgnoreCase) >= 0);
                else
                    poItems = poItems.Where(i => string.Equals(Value(i, lsKey), lsValue, StringComparison.OrdinalIgnoreCase));
            }
            return poItems;
        }

        private Reply List(string psEntity, IEnumerable<XElement> poItems, System.Collections.Specialized.NameValueCollection poQuery)
        {
            if (!string.IsNullOrEmpty(poQuery["sort"]))
            {
                string lsSort = poQuery["sort"];
                poItems = poQuery["desc"] == "1" ? poItems.OrderByDescending(i => Value(i, lsSort)) : poItems.OrderBy(i => Value(i, lsSort));
            }
            int liStart, liMax;
            int.TryParse(poQuery["start-index"], out liStart);
            if (!int.TryParse(poQuery["max-results"], out liMax)) liMax = -1;
            List<XElement> loPage = poItems.Skip(liStart).Take(liMax < 0 ? int.MaxValue : liMax).ToList();
            XElement loResponse = new XElement("response", new XElement("summary",
                new XAttribute("listtype", psEntity), new XAttribute("listitemtype", loPage.Count > 0 ? loPage[0].Name.LocalName : psEntity),
                new XAttribute("start_index", liStart), new XAttribute("max_results", liMax), new XAttribute("returned", loPage.Count)));
            foreach (XElement loItem in loPage) loResponse.Add(new XElement(loItem));
            return Ok(loResponse);
        }

        public static int Main(string[] args)
        {
            int liPort = 8085;
            var loUsers = new List<string>();
            var loDatabases = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": liPort = int.Parse(args[i + 1]); break;
                    case "--user": loUsers.Add(args[i + 1]); break;
                    case "--database": loDatabases.Add(args[i + 1]); break;
                }
            }
            ApiStandInServer loServer = new ApiStandInServer(liPort);
            foreach (string lsUser in loUsers)
            {
                string[] laUser = lsUser.Split(':');
                int[] laPrivileges = laUser.Length > 2 ? laUser[2].Split(',').Select(int.Parse).ToArray() : new int[0];
                loServer.AddUser(laUser[0], laUser[1], laPrivileges);
            }
            foreach (string lsDatabase in loDatabases)
            {
                string[] laDatabase = lsDatabase.Split(new[] { ':' }, 2);
                loServer.AddDatabase(int.Parse(laDatabase[0]), laDatabase[1]);
            }
            loServer.Start();
            Console.WriteLine("API stand-in listening on " + loServer.BaseUrl + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
