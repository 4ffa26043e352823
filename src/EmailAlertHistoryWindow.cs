/*
 * A single shared window that lists every alert logged this run. ShowWindow creates it on first
 * call and brings it forward; closing it stops its timer and clears the shared reference so the
 * next ShowWindow builds a new one. Once at construction and then once a second, FillList reads a
 * snapshot from EmailAlertLog and brings the ListView up to date: rows are matched to messages by
 * position, which works because the log only grows at its end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Lists the alerts of this run (EmailAlertLog): time, summary, address and state, kept up to
    /// date while it is open.
    /// </summary>
    public class EmailAlertHistoryWindow : Form
    {
        static object syncRoot = new Object();
        static EmailAlertHistoryWindow instance = null;

        private ListView _list;
        private Timer _timer;

        public static EmailAlertHistoryWindow Instance
        {
            get
            {
                lock (syncRoot)
                {
                    return instance;
                }
            }
        }

        public static void ShowWindow()
        {
            lock (syncRoot)
            {
                // Reuses the open window rather than opening a second list.
                if (instance == null)
                    instance = new EmailAlertHistoryWindow();
            }
            instance.Show();
            instance.Activate();
        }

        private EmailAlertHistoryWindow()
        {
            Text = "Email Alert History";
            ClientSize = new Size(720, 360);
            StartPosition = FormStartPosition.CenterScreen;

            _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            _list.Columns.Add("Time", 140);
            _list.Columns.Add("Summary", 260);
            _list.Columns.Add("Address", 200);
            _list.Columns.Add("State", 100);
            Controls.Add(_list);

            // Polled each second, since EmailAlertLog offers no notification when messages arrive
            // or change state.
            _timer = new Timer { Interval = 1000 };
            _timer.Tick += new EventHandler(timer_Tick);
            _timer.Start();
            FillList();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stopped before the reference is cleared so no tick runs FillList on a closed window.
            _timer.Stop();
            lock (syncRoot)
            {
                instance = null;
            }
            base.OnFormClosed(e);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            FillList();
        }

        // New alerts are added below the ones listed; the listed ones get their state updated.
        private void FillList()
        {
            List<EmailAlertQueue.Message> messages = EmailAlertLog.GetMessages();
            string send_to = EmailAlertSingleton.Instance.SendTo;
            _list.BeginUpdate();
            for (int i = 0; i < messages.Count; i++)
            {
                // A message at position i has no row yet only when i equals the row count, so each
                // pass appends at most one row per message and never reorders rows.
                if (i == _list.Items.Count)
                {
                    ListViewItem item = new ListViewItem(messages[i].Sent.ToString("yyyy-MM-dd HH:mm:ss"));
                    item.SubItems.Add(messages[i].Summary);
                    // An alert without an address of its own goes to the SendTo list.
                    item.SubItems.Add(messages[i].Sendto.Length > 0 ? messages[i].Sendto : send_to);
                    item.SubItems.Add("");
                    _list.Items.Add(item);
                }
                // Every row's state is rewritten on each tick, since the queue changes a message's
                // state after it was first listed.
                _list.Items[i].SubItems[3].Text = StateText(messages[i].State);
            }
            _list.EndUpdate();
        }

        private static string StateText(EmailAlertQueue.Message.MessageState state)
        {
            switch (state)
            {
                case EmailAlertQueue.Message.MessageState.QUEUED: return "Queued";
                case EmailAlertQueue.Message.MessageState.QUEUE_FAILED: return "Dropped";
                case EmailAlertQueue.Message.MessageState.SENDING: return "Sending";
                case EmailAlertQueue.Message.MessageState.SENT: return "Sent";
                case EmailAlertQueue.Message.MessageState.SEND_FAILED: return "Failed";
                // A state not named above is shown by its enum name.
                default: return state.ToString();
            }
        }
    }
}
