using System;
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// Every alert queued in this run, in order; the messages are the queue's own, so their state
    /// follows the sending. EmailAlertHistoryWindow shows them.
    /// </summary>
    public static class EmailAlertLog
    {
        private static readonly object _sync = new object();
        private static readonly List<EmailAlertQueue.Message> _messages = new List<EmailAlertQueue.Message>();

        public static void add(EmailAlertQueue.Message message)
        {
            lock (_sync)
            {
                _messages.Add(message);
            }
        }

        public static List<EmailAlertQueue.Message> GetMessages()
        {
            lock (_sync)
            {
                return new List<EmailAlertQueue.Message>(_messages);
            }
        }
    }
}
