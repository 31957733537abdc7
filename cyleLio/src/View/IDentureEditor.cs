namespace cyleLio.View
{
    /// <summary>
    /// A denture view that accepts edits (see DentureEditorBase).
    /// </summary>
    public interface IDentureEditor : IDentureViewer
    {
    }
}
