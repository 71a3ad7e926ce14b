/*
 * Carries one collection change: its kind, the affected value, and its new and old locations,
 * which are stored as objects and also exposed as int views.
 */
namespace BelbeTia.Core.Collections
{
    public class WatchChangedEventArgs
    {
        /// <summary>
        /// This shared instance comes from the one-argument constructor, so its Value and both
        /// locations are null, and reading NewIndex or OldIndex on it throws on unboxing.
        /// </summary>
        public static WatchChangedEventArgs ResetEvent = new WatchChangedEventArgs(WatchChangedType.Reset);
        public static WatchChangedEventArgs ResettingEvent = new WatchChangedEventArgs(WatchChangedType.Resetting);

        private WatchChangedType changeType;
        private object value;
        private object newIndex;
        private object oldIndex;

        public WatchChangedType ChangeType
        {
            get
            {
                return changeType;
            }
        }

        public object Value
        {
            get
            {
                return value;
            }
        }

        public object NewLocation
        {
            get
            {
                return newIndex;
            }
        }

        public object OldLocation
        {
            get
            {
                return oldIndex;
            }
        }

        public int NewIndex
        {
            get
            {
                // This unboxes the stored location. The collections in this library pass ints,
                // with -1 for a side that does not apply; Added, for example, has OldIndex -1.
                return (int)newIndex;
            }
        }

        public int OldIndex
        {
            get
            {
                return (int)oldIndex;
            }
        }

        public WatchChangedEventArgs(WatchChangedType t, object v, object n, object o)
        {
            changeType = t;
            value = v;
            newIndex = n;
            oldIndex = o;
        }

        public WatchChangedEventArgs(WatchChangedType t)
        {
            changeType = t;
        }
    }
}
