// FlowMediaServer.cs - a stand-in for the Flow media server's media service (SOAP) and the REST
// paths used by the program, for running and testing on this machine. Users, content groups,
// bins, preferences and size limits come from the data file; bins and media are then kept in
// memory only (nothing is written back).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace FlowServer
{
    public class FlowMediaServer
    {
        public const string MediaServiceNS = "https://mediavendor.example/Flow/MediaService/";
        public const string SoapNS = "http://schemas.xmlsoap.org/soap/envelope/";

        private class UserData
        {
            public string Name, Password, UserGroup;
            public int Id;
            public List<int> GroupIds = new List<int>();
        }

        private class GroupData
        {
            public int Id;
            public string Name;
        }

        private class BinData
        {
            public int Id, ParentId, GroupId;
            public string Name, BroadcastName;
            public List<MediaData> Media = new List<MediaData>();
        }

        private class MediaData
        {
            public int Id, Width, Height;
            public string Name;
            public byte[] Bytes;
            public DateTime Imported;
        }

        private static readonly Regex s_rxPart = new Regex(@"^\|(\d+)_(\d+)\|(.*)$", RegexOptions.Singleline);

        private readonly object m_objLock = new object();
        private readonly string m_strPrefix;
        private readonly string m_strPrefixPath;
        private readonly List<UserData> m_lstUsers = new List<UserData>();
        private readonly List<GroupData> m_lstGroups = new List<GroupData>();
        private readonly List<BinData> m_lstBins = new List<BinData>();
        private readonly Dictionary<string, string> m_dictPrefs = new Dictionary<string, string>();
        private readonly Dictionary<string, string[]> m_dictParts = new Dictionary<string, string[]>();
        private long m_nVideoMaxSize;
        private long m_nImageMaxSize;
        private int m_nNextMediaId = 1001;
        private HttpListener m_objListener;

        public FlowMediaServer(string strPrefix, string strDataFile)
        {
            m_strPrefix = strPrefix.EndsWith("/") ? strPrefix : strPrefix + "/";
            m_strPrefixPath = new Uri(m_strPrefix.Replace("://+", "://localhost").Replace("://*", "://localhost")).AbsolutePath;
            loadData(strDataFile);
        }

        public string Prefix { get { return m_strPrefix; } }

        public void Start()
        {
            m_objListener = new HttpListener();
            m_objListener.Prefixes.Add(m_strPrefix);
            m_objListener.Start();
            Thread objThread = new Thread(listenLoop) { IsBackground = true, Name = "FlowServer" };
            objThread.Start();
        }

        public void Stop()
        {
            if (m_objListener != null)
            {
                m_objListener.Close();
                m_objListener = null;
            }
        }

        private void loadData(string strDataFile)
        {
            XElement xRoot = XDocument.Load(strDataFile).Root;
            foreach (XElement xPref in xRoot.Elements("Preferences").Elements("Preference"))
            {
                m_dictPrefs[(string)xPref.Attribute("name")] = (string)xPref.Attribute("value") ?? "";
            }
            XElement xLimits = xRoot.Element("Limits");
            m_nVideoMaxSize = (long)xLimits.Attribute("video");
            m_nImageMaxSize = (long)xLimits.Attribute("image");
            foreach (XElement xUser in xRoot.Elements("Users").Elements("User"))
            {
                UserData objUser = new UserData
                {
                    Name = (string)xUser.Attribute("name"),
                    Password = (string)xUser.Attribute("password") ?? "",
                    Id = (int)xUser.Attribute("id"),
                    UserGroup = (string)xUser.Attribute("userGroup") ?? ""
                };
                objUser.GroupIds.AddRange(xUser.Elements("ContentGroup").Select(x => (int)x.Attribute("id")));
                m_lstUsers.Add(objUser);
            }
            foreach (XElement xGroup in xRoot.Elements("ContentGroups").Elements("ContentGroup"))
            {
                GroupData objGroup = new GroupData { Id = (int)xGroup.Attribute("id"), Name = (string)xGroup.Attribute("name") };
                m_lstGroups.Add(objGroup);
                foreach (XElement xBin in xGroup.Elements("Bin"))
                {
                    m_lstBins.Add(new BinData
                    {
                        Id = (int)xBin.Attribute("id"),
                        ParentId = (int?)xBin.Attribute("parentId") ?? 0,
                        GroupId = objGroup.Id,
                        Name = (string)xBin.Attribute("name"),
                        BroadcastName = (string)xBin.Attribute("broadcastName") ?? ""
                    });
                }
            }
        }

        private void listenLoop()
        {
            HttpListener objListener = m_objListener;
            while (objListener != null && objListener.IsListening)
            {
                HttpListenerContext objCtx;
                try
                {
                    objCtx = objListener.GetContext();
                }
                catch
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => serve(objCtx));
            }
        }

        private void serve(HttpListenerContext objCtx)
        {
            try
            {
                string strPath = objCtx.Request.Url.AbsolutePath;
                string strRel = strPath.StartsWith(m_strPrefixPath, StringComparison.OrdinalIgnoreCase) ? strPath.Substring(m_strPrefixPath.Length) : "";
                string strBase = objCtx.Request.Url.GetLeftPart(UriPartial.Authority) + m_strPrefixPath;
                Match objMatch;
                if (strRel.Equals("FlowCode/MediaServiceDAO.asmx", StringComparison.OrdinalIgnoreCase) && objCtx.Request.HttpMethod == "POST")
                {
                    string strBody;
                    using (StreamReader objReader = new StreamReader(objCtx.Request.InputStream, Encoding.UTF8))
                    {
                        strBody = objReader.ReadToEnd();
                    }
                    serveSoap(objCtx, strBody);
                }
                else if ((objMatch = Regex.Match(strRel, @"^blade/mediaData/group/(-?\d+)$")).Success && objCtx.Request.HttpMethod == "GET")
                {
                    writeReply(objCtx, 200, "application/xml", getMediaList(int.Parse(objMatch.Groups[1].Value), strBase));
                }
                else if (strRel.Equals("blade/preferences", StringComparison.OrdinalIgnoreCase) && objCtx.Request.HttpMethod == "GET")
                {
                    writeReply(objCtx, 200, "application/xml", getPreferences());
                }
                else
                {
                    log("404 " + objCtx.Request.HttpMethod + " " + strPath);
                    writeReply(objCtx, 404, "text/plain", "Not found");
                }
            }
            catch (Exception ex)
            {
                log("Error: " + ex.Message);
                try
                {
                    writeReply(objCtx, 500, "text/plain", ex.Message);
                }
                catch
                {
                }
            }
        }

        private void serveSoap(HttpListenerContext objCtx, string strBody)
        {
            XElement xMethod;
            try
            {
                xMethod = XDocument.Parse(strBody).Descendants(XName.Get("Body", SoapNS)).Elements().First();
            }
            catch (Exception ex)
            {
                writeReply(objCtx, 500, "text/xml", getSoapFault("soap:Client", "Bad SOAP request: " + ex.Message));
                return;
            }
            string strMethod = xMethod.Name.LocalName;
            Dictionary<string, string> dictParams = new Dictionary<string, string>();
            foreach (XElement xParam in xMethod.Elements())
            {
                dictParams[xParam.Name.LocalName] = xParam.Value;
            }
            string strPayload;
            lock (m_objLock)
            {
                switch (strMethod)
                {
                    case "ValidateUserForMediaServices": strPayload = validateUser(dictParams); break;
                    case "GetUserContentGroups": strPayload = getUserContentGroups(dictParams); break;
                    case "GetMediaBinsForContentGroup": strPayload = getMediaBins(dictParams); break;
                    case "CreateNewBin": strPayload = createNewBin(dictParams); break;
                    case "GetVideoMaxSize": strPayload = m_nVideoMaxSize.ToString(CultureInfo.InvariantCulture); log(strMethod + " -> " + strPayload); break;
                    case "GetImageMaxSize": strPayload = m_nImageMaxSize.ToString(CultureInfo.InvariantCulture); log(strMethod + " -> " + strPayload); break;
                    case "ImportMedia": strPayload = importMedia(dictParams); break;
                    case "DeleteMedia": strPayload = deleteMedia(dictParams); break;
                    default: strPayload = null; break;
                }
            }
            if (strPayload == null)
            {
                log(strMethod + " -> unknown method");
                writeReply(objCtx, 500, "text/xml", getSoapFault("soap:Client", "Unknown method '" + strMethod + "'"));
                return;
            }
            XNamespace nsSvc = MediaServiceNS;
            XElement xResponse = new XElement(nsSvc + (strMethod + "Response"), new XElement(nsSvc + (strMethod + "Result"), strPayload));
            writeReply(objCtx, 200, "text/xml", getSoapEnvelope(xResponse));
        }

        private string validateUser(Dictionary<string, string> dictParams)
        {
            string strUser = getParam(dictParams, "user");
            string strStatus = checkUser(strUser, getParam(dictParams, "password"), out UserData objUser);
            XElement xUser = new XElement("User",
                new XElement("Status", strStatus),
                new XElement("Id", objUser != null ? objUser.Id : 0),
                new XElement("Name", objUser != null ? objUser.Name : ""),
                new XElement("UserGroup", objUser != null ? objUser.UserGroup : ""));
            log("ValidateUserForMediaServices user=" + strUser + " -> " + strStatus);
            return toText(xUser);
        }

        private string getUserContentGroups(Dictionary<string, string> dictParams)
        {
            string strUser = getParam(dictParams, "user");
            string strStatus = checkUser(strUser, getParam(dictParams, "password"), out UserData objUser);
            if (objUser == null)
            {
                log("GetUserContentGroups user=" + strUser + " -> " + strStatus);
                return toText(new XElement("Status", strStatus));
            }
            XElement xGroups = new XElement("ContentGroups",
                m_lstGroups.Where(g => objUser.GroupIds.Contains(g.Id)).Select(g =>
                    new XElement("ContentGroup", new XElement("Id", g.Id), new XElement("Name", g.Name))));
            log("GetUserContentGroups user=" + strUser + " groups=" + xGroups.Elements().Count());
            return toText(xGroups);
        }

        private string getMediaBins(Dictionary<string, string> dictParams)
        {
            int nGroupId = getInt(dictParams, "contentGroupId");
            if (!m_lstGroups.Any(g => g.Id == nGroupId))
            {
                return failed("GetMediaBinsForContentGroup group=" + getParam(dictParams, "contentGroupId"), "Unknown content group '" + getParam(dictParams, "contentGroupId") + "'");
            }
            XElement xBins = new XElement("MediaBins",
                m_lstBins.Where(b => b.GroupId == nGroupId).Select(b => new XElement("MediaBin",
                    new XElement("Id", b.Id), new XElement("ParentId", b.ParentId), new XElement("Name", b.Name),
                    new XElement("BroadcastName", b.BroadcastName), new XElement("Count", b.Media.Count))));
            log("GetMediaBinsForContentGroup group=" + nGroupId + " bins=" + xBins.Elements().Count());
            return toText(xBins);
        }

        private string createNewBin(Dictionary<string, string> dictParams)
        {
            int nGroupId = getInt(dictParams, "contentGroupId");
            int nParentId = getInt(dictParams, "parentId");
            string strName = Uri.UnescapeDataString(getParam(dictParams, "name")).Trim();
            string strBroadcast = Uri.UnescapeDataString(getParam(dictParams, "broadcastName"));
            string strCall = "CreateNewBin group=" + getParam(dictParams, "contentGroupId") + " name=" + strName + " parent=" + getParam(dictParams, "parentId");
            if (!m_lstGroups.Any(g => g.Id == nGroupId))
            {
                return failed(strCall, "Unknown content group '" + getParam(dictParams, "contentGroupId") + "'");
            }
            if (strName.Length == 0)
            {
                return failed(strCall, "Bin name is empty");
            }
            if (nParentId != 0 && !m_lstBins.Any(b => b.Id == nParentId && b.GroupId == nGroupId))
            {
                return failed(strCall, "Parent bin '" + getParam(dictParams, "parentId") + "' is not in this content group");
            }
            BinData objBin = new BinData { Id = m_lstBins.Max(b => (int?)b.Id).GetValueOrDefault() + 1, ParentId = nParentId, GroupId = nGroupId, Name = strName, BroadcastName = strBroadcast };
            m_lstBins.Add(objBin);
            log(strCall + " id=" + objBin.Id + " -> SUCCESS");
            return toText(new XElement("Status", "SUCCESS"));
        }

        private string importMedia(Dictionary<string, string> dictParams)
        {
            string strFile = getParam(dictParams, "filename");
            string strData = getParam(dictParams, "fileData");
            string strCall = "ImportMedia bin=" + getParam(dictParams, "binId") + " file=" + strFile;
            BinData objBin = findBin(getInt(dictParams, "binId"));
            string strName = strFile;
            int nPart = 1;
            int nParts = 1;
            Match objMatch = s_rxPart.Match(strFile);
            if (objMatch.Success)
            {
                nPart = int.Parse(objMatch.Groups[1].Value);
                nParts = int.Parse(objMatch.Groups[2].Value);
                strName = objMatch.Groups[3].Value;
            }
            if (objBin == null)
            {
                return failed(strCall, "Unknown bin '" + getParam(dictParams, "binId") + "'");
            }
            if (strName.Length == 0)
            {
                return failed(strCall, "File name is empty");
            }
            if (nParts > 1)
            {
                if (nPart < 1 || nPart > nParts)
                {
                    return failed(strCall, "Bad part number");
                }
                string strKey = objBin.Id + "|" + strName.ToLowerInvariant();
                string[] arrParts;
                if (nPart == 1 || !m_dictParts.TryGetValue(strKey, out arrParts) || arrParts.Length != nParts)
                {
                    arrParts = new string[nParts];
                    m_dictParts[strKey] = arrParts;
                }
                arrParts[nPart - 1] = strData;
                if (nPart < nParts)
                {
                    log(strCall + " part=" + nPart + "/" + nParts + " -> SUCCESS");
                    return toText(new XElement("Status", "SUCCESS"));
                }
                m_dictParts.Remove(strKey);
                if (arrParts.Any(s => s == null))
                {
                    return failed(strCall, "Missing parts of '" + strName + "'");
                }
                strData = string.Concat(arrParts);
            }
            byte[] bytesFile;
            try
            {
                bytesFile = Convert.FromBase64String(strData);
            }
            catch (FormatException)
            {
                return failed(strCall, "Invalid Base64 file data");
            }
            strCall = "ImportMedia bin=" + objBin.Id + " file=" + strName + " bytes=" + bytesFile.Length;
            MediaData objOld = objBin.Media.FirstOrDefault(m => m.Name.Equals(strName, StringComparison.OrdinalIgnoreCase));
            if (objOld != null && !"Overwrite".Equals(getParam(dictParams, "actionIfExists"), StringComparison.OrdinalIgnoreCase))
            {
                log(strCall + " -> SUCCESS - skipped");
                return toText(new XElement("Status", "SUCCESS - skipped"));
            }
            MediaData objMedia = new MediaData { Id = m_nNextMediaId++, Name = strName, Bytes = bytesFile, Imported = DateTime.Now };
            readImageSize(objMedia);
            int nIndex = objOld != null ? objBin.Media.IndexOf(objOld) : objBin.Media.Count;
            objBin.Media.Remove(objOld);
            objBin.Media.Insert(nIndex, objMedia);
            log(strCall + " id=" + objMedia.Id + (objOld != null ? " (overwrote " + objOld.Id + ")" : "") + " -> SUCCESS");
            return toText(new XElement("Status", "SUCCESS"));
        }

        private string deleteMedia(Dictionary<string, string> dictParams)
        {
            string strFile = getParam(dictParams, "filename");
            string strCall = "DeleteMedia bin=" + getParam(dictParams, "binId") + " file=" + strFile;
            BinData objBin = findBin(getInt(dictParams, "binId"));
            if (objBin == null)
            {
                return failed(strCall, "Unknown bin '" + getParam(dictParams, "binId") + "'");
            }
            int nRemoved = objBin.Media.RemoveAll(m => m.Name.Equals(strFile, StringComparison.OrdinalIgnoreCase));
            if (nRemoved == 0)
            {
                return failed(strCall, "File '" + strFile + "' is not in the bin");
            }
            log(strCall + " -> SUCCESS");
            return toText(new XElement("Status", "SUCCESS"));
        }

        private string getMediaList(int nBinId, string strBase)
        {
            lock (m_objLock)
            {
                BinData objBin = findBin(nBinId);
                if (objBin == null)
                {
                    log("GET mediaData bin=" + nBinId + " -> FAILED - Unknown bin");
                    return toText(new XElement("MediaList", new XElement("Status", "FAILED - Unknown bin '" + nBinId + "'")));
                }
                XElement xList = new XElement("MediaList", objBin.Media.Select(m => new XElement("Media",
                    new XElement("Id", m.Id),
                    new XElement("Name", Path.GetFileNameWithoutExtension(m.Name)),
                    new XElement("Extension", Path.GetExtension(m.Name).TrimStart('.')),
                    new XElement("URL", strBase + "blade/media/" + m.Id),
                    new XElement("Height", m.Height),
                    new XElement("Width", m.Width),
                    new XElement("Duration", ""),
                    new XElement("ModifiedDate", m.Imported.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)))));
                log("GET mediaData bin=" + nBinId + " items=" + objBin.Media.Count);
                return toText(xList);
            }
        }

        private string getPreferences()
        {
            lock (m_objLock)
            {
                log("GET preferences");
                return toText(new XElement("Preferences", m_dictPrefs.Select(p =>
                    new XElement("Preference", new XElement("Name", p.Key), new XElement("Value", p.Value)))));
            }
        }

        private void readImageSize(MediaData objMedia)
        {
            string strExt = Path.GetExtension(objMedia.Name).TrimStart('.').ToLowerInvariant();
            string strImageExts;
            if (!m_dictPrefs.TryGetValue("MediaBinImageFormats", out strImageExts)
                || !strImageExts.Split(',').Any(s => s.Trim().TrimStart('.').ToLowerInvariant() == strExt))
            {
                return;
            }
            try
            {
                using (MemoryStream objStream = new MemoryStream(objMedia.Bytes))
                using (Image objImage = Image.FromStream(objStream))
                {
                    objMedia.Width = objImage.Width;
                    objMedia.Height = objImage.Height;
                }
            }
            catch
            {
                objMedia.Width = 0;
                objMedia.Height = 0;
            }
        }

        private string checkUser(string strUser, string strPassword, out UserData objUser)
        {
            objUser = null;
            UserData objFound = m_lstUsers.FirstOrDefault(u => u.Name.Equals(strUser, StringComparison.OrdinalIgnoreCase));
            if (objFound == null)
            {
                return "FAILED - Unknown user '" + strUser + "'";
            }
            if (objFound.Password != strPassword)
            {
                return "FAILED - Invalid password";
            }
            objUser = objFound;
            return "SUCCESS";
        }

        private BinData findBin(int nBinId)
        {
            return m_lstBins.FirstOrDefault(b => b.Id == nBinId);
        }

        private string failed(string strCall, string strReason)
        {
            log(strCall + " -> FAILED - " + strReason);
            return toText(new XElement("Status", "FAILED - " + strReason));
        }

        private static string getParam(Dictionary<string, string> dictParams, string strName)
        {
            string strValue;
            return dictParams.TryGetValue(strName, out strValue) ? strValue : "";
        }

        private static int getInt(Dictionary<string, string> dictParams, string strName)
        {
            int nValue;
            return int.TryParse(getParam(dictParams, strName).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue) ? nValue : int.MinValue;
        }

        private static string toText(XElement xElm)
        {
            return xElm.ToString(SaveOptions.DisableFormatting);
        }

        private static string getSoapEnvelope(XElement xContent)
        {
            XNamespace nsSoap = SoapNS;
            XElement xEnvelope = new XElement(nsSoap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", SoapNS),
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XElement(nsSoap + "Body", xContent));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + toText(xEnvelope);
        }

        private static string getSoapFault(string strCode, string strMessage)
        {
            return getSoapEnvelope(new XElement(XName.Get("Fault", SoapNS),
                new XElement("faultcode", strCode), new XElement("faultstring", strMessage)));
        }

        private static void writeReply(HttpListenerContext objCtx, int nStatus, string strContentType, string strBody)
        {
            byte[] bytesBody = new UTF8Encoding(false).GetBytes(strBody);
            objCtx.Response.StatusCode = nStatus;
            objCtx.Response.ContentType = strContentType + "; charset=utf-8";
            objCtx.Response.ContentLength64 = bytesBody.Length;
            objCtx.Response.OutputStream.Write(bytesBody, 0, bytesBody.Length);
            objCtx.Response.OutputStream.Close();
        }

        private static void log(string strLine)
        {
            lock (Console.Out)
            {
                Console.Out.WriteLine(strLine);
                Console.Out.Flush();
            }
        }
    }
}
