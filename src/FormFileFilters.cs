/*
 * Lets the user move file extensions between an available list and a selected list, editing the
 * list held behind LstFileExtensions. The available entries are Globals.AllowedExtList minus
 * whatever is selected. updateExtLists rebuilds both list views from these two lists on load and
 * after each add or remove. A click on either view restarts TmrExtClick, whose tick enables the
 * add and remove buttons from the current selection. OK and Cancel only set DialogResult and close
 * the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace MediaFolderWatcher
{
    public partial class FormFileFilters : RadForm
    {
        private List<string> m_lstFileExts = new List<string>();
        /// <summary>
        /// The getter hands out the form's own list, and the add and remove buttons change that
        /// same list. Edits made before Cancel stay in it, so the caller must use DialogResult to
        /// decide whether to keep them.
        /// </summary>
        public List<string> LstFileExtensions
        {
            get
            {
                return m_lstFileExts;
            }
            set
            {
                // The setter copies the values into the existing list instead of keeping the
                // caller's list. Later edits on the form therefore do not reach the list passed
                // in.
                m_lstFileExts.Clear();
                m_lstFileExts.AddRange(value);
            }
        }
        private List<string> m_lstAvailFileExts = new List<string>();
        private bool m_bInit;

        private IContainer components;
        private RadButton BtnCancel;
        private RadButton BtnOK;
        private RadLabel radLabel1;
        private RadLabel radLabel3;
        private RadListView LvwAvailExts;
        private RadListView LvwSelectedExts;
        private RadButton BtnSetSelectedExts;
        private RadButton BtnRmvSelectedExts;
        private Timer TmrExtClick;

        public FormFileFilters()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds both views from scratch. Removing the selected entries from the available copy
        /// keeps an extension from showing in both views; for example, allowed {.jpg,.png} with
        /// selected {.png} shows .jpg as available.
        /// </summary>
        private void updateExtLists()
        {
            LvwAvailExts.Items.Clear();
            LvwSelectedExts.Items.Clear();
            m_lstAvailFileExts.Clear();
            m_lstAvailFileExts.AddRange(Globals.AllowedExtList);
            if (m_lstFileExts.Count > 0)
            {
                m_lstAvailFileExts.RemoveAll(ext => m_lstFileExts.Contains(ext));
            }
            foreach (string ext in m_lstAvailFileExts)
            {
                LvwAvailExts.Items.Add(ext);
            }
            foreach (string ext in m_lstFileExts)
            {
                LvwSelectedExts.Items.Add(ext);
            }

            // The views were just cleared and refilled, so these checks reflect whatever selection
            // the views hold after the refill.
            BtnSetSelectedExts.Enabled = (LvwAvailExts.SelectedItems.Count > 0);
            BtnRmvSelectedExts.Enabled = (LvwSelectedExts.SelectedItems.Count > 0);
    }

        private void FormFileFilters_Load(object sender, EventArgs e)
        {
            m_bInit = true;

            updateExtLists();

            m_bInit = false;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void BtnSetSelectedExts_Click(object sender, EventArgs e)
        {
            // Selected texts are added in selection order. An available item is never already in
            // m_lstFileExts, so no duplicate is added from here.
            for (int i = 0; i < LvwAvailExts.SelectedItems.Count; i++)
            {
                m_lstFileExts.Add(LvwAvailExts.SelectedItems[i].Text);
            }
            updateExtLists();
        }

        private void BtnRmvSelectedExts_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < LvwSelectedExts.SelectedItems.Count; i++)
            {
                // List.Remove drops only the first matching entry and ignores texts that are not
                // present.
                m_lstFileExts.Remove(LvwSelectedExts.SelectedItems[i].Text);
            }
            updateExtLists();
        }

        private void LvwAvailExts_Click(object sender, EventArgs e)
        {
            // Stopping before starting restarts the interval, so a quick run of clicks produces a
            // single tick after the last one.
            TmrExtClick.Stop();
            TmrExtClick.Start();
        }

        private void LvwSelectedExts_Click(object sender, EventArgs e)
        {
            TmrExtClick.Stop();
            TmrExtClick.Start();
        }

        private void TmrExtClick_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each restart give exactly one tick.
            TmrExtClick.Stop();
            BtnSetSelectedExts.Enabled = (LvwAvailExts.SelectedItems.Count > 0);
            BtnRmvSelectedExts.Enabled = (LvwSelectedExts.SelectedItems.Count > 0);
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
