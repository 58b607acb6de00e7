/*
 * Edits three on/off file-event options held in Globals. Load copies the current Globals values
 * into the check boxes. OK copies them back and persists them, while Cancel copies nothing, so
 * Globals and the saved preferences keep their old values.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace MediaFolderWatcher
{
    /// <summary>
    /// File action preferences. OK copies the options into Globals and writes the preferences.
    /// </summary>
    public partial class FormFilePrefs : RadForm
    {
        private IContainer components;
        private RadCheckBox ChkDeleteFileAfterEventProcessed;
        private RadCheckBox ChkIgnoreFileEventDelete;
        private RadCheckBox ChkIgnoreFileEventRename;
        private RadButton BtnOK;
        private RadButton BtnCancel;

        public FormFilePrefs()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads Globals each time the dialog loads, so it always opens with the current values
        /// rather than the choices from an earlier cancelled session.
        /// </summary>
        private void FormFilePrefs_Load(object sender, EventArgs e)
        {
            ChkDeleteFileAfterEventProcessed.Checked = Globals.DeleteFileAfterEventProcessed;
            ChkIgnoreFileEventDelete.Checked = Globals.IgnoreFileEventDelete;
            ChkIgnoreFileEventRename.Checked = Globals.IgnoreFileEventRename;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // Globals must be updated before WritePreferences runs, so that the saved preferences
            // hold the new choices rather than the old ones.
            Globals.DeleteFileAfterEventProcessed = ChkDeleteFileAfterEventProcessed.Checked;
            Globals.IgnoreFileEventDelete = ChkIgnoreFileEventDelete.Checked;
            Globals.IgnoreFileEventRename = ChkIgnoreFileEventRename.Checked;
            Globals.WritePreferences();
            // Lets a caller that opened the dialog with ShowDialog tell a confirmed change from a
            // cancelled one.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
