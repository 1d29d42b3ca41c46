// Stand-in for DevExpress.XtraEditors (XtraForm, PanelControl, date/combo/radio/check/lookup editors, SimpleButton, XtraInputBox): a small working replacement on System.Windows.Forms.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum VistaCalendarViewStyle { Default, YearView }

    public class FormIconOptions
    {
        private readonly Form owner;
        internal FormIconOptions(Form owner) { this.owner = owner; }
        public Icon Icon { get => owner.Icon; set => owner.Icon = value; }
    }

    public class XtraForm : Form
    {
        public XtraForm() { IconOptions = new FormIconOptions(this); }
        public FormIconOptions IconOptions { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        protected override void OnLoad(EventArgs e)
        {
            if (Appearance.Options.UseImage && Appearance.Image != null) BackgroundImage = Appearance.Image;
            base.OnLoad(e);
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Common part of the editors: a control hosting one standard control, with an edit value.</summary>
    public abstract class BaseEdit : Control
    {
        private SuperToolTip superTip;
        private readonly ToolTip toolTip = new ToolTip();
        protected readonly Control Inner;

        protected BaseEdit(Control inner)
        {
            Inner = inner;
            Inner.Dock = DockStyle.Fill;
            Controls.Add(Inner);
            Size = new Size(120, 20);
        }

        /// <summary>
        /// MenuManager and StyleController are only stored here and change neither menus nor look.
        /// In DevExpress, a StyleController applies its appearance and look-and-feel to the editor.
        /// </summary>
        public object MenuManager { get; set; }
        public object StyleController { get; set; }
        public SuperToolTip SuperTip { get => superTip; set { superTip = value; toolTip.SetToolTip(Inner, value?.GetText()); } }
        public abstract object EditValue { get; set; }
    }

    public class DateEdit : BaseEdit
    {
        private object editValue;
        private bool updating;
        private DateTimePicker Picker => (DateTimePicker)Inner;

        /// <summary>
        /// The picker has no clear button and no calendar view setting: Properties.ShowClear and
        /// VistaCalendarViewStyle only raise PropertiesChanged and are never read. In DevExpress,
        /// ShowClear shows a Clear button in the calendar and YearView opens the calendar on
        /// months.
        /// </summary>
        public DateEdit() : base(new DateTimePicker { Format = DateTimePickerFormat.Custom })
        {
            Properties.PropertiesChanged += (s, e) => ShowValue();
            Picker.ValueChanged += (s, e) => { if (!updating) { editValue = Picker.Value; ShowValue(); } };
            ShowValue();
        }

        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();
        public override object EditValue { get => editValue; set { editValue = value is DBNull ? null : value; ShowValue(); } }
        public DateTime DateTime { get => editValue is DateTime d ? d : DateTime.MinValue; set => EditValue = value; }

        private void ShowValue()
        {
            updating = true;
            try
            {
                Picker.Enabled = !Properties.ReadOnly;
                if (editValue is DateTime d && d >= Picker.MinDate && d <= Picker.MaxDate)
                {
                    Picker.CustomFormat = DisplayPattern();
                    Picker.Value = d;
                }
                else Picker.CustomFormat = " ";
            }
            finally { updating = false; }
        }

        /// <summary>The display pattern: the mask when it is the display format, else the display format, else the short date.</summary>
        private string DisplayPattern()
        {
            string format = Properties.Mask.UseMaskAsDisplayFormat && Properties.Mask.EditMask != "" ? Properties.Mask.EditMask
                : Properties.DisplayFormat.FormatString;
            DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
            switch (format)
            {
                case "": case "d": return info.ShortDatePattern;
                case "D": return info.LongDatePattern;
                case "t": return info.ShortTimePattern;
                case "T": return info.LongTimePattern;
                case "g": return info.ShortDatePattern + " " + info.ShortTimePattern;
                case "G": return info.ShortDatePattern + " " + info.LongTimePattern;
                case "y": case "Y": return info.YearMonthPattern;
                case "m": case "M": return info.MonthDayPattern;
                default: return format;
            }
        }
    }

    public class ComboBoxEdit : BaseEdit
    {
        private ComboBox Combo => (ComboBox)Inner;

        public ComboBoxEdit() : base(new ComboBox())
        {
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
            ApplyProperties();
        }

        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();
        public int SelectedIndex { get => Combo.SelectedIndex; set => Combo.SelectedIndex = value; }
        public override string Text { get => Combo.Text; set => EditValue = value; }

        public override object EditValue
        {
            get => Combo.SelectedItem ?? (Combo.DropDownStyle == ComboBoxStyle.DropDown && Combo.Text != "" ? Combo.Text : null);
            set
            {
                int index = value == null ? -1 : Combo.Items.IndexOf(value);
                if (index < 0 && value != null)
                    index = Combo.Items.Cast<object>().ToList().FindIndex(i => Convert.ToString(i) == Convert.ToString(value));
                Combo.SelectedIndex = index;
                if (index < 0 && Combo.DropDownStyle == ComboBoxStyle.DropDown) Combo.Text = Convert.ToString(value);
            }
        }

        private void ApplyProperties()
        {
            object selected = Combo.SelectedItem;
            Combo.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            if (!Combo.Items.Cast<object>().SequenceEqual(Properties.Items))
            {
                Combo.Items.Clear();
                Combo.Items.AddRange(Properties.Items.ToArray());
                if (selected != null) Combo.SelectedItem = selected;
            }
            Combo.Enabled = !Properties.ReadOnly;
        }
    }

    public class RadioGroup : BaseEdit
    {
        private int selectedIndex = -1;

        public RadioGroup() : base(new Panel())
        {
            Properties.PropertiesChanged += (s, e) => BuildButtons();
            Inner.Resize += (s, e) => ArrangeButtons();
        }

        public RepositoryItemRadioGroup Properties { get; } = new RepositoryItemRadioGroup();
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value < -1 || value >= Properties.Items.Count || value == selectedIndex) return;
                selectedIndex = value;
                for (int i = 0; i < Inner.Controls.Count; i++) ((RadioButton)Inner.Controls[i]).Checked = i == value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override object EditValue
        {
            get => selectedIndex < 0 ? null : Properties.Items[selectedIndex].Value;
            set => SelectedIndex = Properties.Items.FindIndex(i => Equals(i.Value, value));
        }

        private void BuildButtons()
        {
            if (Inner.Controls.Count == Properties.Items.Count) { ArrangeButtons(); return; }
            // With no edit value set, the item whose value is null (the edit value) is the selected one.
            if (selectedIndex < 0) selectedIndex = Properties.Items.FindIndex(i => i.Value == null);
            Inner.Controls.Clear();
            for (int i = 0; i < Properties.Items.Count; i++)
            {
                int index = i;
                RadioButton button = new RadioButton { Text = Properties.Items[i].Description, Checked = i == selectedIndex, AutoCheck = false };
                button.Click += (s, e) => SelectedIndex = index;
                Inner.Controls.Add(button);
            }
            ArrangeButtons();
        }

        private void ArrangeButtons()
        {
            int count = Inner.Controls.Count;
            if (count == 0) return;
            int perRow = Properties.Columns > 0 ? Properties.Columns : count;
            int rows = (count + perRow - 1) / perRow;
            int width = Inner.ClientSize.Width / perRow, height = Math.Max(18, Inner.ClientSize.Height / rows);
            for (int i = 0; i < count; i++)
                Inner.Controls[i].SetBounds(i % perRow * width + 4, i / perRow * height, width - 4, height);
        }
    }

    public class CheckEdit : BaseEdit
    {
        private CheckBox Box => (CheckBox)Inner;

        public CheckEdit() : base(new CheckBox())
        {
            Properties.PropertiesChanged += (s, e) => { Box.Text = Properties.Caption; Box.Enabled = !Properties.ReadOnly; };
        }

        public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();
        public bool Checked { get => Box.Checked; set => Box.Checked = value; }
        /// <summary>
        /// EditValue is always the bool of the box, and a non-bool value is set through
        /// Convert.ToBoolean. Properties.ValueChecked and ValueUnchecked are not used, unlike
        /// DevExpress, where EditValue gives and takes those values.
        /// </summary>
        public override object EditValue { get => Box.Checked; set => Box.Checked = value is bool b ? b : Convert.ToBoolean(value ?? false); }
    }

    public class SearchLookUpEdit : BaseEdit
    {
        private object editValue;
        private ComboBox Combo => (ComboBox)Inner;

        /// <summary>One entry of the list: the value of ValueMember shown as the text of DisplayMember.</summary>
        private class Entry
        {
            public object Value;
            public string Text;
            public override string ToString() => Text;
        }

        /// <summary>
        /// Here this is a plain drop-down list of DisplayMember texts, with no search box and no
        /// grid popup, and Properties.PopupView is never read. DevExpress shows that grid view with
        /// a find panel in its popup.
        /// </summary>
        public SearchLookUpEdit() : base(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList })
        {
            Properties.PropertiesChanged += (s, e) => LoadEntries();
            Combo.SelectionChangeCommitted += (s, e) => editValue = (Combo.SelectedItem as Entry)?.Value;
        }

        public RepositoryItemSearchLookUpEdit Properties { get; } = new RepositoryItemSearchLookUpEdit();

        public override object EditValue
        {
            get => editValue;
            set { editValue = value is DBNull ? null : value; ShowValue(); }
        }

        private void LoadEntries()
        {
            Combo.Items.Clear();
            foreach (object row in ListHelper.GetList(Properties.DataSource))
                Combo.Items.Add(new Entry
                {
                    Value = Properties.ValueMember == "" ? row : ListHelper.GetValue(row, Properties.ValueMember),
                    Text = Convert.ToString(Properties.DisplayMember == "" ? row : ListHelper.GetValue(row, Properties.DisplayMember))
                });
            ShowValue();
        }

        private void ShowValue()
        {
            Combo.SelectedIndex = Combo.Items.Cast<Entry>().ToList().FindIndex(en => editValue != null && Equals(en.Value, editValue));
        }
    }

    public class SimpleButton : Button
    {
        public SimpleButton() { ImageOptions = new SimpleButtonImageOptions(this); }
        public SimpleButtonImageOptions ImageOptions { get; }
        public object StyleController { get; set; }
        /// <summary>
        /// SuperTip is only stored here and no tooltip appears, unlike DevExpress, where a
        /// SimpleButton shows its SuperTip when the pointer rests on it.
        /// </summary>
        public SuperToolTip SuperTip { get; set; }
    }

    public class SimpleButtonImageOptions
    {
        private readonly Button owner;
        internal SimpleButtonImageOptions(Button owner) { this.owner = owner; }
        public Image Image
        {
            get => owner.Image;
            set { owner.Image = value; owner.ImageAlign = ContentAlignment.MiddleLeft; owner.TextImageRelation = TextImageRelation.ImageBeforeText; }
        }
    }

    public class XtraMessageShowingArgs : EventArgs
    {
        public XtraMessageShowingArgs(XtraForm form) { Form = form; }
        public XtraForm Form { get; }
    }

    public class XtraInputBoxArgs
    {
        public string Caption { get; set; } = "";
        public string Prompt { get; set; } = "";
        public BaseEdit Editor { get; set; }
        public object DefaultResponse { get; set; }
        public event EventHandler<XtraMessageShowingArgs> Showing;

        internal void RaiseShowing(XtraForm form) => Showing?.Invoke(this, new XtraMessageShowingArgs(form));
    }

    public static class XtraInputBox
    {
        /// <summary>Asks for a value with the given editor; returns its edit value, or null when cancelled.</summary>
        public static object Show(XtraInputBoxArgs args)
        {
            using (XtraForm form = new XtraForm
            {
                Text = args.Caption,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                ClientSize = new Size(360, 120)
            })
            {
                Control editor = (Control)args.Editor ?? new TextBox();
                if (args.Editor != null) args.Editor.EditValue = args.DefaultResponse;
                else editor.Text = Convert.ToString(args.DefaultResponse);
                Label prompt = new Label { Text = args.Prompt, Location = new Point(12, 12), AutoSize = true };
                editor.SetBounds(12, 36, 336, 22);
                // The button captions are fixed words here, where DevExpress takes them from its
                // localizer for the current culture.
                Button ok = new Button { Text = "Aceptar", DialogResult = DialogResult.OK, Location = new Point(192, 80) };
                Button cancel = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(273, 80) };
                form.Controls.AddRange(new Control[] { prompt, editor, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                args.RaiseShowing(form);
                DialogResult result = form.ShowDialog();
                form.Controls.Remove(editor);
                if (result != DialogResult.OK) return null;
                return args.Editor != null ? args.Editor.EditValue : editor.Text;
            }
        }
    }
}
