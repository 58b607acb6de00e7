/*
 * Wraps calls to a remote media service: validating a user, listing content groups and the bins
 * inside one, creating bins, listing a bin's media, reading upload size limits, and uploading or
 * deleting media files. Most calls build a SOAP envelope from getSOAPRequestStart and
 * getSOAPRequestEnd, post it through getWebPostRequest with ContentLength set to the exact byte
 * total, and pass the reply through getWebResponse, which unwraps the text of the
 * "<method>Response" element for the caller to parse as XML or as a number. GetMediaItemsForBin
 * instead issues a plain GET and parses the raw body. Credentials, API key, service address,
 * namespace, size limits and the hub list that GetContentGroups refills all live in Globals. Most
 * public methods log failures through ErrorLog and turn them into empty lists, defaults or
 * ActionResult values; GetUserInfo rethrows, and the private helpers have no try blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using MineRia;

namespace MediaFolderWatcher
{
    /// <summary>
    /// The only field is the Inited flag; each call creates its own HttpWebRequest, so nothing
    /// carries over between calls.
    /// </summary>
    public class DBSupport
    {
        #region Init
        /// <summary>
        /// Sets the flag and returns true every time; no other member of this class reads Inited.
        /// </summary>
        public bool Init()
        {
            m_bInited = true;
            return Inited;
        }
        public bool Inited { get { return m_bInited; } }

        private bool m_bInited = false;
        #endregion

        #region GetUserInfo
        /// <summary>
        /// Posts ValidateUserForMediaServices with XML-escaped user and password, and the API key
        /// when one is given. The unwrapped reply must parse as a document whose root is User with
        /// Status, Id, Name and UserGroup children. It returns null when the root has another name,
        /// and throws after logging on an empty reply, a missing child (its .Value dereferences
        /// null), a non-numeric Id, or any network error. An empty strFlowURL is handed to
        /// Globals.GetFlowUrl as it is.
        /// </summary>
        public FlowUserInfo GetUserInfo(string strFlowUser, string strFlowPassword, string strApiKey, string strFlowURL="")
        {
            try
            {
                string webMethod = "ValidateUserForMediaServices";
                string xmlMessage = getSOAPRequestStart(webMethod) +
                    "<user>" + SecurityElement.Escape(strFlowUser) + "</user><password>" + SecurityElement.Escape(strFlowPassword) + "</password>";
                if (!string.IsNullOrEmpty(strApiKey))
                {
                    xmlMessage += "<apiKey>" + strApiKey + "</apiKey>";
                }

                // The body is kept as two byte arrays so ContentLength can be set to their summed
                // size before GetRequestStream is opened; the bytes written to the stream must add
                // up to exactly that length.
                byte[] bytesMsgStart = Encoding.UTF8.GetBytes(xmlMessage);
                byte[] bytesMsgEnd = Encoding.UTF8.GetBytes(getSOAPRequestEnd(webMethod));

                // Unlike the other service calls, which post to Globals.MediaServiceURL, this
                // address is built from the flow URL passed in plus Globals.BaseMediaServiceURL.
                string url = Globals.GetFlowUrl(strFlowURL) + Globals.BaseMediaServiceURL;
                HttpWebRequest webRequest = getWebPostRequest(url, webMethod);

                webRequest.ContentLength = bytesMsgStart.Length + bytesMsgEnd.Length;

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(bytesMsgStart, 0, bytesMsgStart.Length);
                    requestStream.Write(bytesMsgEnd, 0, bytesMsgEnd.Length);
                }
                string strResult = getWebResponse(webRequest, webMethod);
                if (!string.IsNullOrEmpty(strResult))
                {
                    XDocument xDoc = XDocument.Parse(strResult);
                    // On an XDocument, Element returns the root element only when it is named
                    // User; a reply wrapped in any other root falls through to the null return
                    // below.
                    XElement userElm = xDoc.Element("User");
                    if (userElm != null)
                    {
                        FlowUserInfo user = new FlowUserInfo()
                        {
                            Status = userElm.Element("Status").Value,
                            ID = Convert.ToInt32(userElm.Element("Id").Value),
                            Name = userElm.Element("Name").Value,
                            UserGroup = userElm.Element("UserGroup").Value
                        };
                        // The check is case-sensitive: a Status of "SUCCESS" or "SUCCESS - ..."
                        // gives Valid true, while "Success" or "FAILED ..." gives false, yet the
                        // user object is still returned.
                        user.Valid = user.Status.StartsWith("SUCCESS");
                        return user;
                    }
                }
                else
                {
                    ErrorLog.LogError("DbSupport::GetUserInfo failed. Reason: Empty response from Web Service.");
                    throw new Exception("Empty response from Web Service.");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("DbSupport::GetUserInfo failed. Reason: " + ex.Message);
                // The empty-response exception thrown above also passes through here, so it is
                // logged a second time with this message before it reaches the caller.
                throw ex;
            }
            // Reached only when the reply parsed but its root element was not User.
            return null;
        }
        #endregion

        #region GetContentGroups
        public void GetContentGroups()
        {
            // Clearing comes first, so any failure below leaves Globals.LstHubs empty or holding
            // only the groups added before the failure.
            Globals.LstHubs.Clear();

            try
            {
                string webMethod = "GetUserContentGroups";
                string xmlMessage = getSOAPRequestStart(webMethod) +
                    "<user>" + SecurityElement.Escape(Globals.FlowUser) + "</user><password>" + SecurityElement.Escape(Globals.FlowPassword) + "</password>";
                if (!string.IsNullOrEmpty(Globals.FlowApiKey))
                {
                    xmlMessage += "<apiKey>" + Globals.FlowApiKey + "</apiKey>";
                }

                byte[] bytesMsgStart = Encoding.UTF8.GetBytes(xmlMessage);
                byte[] bytesMsgEnd = Encoding.UTF8.GetBytes(getSOAPRequestEnd(webMethod));

                // The request carries the Globals credentials and API key, not parameters, so it
                // reflects whoever is stored in Globals at the time of the call.
                HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, webMethod);
                webRequest.ContentLength = bytesMsgStart.Length + bytesMsgEnd.Length;

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(bytesMsgStart, 0, bytesMsgStart.Length);
                    requestStream.Write(bytesMsgEnd, 0, bytesMsgEnd.Length);
                }
                string strResult = this.getWebResponse(webRequest, webMethod);
                if (!String.IsNullOrEmpty(strResult))
                {
                    XDocument xDoc = XDocument.Parse(strResult);
                    // The first Status element anywhere in the reply decides; when there is none,
                    // or it does not start with "FAILED", the reply is read as a list of groups.
                    XElement statusElm = xDoc.Descendants("Status").FirstOrDefault();
                    if (statusElm != null && statusElm.Value.StartsWith("FAILED"))
                    {
                        ErrorLog.LogError("DbSupport::GetContentGroups failed. Reason: "+ statusElm.Value);
                    }
                    else
                    {
                        // Every ContentGroup element at any depth becomes a HubInfo. A missing Id
                        // or Name, or a non-numeric Id, throws into the catch below, which leaves
                        // the groups added so far in the list.
                        foreach (XElement cg in xDoc.Descendants("ContentGroup"))
                        {
                            HubInfo objHub = new HubInfo();
                            objHub.ID = Convert.ToInt32(cg.Element("Id").Value);
                            objHub.Name = cg.Element("Name").Value;
                            Globals.LstHubs.Add(objHub);
                        }
                    }
                }
                else
                {
                    ErrorLog.LogError("DbSupport::GetContentGroups failed. Reason: Empty response from Web Service.");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("DbSupport::GetContentGroups failed. Reason: " + ex.Message);
            }
        }
        #endregion

        #region GetBins
        /// <summary>
        /// Returns an empty list at once for a null hub, without contacting the service. An empty
        /// reply or an exception also gives an empty list, discarding any bins already parsed; a
        /// FAILED status returns early with an empty list. Only on success does bAddBinNone put a
        /// placeholder first. For example, bins 5 and 7 with bAddBinNone true give [placeholder (ID
        /// 0), 5, 7], and a hub with no bins gives just the placeholder.
        /// </summary>
        public List<BinInfo> GetBins(HubInfo objHub, bool bAddBinNone=false, string strBinNoneName="<None>")
        {
            List<BinInfo> lstBins = new List<BinInfo>();
            if (objHub == null)
            {
                return lstBins;
            }
            bool bFailed = false;
            try
            {
                string webMethod = "GetMediaBinsForContentGroup";
                string xmlMessage = getSOAPRequestStart(webMethod) +
                    string.Format("<contentGroupId>{0}</contentGroupId>", objHub.ID);
                if (!string.IsNullOrEmpty(Globals.FlowApiKey))
                {
                    xmlMessage += "<apiKey>" + Globals.FlowApiKey + "</apiKey>";
                }

                byte[] bytesMsgStart = Encoding.UTF8.GetBytes(xmlMessage);
                byte[] bytesMsgEnd = Encoding.UTF8.GetBytes(getSOAPRequestEnd(webMethod));

                HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, webMethod);
                webRequest.ContentLength = bytesMsgStart.Length + bytesMsgEnd.Length;

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(bytesMsgStart, 0, bytesMsgStart.Length);
                    requestStream.Write(bytesMsgEnd, 0, bytesMsgEnd.Length);
                }
                string strResult = this.getWebResponse(webRequest, webMethod);
                if (!String.IsNullOrEmpty(strResult))
                {
                    XDocument xDoc = XDocument.Parse(strResult);
                    XElement statusElm = xDoc.Descendants("Status").FirstOrDefault();
                    if (statusElm != null && statusElm.Value.StartsWith("FAILED"))
                    {
                        ErrorLog.LogError("DbSupport::GetBins failed. Reason: " + statusElm.Value);
                        // Returning here skips the bAddBinNone step, so a FAILED status never
                        // yields the placeholder entry.
                        return lstBins;
                    }
                    else
                    {
                        foreach (XElement binElm in xDoc.Descendants("MediaBin"))
                        {
                            BinInfo objBin = new BinInfo();
                            objBin.ID = Convert.ToInt32(binElm.Element("Id").Value);
                            objBin.ParentID = Convert.ToInt32(binElm.Element("ParentId").Value);
                            // Name and BroadcastName are reversed with decodeWebSafeString, the
                            // counterpart of the encoding CreateBin applies when it sends them.
                            objBin.Name = decodeWebSafeString(binElm.Element("Name").Value);
                            objBin.BroadcastName = decodeWebSafeString(binElm.Element("BroadcastName").Value);
                            // Each of these conversions throws on a missing or non-numeric
                            // element, which sends control to the catch and empties the whole
                            // list.
                            objBin.Count = Convert.ToInt32(binElm.Element("Count").Value);

                            lstBins.Add(objBin);
                        }
                    }
                }
                else
                {
                    bFailed = true;
                    ErrorLog.LogError("DbSupport::GetBins failed. Reason: Empty response from Web Service.");
                }
            }
            catch(Exception ex)
            {
                bFailed = true;
                ErrorLog.LogError("DbSupport::GetBins failed. Reason: " + ex.Message);
            }
            if (bFailed)
            {
                // Clearing here discards bins parsed before an exception, so callers get either a
                // full list or an empty one.
                lstBins.Clear();
            }
            else if (bAddBinNone)
            {
                BinInfo objNone = new BinInfo();
                objNone.ID = 0;
                objNone.ParentID = -1;
                // A null placeholder name becomes an empty string; ID 0 and ParentID -1 set this
                // entry apart from the bins the service sent.
                objNone.Name = strBinNoneName ?? "";
                // Insert "None" at the top of the list
                lstBins.Insert(0, objNone);
            }
            return lstBins;
        }
        #endregion

        #region CreateBin
        /// <summary>
        /// Returns true only when the first Status element starts with "SUCCESS". strErrMsg is set
        /// only when an exception is caught, including a null objHub or objNewBin. A non-success
        /// status is logged but leaves strErrMsg unchanged. An empty reply or a reply with no
        /// Status returns false without logging.
        /// </summary>
        public bool CreateBin(HubInfo objHub, BinInfo objNewBin, ref string strErrMsg)
        {
            bool bResult = false;
            try
            {
                string webMethod = "CreateNewBin";
                // Creating the request before the body is built is fine, because nothing is sent
                // until GetRequestStream, after ContentLength has been set.
                HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, webMethod);
                string xmlMessage = getSOAPRequestStart(webMethod);
                // Name and BroadcastName go through encodeWebSafeString; the IDs are written as
                // plain numbers, and ParentID is sent as the caller set it.
                xmlMessage +=
                    string.Format("<contentGroupId>{0}</contentGroupId>", objHub.ID) +
                    "<name>" + encodeWebSafeString(objNewBin.Name) + "</name>" +
                    "<broadcastName>" + encodeWebSafeString(objNewBin.BroadcastName) + "</broadcastName>" +
                    string.Format("<parentId>{0}</parentId>", objNewBin.ParentID);
                if (!string.IsNullOrEmpty(Globals.FlowApiKey))
                {
                    xmlMessage += "<apiKey>" + Globals.FlowApiKey + "</apiKey>";
                }

                byte[] bytesMsgStart = Encoding.UTF8.GetBytes(xmlMessage);
                byte[] bytesMsgEnd = Encoding.UTF8.GetBytes(getSOAPRequestEnd(webMethod));

                webRequest.ContentLength = bytesMsgStart.Length + bytesMsgEnd.Length;

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(bytesMsgStart, 0, bytesMsgStart.Length);
                    requestStream.Write(bytesMsgEnd, 0, bytesMsgEnd.Length);
                }
                string strResult = this.getWebResponse(webRequest, webMethod);
                if (!String.IsNullOrEmpty(strResult))
                {
                    XDocument xDoc = XDocument.Parse(strResult);
                    XElement statusElm = xDoc.Descendants("Status").FirstOrDefault();
                    if (statusElm != null)
                    {
                        if (statusElm.Value.StartsWith("SUCCESS"))
                        {
                            bResult = true;
                        }
                        else
                        {
                            ErrorLog.LogError("DbSupport::CreateNewBin failed. Reason: " + statusElm.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("DbSupport::CreateNewBin failed. Reason: " + ex.Message);
                strErrMsg = ex.Message;
            }
            return bResult;
        }
        #endregion

        #region GetMediaItemsForBin
        /// <summary>
        /// Issues a GET rather than a SOAP post, so the raw body is parsed directly instead of
        /// passing through getWebResponse. For bin 42 the URL is the flow base plus
        /// "blade/mediaData/group/42?format=xml&amp;dynFieldDefaultAttr=false", followed by
        /// "&amp;api_key=" and the key when one is set. A null objBin throws before the try block
        /// and reaches the caller. Network errors are logged and return an empty list.
        /// </summary>
        public List<MediaInfo> GetMediaItemsForBin(BinInfo objBin)
        {
            string url = Globals.GetFlowUrl("") + String.Format("blade/mediaData/group/{0}?format=xml&dynFieldDefaultAttr=false", objBin.ID);
            if (!string.IsNullOrEmpty(Globals.FlowApiKey))
            {
                url += "&api_key=" + Globals.FlowApiKey;
            }
            List<MediaInfo> mediaInfoList = new List<MediaInfo>();

            try
            {
                // WebRequest.Create defaults to GET, and no SOAPAction header is added.
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new System.Uri(url));
                string strResult = "";
                using (var webResp = webRequest.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(webResp.GetResponseStream()))
                    {
                        strResult = sr.ReadToEnd();
                    }
                }
                // A parse failure inside the block below is logged, and the caller gets whatever
                // items were read before the bad element.
                if (strResult != null)
                {
                    try
                    {
                        XDocument xDoc = XDocument.Parse(strResult);
                        XElement statusElm = xDoc.Descendants("Status").FirstOrDefault();
                        // A FAILED status is only logged; the method then returns the still empty
                        // list.
                        if (statusElm != null && statusElm.Value.StartsWith("FAILED"))
                        {
                            ErrorLog.LogError(String.Format("GetMediaItemsForBin '{0}'", objBin.DisplayName) + " failed. Reason: " + statusElm.Value);
                        }
                        else
                        {
                            // Every Media element at any depth becomes one MediaInfo. A missing
                            // child element makes .Value throw, which ends the loop in the inner
                            // catch.
                            foreach (XElement el in xDoc.Descendants("Media"))
                            {
                                MediaInfo objMedia = new MediaInfo();

                                objMedia.ID = Convert.ToInt32(el.Element("Id").Value);
                                // Only the name is reversed with decodeFileSafeString; Extension
                                // and URL are stored exactly as received.
                                objMedia.Name = decodeFileSafeString(el.Element("Name").Value);
                                objMedia.Extension = el.Element("Extension").Value;
                                objMedia.URL = el.Element("URL").Value;
                                objMedia.Height = Convert.ToInt32(el.Element("Height").Value);
                                objMedia.Width = Convert.ToInt32(el.Element("Width").Value);
                                // The Duration element has to be present, but it may be empty. A
                                // non-empty value must be an xs:duration such as "PT1M30S", which
                                // XmlConvert turns into 90 seconds; an empty value leaves Duration
                                // without a value.
                                string duration = el.Element("Duration").Value;
                                if(!string.IsNullOrEmpty(duration))
                                {
                                    objMedia.Duration = XmlConvert.ToTimeSpan(duration);
                                }
                                // Convert.ToDateTime parses with the current culture, so the date
                                // format in the reply has to be readable under the machine's
                                // culture.
                                objMedia.LastModified = Convert.ToDateTime(el.Element("ModifiedDate").Value);
                                // The extension decides when present: "MP4" becomes ".mp4" and is
                                // looked up in Globals.AllowedVideoExts. The duration test runs
                                // only when there is no extension, and if neither applies
                                // IsVideoFile keeps its default.
                                if (!string.IsNullOrEmpty(objMedia.Extension))
                                {
                                    string ext = "." + objMedia.Extension.ToLower();
                                    objMedia.IsVideoFile = Globals.AllowedVideoExts.Contains(ext);
                                }
                                else if (objMedia.Duration.HasValue)
                                {
                                    if (objMedia.Duration.Value.TotalSeconds > 0)
                                    {
                                        // Handle cases of bad response where file extension is missing but duration property has value
                                        objMedia.IsVideoFile = true;
                                    }
                                }

                                mediaInfoList.Add(objMedia);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches parse and conversion errors; the list already built is still
                        // returned below.
                        ErrorLog.LogError(String.Format("GetMediaItemsForBin '{0}'", objBin.DisplayName) + " failed. Reason: " + ex.Message);
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorLog.LogError(String.Format("GetMediaItemsForBin '{0}'", objBin.DisplayName) + " failed. Reason: " + ex.Message);
            }
            return mediaInfoList;
        }
        #endregion

        #region GetMaxMediaSize
        /// <summary>
        /// The method element is self-closed because there are no parameters, and
        /// getSOAPRequestEnd(null) closes only the Body and the Envelope. No API key is sent. An
        /// empty or non-numeric reply, or a reply of 0, falls back to
        /// Globals.DefMaxVideoSizeAllowed. An exception whose HResult equals
        /// Globals.HRESULT_CRITICAL_FAIL returns -1; any other exception falls back to the default.
        /// A negative number from the service is returned as it is.
        /// </summary>
        public int GetVideoMaxSize()
        {
            int nMaxSize = 0;
            try
            {
                string webMethod = "GetVideoMaxSize";
                HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, webMethod);
                string xmlMessage = getSOAPRequestStart(webMethod, false);
                xmlMessage += getSOAPRequestEnd(null);
                byte[] bytesMsg = Encoding.UTF8.GetBytes(xmlMessage);
                webRequest.ContentLength = bytesMsg.Length;

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(bytesMsg, 0, bytesMsg.Length);
                }
                string strResult = this.getWebResponse(webRequest, webMethod);
                if (!string.IsNullOrEmpty(strResult))
                {
                    // TryParse sets nMaxSize to 0 when it fails, which brings in the default
                    // below.
                    Int32.TryParse(strResult, out nMaxSize);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("GetVideoMaxSize failed. Reason: " + ex.Message);
                // The -1 return skips the default, so callers can tell a critical failure from a
                // reply that was missing or unusable.
                if (ex.HResult == Globals.HRESULT_CRITICAL_FAIL)
                {
                    return -1;
                }
            }
            if (nMaxSize == 0)
            {
                nMaxSize = Globals.DefMaxVideoSizeAllowed;
            }
            return nMaxSize;
        }

        /// <summary>
        /// Same flow as GetVideoMaxSize, but it calls GetImageMaxSize and falls back to
        /// Globals.DefMaxImageSizeAllowed; a critical HResult again returns -1.
        /// </summary>
        public int GetImageMaxSize()
        {
            int nMaxSize = 0;
            try
            {
                string webMethod = "GetImageMaxSize";
                HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, webMethod);
                string xmlMessage = getSOAPRequestStart(webMethod, false);
                xmlMessage += getSOAPRequestEnd(null);
                byte[] bytesMsg = Encoding.UTF8.GetBytes(xmlMessage);
                webRequest.ContentLength = bytesMsg.Length;

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(bytesMsg, 0, bytesMsg.Length);
                }
                string strResult = this.getWebResponse(webRequest, webMethod);
                if (!string.IsNullOrEmpty(strResult))
                {
                    Int32.TryParse(strResult, out nMaxSize);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("GetImageMaxSize failed. Reason: " + ex.Message);
                if (ex.HResult == Globals.HRESULT_CRITICAL_FAIL)
                {
                    return -1;
                }
            }
            if (nMaxSize == 0)
            {
                nMaxSize = Globals.DefMaxImageSizeAllowed;
            }
            return nMaxSize;
        }
        #endregion

        #region ImportMedia
        /// <summary>
        /// Checks the size before any network work, picking the video or image limit with
        /// Globals.IsVideoFile. A missing file throws from FileInfo.Length before the try block and
        /// reaches the caller. The file is then sent in one request or in several parts. A part
        /// whose status reports skipped, or a non-success status, ends the upload at once, and any
        /// parts still unsent are never sent.
        /// </summary>
        public ActionResult ImportMedia(BinInfo objBin, string strFilePath, ExistsAction eActionIfExists)
        {
            bool bFileIsVideo = Globals.IsVideoFile(strFilePath);
            int nAllowedSize = bFileIsVideo ? Globals.MaxVideoSizeAllowed : Globals.MaxImageSizeAllowed;
            FileInfo fileInfo = new FileInfo(strFilePath);

            // The limit is compared with the raw file length in bytes, not with the larger Base64
            // text that is actually sent.
            if (fileInfo.Length > nAllowedSize)
            {
                string strMediaType = (bFileIsVideo ? "Video" : "Image");
                ErrorLog.LogError("Import media from file '" + strFilePath + "' failed. Reason: "+ strMediaType + " file is too big.");
                return ActionResult.Failed;
            }
            // The text sent as actionIfExists comes from the enum's GetAttributeDescription
            // extension.
            string strActionIfExists = eActionIfExists.GetAttributeDescription();

            try
            {
                // The whole file is read and Base64-encoded in memory. Base64 text is ASCII, so
                // its UTF-8 byte count equals its character count, about 4/3 of the file: a
                // 3,000,000-byte file becomes 4,000,000 bytes.
                string strFileContents = Convert.ToBase64String(File.ReadAllBytes(strFilePath));
                byte[] bytesMsg = Encoding.UTF8.GetBytes(strFileContents);

                int nParts = 1;
                // Part count is a ceiling division. With a part size of 1,000,000, 2,500,000
                // encoded bytes give 2, then 3 after the remainder check, so the parts are
                // 1,000,000, 1,000,000 and 500,000; exactly 2,000,000 bytes gives 2 parts. With
                // ActionUseParts false there is always one part.
                if (bytesMsg.Length > Globals.ActionPartSize && Globals.ActionUseParts)
                {
                    // Divide into multiple operations when the encoded data exceeds the part size
                    nParts = (bytesMsg.Length) / Globals.ActionPartSize;
                    if (bytesMsg.Length > nParts * Globals.ActionPartSize)
                    {
                        nParts++; // Add 1 part to handle the remainder case
                    }
                }

                string strWebMethod = "ImportMedia";
                string xmlMsgStart = getSOAPRequestStart(strWebMethod) +
                    string.Format("<binId>{0}</binId><actionIfExists>{1}</actionIfExists>", objBin.ID, strActionIfExists);
                if (!string.IsNullOrEmpty(Globals.FlowApiKey))
                {
                    xmlMsgStart += "<apiKey>" + Globals.FlowApiKey + "</apiKey>";
                }
                // A format string: the filename goes into {0}, and the opened fileData element
                // takes the raw Base64 slice, which is closed by xmlMsgEnd.
                string xmlMsgContent = "<filename>{0}</filename><fileData>";
                string xmlMsgEnd = "</fileData>" + getSOAPRequestEnd(strWebMethod);
                byte[] bytesMsgStart = Encoding.UTF8.GetBytes(xmlMsgStart);
                byte[] bytesMsgEnd = Encoding.UTF8.GetBytes(xmlMsgEnd);
                // Only the file's name, without its directory, is sent, with '&' escaped by
                // encodeFileSafeString.
                string strSafeFilename = encodeFileSafeString(fileInfo.Name);

                for (int i = 1; i <= nParts; i++)
                {
                    HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, strWebMethod);
                    string filePartsInfo = strSafeFilename;
                    int nOffset = 0;
                    int nLen = 0;
                    if (nParts == 1)
                    {
                        nLen = bytesMsg.Length;
                    }
                    else
                    {
                        // Multi-part names carry a "|part_total|" prefix, so part 2 of 3 for
                        // "clip.mp4" is sent as "|2_3|clip.mp4". In the 2,500,000-byte example,
                        // part 3 starts at offset 2,000,000 and its length is 2,500,000 -
                        // 2,000,000 = 500,000.
                        filePartsInfo = String.Format("|{0}_{1}|", i, nParts) + filePartsInfo;
                        nOffset = (i - 1) * Globals.ActionPartSize;
                        nLen = (i < nParts) ? Globals.ActionPartSize : bytesMsg.Length - ((nParts - 1) * Globals.ActionPartSize);
                    }
                    string msgContent = string.Format(xmlMsgContent, filePartsInfo);
                    byte[] bytesMsgContent = Encoding.UTF8.GetBytes(msgContent);
                    // The four pieces written below must add up to exactly this length: envelope
                    // start, filename section, Base64 slice and closing tags.
                    webRequest.ContentLength = bytesMsgStart.Length + bytesMsgContent.Length + nLen + bytesMsgEnd.Length;

                    using (Stream requestStream = webRequest.GetRequestStream())
                    {
                        requestStream.Write(bytesMsgStart, 0, bytesMsgStart.Length);
                        requestStream.Write(bytesMsgContent, 0, bytesMsgContent.Length);
                        requestStream.Write(bytesMsg, nOffset, nLen);
                        requestStream.Write(bytesMsgEnd, 0, bytesMsgEnd.Length);
                    }
                    // Each part's reply is read before the next part is sent. An empty reply, or
                    // one without a Status, moves on to the next part as if it had succeeded.
                    string strResult = this.getWebResponse(webRequest, strWebMethod);
                    if (!String.IsNullOrEmpty(strResult))
                    {
                        XDocument xDoc = XDocument.Parse(strResult);
                        XElement statusElm = xDoc.Descendants("Status").FirstOrDefault();
                        if (statusElm != null)
                        {
                            string statusMsg = statusElm.Value.ToLower();
                            if (statusMsg.StartsWith("success"))
                            {
                                // Status is lowercased first, so "SUCCESS - skipped" and "Success
                                // skipped" both return Skipped at once, even in the middle of a
                                // multi-part upload.
                                if (statusMsg.EndsWith("skipped"))
                                {
                                    return ActionResult.Skipped;
                                }
                                else
                                {
                                    // In a multi-part upload, a successful part goes on to the
                                    // next one; only after the last part does the loop end and
                                    // reach the Success return below.
                                    if (nParts != 1)
                                    {
                                        continue;
                                    }
                                    return ActionResult.Success;
                                }
                            }
                            else
                            {
                                // An empty status, or exactly "failed" in any case, is logged as
                                // "<Unknown>". Otherwise the reason is the text after the first "-
                                // ": "FAILED - Bin not found" logs "Bin not found". When there is
                                // no "- ", or it is at index 0, the whole unwrapped reply is
                                // logged.
                                if (string.IsNullOrEmpty(statusMsg) || statusMsg.Equals("failed"))
                                {
                                    strResult = "<Unknown>";
                                }
                                else
                                {
                                    int nPos = statusElm.Value.IndexOf("- ");
                                    if (nPos > 0)
                                    {
                                        strResult = statusElm.Value.Substring(nPos + 2).Trim();
                                    }
                                }
                                ErrorLog.LogError("Import media from file '" + strFilePath + "' failed. Reason: " + strResult);
                                return ActionResult.Failed;
                            }
                        }
                    }
                }
                // Reached after every part got a success, an empty reply or no Status element.
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                ErrorLog.LogError("Import media for file '" + strFilePath + "' into Bin '" + objBin.Name + "' failed. Reason: " + ex.Message);
                // Only this HResult gives CriticalFail; any other exception falls through to
                // Failed.
                if (ex.HResult == Globals.HRESULT_CRITICAL_FAIL)
                {
                    return ActionResult.CriticalFail;
                }
            }
            return ActionResult.Failed;
        }
        #endregion

        #region DeleteMedia
        /// <summary>
        /// Sends the bin ID and the file's name, not its directory, and reads the reply status the
        /// same way as ImportMedia. An empty reply, or one without a Status, counts as Success.
        /// Exceptions are logged and give CriticalFail or Failed depending on HResult.
        /// </summary>
        public ActionResult DeleteMedia(BinInfo objBin, string strFilePath)
        {
            try
            {
                string strWebMethod = "DeleteMedia";
                string xmlMsgStart = getSOAPRequestStart(strWebMethod) +
                    string.Format("<binId>{0}</binId>", objBin.ID);
                if (!string.IsNullOrEmpty(Globals.FlowApiKey))
                {
                    xmlMsgStart += "<apiKey>" + Globals.FlowApiKey + "</apiKey>";
                }
                string filename = Path.GetFileName(strFilePath);
                string strSafeFilename = encodeFileSafeString(filename);
                // The closing tags are added to the format string; since they contain no braces,
                // {0} is the only placeholder that string.Format fills.
                string xmlMsgContent = "<filename>{0}</filename>" + getSOAPRequestEnd(strWebMethod);
                byte[] bytesMsgStart = Encoding.UTF8.GetBytes(xmlMsgStart);
                string msgContent = string.Format(xmlMsgContent, strSafeFilename);
                byte[] bytesMsgContent = Encoding.UTF8.GetBytes(msgContent);

                HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, strWebMethod);
                webRequest.ContentLength = bytesMsgStart.Length + bytesMsgContent.Length;

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(bytesMsgStart, 0, bytesMsgStart.Length);
                    requestStream.Write(bytesMsgContent, 0, bytesMsgContent.Length);
                }
                string strResult = this.getWebResponse(webRequest, strWebMethod);
                if (!String.IsNullOrEmpty(strResult))
                {
                    XDocument xDoc = XDocument.Parse(strResult);
                    XElement statusElm = xDoc.Descendants("Status").FirstOrDefault();
                    if (statusElm != null)
                    {
                        string statusMsg = statusElm.Value.ToLower();
                        if (statusMsg.StartsWith("success"))
                        {
                            if (statusMsg.EndsWith("skipped"))
                            {
                                return ActionResult.Skipped;
                            }
                            return ActionResult.Success;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(statusMsg) || statusMsg.Equals("failed"))
                            {
                                strResult = "<Unknown>";
                            }                   
                            else
                            {
                                int nPos = statusElm.Value.IndexOf("- ");
                                if (nPos > 0)
                                {
                                    strResult = statusElm.Value.Substring(nPos + 2).Trim();
                                }
                            }
                            ErrorLog.LogError("Delete media file '" + strFilePath + "' in Bin '" + objBin.Name + "' failed. Reason: " + strResult);
                            return ActionResult.Failed;
                        }
                    }
                }
                return ActionResult.Success;
            }
            catch(Exception ex)
            {
                ErrorLog.LogError("Delete media file '" + strFilePath + "' in Bin '" + objBin.Name + "' failed. Reason: " + ex.Message);
                if (ex.HResult == Globals.HRESULT_CRITICAL_FAIL)
                {
                    return ActionResult.CriticalFail;
                }
            }
            return ActionResult.Failed;
        }
        #endregion

        #region Encoding Handling
        string encodeWebSafeString(string strValue)
        {
            // URI-escaping first and HTML-encoding second is the exact inverse of
            // decodeWebSafeString, which HTML-decodes first and URI-unescapes second; change both
            // together.
            string strResult = System.Web.HttpUtility.HtmlEncode(Uri.EscapeUriString(strValue));
            return strResult;
        }
        /// <summary>
        /// Example round trip: "A &amp; B" is sent as "A%20&amp;amp;%20B"; HtmlDecode gives
        /// "A%20&amp;%20B" and UnescapeDataString gives back "A &amp; B".
        /// </summary>
        string decodeWebSafeString(string strValue)
        {
            string strResult = Uri.UnescapeDataString(System.Web.HttpUtility.HtmlDecode(strValue));
            return strResult;
        }

        /// <summary>
        /// Only '&amp;' is replaced, so "Tom&amp;Jerry.mp4" becomes "Tom&amp;amp;Jerry.mp4"; null
        /// or empty input is returned unchanged.
        /// </summary>
        string encodeFileSafeString(string strValue)
        {
            if (!string.IsNullOrEmpty(strValue))
            {
                return strValue.Replace("&", "&amp;");
            }
            else
            {
                return strValue;
            }
        }
        /// <summary>
        /// Reverses encodeFileSafeString in a single pass; null or empty input is returned
        /// unchanged.
        /// </summary>
        string decodeFileSafeString(string strValue)
        {
            if (!string.IsNullOrEmpty(strValue))
            {
                return strValue.Replace("&amp;", "&");
            }
            else
            {
                return strValue;
            }
        }
        #endregion

        #region SOAP Stuff
        /// <summary>
        /// The SOAPAction value is the namespace string directly followed by the method name, with
        /// nothing in between. ContentLength is left for the caller, who must set it before calling
        /// GetRequestStream.
        /// </summary>
        HttpWebRequest getWebPostRequest(string url, string webMethod)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new System.Uri(url));
            webRequest.Headers.Add("SOAPAction", Globals.MediaServiceNS + webMethod);
            webRequest.Method = "POST";
            webRequest.ContentType = "text/xml; charset=utf-8";
            return webRequest;
        }

        /// <summary>
        /// Opens the envelope, the body and the method element in the service namespace. With
        /// bHasParams false the method element is self-closed, so the caller must pass null to
        /// getSOAPRequestEnd to avoid a stray closing tag; with true, parameter elements are
        /// appended right after the opening tag.
        /// </summary>
        string getSOAPRequestStart(string strMethod, bool bHasParams=true)
        {
            return
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n" +
                "<soap:Body>" +
                "<" + strMethod + " xmlns=\"" + Globals.MediaServiceNS + "\"" +
                (bHasParams ? ">" : "/>");
        }
        /// <summary>
        /// With a method name this closes the method element first; with null or empty it closes
        /// only the Body and the Envelope.
        /// </summary>
        string getSOAPRequestEnd(string strMethod=null)
        {
            return
                (!string.IsNullOrEmpty(strMethod) ? "</" + strMethod + ">" : "") +
                "</soap:Body>" +
                "</soap:Envelope>";
        }
        /// <summary>
        /// Reads the whole body, then looks for the first "&lt;method&gt;Response" element in the
        /// service namespace and returns its Value, which joins all text beneath it. Callers that
        /// parse the result as XML therefore need the inner document sent as escaped text. If the
        /// body is not XML or has no such element, the raw body is returned. HTTP error statuses
        /// make GetResponse throw, and that exception goes to the caller.
        /// </summary>
        string getWebResponse(HttpWebRequest webRequest, string strWebMethod)
        {
            string strResult = "";
            using (var webResp = webRequest.GetResponse())
            {
                using (StreamReader sr = new StreamReader(webResp.GetResponseStream()))
                {
                    strResult = sr.ReadToEnd();
                }
            }
            if (strResult != null)
            {
                try
                {
                    XDocument xDoc = XDocument.Parse(strResult);
                    XNamespace soapNS = Globals.MediaServiceNS;
                    XElement outerResultElm = xDoc.Descendants(soapNS + strWebMethod + "Response").FirstOrDefault();
                    if (outerResultElm != null)
                    {
                        strResult = outerResultElm.Value;
                    }
                }
                catch
                {
                }
            }
            return strResult;
        }

        /// <summary>
        /// Posts GetStatusMessage with the numeric status and no API key, and returns the unwrapped
        /// reply text. There is no try block, so network errors reach the caller.
        /// </summary>
        string getStatusMessage(int nStatus)
        {
            string strResult = "";
            string webMethod = "GetStatusMessage";
            string xmlMessage = getSOAPRequestStart(webMethod) +
                string.Format("<status>{0}</status>", nStatus) +
                getSOAPRequestEnd(webMethod);

            byte[] bytesMsg = Encoding.UTF8.GetBytes(xmlMessage);

            HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, webMethod);
            webRequest.ContentLength = bytesMsg.Length;

            using (Stream requestStream = webRequest.GetRequestStream())
            {
                requestStream.Write(bytesMsg, 0, bytesMsg.Length);
            }
            strResult = this.getWebResponse(webRequest, webMethod);
            return strResult;
        }
        /// <summary>
        /// Asks GetMediaLength for the media's length and writes it to nMediaLength. It returns the
        /// chunk count as a ceiling division: a length of 2,500,000 with chunks of 1,000,000 gives
        /// 3. An empty or unparseable reply, or a length of 0, returns -1; a negative length is
        /// returned as it is. A failed TryParse also sets nMediaLength to 0. A positive length with
        /// nChunkSize 0 throws DivideByZeroException, and network errors reach the caller.
        /// </summary>
        int getExportVideoChunksNeeded(MediaInfo objMedia, int nChunkSize, ref int nMediaLength)
        {
            string strWebMethod = "GetMediaLength";
            string xmlMsgStart = getSOAPRequestStart(strWebMethod) + String.Format("<mediaId>{0}</mediaId>", objMedia.ID);
            if (!string.IsNullOrEmpty(Globals.FlowApiKey))
            {
                xmlMsgStart += "<apiKey>" + Globals.FlowApiKey + "</apiKey>";
            }
            string xmlMsgEnd = getSOAPRequestEnd(strWebMethod);
            byte[] bytesMsgStart = Encoding.UTF8.GetBytes(xmlMsgStart);
            byte[] bytesMsgEnd = Encoding.UTF8.GetBytes(xmlMsgEnd);

            HttpWebRequest webRequest = getWebPostRequest(Globals.MediaServiceURL, strWebMethod);
            webRequest.ContentLength = bytesMsgStart.Length + bytesMsgEnd.Length;

            using (Stream requestStream = webRequest.GetRequestStream())
            {
                requestStream.Write(bytesMsgStart, 0, bytesMsgStart.Length);
                requestStream.Write(bytesMsgEnd, 0, bytesMsgEnd.Length);
            }

            int nChunksNeeded = -1;
            string strResult = getWebResponse(webRequest, strWebMethod);
            if (!String.IsNullOrEmpty(strResult))
            {
                Int32.TryParse(strResult, out nMediaLength);
                if (nMediaLength > 0)
                {
                    nChunksNeeded = nMediaLength / nChunkSize;
                    if (nMediaLength > (nChunksNeeded * nChunkSize))
                    {
                        nChunksNeeded++;
                    }
                }
                else if (nMediaLength < 0)
                {
                    nChunksNeeded = nMediaLength;
                }
            }
            else
            {
                ErrorLog.LogError(String.Format("GetExportVideoChunksNeeded for '{0}'", objMedia.Filename) + " failed. Reason: Empty data in service response.");
            }
            return nChunksNeeded;
        }
        /// <summary>
        /// Builds the temporary path for one chunk as the media Name plus "_chunk-total", so chunk
        /// 2 of 3 for "clip" is "clip_2-3" inside strTempPath; no extension is added.
        /// </summary>
        string getExportPartFile(MediaInfo objMedia, string strTempPath, int nChunkNum, int nChunksNeeded)
        {
            string strFileName = objMedia.Name + String.Format("_{0}-{1}", nChunkNum, nChunksNeeded);
            return Path.Combine(strTempPath, strFileName);
        }
        #endregion
    }
}
