// Stand-in for Telerik UI for WinForms: RadPageView on a TabControl. A page is closed from its
// tab's right-click menu (or Pages.Remove) only when PageRemoving does not cancel it; with
// ViewElement.AllowEdit a double-click on the selected tab opens an in-place editor for its text.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Data;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Only Value and the validation events are declared here. Telerik's IValueEditor also has
    /// members such as Initialize, BeginEdit, EndEdit and Validate, which code written against this
    /// interface cannot reach.
    /// </summary>
    public interface IValueEditor
    {
        object Value { get; set; }
        event CancelEventHandler Validating;
        event EventHandler Validated;
        event EventHandler<ValidationErrorEventArgs> ValidationError;
    }

    public class RadPageViewPage : TabPage
    {
    }

    public class RadPageViewCancelEventArgs : CancelEventArgs
    {
        public RadPageViewPage Page { get; }

        public RadPageViewCancelEventArgs(RadPageViewPage objPage)
        {
            Page = objPage;
        }
    }

    public class RadPageViewEditorEventArgs : EventArgs
    {
    }

    public class RadPageViewPageCollection
    {
        private readonly RadPageView m_objOwner;

        public RadPageViewPageCollection(RadPageView objOwner)
        {
            m_objOwner = objOwner;
        }

        public int Count
        {
            get { return m_objOwner.TabPages.Count; }
        }

        public RadPageViewPage this[int nIndex]
        {
            get { return (RadPageViewPage)m_objOwner.TabPages[nIndex]; }
        }

        public void Add(RadPageViewPage objPage)
        {
            m_objOwner.TabPages.Add(objPage);
        }

        /// <summary>
        /// PageRemoving is raised first; a cancelled removal keeps the page.
        /// </summary>
        public void Remove(RadPageViewPage objPage)
        {
            if (m_objOwner.RaisePageRemoving(objPage))
            {
                m_objOwner.TabPages.Remove(objPage);
            }
        }
    }

    public class RadPageViewElement
    {
        private readonly RadPageView m_objOwner;

        public bool AllowEdit { get; set; }
        public IValueEditor ActiveEditor { get; private set; }
        public event EventHandler<RadPageViewEditorEventArgs> EditorInitialized;

        public RadPageViewElement(RadPageView objOwner)
        {
            m_objOwner = objOwner;
        }

        /// <summary>
        /// Opens a new editor over the selected page's tab.
        /// </summary>
        public void BeginEdit()
        {
            RadPageViewPage objPage = m_objOwner.SelectedPage;
            if (!AllowEdit || objPage == null || m_objOwner.Parent == null)
            {
                return;
            }
            CancelEdit();
            PageViewItemTextEditor objEditor = new PageViewItemTextEditor(this, objPage);
            Rectangle rctTab = m_objOwner.GetTabRect(m_objOwner.SelectedIndex);
            objEditor.TextBox.Bounds = new Rectangle(m_objOwner.Left + rctTab.Left, m_objOwner.Top + rctTab.Top, Math.Max(rctTab.Width, 120), rctTab.Height);
            m_objOwner.Parent.Controls.Add(objEditor.TextBox);
            objEditor.TextBox.BringToFront();
            objEditor.TextBox.Focus();
            ActiveEditor = objEditor;
            EditorInitialized?.Invoke(this, new RadPageViewEditorEventArgs());
        }

        /// <summary>
        /// Validates the editor's value: a cancelled validation raises ValidationError and keeps
        /// the editor open; else the tab takes the value and Validated is raised.
        /// </summary>
        public void EndEdit()
        {
            if (!(ActiveEditor is PageViewItemTextEditor objEditor))
            {
                return;
            }
            CancelEventArgs args = new CancelEventArgs();
            objEditor.RaiseValidating(args);
            if (args.Cancel)
            {
                objEditor.RaiseValidationError();
                return;
            }
            objEditor.Page.Text = (string)objEditor.Value;
            objEditor.RaiseValidated();
            CancelEdit();
        }

        public void CancelEdit()
        {
            if (ActiveEditor is PageViewItemTextEditor objEditor)
            {
                ActiveEditor = null;
                objEditor.TextBox.Parent?.Controls.Remove(objEditor.TextBox);
                objEditor.TextBox.Dispose();
            }
        }

        public class PageViewItemTextEditor : IValueEditor
        {
            private readonly RadPageViewElement m_objElement;

            public TextBox TextBox { get; } = new TextBox();
            public RadPageViewPage Page { get; }
            public event CancelEventHandler Validating;
            public event EventHandler Validated;
            public event EventHandler<ValidationErrorEventArgs> ValidationError;

            public PageViewItemTextEditor(RadPageViewElement objElement, RadPageViewPage objPage)
            {
                m_objElement = objElement;
                Page = objPage;
                TextBox.Text = objPage.Text;
                TextBox.KeyDown += textBox_KeyDown;
            }

            public object Value
            {
                get { return TextBox.Text; }
                set { TextBox.Text = (string)value; }
            }

            internal void RaiseValidating(CancelEventArgs args)
            {
                Validating?.Invoke(this, args);
            }

            internal void RaiseValidated()
            {
                Validated?.Invoke(this, EventArgs.Empty);
            }

            internal void RaiseValidationError()
            {
                ValidationError?.Invoke(this, new ValidationErrorEventArgs() { Value = Value });
            }

            private void textBox_KeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    m_objElement.EndEdit();
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    e.SuppressKeyPress = true;
                    m_objElement.CancelEdit();
                }
            }
        }
    }

    public class RadPageView : TabControl
    {
        private readonly ContextMenuStrip m_mnuTab = new ContextMenuStrip();
        private RadPageViewPage m_objMenuPage;

        public RadPageViewPageCollection Pages { get; }
        public RadPageViewElement ViewElement { get; }
        public event EventHandler<RadPageViewCancelEventArgs> PageRemoving;

        public RadPageView()
        {
            Pages = new RadPageViewPageCollection(this);
            ViewElement = new RadPageViewElement(this);
            m_mnuTab.Items.Add("Close", null, (sender, e) => Pages.Remove(m_objMenuPage));
        }

        public RadPageViewPage SelectedPage
        {
            get { return SelectedTab as RadPageViewPage; }
            set { SelectedTab = value; }
        }

        internal bool RaisePageRemoving(RadPageViewPage objPage)
        {
            RadPageViewCancelEventArgs args = new RadPageViewCancelEventArgs(objPage);
            PageRemoving?.Invoke(this, args);
            return !args.Cancel;
        }

        private int findTabAt(Point ptClient)
        {
            for (int i = 0; i < TabCount; i++)
            {
                if (GetTabRect(i).Contains(ptClient))
                {
                    return i;
                }
            }
            return -1;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int nIndex = findTabAt(e.Location);
            if (e.Button == MouseButtons.Right && nIndex >= 0)
            {
                m_objMenuPage = Pages[nIndex];
                m_mnuTab.Show(this, e.Location);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (findTabAt(e.Location) == SelectedIndex)
            {
                ViewElement.BeginEdit();
            }
        }
    }
}
