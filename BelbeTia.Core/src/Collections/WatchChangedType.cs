/*
 * The kinds of change a watchable collection reports through WatchChanged.
 */
namespace BelbeTia.Core.Collections
{
    public enum WatchChangedType
    {
        Resetting = 0,

        Reset = 1,

        Added = 2,

        Changed = 3,

        Removed = 4,

        Moved = 5
    }
}
