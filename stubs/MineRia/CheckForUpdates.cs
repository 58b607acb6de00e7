// A stand-in for the maker's MineRia library (replaces CheckForUpdates), written for running this
// program on this machine. The maker's update service cannot be had, so the versions on offer are
// read from updates.ini in Utilities.BaseCommonAppPath(): one [<product>] section with the keys
// Version, InstallerURL and ReleaseNotesURL.
using System;
using System.IO;

namespace MineRia
{
    public static class CheckForUpdates
    {
        /// <summary>
        /// True only when the product is listed and its Version is not newer than strVersion.
        /// </summary>
        public static bool IsUpToDate(string strProduct, string strVersion)
        {
            string strAvailable = GetCurrentVersion(strProduct);
            Version objAvailable;
            Version objRunning;
            if (!Version.TryParse(strAvailable, out objAvailable) || !Version.TryParse(strVersion, out objRunning))
            {
                return false;
            }
            return objAvailable <= objRunning;
        }

        public static string GetCurrentVersion(string strProduct)
        {
            return ReadEntry(strProduct, "Version");
        }

        public static string GetInstallerURL(string strProduct)
        {
            return ReadEntry(strProduct, "InstallerURL");
        }

        public static string GetReleaseNotesURL(string strProduct)
        {
            return ReadEntry(strProduct, "ReleaseNotesURL");
        }

        private static string ReadEntry(string strProduct, string strKey)
        {
            string strPath = Path.Combine(Utilities.BaseCommonAppPath(), "updates.ini");
            if (string.IsNullOrEmpty(strProduct) || !File.Exists(strPath))
            {
                return string.Empty;
            }
            return new IniFile(strPath).ReadValue(strProduct, strKey, string.Empty);
        }
    }
}
