/*
 * Builds the main window around a nine-column DataTable that SampleLoader fills. The constructor
 * defines the columns, lays out the controls, then creates the loader and lists the table's rows.
 * Each list item is a SampleLoader.ListLine whose csrow and vbrow hold its own row index when that
 * row has a C# or VB project, so selection and both buttons read the table through them. The list
 * and the table stay index-aligned only because _fillList adds one item per row in row order, so
 * _fillList must run again after the table changes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SampleExplorer
{
    /// <summary>
    /// The main window: lists the samples that SampleLoader finds and shows the selected one.
    /// </summary>
    class MainRibbonForm : Form
    {
        private readonly DataTable _table;
        private readonly SampleLoader _loader;
        private readonly ListBox _sampleList;
        private readonly PictureBox _screenshot;
        private readonly TextBox _readme;
        private readonly Button _csButton;
        private readonly Button _vbButton;

        public MainRibbonForm()
        {
            //--------------------------------------
            // the sample table, in the column order of SampleLoader.LoadSampleInTable
            //
            _table = new DataTable("Samples");
            // The loader fills rows by column position, so reordering or inserting columns here
            // shifts every value it writes.
            _table.Columns.Add("Name", typeof(string));
            _table.Columns.Add("Language", typeof(string));
            _table.Columns.Add("HasScreenshot", typeof(string));
            // VB and CS are cast straight to bool in _fillList, so a row left DBNull in either
            // throws InvalidCastException there.
            _table.Columns.Add("VB", typeof(bool));
            _table.Columns.Add("CS", typeof(bool));
            _table.Columns.Add("Readme", typeof(string));
            _table.Columns.Add("Screenshot", typeof(Image));
            _table.Columns.Add("VBProjFile", typeof(string));
            _table.Columns.Add("CSProjFile", typeof(string));
            //--------------------------------------
            // layout: the list on the left, the selected sample on the right
            //
            _sampleList = new ListBox();
            _sampleList.Dock = DockStyle.Fill;
            _sampleList.SelectedIndexChanged += new EventHandler(_sampleList_SelectedIndexChanged);
            _screenshot = new PictureBox();
            _screenshot.Dock = DockStyle.Fill;
            _screenshot.SizeMode = PictureBoxSizeMode.Zoom;
            _readme = new TextBox();
            _readme.Dock = DockStyle.Fill;
            _readme.Multiline = true;
            _readme.ReadOnly = true;
            _readme.ScrollBars = ScrollBars.Vertical;
            _csButton = new Button();
            _csButton.Text = "Open C# Project";
            _csButton.AutoSize = true;
            _csButton.Enabled = false;
            _csButton.Click += new EventHandler(_csButton_Click);
            _vbButton = new Button();
            _vbButton.Text = "Open VB.NET Project";
            _vbButton.AutoSize = true;
            _vbButton.Enabled = false;
            _vbButton.Click += new EventHandler(_vbButton_Click);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Fill;
            buttons.AutoSize = true;
            buttons.Controls.Add(_csButton);
            buttons.Controls.Add(_vbButton);

            // Two columns at 35% and 65% give the list about 315 pixels of the 900-pixel client
            // width and the sample about 585. The right column splits into screenshot and readme
            // at 55/45, with an auto-sized third row for the buttons, while the list spans all
            // three rows.
            SampleLoader.C1TableLayoutPanel panel = new SampleLoader.C1TableLayoutPanel();
            panel.Dock = DockStyle.Fill;
            panel.ColumnCount = 2;
            panel.RowCount = 3;
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65));
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 55));
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 45));
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.Controls.Add(_sampleList, 0, 0);
            panel.SetRowSpan(_sampleList, 3);
            panel.Controls.Add(_screenshot, 1, 0);
            panel.Controls.Add(_readme, 1, 1);
            panel.Controls.Add(buttons, 1, 2);
            Controls.Add(panel);
            ClientSize = new Size(900, 600);
            //--------------------------------------
            // the loader reads the command line, fills the table and sets the title
            //
            Text = "";
            _loader = new SampleLoader(this, _table);
            // _fillList runs once here, so rows the loader adds later reach the list only if
            // _fillList is called again.
            _fillList();
        }

        /// <summary>
        /// Lists one line per table row, in row order.
        /// </summary>
        private void _fillList()
        {
            // Clearing first means a repeat call rebuilds the list instead of appending
            // duplicates.
            _sampleList.Items.Clear();
            for (int index = 0; index < _table.Rows.Count; index++)
            {
                DataRow row = _table.Rows[index];
                SampleLoader.ListLine line = new SampleLoader.ListLine(row["Name"] as string);
                if ((bool)row["CS"])
                {
                    // A row index of zero or more marks a language as available, and the selection
                    // handler and buttons test exactly that.
                    line.csrow = index;
                }
                if ((bool)row["VB"])
                {
                    line.vbrow = index;
                }
                _sampleList.Items.Add(line);
            }
        }

        private void _sampleList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SampleLoader.ListLine line = _sampleList.SelectedItem as SampleLoader.ListLine;
            if (line != null)
            {
                // SelectedIndex is used as a table row index, which holds because _fillList adds
                // items one per row in row order.
                DataRow row = _table.Rows[_sampleList.SelectedIndex];
                // The as casts turn a DBNull readme or screenshot into null, which empties the
                // text box and clears the picture.
                _readme.Text = row["Readme"] as string;
                _screenshot.Image = row["Screenshot"] as Image;
                _csButton.Enabled = line.csrow >= 0;
                _vbButton.Enabled = line.vbrow >= 0;
            }
        }

        /// <summary>
        /// Rechecks the line and its row although the button is disabled without one, then passes
        /// the CSProjFile cell; a DBNull cell arrives at Launch as null.
        /// </summary>
        private void _csButton_Click(object sender, EventArgs e)
        {
            SampleLoader.ListLine line = _sampleList.SelectedItem as SampleLoader.ListLine;
            if (line != null && line.csrow >= 0)
            {
                _loader.Launch(_table.Rows[line.csrow]["CSProjFile"] as string);
            }
        }

        /// <summary>
        /// Same as the C# handler, but through vbrow and the VBProjFile column.
        /// </summary>
        private void _vbButton_Click(object sender, EventArgs e)
        {
            SampleLoader.ListLine line = _sampleList.SelectedItem as SampleLoader.ListLine;
            if (line != null && line.vbrow >= 0)
            {
                _loader.Launch(_table.Rows[line.vbrow]["VBProjFile"] as string);
            }
        }
    }
}
