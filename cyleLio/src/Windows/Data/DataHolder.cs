namespace cymeTo.Windows.Data
{
    /// <summary>
    /// Wraps one item so a list of plain objects can be bound as containers (see AddContainerConverter).
    /// </summary>
    public class DataHolder
    {
        public object Data { get; set; }
    }
}
