// Stand-in for Telerik UI for WinForms: RadDropDownList, a drop-down-list ComboBox whose
// SelectedIndexChanged comes with the new position, also when clearing its items drops the
// selection.
using System;
using System.Windows.Forms;
using Telerik.WinControls.UI.Data;

namespace Telerik.WinControls.UI.Data
{
    public class PositionChangedEventArgs : EventArgs
    {
        public int Position { get; }

        public PositionChangedEventArgs(int nPosition)
        {
            Position = nPosition;
        }
    }
}

namespace Telerik.WinControls.UI
{
    public class RadDropDownListElement
    {
        public RadTextBoxElement TextBox { get; }
        public RadElement EditableElement { get; }

        public RadDropDownListElement(Control ctlOwner)
        {
            TextBox = new RadTextBoxElement(ctlOwner);
            EditableElement = new RadElement(col => ctlOwner.BackColor = col);
        }
    }

    public class RadDropDownListItems
    {
        private readonly RadDropDownList m_objOwner;

        public RadDropDownListItems(RadDropDownList objOwner)
        {
            m_objOwner = objOwner;
        }

        public int Count
        {
            get { return m_objOwner.BaseItems.Count; }
        }

        public int Add(object objItem)
        {
            return m_objOwner.BaseItems.Add(objItem);
        }

        public void Clear()
        {
            m_objOwner.BaseItems.Clear();
            m_objOwner.RaiseIfChanged();
        }
    }

    /// <summary>
    /// This stub derives from the WinForms ComboBox, unlike Telerik, whose RadDropDownList is a
    /// RadControl that draws its own elements.
    /// </summary>
    public class RadDropDownList : ComboBox
    {
        private int m_nLastIndex = -1;

        /// <summary>
        /// In this stub ThemeName is only stored and changes nothing, unlike Telerik, where it
        /// picks the theme the control is drawn with.
        /// </summary>
        public string ThemeName { get; set; }
        public RadDropDownListElement DropDownListElement { get; }
        public new RadDropDownListItems Items { get; }
        public new event EventHandler<PositionChangedEventArgs> SelectedIndexChanged;

        public RadDropDownList()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DropDownListElement = new RadDropDownListElement(this);
            Items = new RadDropDownListItems(this);
        }

        internal ObjectCollection BaseItems
        {
            get { return base.Items; }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            RaiseIfChanged();
        }

        internal void RaiseIfChanged()
        {
            int nIndex = SelectedIndex;
            if (nIndex != m_nLastIndex)
            {
                m_nLastIndex = nIndex;
                SelectedIndexChanged?.Invoke(this, new PositionChangedEventArgs(nIndex));
            }
        }
    }
}
