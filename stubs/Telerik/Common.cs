// Stands in for Telerik UI for WinForms (commercial, not served). Only the members the Bridge
// Manager uses exist; each control is the System.Windows.Forms control it maps onto. Theme and
// element properties that only style are kept and otherwise ignored.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    /// <summary>Element-tree root of a control; its settings only style, so they are stored.</summary>
    public class RootRadElement
    {
        public Size MinSize { get; set; }
        public Color BorderHighlightColor { get; set; }
        public bool StretchHorizontally { get; set; } = true;
        public bool StretchVertically { get; set; } = true;
    }

    /// <summary>Base of the menu items, so that RadItem[] goes into a ToolStripItemCollection.</summary>
    public class RadItem : ToolStripMenuItem { }

    public enum RadDropDownStyle { DropDownList }

    public enum ElementVisibility { Visible }
}

// Namespaces the designers import; each holds one type so the using directives resolve.
namespace Telerik.WinControls.Data { public enum SortDirectionKind { Ascending } }
namespace Telerik.WinControls.Enumerations { public enum ToggleState { Off, On } }
namespace Telerik.WinControls.Primitives { public enum FillPrimitiveKind { Solid } }
namespace Telerik.WinControls.Paint { public enum GradientStyles { Solid } }
namespace Telerik.WinControls.Rendering { public enum ElementShapeKind { Rectangle } }
namespace Telerik.WinControls.UI.Localization { public enum LocalizationKind { Default } }
namespace Telerik.WinControls.UI.Docking { public enum DockState { Docked } }
namespace Telerik.WinControls.UI.Data { public enum PositionChangeKind { Reset } }

namespace Telerik.WinControls.Themes
{
    /// <summary>Theme components: constructing them is all the designers do.</summary>
    public class TelerikMetroTheme : Component { }

    public class FluentTheme : Component { }
}

namespace Telerik.WinControls.UI
{
    public enum TreeLineStyle { Dot }

    public enum RadImageLayout { Center }

    public class RadForm : Form, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();

        /// <summary>
        /// The client area keeps the size the designer gave it when the window is created, even
        /// when a caption set after InitializeComponent adds a title bar.
        /// </summary>
        protected override void CreateHandle()
        {
            Size client = ClientSize;
            base.CreateHandle();
            if (ClientSize != client)
            {
                ClientSize = client;
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadPanel : Panel, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>Created by the designer and never shown.</summary>
    public class CollapsiblePanelControlsContainer : Panel, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>A label that sizes itself unless told otherwise, as Telerik's does.</summary>
    public class RadLabel : Label, ISupportInitialize
    {
        public RadLabel() { AutoSize = true; }
        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        public ContentAlignment TextAlignment { get => TextAlign; set => TextAlign = value; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadPictureBox : PictureBox
    {
        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        public Size SourceSize { get; set; }
        public RadImageLayout ImageLayout { get; set; }
        public bool ShowBorder
        {
            get => BorderStyle != BorderStyle.None;
            set => BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None;
        }
    }

    /// <summary>The header text is the group box's Text.</summary>
    public class RadGroupBox : GroupBox, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        public string HeaderText { get => Text; set => Text = value; }
        public Padding HeaderMargin { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadTextBox : TextBox, ISupportInitialize
    {
        public string ThemeName { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadCheckBox : CheckBox, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadButton : Button, ISupportInitialize
    {
        public string ThemeName { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
