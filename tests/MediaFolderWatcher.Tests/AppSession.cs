using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MineRia;
using Telerik.WinControls.UI;

namespace MediaFolderWatcher.Tests
{
    /// <summary>
    /// FormMain started as the program starts it, against the test Flow server, with the settings
    /// file of the test host (never the program's own).
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public FormMain Form { get; }

        public static string SettingsFile
        {
            get { return Path.Combine(Utilities.BaseCommonAppPath(), "settings.ini"); }
        }

        /// <summary>
        /// Clears what an earlier FormMain left in Globals; a process starts with these values.
        /// </summary>
        public static void ResetGlobals()
        {
            Globals.LstWatchFolders.Clear();
            Globals.LstTabNames.Clear();
            Globals.LstHubSelectedName.Clear();
            Globals.LstHubSelected.Clear();
            Globals.LstAllowedFileExts.Clear();
            Globals.LstBinsSelected.Clear();
            Globals.LstBinIDsSelected.Clear();
            Globals.LstHubs.Clear();
            Globals.NumInstances = 1;
            Globals.IsClosing = false;
            Globals.DbInstMgr = null;
            Globals.UserInfo = null;
            Globals.FileSysCmdEng = new XPrCmdEngine();
            Globals.DeleteFileAfterEventProcessed = false;
            Globals.IgnoreFileEventDelete = false;
            Globals.IgnoreFileEventRename = false;
            Globals.StartWatchOnAppLaunch = true;
            Globals.MaxVideoSizeAllowed = Globals.DefMaxVideoSizeAllowed;
            Globals.MaxImageSizeAllowed = Globals.DefMaxImageSizeAllowed;
        }

        /// <summary>
        /// A settings file that points at the test server; the extra lines are "Section|Key|Value".
        /// </summary>
        public static void WriteSettings(params string[] arrLines)
        {
            TestFlow.Use();
            File.Delete(SettingsFile);
            IniFile iniFile = new IniFile(SettingsFile);
            iniFile.WriteValue("Flow", "URL", TestFlow.Url);
            iniFile.WriteValue("Flow", "Userid", TestFlow.User);
            iniFile.WriteValue("Flow", "Password", TestFlow.Password);
            iniFile.WriteValue("Setup", "Start Watching All Instances on App Launch", false);
            foreach (string strLine in arrLines)
            {
                string[] arrParts = strLine.Split('|');
                iniFile.WriteValue(arrParts[0], arrParts[1], arrParts[2]);
            }
        }

        /// <summary>
        /// Settings for a first tab that can start watching a new folder, which is returned, into
        /// bin A3 (13) of Alpha.
        /// </summary>
        public static string WriteWatchSettings(params string[] arrMore)
        {
            string strDir = TestFlow.TempDir("watch");
            WriteSettings(new[] { "Hubs|Hub Name #1|Alpha", "Bins|Bin ID #1|13", "Files|Filter List #1|.mp4;.jpg", "Folders|Watch Folder #1|" + strDir }.Concat(arrMore).ToArray());
            return strDir;
        }

        /// <summary>
        /// Shows FormMain; Preferences is answered with OK as it stands, or by actPrefs. Returns
        /// once start-up has finished or the form has closed itself.
        /// </summary>
        public AppSession(Action<FormPrefs> actPrefs = null)
        {
            ResetGlobals();
            if (!File.Exists(SettingsFile))
            {
                WriteSettings();
            }
            Ui.Messages.Clear();
            Ui.MessageAnswer = DialogResult.OK;
            Ui.OnDialog<FormPrefs>(actPrefs ?? (frm => Ui.Click(Control<RadButton>(frm, "BtnOK"))));
            Form = Ui.Get(() =>
            {
                FormMain frm = new FormMain();
                frm.Show();
                return frm;
            });
            Ui.WaitFor(() => Form.IsDisposed || !(bool)TestFlow.Field(Form, "m_bIniting"));
        }

        public static T Control<T>(object objForm, string strName)
        {
            return (T)TestFlow.Field(objForm, strName);
        }

        public T Control<T>(string strName)
        {
            return Control<T>(Form, strName);
        }

        public string Log(int nInstNum = 1)
        {
            return Ui.Get(() => ((RadTextBox)((System.Collections.IList)TestFlow.Field(Form, "m_lstTbxLogs"))[nInstNum - 1]).Text);
        }

        public void Dispose()
        {
            Ui.Run(() =>
            {
                if (!Form.IsDisposed)
                {
                    Form.Close();
                }
            });
        }
    }
}
