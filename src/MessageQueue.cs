using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// Holds messages until a receiver is set, then hands each on to it.
    /// </summary>
    public static class MessageQueue
    {
        public delegate void ReceiverDelegate(Message message);

        private static readonly object _sync = new object();
        private static readonly List<Message> _messages = new List<Message>();
        private static ReceiverDelegate _receiver;

        public static void SetReceiver(ReceiverDelegate receiver)
        {
            List<Message> waiting;
            lock (_sync)
            {
                _receiver = receiver;
                waiting = new List<Message>(_messages);
                _messages.Clear();
            }
            foreach (Message message in waiting) receiver(message);
        }

        public static void AddMessage(Message message)
        {
            ReceiverDelegate receiver;
            lock (_sync)
            {
                receiver = _receiver;
                if (receiver == null) _messages.Add(message);
            }
            if (receiver != null) receiver(message);
        }
    }
}
