/*
 * Shows an About dialog whose title, product label and version label are filled on load from the
 * application's product name and version, replacing the designer's placeholder text, and closed by
 * OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace MediaFolderWatcher
{
    public partial class FormAbout : RadForm
    {
        private IContainer components;
        private RadLabel LblProductName;
        private RadLabel LblVersion;
        private RadButton BtnOK;

        public FormAbout()
        {
            InitializeComponent();
        }

        private void FormAbout_Load(object sender, EventArgs e)
        {
            this.Text = "About " + Application.ProductName;
            LblProductName.Text = Application.ProductName;
            LblVersion.Text = "Version " + Application.ProductVersion;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disposes the designer's component container only when called with disposing true, then
        /// lets the base form release its own resources.
        /// </summary>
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
