/*
 * Editing categories; each editable area pairs with a matching Stop member, and None is the
 * default.
 */
namespace cyleLio.ViewModel
{
    public enum EditingCategory
    {
        None,
        Tooth,
        ToothStop,
        Arch,
        ArchStop,
        AttachAndCuts,
        AttachAndCutsStop,
        IPR,
        IPRStop
    }
}
