// Stand-in for Telerik UI for WinForms (not served by any package registry here): the simple Rad
// controls that the program uses, each built on the nearest Windows Forms control with only the
// members that the program and its designer parts call. ThemeName properties are only stored.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    /// <summary>
    /// A visual part of a Rad control. Setting BackColor passes the colour on to the control that
    /// the part paints, when it has one.
    /// </summary>
    public class RadElement
    {
        private Color m_colBack;
        private readonly Action<Color> m_actSetBackColor;

        public RadElement(Action<Color> actSetBackColor = null)
        {
            m_actSetBackColor = actSetBackColor;
        }

        public Color BackColor
        {
            get { return m_colBack; }
            set
            {
                m_colBack = value;
                m_actSetBackColor?.Invoke(value);
            }
        }

        /// <summary>
        /// DrawFill and Font are only stored in this stub and change no painting, unlike Telerik
        /// elements, which draw with them.
        /// </summary>
        public bool DrawFill { get; set; }
        public Font Font { get; set; }
    }

    public enum RadMessageIcon
    {
        None,
        Info,
        Question,
        Exclamation,
        Error
    }

    public static class RadMessageBox
    {
        public static string ThemeName { get; set; }

        public static DialogResult Show(string strText, string strCaption, MessageBoxButtons buttons, RadMessageIcon icon)
        {
            return Show(strText, strCaption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string strText, string strCaption, MessageBoxButtons buttons, RadMessageIcon icon, MessageBoxDefaultButton defButton)
        {
            MessageBoxIcon objIcon = MessageBoxIcon.None;
            switch (icon)
            {
                case RadMessageIcon.Info: objIcon = MessageBoxIcon.Information; break;
                case RadMessageIcon.Question: objIcon = MessageBoxIcon.Question; break;
                case RadMessageIcon.Exclamation: objIcon = MessageBoxIcon.Exclamation; break;
                case RadMessageIcon.Error: objIcon = MessageBoxIcon.Error; break;
            }
            return MessageBox.Show(strText, strCaption, buttons, objIcon, defButton);
        }
    }
}

namespace Telerik.WinControls.Enumerations
{
    /// <summary>
    /// The check state of a toggling item; RadMenuItem.IsChecked stands for it here.
    /// </summary>
    public enum ToggleState
    {
        Off,
        On
    }
}

namespace Telerik.WinControls.Data
{
    public class ValidationErrorEventArgs : EventArgs
    {
        public object Value { get; set; }
    }
}

namespace Telerik.WinControls.UI
{
    public class RadForm : Form
    {
    }

    public class RadButton : Button
    {
        public string ThemeName { get; set; }
    }

    public class RadLabel : Label
    {
    }

    public class RadCheckBox : CheckBox
    {
    }

    public class RadTextBoxElement : RadElement
    {
        public RadElement TextBoxItem { get; }
        /// <summary>
        /// Border has no colour action, so its BackColor is only stored and nothing is recoloured,
        /// while TextBoxItem, Fill and the element itself all recolour the whole box; in Telerik
        /// the border element paints its own colour.
        /// </summary>
        public RadElement Border { get; } = new RadElement();
        public RadElement Fill { get; }

        public RadTextBoxElement(Control ctlOwner) : base(col => ctlOwner.BackColor = col)
        {
            TextBoxItem = new RadElement(col => ctlOwner.BackColor = col);
            Fill = new RadElement(col => ctlOwner.BackColor = col);
        }
    }

    public class RadTextBox : TextBox
    {
        public string ThemeName { get; set; }
        public RadTextBoxElement TextBoxElement { get; }

        public RadTextBox()
        {
            TextBoxElement = new RadTextBoxElement(this);
        }
    }

    public class RadListView : ListView
    {
        public RadListView()
        {
            View = View.List;
            HideSelection = false;
        }
    }

    public class RadMenu : MenuStrip
    {
    }

    public class RadMenuItem : ToolStripMenuItem
    {
        public ToolStripItemCollection Items
        {
            get { return DropDownItems; }
        }

        public bool IsChecked
        {
            get { return Checked; }
            set { Checked = value; }
        }
    }

    public class RadMenuSeparatorItem : ToolStripSeparator
    {
    }

    public class RadOpenFolderDialogForm
    {
        public string Text { get; set; } = "";
        public string ThemeName { get; set; }
    }

    /// <summary>
    /// A folder chooser: FileName is the chosen folder.
    /// </summary>
    public class RadOpenFolderDialog : Component
    {
        public RadOpenFolderDialogForm OpenFolderDialogForm { get; } = new RadOpenFolderDialogForm();
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }
        public bool RestoreDirectory { get; set; }

        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog objDlg = new FolderBrowserDialog())
            {
                objDlg.Description = OpenFolderDialogForm.Text;
                objDlg.SelectedPath = !string.IsNullOrEmpty(InitialDirectory) ? InitialDirectory : "";
                DialogResult result = objDlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    FileName = objDlg.SelectedPath;
                }
                return result;
            }
        }
    }
}
