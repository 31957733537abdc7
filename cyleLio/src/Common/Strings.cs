namespace cyleLio.Common
{
    /// <summary>
    /// Fixed names the program compares against.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Name of the default theme (Themes/Default.xaml).
        /// </summary>
        public const string Default = "Default";
    }
}
