// Stand-in for the maker's book record editor (LORVAVEX.MINETRA.WinForms.eBook.xEBC110014): one record of a book, an editor per template header field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.WinForms.eBook
{
    /// <summary>
    /// Edits record DocumentNumber of book BookId; when there is no such record it starts a new one (with OnlyOneDocument,
    /// or when DocumentNumber is 0). Each editor is named after its field; Save writes through InsertinBook/UpdateinBook.
    /// </summary>
    public class xEBC110014 : Form
    {
        private readonly TableLayoutPanel fieldsPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(8) };
        private readonly Label statusLabel = new Label { Name = "StatusLabel", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Dictionary<string, (string FileName, byte[] Data)> chosenFiles = new Dictionary<string, (string, byte[])>(StringComparer.OrdinalIgnoreCase);
        private List<CLS_Template_Fields> fields = new List<CLS_Template_Fields>();
        private string bookName;
        private bool isNew;

        public xEBC110014()
        {
            Name = "xEBC110014";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 360);
            fieldsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            fieldsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            var saveButton = new Button { Name = "SaveButton", Text = "Guardar", Width = 90 };
            var closeButton = new Button { Name = "CloseButton", Text = "Cerrar", Width = 90 };
            saveButton.Click += (s, e) => Save();
            closeButton.Click += (s, e) => Close();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.RightToLeft, Width = 200 };
            buttons.Controls.AddRange(new Control[] { closeButton, saveButton });
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 36, Padding = new Padding(8, 4, 8, 4) };
            bottom.Controls.Add(statusLabel);
            bottom.Controls.Add(buttons);
            Controls.Add(fieldsPanel);
            Controls.Add(bottom);
            CancelButton = closeButton;
        }

        public bool OnlyOneDocument { get; set; }
        public int BookId { get; set; }
        public int DocumentNumber { get; set; }

        private static string ConnectionString => GLOBAL.CONFIG.SystemConnectionString;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                LoadDocument();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                BeginInvoke((MethodInvoker)Close);
            }
        }

        private void LoadDocument()
        {
            var book = new CLS_Book { ConnectionString = ConnectionString };
            bookName = book.GetBookName(BookId);
            if (string.IsNullOrEmpty(bookName)) throw new Exception($"No existe el book con Id {BookId}.");
            fields = book.GetTemplateFields(BookId).Where(f => char.ToUpperInvariant(f.SectionType) == 'E').ToList();
            DataTable rows = SqlHelper.ExecuteDatatable($"SELECT * FROM [{book.GetHeaderTableName(BookId)}] WHERE NUM_DOC = @id AND NUM_DOC > 0",
                new Hashtable { { "@id", DocumentNumber } }, ConnectionString, 0);
            if (rows.Rows.Count == 0 && !OnlyOneDocument && DocumentNumber > 0)
                throw new Exception($"No existe el documento {DocumentNumber} en el book [{bookName}].");
            isNew = rows.Rows.Count == 0;
            fieldsPanel.SuspendLayout();
            foreach (CLS_Template_Fields field in fields)
            {
                fieldsPanel.Controls.Add(new Label { Text = string.IsNullOrEmpty(field.Description) ? field.FieldName : field.Description, AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Left, Margin = new Padding(3, 6, 6, 3) });
                fieldsPanel.Controls.Add(CreateEditor(field, isNew ? DBNull.Value : rows.Rows[0][field.FieldName]));
            }
            fieldsPanel.ResumeLayout();
            ShowTitle();
        }

        private Control CreateEditor(CLS_Template_Fields field, object value)
        {
            string text = value == DBNull.Value ? "" : Convert.ToString(value);
            switch ((field.FieldType ?? "").ToUpperInvariant())
            {
                case "FECHA":
                    var picker = new DateTimePicker { Name = field.FieldName, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Width = 160 };
                    if (value == DBNull.Value) picker.Checked = false;
                    else picker.Value = Convert.ToDateTime(value);
                    return picker;
                case "NUMERO":
                case "CLAVE":
                    var number = new TextBox { Name = field.FieldName, Text = text, TextAlign = HorizontalAlignment.Right, Width = 160 };
                    number.KeyPress += (s, e) => e.Handled = !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && "-.,".IndexOf(e.KeyChar) < 0;
                    return number;
                case "ARCHIVO":
                    var file = new TextBox { Name = field.FieldName, Text = text, ReadOnly = true, Dock = DockStyle.Fill };
                    var browse = new Button { Name = field.FieldName + "Button", Text = "...", Width = 32, Dock = DockStyle.Right };
                    browse.Click += (s, e) => ChooseFile(field.FieldName, file);
                    var box = new Panel { Height = 24, Dock = DockStyle.Fill, Margin = new Padding(3) };
                    box.Controls.Add(file);
                    box.Controls.Add(browse);
                    return box;
                default:
                    var textBox = new TextBox { Name = field.FieldName, Text = text, Dock = DockStyle.Fill, MaxLength = field.Length > 0 ? field.Length : 32767 };
                    if (field.MultiLine) { textBox.Multiline = true; textBox.Height = 60; textBox.ScrollBars = ScrollBars.Vertical; }
                    return textBox;
            }
        }

        private void ChooseFile(string fieldName, TextBox fileBox)
        {
            using (var dialog = new OpenFileDialog { Title = fieldName })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                chosenFiles[fieldName] = (Path.GetFileName(dialog.FileName), File.ReadAllBytes(dialog.FileName));
                fileBox.Text = Path.GetFileName(dialog.FileName);
            }
        }

        /// <summary>Writes the record (a new one gets its folio from InsertinBook) and the files chosen for its attachment fields.</summary>
        private void Save()
        {
            try
            {
                List<CLS_FieldValues> values = fields.Select(f => new CLS_FieldValues(f.FieldName, GetValue(f))).ToList();
                if (isNew) DocumentNumber = Functions.InsertinBook(bookName, values, null, ConnectionString);
                else if (Functions.UpdateinBook(bookName, values, null, DocumentNumber, ConnectionString) == 0)
                    throw new Exception($"No existe el documento {DocumentNumber} en el book [{bookName}].");
                isNew = false;
                var attachments = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };
                foreach (KeyValuePair<string, (string FileName, byte[] Data)> file in chosenFiles)
                    attachments.Save(new CLS_FileFieldAttachInfo
                    {
                        BookId = BookId, SectionType = "E", RowId = DocumentNumber, FieldName = file.Key, FileName = file.Value.FileName,
                        FileData = file.Value.Data, FileSize = file.Value.Data.LongLength, UserInitials = GLOBAL.gUsuario?.Iniciales, UploadDate = DateTime.Now
                    });
                chosenFiles.Clear();
                ShowTitle();
                statusLabel.Text = $"Documento {DocumentNumber} guardado.";
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Guardar: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private string GetValue(CLS_Template_Fields field)
        {
            Control editor = fieldsPanel.Controls.Find(field.FieldName, true).First();
            if (editor is DateTimePicker picker) return picker.Checked ? picker.Value.ToString("yyyy-MM-dd HH:mm:ss") : "";
            return editor.Text;
        }

        private void ShowTitle() => Text = isNew ? $"{bookName} - Nuevo documento" : $"{bookName} - Documento {DocumentNumber}";
    }
}
