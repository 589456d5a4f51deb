using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using CS_Part_UDA_Into_Drawing_List_ML018;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CS_Part_UDA_Into_Drawing_List_ML018.Tests
{
    /// <summary>
    /// Runs the program's window on a copy of the sample model, as a user would: rows typed into
    /// the grid, Start clicked, every message box answered and its text kept.
    /// </summary>
    internal sealed class WindowRun : IDisposable
    {
        public readonly string ModelPath = Path.GetTempFileName();
        public readonly XDocument Model = XDocument.Load("SampleModel.xml");
        public readonly MainDialog Dialog;
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.Yes;
        private readonly WindowContext context = new WindowContext();

        public WindowRun()
        {
            Dialog = new MainDialog();
            Dialog.Show();
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)Dialog.Controls.Find(name, false)[0];
        }

        /// <summary>
        /// Adds a row; entries are pairs of source and text for an ADVANCED_INPUT row.
        /// </summary>
        public void AddRow(string source, string from, string target, string type, string to, params string[] entries)
        {
            DataGridView rows = Find<DataGridView>("rowsGrid");
            DataGridView entriesGrid = Find<DataGridView>("entriesGrid");
            Find<Button>("addRowButton").PerformClick();
            // The cell that a new row puts into edit is left before the row is filled.
            rows.CurrentCell = null;
            DataGridViewRow row = rows.Rows[rows.Rows.Count - 1];
            row.SetValues(source, from, target, type, to);
            rows.CurrentCell = row.Cells[1];
            for (int i = 0; i < entries.Length; i += 2)
            {
                Find<Button>("addEntryButton").PerformClick();
                entriesGrid.CurrentCell = null;
                entriesGrid.Rows[entriesGrid.Rows.Count - 1].SetValues(entries[i], entries[i + 1]);
            }
        }

        public XDocument Start()
        {
            Model.Save(ModelPath);
            Environment.SetEnvironmentVariable("TS_MODEL", ModelPath);
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += answerMessageBoxes;
                timer.Start();
                Button start = Find<Button>("startButton");
                // Set here, as Mono puts its own context in place when a control is made.
                SynchronizationContext.SetSynchronizationContext(context);
                start.PerformClick();
                DateTime end = DateTime.Now.AddSeconds(30);
                while (!start.Enabled && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
            }
            if (context.Error != null)
                throw context.Error;
            return XDocument.Load(ModelPath);
        }

        private void answerMessageBoxes(object sender, EventArgs e)
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is MainDialog)).ToList())
            {
                Messages.Add(string.Join("\n", box.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box))));
                List<Button> buttons = box.Controls.OfType<Button>().ToList();
                (buttons.FirstOrDefault(b => b.Text == Answer.ToString()) ?? buttons[0]).PerformClick();
            }
        }

        /// <summary>
        /// Keeps the first exception of the calls that the worker passes to the window's thread,
        /// which Mono would drop.
        /// </summary>
        private sealed class WindowContext : SynchronizationContext
        {
            private readonly WindowsFormsSynchronizationContext window = new WindowsFormsSynchronizationContext();
            public Exception Error;

            public override void Post(SendOrPostCallback callback, object state)
            {
                window.Post(s =>
                {
                    try
                    {
                        callback(s);
                    }
                    catch (Exception e)
                    {
                        Error = Error ?? e;
                    }
                }, state);
            }
        }

        /// <summary>
        /// A field of a drawing in the model file: an attribute, else the value of its UDA.
        /// </summary>
        public static string Field(XDocument model, string drawingId, string name)
        {
            XElement drawing = model.Root.Elements().Single(e => (string)e.Attribute("Id") == drawingId);
            return (string)drawing.Attribute(name) ??
                drawing.Elements("Uda").Where(u => (string)u.Attribute("Name") == name).Select(u => (string)u.Attribute("Value")).SingleOrDefault();
        }

        public void Dispose()
        {
            Dialog.Dispose();
            File.Delete(ModelPath);
        }
    }
}
