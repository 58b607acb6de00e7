/*
 * Dialog for the Flow URL, user, password and API key held in Globals. The Load handler fills the
 * text boxes from Globals, and only the OK handler writes them back, ending with DialogResult.OK
 * so that a caller can tell the values were written.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace MediaFolderWatcher
{
    /// <summary>
    /// Flow connection preferences. OK copies the entries into Globals; Cancel leaves them.
    /// </summary>
    public partial class FormPrefs : RadForm
    {
        /// <summary>
        /// InitializeComponent creates this as an empty Container, and Dispose releases it with the
        /// form.
        /// </summary>
        private IContainer components;
        private RadLabel LblFlowURL;
        private RadLabel LblFlowUser;
        private RadLabel LblFlowPassword;
        private RadLabel LblFlowApiKey;
        private RadTextBox TbxFlowURL;
        private RadTextBox TbxFlowUser;
        private RadTextBox TbxFlowPassword;
        private RadTextBox TbxFlowApiKey;
        private RadButton BtnOK;
        private RadButton BtnCancel;

        public FormPrefs()
        {
            InitializeComponent();
        }

        private void FormPrefs_Load(object sender, EventArgs e)
        {
            TbxFlowURL.Text = Globals.FlowURL;
            TbxFlowUser.Text = Globals.FlowUser;
            TbxFlowPassword.Text = Globals.FlowPassword;
            TbxFlowApiKey.Text = Globals.FlowApiKey;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            Globals.FlowURL = TbxFlowURL.Text.Trim();
            Globals.FlowUser = TbxFlowUser.Text.Trim();
            // Unlike the other three entries, the password is not trimmed, so spaces at either end
            // stay part of it.
            Globals.FlowPassword = TbxFlowPassword.Text;
            Globals.FlowApiKey = TbxFlowApiKey.Text.Trim();
            // DialogResult is set before Close so that a caller using ShowDialog gets OK here and
            // Cancel from the other button.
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
