/*
 * Keeps one user name and password for the program and lets the user edit them in a single reused
 * window. The constructor loads the saved pair from settings, recovering the password through
 * Unprotect. OK checks both fields, stores them under a lock, saves the password through Protect
 * and then calls Done. Other code reads the pair through GetUserInfo, which takes the same lock,
 * so the name and password it returns were set together. Showing the window fills the fields from
 * the kept pair and sets WaitingOnUser; hiding it clears that flag.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using TView.Properties;

namespace TView
{
    /// <summary>
    /// The user's name and password, which sign and encrypt chart files (txv). They are kept in the
    /// user's settings between runs, the password protected for the current user (ProtectedData).
    /// One window serves the whole program: closing it only hides it, and Changed is raised each
    /// time it closes, by OK or by cancel. With nothing kept yet, cancel leaves the window waiting
    /// for the user's input.
    /// </summary>
    public class UserInfo : Form
    {
        private static readonly object syncRoot = new object();
        private static volatile UserInfo instance;
        /// <summary>
        /// Passed to both Protect and Unprotect; a saved password reads back only with the same
        /// bytes, so changing this string makes every saved password unreadable and Unprotect
        /// returns null.
        /// </summary>
        private static readonly byte[] _entropy = Encoding.UTF8.GetBytes("TView user information");

        public delegate void ChangedDelegate(object sender);
        public event ChangedDelegate Changed;

        /// <summary>
        /// Guards _user and _pass as a pair so GetUserInfo cannot return a new name with an old
        /// password while okButton_Click replaces them.
        /// </summary>
        private readonly object _sync = new object();
        private string _user;
        private string _pass;
        /// <summary>
        /// Written by OnVisibleChanged and read through WaitingOnUser.
        /// </summary>
        private volatile bool _waiting_on_user;

        private System.ComponentModel.IContainer components = null;
        private Label infoLabel;
        private Label userLabel;
        private TextBox userTextBox;
        private Label passLabel;
        private TextBox passTextBox;
        private Label messageLabel;
        private Button okButton;
        private Button cancelButton;

        private UserInfo()
        {
            InitializeComponent();
            _waiting_on_user = false;
            _user = null;
            _pass = null;
            string user = Settings.Default.UserName;
            string pass = Unprotect(Settings.Default.UserPassword);
            // Both or neither: a name whose password cannot be read back counts as none.
            if (!String.IsNullOrEmpty(user) && (pass != null))
            {
                _user = user;
                _pass = pass;
            }
        }

        public static UserInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again inside the lock: two threads that both saw null before
                        // locking would otherwise build two windows.
                        if (instance == null) instance = new UserInfo();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// True while the window is shown, waiting for the user.
        /// </summary>
        public bool WaitingOnUser
        {
            get
            {
                return _waiting_on_user;
            }
        }

        /// <summary>
        /// The kept user name and password; both null while none is kept.
        /// </summary>
        public void GetUserInfo(out string user, out string pass)
        {
            lock (_sync)
            {
                user = _user;
                pass = _pass;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                string user, pass;
                GetUserInfo(out user, out pass);
                // The fields are refilled from the kept pair each time the window is shown, so
                // edits left in the boxes by a cancel are discarded.
                userTextBox.Text = user ?? "";
                passTextBox.Text = pass ?? "";
                messageLabel.Visible = false;
                _waiting_on_user = true;
            }
            else _waiting_on_user = false;
            base.OnVisibleChanged(e);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string user = userTextBox.Text;
            string pass = passTextBox.Text;
            // An empty name or password is refused: the message shows, nothing is stored or saved,
            // the window stays open and Changed is not raised.
            if ((user.Length == 0) || (pass.Length == 0))
            {
                messageLabel.Visible = true;
                return;
            }
            lock (_sync)
            {
                _user = user;
                _pass = pass;
            }
            Settings.Default.UserName = user;
            // Settings hold only the protected, base64 form of the password.
            Settings.Default.UserPassword = Protect(pass);
            Settings.Default.Save();
            Debug.log("User information changed to user " + user);
            Done();
        }

        /// <summary>
        /// Keeps the information as it was. With none kept, the window stays and waits.
        /// </summary>
        public void cancelButton_Click(object sender, EventArgs e)
        {
            string user, pass;
            GetUserInfo(out user, out pass);
            // A null user means nothing is kept, because the constructor and OK always set both
            // values or neither. Cancel then keeps the window open rather than leaving the program
            // with no user information.
            if (user == null)
            {
                messageLabel.Visible = true;
                return;
            }
            Done();
        }

        private void Done()
        {
            Visible = false;
            // Raised after hiding, so a handler already sees WaitingOnUser as false.
            if (Changed != null) Changed(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The window's close box is a cancel; the window is kept for the next time.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling the close keeps the form from being disposed, so Instance can go on
                // returning it. Closes for other reasons, such as the program exiting, go through
                // unchanged.
                e.Cancel = true;
                cancelButton_Click(this, EventArgs.Empty);
            }
            base.OnFormClosing(e);
        }

        private static string Protect(string pass)
        {
            byte[] bytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(pass), _entropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// The stored password, or null when there is none or it cannot be read back.
        /// </summary>
        private static string Unprotect(string stored)
        {
            if (String.IsNullOrEmpty(stored)) return null;
            try
            {
                // A string that is not base64 throws FormatException, and data protected for
                // another user or with other entropy throws CryptographicException; both are
                // caught below and give null.
                byte[] bytes = ProtectedData.Unprotect(Convert.FromBase64String(stored), _entropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception exception)
            {
                Debug.log("The stored user password cannot be read: " + exception.Message);
                return null;
            }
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
            this.infoLabel = new System.Windows.Forms.Label();
            this.userLabel = new System.Windows.Forms.Label();
            this.userTextBox = new System.Windows.Forms.TextBox();
            this.passLabel = new System.Windows.Forms.Label();
            this.passTextBox = new System.Windows.Forms.TextBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.infoLabel.Location = new System.Drawing.Point(12, 12);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(356, 36);
            this.infoLabel.TabIndex = 0;
            this.infoLabel.Text = "Chart files you save are signed and encrypted with your user name and password.";
            // 
            // userLabel
            // 
            this.userLabel.AutoSize = true;
            this.userLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userLabel.Location = new System.Drawing.Point(12, 59);
            this.userLabel.Name = "userLabel";
            this.userLabel.Size = new System.Drawing.Size(91, 20);
            this.userLabel.TabIndex = 1;
            this.userLabel.Text = "User name:";
            // 
            // userTextBox
            // 
            this.userTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userTextBox.Location = new System.Drawing.Point(115, 56);
            this.userTextBox.Name = "userTextBox";
            this.userTextBox.Size = new System.Drawing.Size(253, 26);
            this.userTextBox.TabIndex = 2;
            // 
            // passLabel
            // 
            this.passLabel.AutoSize = true;
            this.passLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.passLabel.Location = new System.Drawing.Point(12, 95);
            this.passLabel.Name = "passLabel";
            this.passLabel.Size = new System.Drawing.Size(82, 20);
            this.passLabel.TabIndex = 3;
            this.passLabel.Text = "Password:";
            // 
            // passTextBox
            // 
            this.passTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.passTextBox.Location = new System.Drawing.Point(115, 92);
            this.passTextBox.Name = "passTextBox";
            this.passTextBox.PasswordChar = '*';
            this.passTextBox.Size = new System.Drawing.Size(253, 26);
            this.passTextBox.TabIndex = 4;
            // 
            // messageLabel
            // 
            this.messageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.messageLabel.ForeColor = System.Drawing.Color.Red;
            this.messageLabel.Location = new System.Drawing.Point(12, 128);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(356, 20);
            this.messageLabel.TabIndex = 5;
            this.messageLabel.Text = "Enter a user name and a password.";
            this.messageLabel.Visible = false;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(104, 156);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(205, 156);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // UserInfo
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightBlue;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 194);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.passTextBox);
            this.Controls.Add(this.passLabel);
            this.Controls.Add(this.userTextBox);
            this.Controls.Add(this.userLabel);
            this.Controls.Add(this.infoLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "User Information";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
