using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Picks sensors of a device: the user ticks them. OK keeps the ticked positions; closing any
    /// other way leaves none.
    /// </summary>
    public class PortSelector : Form
    {
        private System.ComponentModel.IContainer components = null;
        private List<int> _selected;
        private Label portsLabel;
        private CheckedListBox portsListBox;
        private Button okButton;
        private Button cancelButton;

        public PortSelector()
        {
            InitializeComponent();
            _selected = new List<int>();
        }

        /// <summary>
        /// The sensors to offer, each shown as its text.
        /// </summary>
        public void SetItems(object[] items)
        {
            portsListBox.Items.Clear();
            portsListBox.Items.AddRange(items);
        }

        /// <summary>
        /// The positions, in the array given to SetItems, of the ticked sensors, in ascending order.
        /// </summary>
        public List<int> getSelectedItems()
        {
            return new List<int>(_selected);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            _selected = new List<int>();
            foreach (int index in portsListBox.CheckedIndices) _selected.Add(index);
            _selected.Sort();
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
            this.portsLabel = new System.Windows.Forms.Label();
            this.portsListBox = new System.Windows.Forms.CheckedListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // portsLabel
            // 
            this.portsLabel.AutoSize = true;
            this.portsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.portsLabel.Location = new System.Drawing.Point(12, 9);
            this.portsLabel.Name = "portsLabel";
            this.portsLabel.Size = new System.Drawing.Size(117, 20);
            this.portsLabel.TabIndex = 0;
            this.portsLabel.Text = "Sensors to add:";
            // 
            // portsListBox
            // 
            this.portsListBox.CheckOnClick = true;
            this.portsListBox.BackColor = System.Drawing.SystemColors.Window;
            this.portsListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.portsListBox.Location = new System.Drawing.Point(16, 34);
            this.portsListBox.Name = "portsListBox";
            this.portsListBox.Size = new System.Drawing.Size(252, 94);
            this.portsListBox.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(54, 144);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(155, 144);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // PortSelector
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 182);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.portsListBox);
            this.Controls.Add(this.portsLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PortSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Sensors";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
