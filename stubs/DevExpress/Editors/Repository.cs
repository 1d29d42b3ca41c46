// Stand-in for DevExpress.XtraEditors.Controls, .Repository, .DXErrorProvider and .ViewInfo (editor settings, buttons, events): a small working replacement.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo, Glyph }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum EditValueChangedFiringMode { Default, Buffered }
    public enum CheckBoxStyle { Default, Custom, SvgToggle1 }

    public class EditorButtonImageOptions
    {
        public Image Image { get; set; }
    }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Combo) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut, SerializableAppearanceObject appearance,
            SerializableAppearanceObject appearanceHovered, SerializableAppearanceObject appearancePressed,
            SerializableAppearanceObject appearanceDisabled, string toolTip, object tag, SuperToolTip superTip, ToolTipAnchor toolTipAnchor)
        {
            Kind = kind;
            Caption = caption ?? "";
            Width = width;
            Enabled = enabled;
            Visible = visible;
            IsLeft = isLeft;
            ImageOptions = imageOptions ?? new EditorButtonImageOptions();
            Shortcut = shortcut;
            ToolTip = toolTip ?? "";
            Tag = tag;
            SuperTip = superTip;
        }

        /// <summary>
        /// Every property of the button is read-only here and set once by a constructor. In
        /// DevExpress, Caption, Width, Enabled, Visible and the other settings of an EditorButton
        /// can be changed after it is made.
        /// </summary>
        public ButtonPredefines Kind { get; }
        public string Caption { get; } = "";
        public int Width { get; } = -1;
        public bool Enabled { get; } = true;
        public bool Visible { get; } = true;
        public bool IsLeft { get; }
        public EditorButtonImageOptions ImageOptions { get; } = new EditorButtonImageOptions();
        public KeyShortcut Shortcut { get; }
        public string ToolTip { get; } = "";
        public object Tag { get; }
        public SuperToolTip SuperTip { get; }
    }

    public class EditorButtonCollection : List<EditorButton> { }

    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description) { Value = value; Description = description ?? ""; }
        public object Value { get; }
        public string Description { get; }
    }

    /// <summary>A list that tells its editor when it changes.</summary>
    public class NotifyingCollection<T> : List<T>
    {
        internal event EventHandler Changed;
        /// <summary>
        /// Only Add, AddRange and Clear raise Changed. Remove, Insert, the indexer and calls made
        /// through a List&lt;T&gt; reference change the items without telling the editor, unlike
        /// DevExpress, whose item collections report every change.
        /// </summary>
        public new void Add(T item) { base.Add(item); Changed?.Invoke(this, EventArgs.Empty); }
        public new void AddRange(IEnumerable<T> items) { base.AddRange(items); Changed?.Invoke(this, EventArgs.Empty); }
        public new void Clear() { base.Clear(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class ComboBoxItemCollection : NotifyingCollection<object> { }
    public class RadioGroupItemCollection : NotifyingCollection<RadioGroupItem> { }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class QueryCheckStateByValueEventArgs : EventArgs
    {
        public QueryCheckStateByValueEventArgs(object value) { Value = value; }
        public object Value { get; }
        public CheckState CheckState { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void QueryCheckStateByValueEventHandler(object sender, QueryCheckStateByValueEventArgs e);

    public class CheckBoxOptions
    {
        public CheckBoxStyle Style { get; set; }
    }

    public class CheckEditImageOptions
    {
        public Image ImageChecked { get; set; }
        public Image ImageGrayed { get; set; }
        public Image ImageUnchecked { get; set; }
    }

    public class MaskProperties
    {
        private string editMask = "";
        private bool useMask;
        internal event EventHandler Changed;
        public string EditMask { get => editMask; set { editMask = value ?? ""; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool UseMaskAsDisplayFormat { get => useMask; set { useMask = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    using DevExpress.XtraEditors.Controls;

    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool readOnly;
        internal event EventHandler PropertiesChanged;

        public string Name { get; set; } = "";
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get => readOnly; set { readOnly = value; OnPropertiesChanged(); } }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();

        public void BeginInit() { }
        public void EndInit() => OnPropertiesChanged();
        internal void OnPropertiesChanged() => PropertiesChanged?.Invoke(this, EventArgs.Empty);
    }

    public class RepositoryItemButtonEdit : RepositoryItem
    {
        private TextEditStyles textEditStyle;
        /// <summary>
        /// Buttons and ButtonClick are kept, but DateEdit, ComboBoxEdit and SearchLookUpEdit show
        /// no buttons, unlike DevExpress, where each button appears in the editor and a click on it
        /// fires ButtonClick.
        /// </summary>
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; OnPropertiesChanged(); } }
        public bool UseReadOnlyAppearance { get; set; } = true;
        public event ButtonPressedEventHandler ButtonClick;

        internal void RaiseButtonClick(object sender, EditorButton button) => ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        private bool showClear = true;
        private XtraEditors.VistaCalendarViewStyle viewStyle;

        public RepositoryItemDateEdit() { Mask.Changed += (s, e) => OnPropertiesChanged(); }
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();
        /// <summary>
        /// EditValueChangedFiringMode is only stored, so Buffered delays nothing here. In
        /// DevExpress it holds back EditValueChanged until typing pauses.
        /// </summary>
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public MaskProperties Mask { get; } = new MaskProperties();
        public bool ShowClear { get => showClear; set { showClear = value; OnPropertiesChanged(); } }
        public XtraEditors.VistaCalendarViewStyle VistaCalendarViewStyle { get => viewStyle; set { viewStyle = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() { Items.Changed += (s, e) => OnPropertiesChanged(); }
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        private int columns;
        public RepositoryItemRadioGroup() { Items.Changed += (s, e) => OnPropertiesChanged(); }
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public int Columns { get => columns; set { columns = value; OnPropertiesChanged(); } }
        public HorzAlignment GlyphAlignment { get; set; }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string caption = "";
        public string Caption { get => caption; set { caption = value ?? ""; OnPropertiesChanged(); } }
        /// <summary>
        /// CheckBoxOptions.Style and the images are stored, but the CheckEdit box draws none of
        /// them. In DevExpress, the SvgToggle1 style or custom images change how the check is
        /// painted.
        /// </summary>
        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();
        public CheckEditImageOptions ImageOptions { get; } = new CheckEditImageOptions();
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
        public object ValueGrayed { get; set; }
        public event QueryCheckStateByValueEventHandler QueryCheckStateByValue;

        /// <summary>The check state a cell value stands for: the event first, then ValueChecked/ValueUnchecked/ValueGrayed.</summary>
        internal CheckState GetCheckState(object value)
        {
            QueryCheckStateByValueEventArgs e = new QueryCheckStateByValueEventArgs(value);
            QueryCheckStateByValue?.Invoke(this, e);
            if (e.Handled) return e.CheckState;
            if (SameValue(value, ValueChecked)) return CheckState.Checked;
            if (SameValue(value, ValueUnchecked)) return CheckState.Unchecked;
            return CheckState.Indeterminate;
        }

        private static bool SameValue(object a, object b)
        {
            if (a is DBNull) a = null;
            if (Equals(a, b)) return true;
            if (a == null || b == null) return false;
            try { return Convert.ToDecimal(a) == Convert.ToDecimal(b); }
            catch { return false; }
        }
    }

    public class RepositoryItemSearchLookUpEdit : RepositoryItemButtonEdit
    {
        private object dataSource;
        private string valueMember = "", displayMember = "";
        public object DataSource { get => dataSource; set { dataSource = value; OnPropertiesChanged(); } }
        public string ValueMember { get => valueMember; set { valueMember = value ?? ""; OnPropertiesChanged(); } }
        public string DisplayMember { get => displayMember; set { displayMember = value ?? ""; OnPropertiesChanged(); } }
        public XtraGrid.Views.Grid.GridView PopupView { get; set; }
    }

    public class RepositoryItemProgressBar : RepositoryItem { }

    public class RepositoryItemCollection : List<RepositoryItem> { }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, User1 }

    public class GetErrorIconEventArgs : EventArgs
    {
        public GetErrorIconEventArgs(ErrorType errorType) { ErrorType = errorType; }
        public ErrorType ErrorType { get; }
        public Image ErrorIcon { get; set; }
    }

    public delegate void GetErrorIconEventHandler(GetErrorIconEventArgs e);

    public class DXErrorProvider : Component
    {
        public static event GetErrorIconEventHandler GetErrorIcon;

        /// <summary>The icon of an error type: the one a GetErrorIcon handler gives (null when none does).</summary>
        public static Image GetErrorIconInternal(ErrorType type)
        {
            GetErrorIconEventArgs e = new GetErrorIconEventArgs(type);
            GetErrorIcon?.Invoke(e);
            return e.ErrorIcon;
        }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>How an editor cell is drawn: CalcViewInfo places the error icon inside the cell.</summary>
    public class BaseEditViewInfo
    {
        public bool ShowErrorIcon { get; set; }
        public bool FillBackground { get; set; }
        public Image ErrorIcon { get; set; }
        internal Rectangle Bounds { get; set; }
        internal Rectangle ErrorIconBounds { get; private set; }

        public void CalcViewInfo(Graphics g)
        {
            if (!ShowErrorIcon || ErrorIcon == null) { ErrorIconBounds = Rectangle.Empty; return; }
            int size = Math.Min(Math.Min(ErrorIcon.Height, 16), Bounds.Height - 2);
            ErrorIconBounds = new Rectangle(Bounds.Right - size - 2, Bounds.Top + (Bounds.Height - size) / 2, size, size);
        }
    }
}
