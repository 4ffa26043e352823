/*
 * A fixed dialog that shows the program's product name, or the assembly's own name when no product
 * attribute is set, and the assembly version; the window title repeats that name.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// The program's name and version, as the assembly gives them.
    /// </summary>
    public class AboutWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label nameLabel;
        private Label versionLabel;
        private Button okButton;

        public AboutWindow()
        {
            // Must run first, because the labels read below are created here.
            InitializeComponent();

            AssemblyName assembly = typeof(AboutWindow).Assembly.GetName();
            object[] product = typeof(AboutWindow).Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            // Example: with no AssemblyProductAttribute on the assembly, the label shows the
            // assembly's simple name instead.
            nameLabel.Text = (product.Length > 0) ? ((AssemblyProductAttribute)product[0]).Product : assembly.Name;
            versionLabel.Text = "Version " + assembly.Version.ToString();
            // Built after the label is filled, so the title and the label always carry the same
            // name.
            Text = "About " + nameLabel.Text;
        }

        private void okButton_Click(object sender, EventArgs e)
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
            this.nameLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nameLabel.Location = new System.Drawing.Point(12, 20);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(296, 26);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // versionLabel
            // 
            this.versionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.versionLabel.Location = new System.Drawing.Point(12, 56);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(296, 22);
            this.versionLabel.TabIndex = 1;
            this.versionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(122, 96);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // AboutWindow
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(320, 134);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.nameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

        }
    }
}
