// Stand-in for DevExpress.XtraBars and DevExpress.XtraBars.Ribbon (bar items, ribbon, ribbon form): a small working replacement on System.Windows.Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars
{
    public enum BarItemLinkAlignment { Default, Left, Right }

    public class BarItemImageOptions
    {
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; } = DefaultBoolean.Default;
    }

    public class BarItemAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public abstract class BarItem : Component
    {
        private string caption = "";

        protected BarItem() { ItemAppearance.Normal.Changed += (s, e) => OnChanged(); }

        public string Caption { get => caption; set { caption = value ?? ""; OnChanged(); } }
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public BarItemAppearance ItemAppearance { get; } = new BarItemAppearance();
        public SuperToolTip SuperTip { get; set; }
        public event ItemClickEventHandler ItemClick;

        /// <summary>The ribbon that lists this item; it is the sender of ItemClick.</summary>
        internal RibbonControl Ribbon { get; set; }
        internal event EventHandler Changed;

        public void PerformClick() => ItemClick?.Invoke((object)Ribbon ?? this, new ItemClickEventArgs(this, null));

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class BarButtonItem : BarItem
    {
        public RibbonItemStyles RibbonStyle { get; set; } = RibbonItemStyles.All;
    }

    public class BarStaticItem : BarItem { }

    public class BarEditItem : BarItem
    {
        public BarItemLinkAlignment Alignment { get; set; }
        public int EditWidth { get; set; }
    }

    public class BarItemLink
    {
        internal BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>
    /// Only Default, Large and All are defined here, while DevExpress also has SmallWithText and
    /// SmallWithoutText. Every button is drawn the same whatever RibbonStyle says.
    /// </summary>
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, All = 7 }

    public class RibbonBarItems : List<BarItem>
    {
        private readonly RibbonControl owner;
        internal RibbonBarItems(RibbonControl owner) { this.owner = owner; }

        public new void AddRange(IEnumerable<BarItem> items)
        {
            foreach (BarItem item in items) { item.Ribbon = owner; Add(item); }
        }
    }

    public class BarItemLinkCollection : List<BarItemLink>
    {
        internal Action Changed;
        public BarItemLink Add(BarItem item)
        {
            BarItemLink link = new BarItemLink(item);
            base.Add(link);
            Changed?.Invoke();
            return link;
        }
    }

    public class RibbonPageGroup : Component
    {
        public RibbonPageGroup() { ItemLinks.Changed = () => Page?.Ribbon?.Rebuild(); }
        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        internal RibbonPage Page { get; set; }
    }

    public class RibbonPageGroupCollection : List<RibbonPageGroup>
    {
        private readonly RibbonPage owner;
        internal RibbonPageGroupCollection(RibbonPage owner) { this.owner = owner; }
        public new void AddRange(IEnumerable<RibbonPageGroup> groups)
        {
            foreach (RibbonPageGroup group in groups) { group.Page = owner; Add(group); }
            owner.Ribbon?.Rebuild();
        }
    }

    public class RibbonPage : Component
    {
        public RibbonPage() { Groups = new RibbonPageGroupCollection(this); }
        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
        public RibbonPageGroupCollection Groups { get; }
        internal RibbonControl Ribbon { get; set; }
    }

    public class RibbonPageCollection : List<RibbonPage>
    {
        private readonly RibbonControl owner;
        internal RibbonPageCollection(RibbonControl owner) { this.owner = owner; }
        public new void AddRange(IEnumerable<RibbonPage> pages)
        {
            foreach (RibbonPage page in pages) { page.Ribbon = owner; Add(page); }
            owner.Rebuild();
        }
    }

    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; } = true;
    }

    /// <summary>
    /// This ApplicationMenu holds no items and shows nothing, and its BeginInit and EndInit do
    /// nothing. In DevExpress it is the popup menu of the ribbon's application button.
    /// </summary>
    public class ApplicationMenu : Component, ISupportInitialize
    {
        public ApplicationMenu() { }
        public ApplicationMenu(IContainer container) { container?.Add(this); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>
    /// The ribbon: one tab per page, each page a row of groups, each group its buttons with image
    /// and caption. A click on a button raises the item's ItemClick.
    /// </summary>
    public class RibbonControl : UserControl, ISupportInitialize
    {
        /// <summary>
        /// Pages are shown as WinForms tabs and groups as panels of flat buttons. DevExpress
        /// instead paints its own ribbon, with small items, galleries and groups that collapse when
        /// space runs out.
        /// </summary>
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly ToolTip toolTip = new ToolTip();
        private readonly Dictionary<BarItem, List<Button>> buttons = new Dictionary<BarItem, List<Button>>();
        private int initCount;

        public RibbonControl()
        {
            Items = new RibbonBarItems(this);
            Pages = new RibbonPageCollection(this);
            Dock = DockStyle.Top;
            Height = 130;
            Controls.Add(tabs);
        }

        public BarItemImageOptions ApplicationButtonImageOptions { get; } = new BarItemImageOptions();
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
        public BarEditItem SearchEditItem { get; } = new BarEditItem();
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();
        public RibbonBarItems Items { get; }
        public RibbonPageCollection Pages { get; }
        /// <summary>
        /// Here MaxItemId is a plain stored number that nothing reads.
        /// </summary>
        public int MaxItemId { get; set; }

        public void BeginInit() => initCount++;
        public void EndInit()
        {
            if (initCount > 0) initCount--;
            Rebuild();
        }

        internal void Rebuild()
        {
            if (initCount > 0) return;
            foreach (BarItem item in buttons.Keys) item.Changed -= Item_Changed;
            buttons.Clear();
            tabs.SuspendLayout();
            foreach (TabPage old in tabs.TabPages.Cast<TabPage>().ToList()) { tabs.TabPages.Remove(old); old.Dispose(); }
            foreach (RibbonPage page in Pages)
            {
                TabPage tab = new TabPage(page.Text) { Name = page.Name };
                FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
                tab.Controls.Add(row);
                foreach (RibbonPageGroup group in page.Groups)
                    row.Controls.Add(CreateGroup(group, row));
                tabs.TabPages.Add(tab);
            }
            tabs.ResumeLayout();
        }

        private Control CreateGroup(RibbonPageGroup group, Control row)
        {
            Panel box = new Panel { Name = group.Name, Margin = new Padding(0, 0, 4, 0), Height = row.ClientSize.Height - 2 };
            Label caption = new Label { Text = group.Text, Dock = DockStyle.Bottom, Height = 16, TextAlign = ContentAlignment.MiddleCenter, ForeColor = SystemColors.GrayText };
            box.Controls.Add(caption);
            int x = 2;
            foreach (BarItemLink link in group.ItemLinks)
            {
                Button button = CreateButton(link.Item);
                button.SetBounds(x, 2, button.Width, Math.Max(40, box.Height - 22));
                box.Controls.Add(button);
                x += button.Width + 2;
            }
            box.Width = Math.Max(x + 4, TextRenderer.MeasureText(group.Text, caption.Font).Width + 12);
            row.Resize += (s, e) => box.Height = row.ClientSize.Height - 2;
            box.Paint += (s, e) => e.Graphics.DrawLine(SystemPens.ControlDark, box.Width - 1, 2, box.Width - 1, box.Height - 2);
            return box;
        }

        private Button CreateButton(BarItem item)
        {
            Button button = new Button
            {
                Name = item.Name,
                FlatStyle = FlatStyle.Flat,
                TextImageRelation = TextImageRelation.ImageAboveText,
                ImageAlign = ContentAlignment.TopCenter,
                TextAlign = ContentAlignment.BottomCenter,
                Size = new Size(96, 72),
                Tag = item
            };
            button.FlatAppearance.BorderSize = 0;
            button.Click += (s, e) => item.PerformClick();
            if (!buttons.TryGetValue(item, out List<Button> list))
            {
                buttons[item] = list = new List<Button>();
                item.Changed += Item_Changed;
            }
            list.Add(button);
            UpdateButton(button, item);
            return button;
        }

        private void Item_Changed(object sender, EventArgs e)
        {
            BarItem item = (BarItem)sender;
            if (buttons.TryGetValue(item, out List<Button> list))
                foreach (Button button in list) UpdateButton(button, item);
        }

        private void UpdateButton(Button button, BarItem item)
        {
            button.Text = item.Caption;
            button.Image = item.ImageOptions.LargeImage ?? item.ImageOptions.Image;
            button.BackColor = item.ItemAppearance.Normal.BackColor.IsEmpty || item.ItemAppearance.Normal.BackColor == Color.Transparent
                ? SystemColors.Control : item.ItemAppearance.Normal.BackColor;
            button.Width = Math.Min(140, Math.Max(64, TextRenderer.MeasureText(item.Caption, button.Font).Width / 2 + 16));
            toolTip.SetToolTip(button, item.SuperTip?.GetText() ?? item.Caption);
        }
    }

    /// <summary>
    /// Adds nothing to XtraForm. A DevExpress RibbonForm instead draws the ribbon into its own
    /// title bar.
    /// </summary>
    public class RibbonForm : DevExpress.XtraEditors.XtraForm { }
}
