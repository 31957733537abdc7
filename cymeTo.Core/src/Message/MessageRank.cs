/*
 * Severity of a Message; MessageManager.OutputError always reports Error.
 */
namespace cymeTo.Core.Message
{
    public enum MessageRank
    {
        Info,
        Warning,
        Error,
    }
}
