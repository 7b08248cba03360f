// Stands in for Telerik UI for WinForms (commercial, not served): the main menu of the Bridge
// Manager, a MenuStrip of ToolStripMenuItems.
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadMenu : MenuStrip, ISupportInitialize
    {
        public string ThemeName { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadMenuItem : RadItem
    {
        private CancelEventHandler _dropDownOpening;

        /// <summary>The sub-items, shown in the item's drop-down.</summary>
        public ToolStripItemCollection Items => DropDownItems;

        /// <summary>Raised before the item's drop-down opens; setting Cancel keeps it closed.</summary>
        public new event CancelEventHandler DropDownOpening
        {
            add
            {
                if (_dropDownOpening == null)
                {
                    DropDown.Opening += OnDropDownOpening;
                }

                _dropDownOpening += value;
            }
            remove => _dropDownOpening -= value;
        }

        private void OnDropDownOpening(object sender, CancelEventArgs e) => _dropDownOpening?.Invoke(this, e);
    }
}
