// Stands in for Telerik UI for WinForms (commercial, not served): the split container of the
// Bridge Manager. Its SplitPanel children are laid out left to right; every panel but the last
// keeps its own width and the last one takes what is left.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadSplitContainer : Panel, ISupportInitialize
    {
        private readonly List<SplitterElement> _splitters = new List<SplitterElement>();

        public RadSplitContainer()
        {
            SplitPanels = new SplitPanelCollection(this);
            Splitters = new SplitterCollection(_splitters);
        }

        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        public int SplitterWidth { get; set; } = 4;
        public SplitPanelCollection SplitPanels { get; }
        public SplitterCollection Splitters { get; }

        internal List<SplitPanel> Panels => Controls.OfType<SplitPanel>().ToList();

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // One splitter between each pair of panels.
            while (_splitters.Count < Panels.Count - 1)
            {
                _splitters.Add(new SplitterElement());
            }

            if (e.Control is SplitPanel panel)
            {
                panel.SizeChanged += (s, a) => PerformLayout();
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            List<SplitPanel> panels = Panels;
            int x = 0;
            for (int i = 0; i < panels.Count; i++)
            {
                int width = i == panels.Count - 1 ? Math.Max(0, ClientSize.Width - x) : panels[i].Width;
                Rectangle bounds = new Rectangle(x, 0, width, ClientSize.Height);
                if (panels[i].Bounds != bounds)
                {
                    panels[i].Bounds = bounds;
                }

                x += width + SplitterWidth;
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class SplitPanel : Panel, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        public SplitPanelSizeInfo SizeInfo { get; } = new SplitPanelSizeInfo();
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>Relative sizing hints of a panel; the fixed layout here does not use them.</summary>
    public class SplitPanelSizeInfo
    {
        public SizeF AutoSizeScale { get; set; }
        public Size SplitterCorrection { get; set; }
    }

    /// <summary>The SplitPanel children of the container, in the order they were added.</summary>
    public class SplitPanelCollection
    {
        private readonly RadSplitContainer _owner;
        internal SplitPanelCollection(RadSplitContainer owner) { _owner = owner; }
        public SplitPanel this[int index] => _owner.Panels[index];
    }

    public class SplitterCollection
    {
        private readonly List<SplitterElement> _items;
        internal SplitterCollection(List<SplitterElement> items) { _items = items; }
        public SplitterElement this[int index] => _items[index];
    }

    /// <summary>The splitters here are never dragged, so Fixed is only recorded.</summary>
    public class SplitterElement
    {
        public bool Fixed { get; set; }
    }
}
