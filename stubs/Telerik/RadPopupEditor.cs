// Stand-in for Telerik UI for WinForms: RadPopupEditor, a read-only box that drops its
// AssociatedControl (a RadPopupContainer) down under itself when clicked, and RadPopupContainer,
// the panel that it drops down.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadPopupContainer : Panel
    {
        public string ThemeName { get; set; }

        public RadPopupContainer()
        {
            BorderStyle = BorderStyle.FixedSingle;
        }
    }

    public class RadPopupEditorElement
    {
        private readonly RadPopupEditor m_objOwner;

        public RadElement ContainerElement { get; } = new RadElement();

        public RadPopupEditorElement(RadPopupEditor objOwner)
        {
            m_objOwner = objOwner;
        }

        public void ClosePopup()
        {
            if (m_objOwner.AssociatedControl != null)
            {
                m_objOwner.AssociatedControl.Visible = false;
            }
        }
    }

    public class RadPopupEditor : TextBox
    {
        private Control m_ctlAssociated;

        public string ThemeName { get; set; }
        public RadPopupEditorElement PopupEditorElement { get; }
        public RadElement EditableAreaElement { get; }

        public RadPopupEditor()
        {
            ReadOnly = true;
            Cursor = Cursors.Hand;
            PopupEditorElement = new RadPopupEditorElement(this);
            EditableAreaElement = new RadElement(col => BackColor = col);
        }

        /// <summary>
        /// The control that drops down; it stays hidden until the box is clicked.
        /// </summary>
        public Control AssociatedControl
        {
            get { return m_ctlAssociated; }
            set
            {
                m_ctlAssociated = value;
                if (value != null)
                {
                    value.Visible = false;
                }
            }
        }

        public void ShowPopup()
        {
            Form frmOwner = FindForm();
            if (m_ctlAssociated == null || frmOwner == null)
            {
                return;
            }
            // The drop-down is laid on the form itself, just under the box, above all else.
            if (m_ctlAssociated.Parent != frmOwner)
            {
                m_ctlAssociated.Parent?.Controls.Remove(m_ctlAssociated);
                frmOwner.Controls.Add(m_ctlAssociated);
            }
            m_ctlAssociated.Location = frmOwner.PointToClient(PointToScreen(new Point(0, Height)));
            m_ctlAssociated.Width = Math.Max(Width, m_ctlAssociated.Width);
            m_ctlAssociated.Visible = true;
            m_ctlAssociated.BringToFront();
            m_ctlAssociated.Focus();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (m_ctlAssociated != null && m_ctlAssociated.Visible)
            {
                PopupEditorElement.ClosePopup();
            }
            else
            {
                ShowPopup();
            }
        }
    }
}
