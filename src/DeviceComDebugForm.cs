using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// The communication log of one device. It runs on its own thread (see DeviceData), so every
    /// call from another thread is passed to the form's thread. Closing it by hand only hides it.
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

        public void AppendAllText(string filename)
        {
            string text = "";
            if (InvokeRequired) Invoke(new Action(() => text = _log.Text));
            else text = _log.Text;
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

        /// <summary>
        /// Application.Run shows the form: it stays hidden, with its handle made, until asked for.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (!IsHandleCreated) CreateHandle();
            base.SetVisibleCore(value && _visible);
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
