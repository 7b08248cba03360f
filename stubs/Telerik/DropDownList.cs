// Stands in for Telerik UI for WinForms (commercial, not served): the drop-down list of the
// Bridge Manager, a non-editable ComboBox holding RadListDataItems. Selecting an item (by index,
// by text or through item.Selected) raises SelectedIndexChanged; PopupOpening is raised before
// the list opens, so a handler may still rebuild the items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadDropDownList : ComboBox, ISupportInitialize
    {
        private RadDropDownStyle _dropDownStyle = RadDropDownStyle.DropDownList;

        public RadDropDownList()
        {
            base.DropDownStyle = ComboBoxStyle.DropDownList;
            Items = new RadListDataItemCollection(this);
            DropDownListElement = new RadDropDownListElement(this);
        }

        public event CancelEventHandler PopupOpening;

        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        public RadDropDownListElement DropDownListElement { get; }
        public bool ReadOnly => false;

        /// <summary>Only the non-editable style is used, and the ComboBox always has it.</summary>
        public new RadDropDownStyle DropDownStyle
        {
            get => _dropDownStyle;
            set => _dropDownStyle = value;
        }

        public new RadListDataItemCollection Items { get; }

        public new RadListDataItem SelectedItem => base.SelectedItem as RadListDataItem;

        internal ComboBox.ObjectCollection BaseItems => base.Items;

        public void ShowDropDown() => DroppedDown = true;

        public void CloseDropDown() => DroppedDown = false;

        protected override void OnDropDown(EventArgs e)
        {
            PopupOpening?.Invoke(this, new CancelEventArgs());
            base.OnDropDown(e);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>An entry of a drop-down list; the list shows its Text.</summary>
    public class RadListDataItem
    {
        private bool _selected;

        public string Text { get; set; }
        public object Value { get; set; }
        internal RadDropDownList Owner { get; set; }

        /// <summary>
        /// Set on an item in a list, this selects it there. Set before the item is added, it is
        /// remembered and the item becomes the selection when it is added.
        /// </summary>
        public bool Selected
        {
            get => Owner != null ? Owner.SelectedItem == this : _selected;
            set
            {
                _selected = value;
                if (Owner == null)
                {
                    return;
                }

                if (value)
                {
                    Owner.SelectedIndex = Owner.BaseItems.IndexOf(this);
                }
                else if (Owner.SelectedItem == this)
                {
                    Owner.SelectedIndex = -1;
                }
            }
        }

        public override string ToString() => Text ?? string.Empty;
    }

    /// <summary>The items of a RadDropDownList, kept in its ComboBox item list.</summary>
    public class RadListDataItemCollection : IEnumerable<RadListDataItem>
    {
        private readonly RadDropDownList _owner;
        internal RadListDataItemCollection(RadDropDownList owner) { _owner = owner; }

        public int Count => _owner.BaseItems.Count;

        public RadListDataItem this[int index] => (RadListDataItem)_owner.BaseItems[index];

        public void Add(RadListDataItem item) => Insert(Count, item);

        public void Insert(int index, RadListDataItem item)
        {
            bool select = item.Selected;
            item.Owner = _owner;
            _owner.BaseItems.Insert(index, item);
            if (select)
            {
                item.Selected = true;
            }
        }

        /// <summary>Empties the list and leaves nothing selected.</summary>
        public void Clear()
        {
            foreach (RadListDataItem item in this)
            {
                item.Owner = null;
            }

            _owner.BaseItems.Clear();
            if (_owner.SelectedIndex != -1)
            {
                _owner.SelectedIndex = -1;
            }
        }

        public IEnumerator<RadListDataItem> GetEnumerator() => _owner.BaseItems.Cast<RadListDataItem>().ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RadDropDownListElement
    {
        internal RadDropDownListElement(RadDropDownList owner)
        {
            ArrowButton = new RadArrowButtonElement(owner);
            Popup = new DropDownPopupForm(owner);
        }

        public RadArrowButtonElement ArrowButton { get; }
        public DropDownPopupForm Popup { get; }
    }

    /// <summary>
    /// The arrow of the list. The ComboBox's own arrow opens the list, so MouseDown is kept for
    /// subscribers and not raised.
    /// </summary>
    public class RadArrowButtonElement
    {
        private readonly RadDropDownList _owner;
        internal RadArrowButtonElement(RadDropDownList owner) { _owner = owner; }

#pragma warning disable CS0067
        public event MouseEventHandler MouseDown;
#pragma warning restore CS0067

        public bool Enabled { get; set; } = true;
        public bool EnableElementShadow { get; set; }
        public ElementVisibility Visibility => ElementVisibility.Visible;

        /// <summary>The arrow area at the right end of the control, in its coordinates.</summary>
        public Rectangle ControlBoundingRectangle
        {
            get
            {
                int width = SystemInformation.VerticalScrollBarWidth;
                return new Rectangle(_owner.Width - width, 0, width, _owner.Height);
            }
        }
    }

    public class DropDownPopupForm
    {
        private readonly RadDropDownList _owner;
        internal DropDownPopupForm(RadDropDownList owner) { _owner = owner; }
        public bool Visible => _owner.DroppedDown;
    }
}
