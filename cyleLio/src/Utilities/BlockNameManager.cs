/*
 * Holds a static prefix name that only the static constructor assigns, so callers can read it but
 * never change it.
 */
namespace cyleLio.Utilities
{
    public class BlockNameManager
    {
        private static string attachBlockPreName;
        public static string AttachBlockPreName { get { return attachBlockPreName; } }

        static BlockNameManager()
        {
            attachBlockPreName = "";
        }
    }
}
