// Stand-in for the DevExpress WinForms suite (XtraEditors), written on Windows Forms: each editor is a Control
// holding a real TextBox or CheckBox; EditValue is written straight back to the bound DataRow on every change.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo }

    public enum BorderStyles { Default, NoBorder }

    public class EditorButton
    {
        public EditorButton() { }
        /// <summary>
        /// The kind is ignored here, while in DevExpress it gives the button a predefined look,
        /// such as a drop-down arrow for Combo.
        /// </summary>
        public EditorButton(ButtonPredefines kind) { }
    }

    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; Valid = true; }
        public object Value { get; set; }
        public bool Valid { get; set; }
    }

    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>An editor's Properties: changes are passed to the editor that owns them.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        bool readOnly;
        internal event EventHandler Changed;
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; OnChanged(); } }
        internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem { }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption = "";
        public string Caption { get { return caption; } set { caption = value ?? ""; OnChanged(); } }
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form { }

    public class XtraUserControl : UserControl
    {
        public bool EnableIXtraResizeableControlInterfaceProxy { get; set; }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }

    /// <summary>
    /// Base of the editors: a Control around a real inner control. A data binding on EditValue only pushes
    /// row values into the editor; every change of EditValue is written to the bound row at once.
    /// </summary>
    public class BaseEdit : Control
    {
        readonly RepositoryItem properties;
        object editValue;
        /// <summary>True while the editor itself puts a value into the inner control.</summary>
        protected bool Showing;

        protected BaseEdit(RepositoryItem properties, Control inner)
        {
            SetStyle(ControlStyles.Selectable, false);
            this.properties = properties;
            properties.Changed += delegate { ApplyProperties(); };
            Inner = inner;
            inner.Dock = DockStyle.Fill;
            Controls.Add(inner);
            DataBindings.CollectionChanged += (s, e) =>
            {
                Binding b = e.Element as Binding;
                if (b == null)
                {
                    return;
                }
                // In WinForms a binding writes back on validation by default. Here it never writes
                // back itself, and WriteBack stores each EditValue change in the current row at
                // once.
                b.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                // Mono leaves the editor as it was when the table empties, and (when the table was empty at
                // binding time) when the current row changes
                DataTable table = b.DataSource as DataTable;
                if (table != null)
                {
                    table.DefaultView.ListChanged += (o, c) =>
                    {
                        BindingManagerBase bm = b.BindingManagerBase;
                        if (bm != null && bm.Count == 0)
                        {
                            EditValue = null;
                        }
                        else if (bm != null && c.ListChangedType == ListChangedType.ItemChanged && c.NewIndex == bm.Position)
                        {
                            b.ReadValue();
                        }
                    };
                }
            };
        }

        protected Control Inner { get; }

        protected override Size DefaultSize { get { return new Size(100, 20); } }

        public RepositoryItem Properties { get { return properties; } }

        public bool EnterMoveNextControl { get; set; }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return editValue; }
            set { SetEditValue(value, true); }
        }

        protected void SetEditValue(object value, bool show)
        {
            if (Equals(editValue, value))
            {
                return;
            }
            editValue = value;
            if (show)
            {
                Showing = true;
                try { ShowValue(); }
                finally { Showing = false; }
            }
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            WriteBack();
        }

        /// <summary>Puts EditValue into the inner control.</summary>
        protected virtual void ShowValue() { }

        protected virtual void ApplyProperties() { }

        void WriteBack()
        {
            Binding b = DataBindings["EditValue"];
            BindingManagerBase bm = b == null ? null : b.BindingManagerBase;
            if (bm == null || bm.Count == 0 || bm.Position < 0)
            {
                return;
            }
            DataRowView view = bm.Current as DataRowView;
            string field = b.BindingMemberInfo.BindingField;
            if (view == null || !view.Row.Table.Columns.Contains(field))
            {
                return;
            }
            DataRow row = view.Row;
            Type type = row.Table.Columns[field].DataType;
            object v = editValue ?? DBNull.Value;
            if (v is string && type != typeof(string) && ((string)v).Trim() == "")
            {
                v = DBNull.Value;
            }
            if (v != DBNull.Value && !type.IsInstanceOfType(v))
            {
                try { v = Convert.ChangeType(v, type); }
                catch (Exception) { return; }
            }
            if (!Equals(row[field], v))
            {
                row[field] = v;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter && EnterMoveNextControl)
            {
                // the next control in tab order that is not part of this editor
                Control root = FindForm() ?? Parent, next = this;
                do
                {
                    next = root == null ? null : root.GetNextControl(next, true);
                }
                while (next != null && (Contains(next) || !next.CanSelect || !next.TabStop));
                if (next != null)
                {
                    next.Select();
                }
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Inner.Focus();
        }

        protected override void OnTabStopChanged(EventArgs e)
        {
            base.OnTabStopChanged(e);
            Inner.TabStop = TabStop;
        }
    }

    public class TextEdit : BaseEdit
    {
        public TextEdit() : this(new RepositoryItemTextEdit(), new TextBox()) { }

        protected TextEdit(RepositoryItemTextEdit properties, TextBox box) : base(properties, box)
        {
            Box = box;
            box.TextChanged += delegate
            {
                if (!Showing)
                {
                    SetEditValue(ParseText(box.Text), false);
                }
                OnTextChanged(EventArgs.Empty);
            };
        }

        protected TextBox Box { get; }

        public override string Text
        {
            get { return Box == null ? base.Text : Box.Text; }
            set { if (Box == null) base.Text = value; else Box.Text = value ?? ""; }
        }

        /// <summary>The EditValue for the typed text.</summary>
        protected virtual object ParseText(string text)
        {
            return text;
        }

        protected virtual string FormatValue(object value)
        {
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value);
        }

        protected override void ShowValue()
        {
            Box.Text = FormatValue(EditValue);
        }

        protected override void ApplyProperties()
        {
            Box.ReadOnly = Properties.ReadOnly;
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new RepositoryItemTextEdit(), new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical }) { }
    }

    /// <summary>A date box that may be empty (EditValue null or DBNull), with a button that drops down a calendar.</summary>
    public class DateEdit : TextEdit
    {
        readonly Button button = new Button { Dock = DockStyle.Right, Width = 18, Text = "▼", FlatStyle = FlatStyle.Flat, TabStop = false };
        /// <summary>The value last shown: what a typed text that is not a whole date leaves in place.</summary>
        object lastGood;

        public DateEdit() : base(new RepositoryItemDateEdit(), new TextBox())
        {
            button.FlatAppearance.BorderSize = 0;
            button.Font = new Font(button.Font.FontFamily, 6f);
            button.Click += delegate { ShowCalendar(); };
            Controls.Add(button);
            Box.Leave += delegate { Showing = true; ShowValue(); Showing = false; };
        }

        public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }

        /// <summary>The date; DateTime.MinValue when empty.</summary>
        public DateTime DateTime
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
        }

        protected override object ParseText(string text)
        {
            DateTime d;
            if (text.Trim() == "")
            {
                return DBNull.Value;
            }
            // Only these two invariant patterns are accepted, while a DevExpress DateEdit parses
            // by its mask and the current culture. Text that does not match keeps the last shown
            // value.
            return DateTime.TryParseExact(text.Trim(), new[] { "yyyy-M-d", "yyyy/M/d" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : lastGood;
        }

        protected override void ShowValue()
        {
            lastGood = EditValue;
            base.ShowValue();
        }

        protected override string FormatValue(object value)
        {
            // Dates always show as yyyy-MM-dd here, while DevExpress formats them by the current
            // culture's short date pattern by default.
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : "";
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            button.Enabled = !Properties.ReadOnly;
        }

        void ShowCalendar()
        {
            MonthCalendar calendar = new MonthCalendar { MaxSelectionCount = 1 };
            if (EditValue is DateTime)
            {
                calendar.SetDate((DateTime)EditValue);
            }
            ToolStripDropDown drop = new ToolStripDropDown { Padding = Padding.Empty };
            drop.Items.Add(new ToolStripControlHost(calendar) { Margin = Padding.Empty, Padding = Padding.Empty });
            calendar.DateSelected += delegate (object s, DateRangeEventArgs e)
            {
                EditValue = e.Start.Date;
                drop.Close();
            };
            drop.Show(this, new Point(0, Height));
        }
    }

    public class CheckEdit : BaseEdit
    {
        readonly CheckBox box;

        public CheckEdit() : base(new RepositoryItemCheckEdit(), new CheckBox())
        {
            box = (CheckBox)Inner;
            SetEditValue(false, true);
            box.CheckedChanged += delegate
            {
                if (!Showing)
                {
                    SetEditValue(box.Checked, false);
                }
            };
        }

        public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }

        public bool AutoSizeInLayoutControl { get; set; }

        public bool Checked
        {
            get { return box.Checked; }
        }

        protected override void ShowValue()
        {
            object v = EditValue;
            box.Checked = v != null && v != DBNull.Value && Convert.ToBoolean(v);
        }

        protected override void ApplyProperties()
        {
            box.Text = Properties.Caption;
            box.AutoCheck = !Properties.ReadOnly;
        }
    }
}
