/*
 * One window, kept in a static field and made anew once disposed, shows the text ReadLog returns,
 * scrolled to its end. AppendAllText uses the same ReadLog to copy that text onto the end of
 * another file. ReadLog opens the log with sharing, so it can read while the log is still being
 * written.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Shows the program's log, the file Debug.log writes. The text is read again each time the
    /// window is asked for.
    /// </summary>
    public class TViewDiagnosticsWindow : Form
    {
        /// <summary>
        /// The shared window. Show makes a new one when this is null or has been disposed, as
        /// happens after the window is closed.
        /// </summary>
        private static TViewDiagnosticsWindow instance = null;

        private System.ComponentModel.IContainer components = null;
        private TextBox logTextBox;
        private Button closeButton;

        private TViewDiagnosticsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the window, or brings it to the front, with the log as it is now.
        /// </summary>
        public static new void Show()
        {
            if ((instance == null) || instance.IsDisposed) instance = new TViewDiagnosticsWindow();
            instance.logTextBox.Text = ReadLog();
            // Putting the caret at the end of the text and scrolling to it brings the newest log
            // lines into view.
            instance.logTextBox.SelectionStart = instance.logTextBox.Text.Length;
            instance.logTextBox.ScrollToCaret();
            instance.Visible = true;
            // A minimized window is restored first, so that activating it actually shows it.
            if (instance.WindowState == FormWindowState.Minimized) instance.WindowState = FormWindowState.Normal;
            instance.Activate();
        }

        /// <summary>
        /// Adds the log's text to the end of the file.
        /// </summary>
        public static void AppendAllText(string filename)
        {
            // The log text follows a line break, so it starts on a new line after the file's
            // existing text. File.AppendAllText creates the file when it is missing.
            File.AppendAllText(filename, Environment.NewLine + ReadLog());
        }

        private static string ReadLog()
        {
            string filename = LogFile.GetFilename("TView");
            // When there is no log file yet, the result is an empty text rather than an exception
            // from opening the file.
            if (!File.Exists(filename)) return "";
            // Debug.log may be appending at the same time.
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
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
            this.logTextBox = new System.Windows.Forms.TextBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // logTextBox
            // 
            this.logTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.logTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.logTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.logTextBox.Location = new System.Drawing.Point(12, 12);
            this.logTextBox.Multiline = true;
            this.logTextBox.Name = "logTextBox";
            this.logTextBox.ReadOnly = true;
            this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.logTextBox.Size = new System.Drawing.Size(660, 380);
            this.logTextBox.TabIndex = 0;
            this.logTextBox.WordWrap = false;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.closeButton.Location = new System.Drawing.Point(305, 404);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "CLOSE";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // TViewDiagnosticsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(684, 439);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.logTextBox);
            this.Name = "TViewDiagnosticsWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Diagnostics";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
