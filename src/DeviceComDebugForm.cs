using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// The communication log of one device. Its handle is made on the UI thread that first shows it
    /// (see DeviceData), and every call from another thread is passed to that thread. Closing it by
    /// hand only hides it.
    /// </summary>
    public class DeviceComDebugForm : Form
    {
        private readonly TextBox _log;
        private readonly StringBuilder _pending = new StringBuilder();
        private volatile bool _visible;
        private bool _closing;

        public DeviceComDebugForm()
        {
            Text = "Communication Diagnostics";
            Width = 600;
            Height = 400;
            _log = new TextBox();
            _log.Multiline = true;
            _log.ReadOnly = true;
            _log.ScrollBars = ScrollBars.Both;
            _log.Dock = DockStyle.Fill;
            Controls.Add(_log);
        }

        public bool FormVisible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (value) Show(); else Hide();
            }
        }

        /// <summary>
        /// Adds text to the log from any thread. Text that comes before the form's handle exists
        /// waits until the handle is made.
        /// </summary>
        public void AddText(string text)
        {
            lock (_pending)
            {
                _pending.Append(text);
            }
            if (!IsHandleCreated) return;
            try
            {
                BeginInvoke(new Action(ShowPending));
            }
            catch (InvalidOperationException)
            {
                // the form is closing: the text is dropped with it
            }
        }

        private void ShowPending()
        {
            string text;
            lock (_pending)
            {
                text = _pending.ToString();
                _pending.Clear();
            }
            if (text.Length > 0) _log.AppendText(text);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ShowPending();
        }

        /// <summary>
        /// Appends the whole log to the file, with the text still waiting for the form's handle.
        /// </summary>
        public void AppendAllText(string filename)
        {
            Func<string> read = () => { lock (_pending) return _log.Text + _pending; };
            string text = InvokeRequired ? (string)Invoke(read) : read();
            File.AppendAllText(filename, text);
        }

        public void CloseForm()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(CloseForm));
                return;
            }
            _closing = true;
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!_closing && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                FormVisible = false;
            }
            base.OnFormClosing(e);
        }
    }
}
