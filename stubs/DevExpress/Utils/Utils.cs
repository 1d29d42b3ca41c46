// Stand-in for DevExpress.Utils, DevExpress.LookAndFeel and DevExpress.Data (appearances, tool tips, image lists, enums): a small working replacement.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum FormatType { None, Numeric, DateTime }
    public enum HorzAlignment { Default, Near, Center, Far }
    /// <summary>
    /// Only Default and Top exist here; DevExpress also has Center and Bottom.
    /// </summary>
    public enum VertAlignment { Default, Top }
    public enum ToolTipAnchor { Default }

    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; }

        /// <summary>Formats a value as the grid and editors show it: "c2" or "{0:c2}" style strings.</summary>
        internal string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            if (FormatType == FormatType.None || string.IsNullOrEmpty(FormatString)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (FormatString.Contains("{0")) return string.Format(CultureInfo.CurrentCulture, FormatString, value);
            return value is IFormattable f ? f.ToString(FormatString, CultureInfo.CurrentCulture) : value.ToString();
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseImage { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
    }

    public class AppearanceObject
    {
        private Color backColor, foreColor;
        private Font font;
        private FontStyle fontStyleDelta;
        private Image image;
        internal event EventHandler Changed;

        public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get => foreColor; set { foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
        public Font Font { get => font; set { font = value; Options.UseFont = value != null; OnChanged(); } }
        public FontStyle FontStyleDelta { get => fontStyleDelta; set { fontStyleDelta = value; OnChanged(); } }
        public Image Image { get => image; set { image = value; OnChanged(); } }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>The font to draw with: the own font, or the given one with FontStyleDelta added.</summary>
        internal Font GetFont(Font baseFont)
        {
            Font f = Font ?? baseFont;
            return FontStyleDelta == FontStyle.Regular || f == null ? f : new Font(f, f.Style | FontStyleDelta);
        }
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    public abstract class BaseToolTipItem { }
    public class ToolTipTitleItem : BaseToolTipItem { public string Text { get; set; } = ""; }
    public class ToolTipItem : BaseToolTipItem { public string Text { get; set; } = ""; }
    public class ToolTipSeparatorItem : BaseToolTipItem { }

    public class ToolTipItemCollection : List<BaseToolTipItem> { }

    public class SuperToolTip
    {
        public ToolTipItemCollection Items { get; } = new ToolTipItemCollection();

        /// <summary>The tip as plain text, one line per item.</summary>
        internal string GetText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (BaseToolTipItem item in Items)
            {
                if (item is ToolTipTitleItem t) sb.AppendLine(t.Text);
                else if (item is ToolTipItem i) sb.AppendLine(i.Text);
                else sb.AppendLine("――――――");
            }
            return sb.ToString().TrimEnd();
        }
    }

    /// <summary>
    /// Resource form of an image list: a PNG strip of square images laid side by side, each as
    /// wide as the strip is high. A .resx entry is a ResXFileRef to such a PNG with this type.
    /// </summary>
    public class ImageCollectionStreamer
    {
        public ImageCollectionStreamer(Stream stream)
        {
            using (Bitmap strip = new Bitmap(stream))
            {
                int size = strip.Height;
                for (int x = 0; size > 0 && x + size <= strip.Width; x += size)
                    Images.Add(strip.Clone(new Rectangle(x, 0, size, size), strip.PixelFormat));
            }
        }

        internal List<Image> Images { get; } = new List<Image>();
    }

    public class ImageCollectionImages
    {
        private readonly List<Image> images = new List<Image>();
        private readonly List<string> keys = new List<string>();

        public int Count => images.Count;
        public Image this[int index] => images[index];
        public Image this[string key] { get { int i = keys.IndexOf(key); return i < 0 ? null : images[i]; } }

        public void SetKeyName(int index, string name)
        {
            if (index < 0 || index >= images.Count) throw new ArgumentOutOfRangeException(nameof(index));
            keys[index] = name;
        }

        internal void Load(IEnumerable<Image> source)
        {
            images.Clear();
            keys.Clear();
            foreach (Image image in source)
            {
                images.Add(image);
                keys.Add("");
            }
        }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        private ImageCollectionStreamer stream;

        public ImageCollection() { }
        public ImageCollection(IContainer container) { container?.Add(this); }

        public ImageCollectionImages Images { get; } = new ImageCollectionImages();

        public ImageCollectionStreamer ImageStream
        {
            get => stream;
            set { stream = value; Images.Load(value?.Images ?? Enumerable.Empty<Image>()); }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.Utils.Menu
{
    internal static class NamespaceDeclaration { }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        /// <summary>
        /// The name is only stored and this stub applies no skin, whereas setting it in DevExpress
        /// repaints the controls that use this look and feel in the named skin.
        /// </summary>
        public string SkinName { get; set; } = "";
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel() { }
        public DefaultLookAndFeel(IContainer container) { container?.Add(this); }
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}

namespace DevExpress.Data
{
    /// <summary>
    /// DevExpress also offers Min, Max, Custom and None, which are absent here.
    /// </summary>
    public enum SummaryItemType { Sum, Count, Average }
    public enum ColumnSortOrder { None, Ascending, Descending }
}
