using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Removes plots from a chart: the user ticks the plots. The choice is kept when REMOVE is
    /// clicked; closing any other way counts as cancelled.
    /// </summary>
    public class RemoveCurvesWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        private bool _is_cancel;
        private List<int> _curves;
        private Label curvesLabel;
        private CheckedListBox curvesListBox;
        private Button okButton;
        private Button cancelButton;

        public RemoveCurvesWindow()
        {
            InitializeComponent();
            _is_cancel = true;
            _curves = new List<int>();
        }

        /// <summary>
        /// The names of the chart's plots.
        /// </summary>
        public void Setup(List<string> curves)
        {
            curvesListBox.Items.Clear();
            foreach (string curve in curves) curvesListBox.Items.Add(curve);
            okButton.Enabled = false;
        }

        public bool wasCancelled()
        {
            return _is_cancel;
        }

        /// <summary>
        /// The positions of the ticked plots, in ascending order.
        /// </summary>
        public List<int> WhichCurves()
        {
            return new List<int>(_curves);
        }

        private void curvesListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck comes before the check state changes, so the count is the one to come.
            int count = curvesListBox.CheckedIndices.Count;
            if (e.CurrentValue == CheckState.Checked) count--;
            if (e.NewValue == CheckState.Checked) count++;
            okButton.Enabled = (count > 0);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            _curves = new List<int>();
            foreach (int index in curvesListBox.CheckedIndices) _curves.Add(index);
            _curves.Sort();
            _is_cancel = false;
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
            this.curvesLabel.Size = new System.Drawing.Size(136, 20);
            this.curvesLabel.TabIndex = 0;
            this.curvesLabel.Text = "Plots to remove:";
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
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(104, 180);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "REMOVE";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(205, 180);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // RemoveCurvesWindow
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 218);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.curvesListBox);
            this.Controls.Add(this.curvesLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoveCurvesWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Remove Plots";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
