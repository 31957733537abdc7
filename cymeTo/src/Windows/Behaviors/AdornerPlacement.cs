namespace cymeTo.Windows.Behaviors
{
    /// <summary>
    /// This chooses where a grip sits relative to the adorned element's edge.
    /// </summary>
    public enum AdornerPlacement
    {
        /// <summary>
        /// The grip is centered on the designated location.
        /// </summary>
        Across,

        /// <summary>
        /// The grip lies inside the item it is adorning.
        /// </summary>
        Inside,

        /// <summary>
        /// The grip lies beyond the border of the item it is adorning.
        /// </summary>
        Outside
    }
}
