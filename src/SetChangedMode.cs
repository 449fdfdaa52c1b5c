/*
 * The kind of a single set change: an item added, removed or replaced.
 */
namespace Utilities
{
    public enum SetChangedMode
    {
        ItemAdded,
        ItemRemoved,
        ItemReplaced
    }
}
