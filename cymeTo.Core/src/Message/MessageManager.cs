using System;

namespace cymeTo.Core.Message
{
    /// <summary>
    /// Hands the program's messages to whoever shows and logs them (the main window hooks
    /// MessageOutput).
    /// </summary>
    public class MessageManager
    {
        public event EventHandler<MessageOutputEventArgs> MessageOutput;

        /// <summary>
        /// Reports an error: its source and message as the description, the stack trace as the
        /// detail.
        /// </summary>
        public void OutputError(string source, string message, string stackTrace)
        {
            string description = string.IsNullOrEmpty(source) ? message : string.Format("{0}: {1}", source, message);
            EventHandler<MessageOutputEventArgs> handler = MessageOutput;
            if (handler != null)
            {
                handler(this, new MessageOutputEventArgs(new Message(MessageRank.Error, description, stackTrace)));
            }
        }
    }
}
