/*
 * Holds the application's shared settings and helpers as static members, loaded from and saved to
 * settings.ini under the common app path. ReadPreferences first writes the current defaults when
 * the file is absent. It then reads the global options and, for each instance numbered from 1, a
 * tab name, watch folder, hub name, bin ID and semicolon-separated extension filter into parallel
 * lists indexed from 0. WritePreferences writes the same keys back, passing the password and API
 * key through protectSecret. The remaining members are path, list-string and file-type helpers
 * plus one command engine shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MineRia;
using System.Windows.Forms;

namespace MediaFolderWatcher
{
	public class Globals
	{
        public static bool VerboseLog = true;
        public static bool DebugLog = true;
        /// <summary>
        /// The path is built once, when the type is first used, and the read, write and existence
        /// checks all use it.
        /// </summary>
        private static string SettingsINI = Utilities.BaseCommonAppPath() + "\\settings.ini";
        public static List<string> LstWatchFolders = new List<string>();
        public static string FlowURL = "localhost/Chameleon";
        public static string FlowUser = "";
        public static string FlowPassword = "";
        public static string FlowApiKey = "";
        public static bool DeleteFileAfterEventProcessed = false;
        public static bool IgnoreFileEventDelete = false;
        public static bool IgnoreFileEventRename = false;
        public static bool StartWatchOnAppLaunch = true;
        public static int NumInstances = 1;
        public static List<string> LstTabNames = new List<string>();
        public static List<string> LstHubSelectedName = new List<string>();
        public static List<HubInfo> LstHubSelected = new List<HubInfo>();
        public static List<List<string>> LstAllowedFileExts = new List<List<string>>();
        public static List<BinInfo> LstBinsSelected = new List<BinInfo>();
        public static List<int> LstBinIDsSelected = new List<int>();
        public static bool AllowGeneralBin = true;
        /// <summary>
        /// Sizes are int bytes: 250 * MEGABYTE = 262,144,000. int.MaxValue (2,147,483,647) caps
        /// any size here just under 2 GB.
        /// </summary>
        public static int DefMaxVideoSizeAllowed = 250 * MEGABYTE; // 250 MB
        public static int MaxVideoSizeAllowed = DefMaxVideoSizeAllowed;
        public static int DefMaxImageSizeAllowed = 16 * MEGABYTE; // 16 MB
        public static int MaxImageSizeAllowed = DefMaxImageSizeAllowed;
        public static bool ActionUseParts = true;
        public static int ActionPartSize = 30 * MEGABYTE;
        public static int VideoExportThreshold = 500 * MEGABYTE;
        public const int HRESULT_CRITICAL_FAIL = unchecked((int)0x80131509);
        public const int MEGABYTE = 1024 * 1024;
        public static FlowUserInfo UserInfo = null;
        public static List<HubInfo> LstHubs = new List<HubInfo>();
        public static string AllowedImageExts = ".bmp,.jpeg,.jpg,.png";
        public static string AllowedVideoExts = ".avi,.mov,.mpg,.vob,.mp2,.mp4,.mpeg,.m2v,.xvf,.webm";
        public static List<string> AllowedExtList = new List<string>();
        public static string BaseMediaServiceURL = "FlowCode/MediaServiceDAO.asmx";
        public static string MediaServiceURL = "FlowCode/MediaServiceDAO.asmx";
        public static string MediaServiceNS = "https://mediavendor.example/Flow/MediaService/";
        public static DbInstMgr DbInstMgr = null;
        public static FormMain formMain = null;
        /// <summary>
        /// volatile makes a write from one thread visible to reads on other threads without a lock.
        /// </summary>
        public static volatile bool IsClosing = false;

        /// <summary>
        /// A single engine instance; every caller that reaches it through Globals shares one
        /// command queue.
        /// </summary>
        public static XPrCmdEngine FileSysCmdEng = new XPrCmdEngine();

        public static bool SettingsFileExists()
        {
            return File.Exists(SettingsINI);
        }

        public static void ReadPreferences()
        {
            string strIniPath = SettingsINI;
            if (!File.Exists(strIniPath))
            {
                // Creating the file from the current field values means the reads below find the
                // global keys already present.
                WritePreferences();
            }
            IniFile iniFile = new IniFile(strIniPath);
            VerboseLog = iniFile.ReadValueSaveIfMissing("Logs", "Verbose", VerboseLog);
            DebugLog = iniFile.ReadValueSaveIfMissing("Logs", "Debug", DebugLog);
            FlowURL = iniFile.ReadValue("Flow", "URL", FlowURL);
            FlowUser = iniFile.ReadValue("Flow", "Userid", FlowUser);
            FlowPassword = unprotectSecret(iniFile.ReadValue("Flow", "Password", FlowPassword));
            FlowApiKey = unprotectSecret(iniFile.ReadValue("Flow", "API Key", FlowApiKey));
            DeleteFileAfterEventProcessed = iniFile.ReadValueSaveIfMissing("File Actions", "Delete File After Event Processed", DeleteFileAfterEventProcessed);
            IgnoreFileEventDelete = iniFile.ReadValueSaveIfMissing("File Actions", "Ignore File Event Delete", IgnoreFileEventDelete);
            IgnoreFileEventRename = iniFile.ReadValueSaveIfMissing("File Actions", "Ignore File Event Rename", IgnoreFileEventRename);
            NumInstances = iniFile.ReadValueSaveIfMissing("Setup", "Number of Instances", NumInstances);
            StartWatchOnAppLaunch = iniFile.ReadValueSaveIfMissing("Setup", "Start Watching All Instances on App Launch", StartWatchOnAppLaunch);
            // Grows each per-instance list up to NumInstances with blank, null or 0 entries so the
            // indexed assignments below cannot go out of range. For example, NumInstances 3 with
            // lists of length 1 appends two entries to each. The lists are never shortened when
            // NumInstances drops.
            for (int id = 1; id <= NumInstances; id++)
            {
                if (LstTabNames.Count < id)
                {
                    LstTabNames.Add("");
                }
                if (LstWatchFolders.Count < id)
                {
                    LstWatchFolders.Add("");
                }
                if (LstHubSelectedName.Count < id)
                {
                    LstHubSelectedName.Add("");
                }
                if (LstHubSelected.Count < id)
                {
                    LstHubSelected.Add(null);
                }
                if (LstBinsSelected.Count < id)
                {
                    LstBinsSelected.Add(null);
                }
                if (LstBinIDsSelected.Count < id)
                {
                    LstBinIDsSelected.Add(0);
                }
                if (LstAllowedFileExts.Count < id)
                {
                    LstAllowedFileExts.Add(null);
                }
            }
            // Keys are numbered from 1 while list indexes start at 0: index 0 reads "Tab Name #1",
            // whose default is "Instance #1". LstHubSelected and LstBinsSelected are only padded
            // here, not read from the file.
            for (int ii = 0; ii < NumInstances; ii++)
            {
                LstTabNames[ii] = iniFile.ReadValueSaveIfMissing("Tabs", String.Format("Tab Name #{0}", ii + 1), String.Format("Instance #{0}", ii + 1));
                LstWatchFolders[ii] = iniFile.ReadValueSaveIfMissing("Folders", String.Format("Watch Folder #{0}", ii + 1), "");
                LstHubSelectedName[ii] = iniFile.ReadValueSaveIfMissing("Hubs", String.Format("Hub Name #{0}", ii + 1), "");
                LstBinIDsSelected[ii] = iniFile.ReadValueSaveIfMissing("Bins", String.Format("Bin ID #{0}", ii + 1), 0);
                string strFilterList = iniFile.ReadValueSaveIfMissing("Files", String.Format("Filter List #{0}", ii + 1), "");
                // Trimmed, non-empty pieces become the list, so "; .mp4 ;;.mov" yields [.mp4,
                // .mov].
                LstAllowedFileExts[ii] = GetListFromString(strFilterList);
            }
        }

        public static void WritePreferences()
        {
            IniFile iniFile = new IniFile(SettingsINI);
            iniFile.WriteValue("Logs", "Verbose", VerboseLog);
            iniFile.WriteValue("Logs", "Debug", DebugLog);
            iniFile.WriteValue("Flow", "URL", FlowURL);
            iniFile.WriteValue("Flow", "Userid", FlowUser);
            iniFile.WriteValue("Flow", "Password", protectSecret(FlowPassword));
            iniFile.WriteValue("Flow", "API Key", protectSecret(FlowApiKey));
            iniFile.WriteValue("File Actions", "Delete File After Event Processed", DeleteFileAfterEventProcessed);
            iniFile.WriteValue("File Actions", "Ignore File Event Delete", IgnoreFileEventDelete);
            iniFile.WriteValue("File Actions", "Ignore File Event Rename", IgnoreFileEventRename);
            iniFile.WriteValue("Setup", "Number of Instances", NumInstances);
            iniFile.WriteValue("Setup", "Start Watching All Instances on App Launch", StartWatchOnAppLaunch);
            // Each list entry is written only when the list is long enough to hold index ii. This
            // keeps a list shorter than NumInstances from throwing.
            for (int ii = 0; ii < NumInstances; ii++)
            {
                if (LstTabNames.Count > ii)
                {
                    iniFile.WriteValue("Tabs", String.Format("Tab Name #{0}", ii + 1), LstTabNames[ii]);
                }
                if (LstWatchFolders.Count > ii)
                {
                    iniFile.WriteValue("Folders", String.Format("Watch Folder #{0}", ii + 1), LstWatchFolders[ii]);
                }
                if (LstHubSelectedName.Count > ii)
                {
                    iniFile.WriteValue("Hubs", String.Format("Hub Name #{0}", ii + 1), LstHubSelectedName[ii]);
                }
                if (LstBinIDsSelected.Count > ii)
                {
                    iniFile.WriteValue("Bins", String.Format("Bin ID #{0}", ii + 1), LstBinIDsSelected[ii]);
                }
                if (LstAllowedFileExts.Count > ii)
                {
                    // The list is joined with ';', the form that GetListFromString reads back in
                    // ReadPreferences.
                    iniFile.WriteValue("Files", String.Format("Filter List #{0}", ii + 1), GetStringFromList(LstAllowedFileExts[ii]));
                }
            }
        }

        /// <summary>
        /// The password and API key are kept in settings.ini encrypted for the current user
        /// (Base64 of DPAPI data), as the file is shared by every user of the machine.
        /// </summary>
        private static string protectSecret(string strValue)
        {
            // DPAPI with CurrentUser scope ties the bytes to this Windows user, and Base64 keeps
            // them printable in the INI file.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(strValue), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// A value that does not decrypt for this user, such as one typed into the file, is read
        /// as it is.
        /// </summary>
        private static string unprotectSecret(string strValue)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(strValue), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                // Any failure, whether a bad Base64 string or a failed decryption, returns the
                // input unchanged.
                return strValue;
            }
        }

        public static string AppendPathSepChar(string strFolder)
        {
            // A null or empty folder is returned as given.
            if (String.IsNullOrEmpty(strFolder))
            {
                return strFolder;
            }
            char chLastChar = strFolder[strFolder.Length - 1];
            // Either separator counts, so "C:\a" becomes "C:\a\" while "C:/a/" is returned
            // unchanged.
            if (chLastChar != '\\' && chLastChar != '/')
            {
                strFolder += "\\";
            }
            return strFolder;
        }

        public static string TrimPathSepChar(string strFolder)
        {
            if (String.IsNullOrEmpty(strFolder))
            {
                return strFolder;
            }
            char[] pathSepChars = { '\\', '/' };
            char chLastChar = strFolder[strFolder.Length - 1];
            if (pathSepChars.Contains(chLastChar))
            {
                // TrimEnd removes every trailing separator, so "C:\a\\" becomes "C:\a" and "C:\"
                // becomes "C:".
                strFolder = strFolder.TrimEnd(pathSepChars);
            }
            return strFolder;
        }

        public static void DeleteFolder(string strFolder)
        {
            if (!Directory.Exists(strFolder))
            {
                return;
            }
            // Files are deleted one by one, across all subfolders, before the folder is removed.
            // An exception from File.Delete is not caught and leaves the method.
            string[] lstFiles = Directory.GetFiles(strFolder, "*", SearchOption.AllDirectories);
            if (lstFiles.Length > 0)
            {
                foreach (string strSrcFile in lstFiles)
                {
                    File.Delete(strSrcFile);
                }
            }
            int iRetryRemove = 0;
            bool bRemovedFolder = false;
            // Tries Directory.Delete up to 10 times with 200 ms pauses, about 2 seconds at most.
            // If every try fails, the method returns without reporting it.
            while (!bRemovedFolder && iRetryRemove < 10)
            {
                try
                {
                    Directory.Delete(strFolder, true);
                    bRemovedFolder = true;
                }
                catch
                {
                    System.Threading.Thread.Sleep(200);
                    iRetryRemove++;
                }
            }
        }

        public static void CreateFolder(string strFolder, bool bIgnoreLast)
        {
            // The path is split only on backslashes, so a forward slash stays inside a segment.
            string[] arrayStrFolders = strFolder.Split('\\');
            int ittrCount = arrayStrFolders.Length;
            if (bIgnoreLast)
            {
                // Dropping the last segment lets a file path create its parent folders. For
                // "C:\a\b\f.txt" with bIgnoreLast, it ensures C:, C:\a and C:\a\b exist.
                ittrCount--;
            }
            string strCreateDir = arrayStrFolders[0];
            if (!Directory.Exists(strCreateDir))
            {
                Directory.CreateDirectory(strCreateDir);
            }
            for (int ii = 1; ii < ittrCount; ii++)
            {
                strCreateDir += "\\" + arrayStrFolders[ii];
                if (!Directory.Exists(strCreateDir))
                {
                    Directory.CreateDirectory(strCreateDir);
                }
            }
        }

        public static string ReplaceFolderInPath(string strSrcPath, string strSrcFolder, string strTgtFolder)
        {
            string strTgtPath = strSrcPath;
            // The prefix check is case-sensitive. For example, "C:\w\x.mp4" with "C:\w" and "D:\o"
            // gives "D:\o\x.mp4", and a non-matching path is returned unchanged.
            if (!String.IsNullOrEmpty(strSrcPath) && strSrcPath.StartsWith(strSrcFolder))
            {
                strTgtPath = strTgtFolder + strSrcPath.Substring(strSrcFolder.Length);
            }
            return strTgtPath;
        }

        public static string GetFlowUrl(string strFlowURL = "")
        {
            // An empty argument falls back to the configured FlowURL, and the result always ends
            // in "/".
            if (String.IsNullOrEmpty(strFlowURL))
            {
                strFlowURL = FlowURL;
            }
            if (!strFlowURL.EndsWith("/"))
            {
                strFlowURL += "/";
            }
            return strFlowURL;
        }

        public static string GetStringFromList(List<string> lstStrings)
        {
            string strList = "";
            if (lstStrings.Count > 0)
            {
                foreach (string strValue in lstStrings)
                {
                    // A separator is added only after non-empty text, so an empty first entry
                    // leaves no leading ';': ["", "a"] gives "a".
                    if (strList.Length > 0)
                    {
                        strList += ";";
                    }
                    strList += strValue;
                }
            }
            return strList;
        }

        public static List<string> GetListFromString(string strListStr)
        {
            List<string> lstStrings = new List<string>();
            if (!String.IsNullOrEmpty(strListStr))
            {
                string[] arrayStrings = strListStr.Split(';');
                foreach (string strValue in arrayStrings)
                {
                    string strSubValue = strValue.Trim();
                    if (!String.IsNullOrEmpty(strSubValue))
                    {
                        lstStrings.Add(strSubValue);
                    }
                }
            }
            return lstStrings;
        }

        public static bool IsVideoFile(string strFile)
        {
            string strExt = Path.GetExtension(strFile).ToLower();
            // The extension is lowercased with its dot and matched against the comma list, so
            // "clip.MP4" matches ".mp4". A file without an extension gives "" and returns false.
            return strExt.Length > 0 && AllowedVideoExts.Split(',').Contains(strExt);
        }
    }
}
