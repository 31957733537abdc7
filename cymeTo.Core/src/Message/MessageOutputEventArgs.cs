/*
 * Carries one Message to the handlers of MessageManager.MessageOutput.
 */
using System;

namespace cymeTo.Core.Message
{
    public class MessageOutputEventArgs : EventArgs
    {
        public Message Message { get; private set; }

        public MessageOutputEventArgs(Message message)
        {
            Message = message;
        }
    }
}
