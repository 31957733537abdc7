namespace cyleLio.Common
{
    /// <summary>
    /// File extensions the program recognises.
    /// </summary>
    public static class FileExt
    {
        /// <summary>
        /// A plan step file (the patient folder holds them as step_{id}.ifeb); dropping one on
        /// the work area opens its plan.
        /// </summary>
        public const string iFaceEntry = ".ifeb";
    }
}
