using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LuckyBagRule.Tests
{
    /// <summary>
    /// Starts the form as the program does, on a working file of its own, and answers the
    /// message boxes and dialogs it opens, in order, as a user would.
    /// </summary>
    public sealed class Ui : IDisposable
    {
        public readonly LuckyBagRuleForm Form;
        public readonly List<string> Messages = new List<string>();
        readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        readonly Timer timer = new Timer { Interval = 30 };
        readonly HashSet<Form> handled = new HashSet<Form>();
        readonly string workFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".work.xml");

        public Ui(string userId = "001", string billID = null)
        {
            Assert.True(Program.SignIn(userId, workFile));
            Form = billID == null ? new LuckyBagRuleForm() : new LuckyBagRuleForm(billID);
            Form.Show();
            Application.DoEvents();
            timer.Tick += delegate { AnswerOpenForms(); };
            timer.Start();
        }

        /// <summary>Queues the answer to the next message box: the button's text ("Yes", "No", "OK").</summary>
        public Ui Answer(params string[] buttons)
        {
            foreach (string b in buttons)
            {
                string button = b;
                answers.Enqueue(f => f.Controls.OfType<Button>().First(x => x.Text == button).PerformClick());
            }
            return this;
        }

        /// <summary>Queues what the user does in the next dialog.</summary>
        public Ui Dialog(Action<Form> act)
        {
            answers.Enqueue(act);
            return this;
        }

        void AnswerOpenForms()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f == Form || !f.Modal || handled.Contains(f) || !f.Visible) continue;
                handled.Add(f);
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                if (answers.Count == 0)
                {
                    f.Close();
                    continue;
                }
                answers.Dequeue()(f);
            }
        }

        /// <summary>Clicks a toolbar item as the user does.</summary>
        public void Click(ToolbarItems item)
        {
            Item(item).PerformClick();
            Application.DoEvents();
        }

        public BarItem Item(ToolbarItems item)
        {
            return Field<ToolbarManager>("_BarManager").GetBarItem(item);
        }

        public string Status(StatusbarItems item)
        {
            return Field<ToolbarManager>("_BarManager").GetBarItem(item).Caption;
        }

        /// <summary>Presses a key in the grid (the view's own key handling).</summary>
        public static void Key(GridView view, Keys key)
        {
            typeof(GridView).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new KeyEventArgs(key) });
            Application.DoEvents();
        }

        /// <summary>Types a character into the focused cell.</summary>
        public static void Type(GridView view, char c)
        {
            typeof(GridView).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new KeyPressEventArgs(c) });
            Application.DoEvents();
        }

        /// <summary>Clicks the row's header (the cell left of its first column) with the mouse.</summary>
        public static void ClickRowHeader(GridView view, int row)
        {
            DataGridView grid = view.GridControl.Grid;
            System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(-1, row, false);
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            foreach (string on in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
            {
                typeof(DataGridView).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { e });
            }
            Application.DoEvents();
        }

        /// <summary>Opens the cell's editor, enters the value and leaves it.</summary>
        public static void SetCell(GridView view, int row, string field, object value)
        {
            view.FocusedRowHandle = row;
            view.FocusedColumn = view.Columns[field];
            view.ShowEditor();
            view.EditingValue = value;
            view.PostEditor();
            Application.DoEvents();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        public T Field<T>(string name)
        {
            return (T)typeof(LuckyBagRuleForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Dispose()
        {
            timer.Stop();
            Form.Close();
            Form.Dispose();
            File.Delete(workFile);
        }
    }
}
