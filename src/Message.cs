using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// A message box to show later, when a window can show it.
    /// </summary>
    public class Message
    {
        private readonly IWin32Window _owner;
        private readonly string _text;
        private readonly string _caption;
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxIcon _icon;

        public Message(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            _owner = owner;
            _text = text;
            _caption = caption;
            _buttons = buttons;
            _icon = icon;
        }

        public DialogResult Show()
        {
            return MessageBox.Show(_owner, _text, _caption, _buttons, _icon);
        }
    }
}
