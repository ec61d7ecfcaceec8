using System;

namespace CommonTypes.Feedback
{
    /// <summary>
    /// A message for the user; the subclasses fix the type.
    /// </summary>
    [Serializable]
    public class Message
    {
        public MessageType type;
        public string text;

        public Message()
        {
        }

        public Message(string text, MessageType type)
        {
            this.text = text;
            this.type = type;
        }
    }
}
