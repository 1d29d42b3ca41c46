// Stand-in for DevExpress.XtraLayout (LayoutControl, groups, items): places each item's control and caption where the designer put them and stretches the items on the right and bottom edges.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    /// <summary>
    /// Only two of the DevExpress values exist here; OnlyInCustomization and OnlyInRuntime are
    /// absent, so an item is either laid out and shown or hidden.
    /// </summary>
    public enum LayoutVisibility { Always, Never }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, Custom }
    public enum TextAlignModeItem { UseParentOptions, AutoSize, CustomSize }

    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        private LayoutVisibility visibility;

        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public int TextToControlDistance { get; set; } = 5;
        public TextAlignModeItem TextAlignMode { get; set; }
        public AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();
        public LayoutVisibility Visibility { get => visibility; set { visibility = value; Owner?.PerformLayout(); } }

        internal LayoutControl Owner { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
        /// <summary>
        /// MinSize, MaxSize and SizeConstraintsType are only stored: Arrange and PlaceControl never
        /// read them, so an item can shrink to zero or grow past its limit, unlike DevExpress,
        /// where custom constraints bound the item's size.
        /// </summary>
        public Size MaxSize { get; set; }
        public Size MinSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem
    {
        public bool AllowHotTrack { get; set; }
    }

    public class LayoutGroupItemCollection : List<BaseLayoutItem> { }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; } = DefaultBoolean.Default;
        public bool GroupBordersVisible { get; set; } = true;
        public LayoutGroupItemCollection Items { get; } = new LayoutGroupItemCollection();
    }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public class LayoutControl : Control, ISupportInitialize
    {
        private const int RootIndent = 10, ItemPadding = 2;
        private static readonly Padding GroupIndent = new Padding(12, 30, 12, 12);
        private LayoutControlGroup root;
        private readonly Dictionary<LayoutControlItem, Label> captions = new Dictionary<LayoutControlItem, Label>();
        private readonly List<Tuple<Rectangle, string>> frames = new List<Tuple<Rectangle, string>>();
        private readonly Dictionary<LayoutControlItem, int> designHeights = new Dictionary<LayoutControlItem, int>();
        private int initCount;

        public LayoutControl() { SetStyle(ControlStyles.ResizeRedraw, true); }

        public LayoutControlGroup Root { get => root; set { root = value; PerformLayout(); } }
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public void BeginInit() => initCount++;
        public void EndInit()
        {
            if (initCount > 0) initCount--;
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (initCount > 0 || root == null) return;
            frames.Clear();
            int dw = Math.Max(-root.Size.Width / 2, Width - root.Size.Width), dh = Math.Max(-root.Size.Height / 2, Height - root.Size.Height);
            Rectangle content = new Rectangle(RootIndent, RootIndent, root.Size.Width - 2 * RootIndent, root.Size.Height - 2 * RootIndent);
            Arrange(root, content, true, true, dw, dh, true);
            Invalidate();
        }

        /// <summary>Places the items of a group whose design content area is given; items touching a stretching edge take the size change.</summary>
        private void Arrange(LayoutControlGroup group, Rectangle content, bool stretchX, bool stretchY, int dw, int dh, bool shown)
        {
            foreach (BaseLayoutItem item in group.Items)
            {
                item.Owner = this;
                bool sx = stretchX && item.Location.X + item.Size.Width >= content.Width - 1;
                bool sy = stretchY && item.Location.Y + item.Size.Height >= content.Height - 1;
                Rectangle r = new Rectangle(content.X + item.Location.X, content.Y + item.Location.Y,
                    Math.Max(0, item.Size.Width + (sx ? dw : 0)), Math.Max(0, item.Size.Height + (sy ? dh : 0)));
                bool visible = shown && item.Visibility != LayoutVisibility.Never;
                if (item is LayoutControlGroup inner)
                {
                    Padding indent = inner.GroupBordersVisible ? GroupIndent : Padding.Empty;
                    if (inner.GroupBordersVisible && visible) frames.Add(Tuple.Create(r, inner.TextVisible ? inner.Text : ""));
                    Rectangle innerContent = new Rectangle(r.X + indent.Left, r.Y + indent.Top, item.Size.Width - indent.Horizontal, item.Size.Height - indent.Vertical);
                    Arrange(inner, innerContent, sx, sy, sx ? dw : 0, sy ? dh : 0, visible);
                }
                else if (item is LayoutControlItem control && control.Control != null) PlaceControl(control, r, sy, visible);
            }
        }

        private void PlaceControl(LayoutControlItem item, Rectangle r, bool stretchY, bool visible)
        {
            Control control = item.Control;
            if (!designHeights.ContainsKey(item)) designHeights[item] = control.Height;
            r.Inflate(-ItemPadding, -ItemPadding);
            int textWidth = 0;
            if (!captions.TryGetValue(item, out Label caption) && item.TextVisible && item.Text != "")
            {
                caption = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.Transparent };
                captions[item] = caption;
                Controls.Add(caption);
            }
            if (caption != null)
            {
                caption.Text = item.Text;
                caption.Font = item.AppearanceItemCaption.GetFont(Font);
                if (!item.AppearanceItemCaption.ForeColor.IsEmpty) caption.ForeColor = item.AppearanceItemCaption.ForeColor;
                int measured = TextRenderer.MeasureText(item.Text, caption.Font).Width;
                // UseParentOptions is treated here like AutoSize, as the larger of TextSize and
                // the measured text, whereas DevExpress takes the mode from the parent's text
                // options.
                textWidth = item.TextAlignMode == TextAlignModeItem.CustomSize ? item.TextSize.Width : Math.Max(item.TextSize.Width, measured);
                caption.Visible = visible && item.TextVisible;
                if (caption.Visible) textWidth += item.TextToControlDistance; else textWidth = 0;
            }
            int designHeight = designHeights[item];
            int height = stretchY || designHeight >= r.Height - 1 ? r.Height : designHeight;
            control.SetBounds(r.X + textWidth, r.Y, Math.Max(0, r.Width - textWidth), height);
            caption?.SetBounds(r.X, r.Y, Math.Max(0, textWidth - item.TextToControlDistance), Math.Min(height, Math.Max(20, caption.PreferredHeight)));
            control.Visible = visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (Tuple<Rectangle, string> frame in frames)
            {
                Rectangle r = frame.Item1;
                r.Width -= 1;
                r.Height -= 1;
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
                using (Font bold = new Font(Font, FontStyle.Bold))
                    TextRenderer.DrawText(e.Graphics, frame.Item2, bold, new Rectangle(r.X + 8, r.Y + 4, r.Width - 16, 20), ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
