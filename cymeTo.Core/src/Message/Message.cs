namespace cymeTo.Core.Message
{
    /// <summary>
    /// A message for the user and the log: a short description and its detail.
    /// </summary>
    public class Message
    {
        public MessageRank Rank { get; private set; }

        public string Description { get; private set; }

        public string Content { get; private set; }

        public Message(MessageRank rank, string description, string content)
        {
            Rank = rank;
            Description = description;
            Content = content;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Content) ? Description : string.Format("{0}\r\n{1}", Description, Content);
        }
    }
}
