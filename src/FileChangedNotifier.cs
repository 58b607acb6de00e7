using System;
using System.IO;

namespace MediaFolderWatcher
{
    /// <summary>
    /// Used to notify parent thread of file changes.
    /// </summary>
    public class FileChangedNotifier
    {
        public string    File = string.Empty;
        public DateTime  ChangedStamp = DateTime.MinValue;

        public string    OldFile = string.Empty;
        public DateTime  LastWriteTime = DateTime.MinValue;

        public XPrCmdType CmdType;
        public int        InstNum;
        public BinInfo    Bin;
        public HubInfo    Hub;

        #region Methods
        /// <summary>
        /// Creates a notifier for the given file, stamped with the current time.
        /// </summary>
        /// <param name="strFile">Changed file</param>
        public FileChangedNotifier(string strFile)
        {
            File        = strFile;
            // The stamp is local time, taken when the notifier is built, not when the file
            // changed.
            ChangedStamp = DateTime.Now;
        } // FileChangedNotifier

        public FileChangedNotifier(string strFile, XPrCmdType eCmdType)
        {
            File         = strFile;
            ChangedStamp = DateTime.Now;
            CmdType      = eCmdType;
        } // FileChangedNotifier

        /// <summary>
        /// Only File is copied. ChangedStamp restarts at now, and CmdType, InstNum, Bin, Hub and
        /// OldFile keep their defaults. A null source leaves File empty and ChangedStamp at
        /// DateTime.MinValue.
        /// </summary>
        public FileChangedNotifier(FileChangedNotifier objNotifier)
        {
            if (objNotifier != null)
            {
                File         = objNotifier.File;
                ChangedStamp = DateTime.Now;
            }
        } // FileChangedNotifier
        #endregion // Methods
    } // Class FileChangedNotifier
} // Namespace MediaFolderWatcher
