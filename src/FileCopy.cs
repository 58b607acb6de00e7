using System.IO;

namespace MediaFolderWatcher
{
    /// <summary>
    /// Pairs a source file with the path it is to be copied to.
    /// </summary>
    public class FileCopy
    {
        public FileInfo SrcFile;
        public string   DstFile = string.Empty;

        #region Methods
        /// <summary>
        /// Stores the original file and a destination file path respectively.
        /// </summary>
        /// <param name="fileSrc">Source file</param>
        /// <param name="strTgtPath">Destination file path</param>
        public FileCopy(FileInfo fileSrc, string strTgtPath)
        {
            SrcFile = fileSrc;
            DstFile = strTgtPath;
        } // FileCopy

        /// <summary>
        /// Creates the taget folder and copies a file.
        /// </summary>
        public void CopyTo()
        {
            // The folder is created first because FileInfo.CopyTo fails when the destination
            // directory does not exist. The copy then overwrites any file already at DstFile.
            Globals.CreateFolder(DstFile, true);
            SrcFile.CopyTo(DstFile, true);
        } // CopyTo
        #endregion // Methods
    } // Class FileCopy
} // Namespace MediaFolderWatcher
