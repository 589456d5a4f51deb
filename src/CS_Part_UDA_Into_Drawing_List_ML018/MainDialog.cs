/*
 * Builds the window in code, turns its grid rows into DialogData and runs a
 * DrawingAttributeUpdater with them on a BackgroundWorker. The entries of each ADVANCED_INPUT row
 * are kept in that row's Tag as a list of source-and-text pairs. They are swapped in and out of
 * the entries grid as the focus moves between rows. Start reads every row and the shared options,
 * then builds a new updater, hands it this window and starts the worker; Cancel only asks the
 * worker to stop. During a run the updater reaches the window through the public progress methods,
 * which change the controls on the window's thread. When the run ends, Start is enabled again and
 * the updater shows its messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Tekla.Structures.Drawing;
using cs_net_lib;

namespace CS_Part_UDA_Into_Drawing_List_ML018
{
    /// <summary>
    /// The program's window: rows that each copy a source value into a drawing field, the entries
    /// of the selected ADVANCED_INPUT row, the options, the progress of a run, Start and Cancel.
    /// </summary>
    public class MainDialog : Form
    {
        #region private_variables
        /// <summary>
        /// Home x position of the count label; SetPositionDrawingCounter subtracts its offset from
        /// this, so an offset of 30 puts the label at 650.
        /// </summary>
        private const int countLabelLeft = 680;

        private readonly CSLocalization csLocalization = new CSLocalization();
        private readonly BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// A new updater is made on each Start; DoWork and RunWorkerCompleted use whichever was
        /// made last.
        /// </summary>
        private DrawingAttributeUpdater updater;
        /// <summary>
        /// The rows-grid row whose entries are shown in entriesGrid and written back to its Tag by
        /// keepEntries; null until a row first gets the focus.
        /// </summary>
        private DataGridViewRow entriesRow;

        private DataGridView rowsGrid;
        private DataGridView entriesGrid;
        private ComboBox drawingTypeBox;
        private CheckBox fromOriginalPartBox;
        private ProgressBar progressBar;
        private Label drawingNameLabel;
        private Label countLabel;
        private Button startButton;
        private Button cancelButton;
        #endregion

        #region constructor
        public MainDialog()
        {
            Text = "Part UDA into drawing list";
            ClientSize = new System.Drawing.Size(760, 500);

            // The column order matters: startButton_Click reads the cells of a row by index 0 to 4
            // in exactly this order.
            rowsGrid = grid("rowsGrid", 10, 170, "addRowButton", "Add row");
            rowsGrid.Columns.Add(comboColumn("Source", typeof(SourceAttributes)));
            rowsGrid.Columns.Add("From", "From text");
            rowsGrid.Columns.Add(comboColumn("Target", typeof(TargetAttributes)));
            rowsGrid.Columns.Add(comboColumn("Type", typeof(ParserInp.TargetTypes)));
            rowsGrid.Columns.Add("To", "To text");
            rowsGrid.CurrentCellChanged += rowsGrid_CurrentCellChanged;

            add(new Label(), "entriesLabel", 10, 222, 740, 20, "Entries of the selected ADVANCED_INPUT row:");
            // keepEntries reads column 0 as the source name and column 1 as the text.
            entriesGrid = grid("entriesGrid", 244, 90, "addEntryButton", "Add entry");
            entriesGrid.Columns.Add(comboColumn("Source", typeof(SourceAttributes)));
            entriesGrid.Columns.Add("Text", "Text");

            add(new Label(), "drawingTypeLabel", 10, 372, 95, 20, "Drawing type:");
            drawingTypeBox = add(new ComboBox(), "drawingTypeBox", 110, 368, 230, 24, null);
            drawingTypeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (DrawingTypes drawingType in Enum.GetValues(typeof(DrawingTypes)))
                drawingTypeBox.Items.Add(drawingType);
            // Starting at index 0 means SelectedItem is never null when startButton_Click casts it
            // to DrawingTypes.
            drawingTypeBox.SelectedIndex = 0;
            fromOriginalPartBox = add(new CheckBox(), "fromOriginalPartBox", 360, 368, 200, 24, "From original part");

            progressBar = add(new ProgressBar(), "progressBar", 10, 402, 740, 22, null);
            drawingNameLabel = add(new Label(), "drawingNameLabel", 10, 432, 600, 20, string.Empty);
            countLabel = add(new Label(), "countLabel", countLabelLeft, 432, 70, 20, string.Empty);
            countLabel.AutoSize = true;

            startButton = add(new Button(), "startButton", 594, 464, 75, 26, "Start");
            startButton.Click += startButton_Click;
            cancelButton = add(new Button(), "cancelButton", 675, 464, 75, 26, "Cancel");
            cancelButton.Click += cancelButton_Click;

            // Both flags are needed: without them, reporting progress and CancelAsync throw
            // InvalidOperationException.
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        /// <summary>
        /// Names and places the control, sets its text unless text is null, adds it to the form,
        /// and returns it typed, so the caller can keep it in a field.
        /// </summary>
        private T add<T>(T control, string name, int left, int top, int width, int height, string text) where T : Control
        {
            control.Name = name;
            control.SetBounds(left, top, width, height);
            if (text != null)
                control.Text = text;
            Controls.Add(control);
            return control;
        }

        /// <summary>
        /// A grid whose rows are added with the button under it.
        /// </summary>
        private DataGridView grid(string name, int top, int height, string buttonName, string buttonText)
        {
            // With AllowUserToAddRows off there is no empty new-row at the end, so every row in
            // Rows is one the user added and Start reads it; EditOnEnter opens a combo cell on the
            // first click.
            DataGridView grid = add(new DataGridView(), name, 10, top, 740, height, null);
            grid.AllowUserToAddRows = false;
            grid.EditMode = DataGridViewEditMode.EditOnEnter;
            // The button sits 4 pixels under its grid, so for rowsGrid (top 10, height 170) it is
            // at 184; the lambda captures this grid.
            add(new Button(), buttonName, 10, top + height + 4, 90, 26, buttonText).Click += (sender, e) => grid.Rows.Add();
            return grid;
        }

        /// <summary>
        /// The items are the enum's names as strings, so a cell's Value is a name string, or null
        /// when nothing was picked; parse turns it back into the enum.
        /// </summary>
        private static DataGridViewComboBoxColumn comboColumn(string header, Type enumType)
        {
            DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
            column.HeaderText = header;
            column.Width = 150;
            column.Items.AddRange(Enum.GetNames(enumType));
            return column;
        }
        #endregion

        #region public_variables
        public CSLocalization CSLocalization
        {
            get { return csLocalization; }
        }
        #endregion

        #region events
        /// <summary>
        /// Shows the entries of the row that has the focus; each row keeps its own in its Tag.
        /// </summary>
        private void rowsGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Staying in the same row, for example moving between its cells, must not save and
            // reload the entries grid.
            if (rowsGrid.CurrentRow == entriesRow)
                return;

            // The previous row's entries are saved before the grid is cleared; in the other order
            // they would be lost.
            keepEntries();
            entriesRow = rowsGrid.CurrentRow;
            entriesGrid.Rows.Clear();
            if (entriesRow != null && entriesRow.Tag != null)
            {
                foreach (string[] entry in (List<string[]>)entriesRow.Tag)
                    entriesGrid.Rows.Add(entry);
            }
        }

        /// <summary>
        /// Replaces entriesRow.Tag with a new list of {source name, text} pairs copied from
        /// entriesGrid; cells never filled stay null in the pair.
        /// </summary>
        private void keepEntries()
        {
            if (entriesRow == null)
                return;

            List<string[]> entries = new List<string[]>();
            foreach (DataGridViewRow entry in entriesGrid.Rows)
                entries.Add(new[] { (string)entry.Cells[0].Value, (string)entry.Cells[1].Value });
            entriesRow.Tag = entries;
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // EndEdit commits a cell still being edited, so its value is in Cell.Value.
            // keepEntries then stores the focused row's entries, which are otherwise only saved
            // when the focus moves.
            rowsGrid.EndEdit();
            entriesGrid.EndEdit();
            keepEntries();
            List<DialogData> dialogDatas = new List<DialogData>();

            foreach (DataGridViewRow row in rowsGrid.Rows)
            {
                DialogData dialogData = new DialogData();
                dialogData.sourceAttribute = parse<SourceAttributes>(row.Cells[0].Value);
                dialogData.textBoxFrom = Convert.ToString(row.Cells[1].Value);
                dialogData.targetAttribute = parse<TargetAttributes>(row.Cells[2].Value);
                dialogData.targetType = parse<ParserInp.TargetTypes>(row.Cells[3].Value);
                dialogData.textBoxTo = Convert.ToString(row.Cells[4].Value);
                // The same option values go into every row.
                dialogData.drawingType = (DrawingTypes)drawingTypeBox.SelectedItem;
                dialogData.fromOriginalPart = fromOriginalPartBox.Checked;

                if (row.Tag != null)
                {
                    foreach (string[] entry in (List<string[]>)row.Tag)
                    {
                        dialogData.sourceAttributes.Add(parse<SourceAttributes>(entry[0]));
                        // A null text becomes empty, so textInputs stays index-aligned with
                        // sourceAttributes.
                        dialogData.textInputs.Add(entry[1] ?? string.Empty);
                    }
                }
                dialogDatas.Add(dialogData);
            }

            updater = new DrawingAttributeUpdater(new DrawingHandler(), dialogDatas, csLocalization);
            updater.Dialog = this;
            // Start stays disabled until RunWorkerCompleted, so RunWorkerAsync is never called
            // while the worker is busy, which would throw.
            startButton.Enabled = false;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// An empty or null cell gives default(T), the enum's zero value. A name is parsed
        /// case-sensitively, and a name that is not in the enum throws ArgumentException.
        /// </summary>
        private static T parse<T>(object value)
        {
            return string.IsNullOrEmpty(value as string) ? default(T) : (T)Enum.Parse(typeof(T), (string)value);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending; the run stops only where the updater
            // checks it.
            worker.CancelAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            updater.ProcessDrawings(worker);
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressBar keeps its default 0 to 100 range, so a percentage outside it throws
            // ArgumentOutOfRangeException.
            progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the window's thread once DoWork has returned, whether or not the run was
        /// cancelled.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            startButton.Enabled = true;
            updater.ShowMessages();
        }
        #endregion

        #region progress
        // The updater calls these from the worker thread; the controls are changed on the window's.
        private void onWindowThread(MethodInvoker action)
        {
            // Invoke blocks the worker thread until the window thread has run the action, so the
            // updater continues only after the control has changed.
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }

        public void SetExportLabelCount(int counter, int drawingNumber)
        {
            // For counter 3 and drawingNumber 5 the label reads "3 / 5".
            onWindowThread(() => countLabel.Text = counter + " / " + drawingNumber);
        }

        public void SetExportLabelDrawingName(string drawingName)
        {
            onWindowThread(() => drawingNameLabel.Text = drawingName);
        }

        /// <summary>
        /// Moves the count label left by the given offset, so that a longer count still fits.
        /// </summary>
        public void SetPositionDrawingCounter(int offset)
        {
            onWindowThread(() => countLabel.Left = countLabelLeft - offset);
        }

        public void SetProgressControlsForModifyDrawings(string text, double maxValue, double value)
        {
            onWindowThread(() =>
            {
                drawingNameLabel.Text = text;
                countLabel.Text = value + " / " + maxValue;
                // For value 2 and maxValue 5 the bar is set to 40; the count label shows the
                // doubles as written, "2 / 5".
                progressBar.Value = (int)(value * 100 / maxValue);
            });
        }
        #endregion
    }
}
