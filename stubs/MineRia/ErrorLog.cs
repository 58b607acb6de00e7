// A stand-in for the maker's MineRia library (replaces ErrorLog and ErrorLogType), written for
// running this program on this machine. Lines go to <BaseCommonAppPath>/Logs/<ProductName>.log.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace MineRia
{
    public enum ErrorLogType
    {
        Info,
        Warning,
        Error,
        Debug
    }

    public static class ErrorLog
    {
        private static readonly object s_objLock = new object();
        private static bool s_bDebugEnabled = false;

        public static bool LogFileUsePID { get; set; } = false;

        public static bool LogTimeShowMilliseconds { get; set; } = false;

        /// <summary>
        /// The full path of the log file that lines are written to now.
        /// </summary>
        public static string CurrentLogFile
        {
            get
            {
                string strName = Application.ProductName;
                if (LogFileUsePID)
                {
                    strName += "_" + Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
                }
                string strFolder = Path.Combine(Utilities.BaseCommonAppPath(), "Logs");
                return Path.Combine(strFolder, strName + ".log");
            }
        }

        public static void EnableLogType(ErrorLogType eType)
        {
            // Info, Warning and Error are always written; only Debug has to be switched on.
            if (eType == ErrorLogType.Debug)
            {
                s_bDebugEnabled = true;
            }
        }

        public static void Log(string strMessage)
        {
            WriteLine(ErrorLogType.Info, strMessage);
        }

        public static void LogError(string strMessage)
        {
            WriteLine(ErrorLogType.Error, strMessage);
        }

        public static void LogWarning(string strMessage)
        {
            WriteLine(ErrorLogType.Warning, strMessage);
        }

        public static void LogDebug(string strMessage)
        {
            if (s_bDebugEnabled)
            {
                WriteLine(ErrorLogType.Debug, strMessage);
            }
        }

        public static void ShowCurrentLog()
        {
            // StartProcess logs a failure (which also creates a missing log file) and never throws.
            Utilities.StartProcess(CurrentLogFile, false);
        }

        public static void ClearCurrentLog()
        {
            lock (s_objLock)
            {
                try
                {
                    string strPath = CurrentLogFile;
                    if (File.Exists(strPath))
                    {
                        File.WriteAllText(strPath, string.Empty);
                    }
                }
                catch (Exception)
                {
                    // Logging never throws to the caller.
                }
            }
        }

        private static void WriteLine(ErrorLogType eType, string strMessage)
        {
            string strFormat = LogTimeShowMilliseconds ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss";
            string strTime = DateTime.Now.ToString(strFormat, CultureInfo.InvariantCulture);
            string strLine = strTime + " [" + eType.ToString() + "] " + (strMessage ?? string.Empty) + Environment.NewLine;
            lock (s_objLock)
            {
                try
                {
                    string strPath = CurrentLogFile;
                    Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                    File.AppendAllText(strPath, strLine);
                }
                catch (Exception)
                {
                    // Logging never throws to the caller.
                }
            }
        }
    }
}
