/*
 * A dialog that collects which plots to move and where. Setup fills the plot list and the chart
 * list and picks a default destination; after that, ticking a plot, switching the radio buttons or
 * picking a chart all run UpdateOkButton, which keeps OK enabled only while at least one plot is
 * ticked and the destination is valid. OK copies the ticked positions and the destination into
 * fields and closes; the caller reads them through GetResult, WhichCurves and WhichExistingChart
 * after the dialog has closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Moves plots of a chart to another chart: the user ticks the plots and picks an existing
    /// chart or a new one. The choice is kept when OK is clicked; closing any other way gives
    /// Result.CANCEL.
    /// </summary>
    public class EditCurvesWindow : Form
    {
        public enum Result { CANCEL, MOVE_TO_EXISTING_CHART, MOVE_TO_NEW_CHART };

        private System.ComponentModel.IContainer components = null;
        private Result _result;
        private int _existing_chart;
        private List<int> _curves;
        private Label curvesLabel;
        private CheckedListBox curvesListBox;
        private RadioButton existingChartRadioButton;
        private ComboBox existingChartComboBox;
        private RadioButton newChartRadioButton;
        private Button okButton;
        private Button cancelButton;

        public EditCurvesWindow()
        {
            InitializeComponent();
            // These defaults are what the getters return if the dialog closes without OK: CANCEL,
            // chart -1 and no plots.
            _result = Result.CANCEL;
            _existing_chart = -1;
            _curves = new List<int>();
        }

        /// <summary>
        /// The names of the chart's plots, and the names of the charts they can go to.
        /// </summary>
        public void Setup(List<string> curves, List<string> charts)
        {
            curvesListBox.Items.Clear();
            foreach (string curve in curves) curvesListBox.Items.Add(curve);
            existingChartComboBox.Items.Clear();
            foreach (string chart in charts) existingChartComboBox.Items.Add(chart);
            // With no other chart the plots can only go to a new one.
            existingChartRadioButton.Enabled = (charts.Count > 0);
            if (charts.Count > 0)
            {
                // Setting these raises SelectedIndexChanged and CheckedChanged, which call
                // choice_Changed; the explicit call below still sets the state when no event
                // fires.
                existingChartComboBox.SelectedIndex = 0;
                existingChartRadioButton.Checked = true;
            }
            else newChartRadioButton.Checked = true;
            UpdateOkButton(0);
        }

        public Result GetResult()
        {
            return _result;
        }

        /// <summary>
        /// The position, in the list given to Setup, of the chart chosen.
        /// </summary>
        public int WhichExistingChart()
        {
            return _existing_chart;
        }

        /// <summary>
        /// The positions of the ticked plots, in ascending order.
        /// </summary>
        public List<int> WhichCurves()
        {
            // A copy, so the caller cannot change the stored list.
            return new List<int>(_curves);
        }

        /// <summary>
        /// Takes the tick count as a parameter because during ItemCheck CheckedIndices still holds
        /// the old count.
        /// </summary>
        private void UpdateOkButton(int checked_count)
        {
            okButton.Enabled = (checked_count > 0) &&
                (newChartRadioButton.Checked || (existingChartComboBox.SelectedIndex >= 0));
            existingChartComboBox.Enabled = existingChartRadioButton.Checked;
        }

        private void curvesListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck comes before the check state changes, so the count is the one to come.
            int count = curvesListBox.CheckedIndices.Count;
            // Example: with two plots ticked, unticking one gives 2, minus 1 for its current
            // Checked state, plus 0 for its new Unchecked state, so 1.
            if (e.CurrentValue == CheckState.Checked) count--;
            if (e.NewValue == CheckState.Checked) count++;
            UpdateOkButton(count);
        }

        private void choice_Changed(object sender, EventArgs e)
        {
            UpdateOkButton(curvesListBox.CheckedIndices.Count);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            _curves = new List<int>();
            foreach (int index in curvesListBox.CheckedIndices) _curves.Add(index);
            // Sorted so that WhichCurves gives ascending positions whatever order CheckedIndices
            // yields.
            _curves.Sort();
            if (newChartRadioButton.Checked) _result = Result.MOVE_TO_NEW_CHART;
            else
            {
                // For a new chart this field is left as it was, -1 from the constructor.
                _existing_chart = existingChartComboBox.SelectedIndex;
                _result = Result.MOVE_TO_EXISTING_CHART;
            }
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.curvesLabel = new System.Windows.Forms.Label();
            this.curvesListBox = new System.Windows.Forms.CheckedListBox();
            this.existingChartRadioButton = new System.Windows.Forms.RadioButton();
            this.existingChartComboBox = new System.Windows.Forms.ComboBox();
            this.newChartRadioButton = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // curvesLabel
            // 
            this.curvesLabel.AutoSize = true;
            this.curvesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.curvesLabel.Location = new System.Drawing.Point(12, 9);
            this.curvesLabel.Name = "curvesLabel";
            this.curvesLabel.Size = new System.Drawing.Size(119, 20);
            this.curvesLabel.TabIndex = 0;
            this.curvesLabel.Text = "Plots to move:";
            // 
            // curvesListBox
            // 
            this.curvesListBox.CheckOnClick = true;
            this.curvesListBox.BackColor = System.Drawing.SystemColors.Window;
            this.curvesListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.curvesListBox.Location = new System.Drawing.Point(16, 34);
            this.curvesListBox.Name = "curvesListBox";
            this.curvesListBox.Size = new System.Drawing.Size(352, 130);
            this.curvesListBox.TabIndex = 1;
            this.curvesListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.curvesListBox_ItemCheck);
            // 
            // existingChartRadioButton
            // 
            this.existingChartRadioButton.AutoSize = true;
            this.existingChartRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.existingChartRadioButton.Location = new System.Drawing.Point(16, 177);
            this.existingChartRadioButton.Name = "existingChartRadioButton";
            this.existingChartRadioButton.Size = new System.Drawing.Size(140, 24);
            this.existingChartRadioButton.TabIndex = 2;
            this.existingChartRadioButton.Text = "Existing chart:";
            this.existingChartRadioButton.UseVisualStyleBackColor = true;
            this.existingChartRadioButton.CheckedChanged += new System.EventHandler(this.choice_Changed);
            // 
            // existingChartComboBox
            // 
            this.existingChartComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.existingChartComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.existingChartComboBox.Location = new System.Drawing.Point(168, 177);
            this.existingChartComboBox.Name = "existingChartComboBox";
            this.existingChartComboBox.Size = new System.Drawing.Size(200, 24);
            this.existingChartComboBox.TabIndex = 3;
            this.existingChartComboBox.SelectedIndexChanged += new System.EventHandler(this.choice_Changed);
            // 
            // newChartRadioButton
            // 
            this.newChartRadioButton.AutoSize = true;
            this.newChartRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.newChartRadioButton.Location = new System.Drawing.Point(16, 210);
            this.newChartRadioButton.Name = "newChartRadioButton";
            this.newChartRadioButton.Size = new System.Drawing.Size(103, 24);
            this.newChartRadioButton.TabIndex = 4;
            this.newChartRadioButton.Text = "New chart";
            this.newChartRadioButton.UseVisualStyleBackColor = true;
            this.newChartRadioButton.CheckedChanged += new System.EventHandler(this.choice_Changed);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(104, 250);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "MOVE";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(205, 250);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // EditCurvesWindow
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 288);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.newChartRadioButton);
            this.Controls.Add(this.existingChartComboBox);
            this.Controls.Add(this.existingChartRadioButton);
            this.Controls.Add(this.curvesListBox);
            this.Controls.Add(this.curvesLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditCurvesWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Move Plots";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
