// A stand-in for the maker's MineRia library (replaces Utilities), written for running this
// program on this machine. The support addresses are placeholders under example.com.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace MineRia
{
    public static class Utilities
    {
        private const string SUPPORT_URL = "https://support.example.com/";
        private const string CONTACT_URL = "mailto:support@example.com";

        /// <summary>
        /// The machine-wide application data folder of the running product, created when missing.
        /// </summary>
        public static string BaseCommonAppPath()
        {
            string strBase = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strPath = Path.Combine(strBase, Application.ProductName);
            try
            {
                Directory.CreateDirectory(strPath);
            }
            catch (Exception)
            {
                // The caller finds out when it uses the folder; the path itself is still right.
            }
            return strPath;
        }

        /// <summary>
        /// Opens a URL or file with the desktop (xdg-open on Linux); waits for it to end when bWait is true.
        /// </summary>
        public static void StartProcess(string strTarget, bool bWait)
        {
            if (string.IsNullOrEmpty(strTarget))
            {
                ErrorLog.LogError("StartProcess failed. Reason: Nothing to start.");
                return;
            }
            try
            {
                // Mono cannot shell-execute a URL or document on Linux: hand it to the freedesktop opener there.
                ProcessStartInfo objInfo = Environment.OSVersion.Platform == PlatformID.Unix
                    ? new ProcessStartInfo("xdg-open", "\"" + strTarget + "\"") { UseShellExecute = false }
                    : new ProcessStartInfo(strTarget) { UseShellExecute = true };
                using (Process objProcess = Process.Start(objInfo))
                {
                    if (bWait && objProcess != null)
                    {
                        objProcess.WaitForExit();
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("StartProcess '" + strTarget + "' failed. Reason: " + exc.Message);
            }
        }

        public static void StartProcessSupport()
        {
            StartProcess(SUPPORT_URL, false);
        }

        public static void StartProcessContactUs()
        {
            StartProcess(CONTACT_URL + "?subject=" + Uri.EscapeDataString(Application.ProductName), false);
        }
    }
}
