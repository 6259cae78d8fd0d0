// Stand-in for the DevExpress WinForms suite (XtraBars and XtraTab), written on Windows Forms: a Bar is a
// ToolStrip whose items are ToolStripButtons/ToolStripLabels kept in step with their BarItems.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// These arguments carry nothing here, while in DevExpress they give the clicked Item and its
    /// Link.
    /// </summary>
    public class ItemClickEventArgs : EventArgs { }

    public class Bar : ToolStrip
    {
        public Bar()
        {
            GripStyle = ToolStripGripStyle.Hidden;
        }

        public List<BarItemLink> ItemLinks { get; } = new List<BarItemLink>();

        public BarItemLink AddItem(BarItem item)
        {
            return InsertItem(null, item);
        }

        /// <summary>Puts the item before <paramref name="before"/> (at the end when null).</summary>
        public BarItemLink InsertItem(BarItemLink before, BarItem item)
        {
            BarItemLink link = new BarItemLink(this, item);
            int index = before == null ? -1 : ItemLinks.IndexOf(before);
            ItemLinks.Insert(index < 0 ? ItemLinks.Count : index, link);
            item.Links.Add(link);
            item.Update();
            Rebuild();
            return link;
        }

        internal void Rebuild()
        {
            SuspendLayout();
            Items.Clear();
            foreach (BarItemLink link in ItemLinks)
            {
                if (link.BeginGroup && Items.Count > 0)
                {
                    Items.Add(new ToolStripSeparator());
                }
                Items.Add(link.Tool);
            }
            ResumeLayout();
        }
    }

    public class BarItemLink
    {
        bool beginGroup;

        internal BarItemLink(Bar bar, BarItem item)
        {
            Bar = bar;
            Tool = item.CreateTool();
            Tool.Click += delegate { item.PerformClick(); };
        }

        internal Bar Bar { get; }
        internal ToolStripItem Tool { get; }

        /// <summary>A separator before the item.</summary>
        public bool BeginGroup
        {
            get { return beginGroup; }
            set { beginGroup = value; Bar.Rebuild(); }
        }
    }

    public class BarItem : Component
    {
        string caption = "", name;
        int imageIndex = -1;
        Image glyph;
        bool enabled = true, visible = true;

        public string Caption { get { return caption; } set { caption = value ?? ""; Update(); } }
        public int ImageIndex { get { return imageIndex; } set { imageIndex = value; Update(); } }
        public Image Glyph { get { return glyph; } set { glyph = value; Update(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; Update(); } }
        public bool Visible { get { return visible; } set { visible = value; Update(); } }
        public string Name { get { return name; } set { name = value; Update(); } }
        public BorderStyles Border { get; set; }
        public List<BarItemLink> Links { get; } = new List<BarItemLink>();

        public event ItemClickEventHandler ItemClick;

        /// <summary>Raises ItemClick when the item is enabled.</summary>
        public void PerformClick()
        {
            if (enabled)
            {
                ItemClick?.Invoke(this, new ItemClickEventArgs());
            }
        }

        internal virtual ToolStripItem CreateTool()
        {
            return new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.ImageAndText, TextImageRelation = TextImageRelation.ImageBeforeText };
        }

        internal void Update()
        {
            foreach (BarItemLink link in Links)
            {
                ToolStripItem tool = link.Tool;
                tool.Text = caption;
                tool.Name = name;
                tool.Image = glyph;
                if (glyph == null)
                {
                    tool.ImageIndex = imageIndex;
                }
                tool.Enabled = enabled;
                tool.Visible = visible;
            }
        }
    }

    public class BarButtonItem : BarItem { }

    public class BarStaticItem : BarItem
    {
        internal override ToolStripItem CreateTool()
        {
            return new ToolStripLabel();
        }
    }

    public class PopupMenu : Component, ISupportInitialize
    {
        readonly ContextMenuStrip menu = new ContextMenuStrip();

        /// <summary>
        /// The context menu here never gets any items, so this shows an empty menu at the point,
        /// while a DevExpress PopupMenu shows the bar items linked to it.
        /// </summary>
        public void ShowPopup(Point p)
        {
            menu.Show(p);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraTab
{
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public int SelectedTabPageIndex
        {
            get { return SelectedIndex; }
            set { SelectedIndex = value; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class XtraTabPage : TabPage { }
}
