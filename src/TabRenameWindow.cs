/*
 * SetText fills the box with a starting title, selected so that typing replaces it. Only OK copies
 * the box into _text and clears _is_cancel, so after a cancel GetText still returns the starting
 * title.
 */
using System;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// A new title for a chart tab. The text is kept when OK is clicked; closing any other way
    /// counts as cancelled.
    /// </summary>
    public class TabRenameWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        private bool _is_cancel;
        private string _text;
        private Label titleLabel;
        private TextBox titleTextBox;
        private Button okButton;
        private Button cancelButton;

        public TabRenameWindow()
        {
            InitializeComponent();
            // Starts as cancelled, so Escape, the CANCEL button or the close box all leave it
            // true.
            _is_cancel = true;
            _text = "";
        }

        public void SetText(string text)
        {
            _text = text;
            titleTextBox.Text = text;
            titleTextBox.SelectAll();
        }

        public string GetText()
        {
            return _text;
        }

        public bool wasCancelled()
        {
            return _is_cancel;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The text is read from the box before Close, while the box still holds what was
            // typed.
            _text = titleTextBox.Text;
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
            this.titleLabel = new System.Windows.Forms.Label();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(12, 18);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(85, 20);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "Chart title:";
            // 
            // titleTextBox
            // 
            this.titleTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleTextBox.Location = new System.Drawing.Point(105, 15);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(243, 26);
            this.titleTextBox.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(92, 58);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(193, 58);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // TabRenameWindow
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(360, 96);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TabRenameWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Rename Chart";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
