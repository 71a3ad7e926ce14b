/*
 * Wraps a hashtable-backed dictionary so that each insert, replace, removal and clear, and each
 * Updated event from an IWatchableType value, is reported through WatchChanged. Reporting is gated
 * by a nesting counter: EnableEvents(true) and EnableEvents(false) calls must pair, and events
 * start off. While events are off, changes only mark the hash dirty, and the first re-enable that
 * finds it dirty raises a single Reset in their place. Positions in events are the key's place in
 * the hashtable's current key order.
 */
using System;
using System.Collections;

namespace BelbeTia.Core.Collections
{
    public class WatchHash : DictionaryBase, IWatchableCollection
    {
        /// <summary>
        /// Depth of EnableEvents(true) calls not yet undone; zero, the starting value, means events
        /// are off.
        /// </summary>
        private int eventsEnabled;
        /// <summary>
        /// Set when a change happens while events are off, and cleared when the Reset standing for
        /// those changes is raised.
        /// </summary>
        private bool dirty;

        public WatchHash()
        {
        }

        public bool EventsEnabled
        {
            get
            {
                return eventsEnabled != 0;
            }
        }

        public void EnableEvents(bool enable)
        {
            // Each true call increments. Only the step from 0 to 1 with dirty set raises Reset;
            // for example, enable, enable, disable gives a counter of 1, 2, 1, and events stay on
            // throughout.
            if (enable && ++eventsEnabled == 1 && dirty)
            {
                dirty = false;
                OnWatchChanged(WatchChangedType.Reset, null, -1, -1);
            }
            else if (!enable)
            {
                // A false call without a matching true call throws rather than letting the counter
                // go negative.
                if (eventsEnabled <= 0)
                {
                    throw new InvalidOperationException();
                }

                --eventsEnabled;
            }
        }

        protected override void OnClear()
        {
            // Cleared values no longer report to this hash.
            foreach (object value in InnerHashtable.Values)
            {
                if (value is IWatchableType)
                {
                    (value as IWatchableType).Updated -= new EventHandler(WatchItem_Updated);
                }
            }
        }

        protected override void OnClearComplete()
        {
            if (EventsEnabled)
            {
                OnWatchChanged(WatchChangedEventArgs.ResetEvent);
            }
            else
            {
                dirty = true;
            }
        }

        protected override void OnInsertComplete(object key, object value)
        {
            if (value is IWatchableType)
            {
                (value as IWatchableType).Updated += new EventHandler(WatchItem_Updated);
            }

            if (EventsEnabled)
            {
                // The index comes from copying the current keys into an ArrayList and finding this
                // key, so it follows hashtable order, not insertion order.
                OnWatchChanged(WatchChangedType.Added, value, new ArrayList(Dictionary.Keys).IndexOf(key), -1);
            }
            else
            {
                dirty = true;
            }
        }

        protected override void OnSet(object key, object oldValue, object newValue)
        {
            // Detaches from the value being replaced before the set happens, so the old value's
            // updates stop reaching this hash.
            if (oldValue is IWatchableType)
            {
                (oldValue as IWatchableType).Updated -= new EventHandler(WatchItem_Updated);
            }
        }

        protected override void OnSetComplete(object key, object oldValue, object newValue)
        {
            if (newValue is IWatchableType)
            {
                (newValue as IWatchableType).Updated += new EventHandler(WatchItem_Updated);
            }

            if (EventsEnabled)
            {
                // Dictionary[key] reads the value just stored, that is, newValue.
                OnWatchChanged(WatchChangedType.Changed, Dictionary[key], new ArrayList(Dictionary.Keys).IndexOf(key), -1);
            }
            else
            {
                dirty = true;
            }
        }

        protected override void OnRemoveComplete(object key, object value)
        {
            if (value is IWatchableType)
            {
                (value as IWatchableType).Updated -= new EventHandler(WatchItem_Updated);
            }

            if (EventsEnabled)
            {
                OnWatchChanged(WatchChangedType.Removed, value, -1, new ArrayList(Dictionary.Keys).IndexOf(key));
            }
            else
            {
                dirty = true;
            }
        }

        /// <summary>
        /// Accepts every key and value; no extra checks are made here.
        /// </summary>
        protected override void OnValidate(object key, object value)
        {
        }

        /// <summary>
        /// Rechecks EventsEnabled, so every event routed through here, including the shared
        /// ResetEvent from OnClearComplete, is dropped while reporting is off.
        /// </summary>
        protected virtual void OnWatchChanged(WatchChangedEventArgs ea)
        {
            if (EventsEnabled)
            {
                if (WatchChanged != null)
                {
                    WatchChanged(this, ea);
                }
            }
        }

        private void OnWatchChanged(WatchChangedType t, object v, int n, int o)
        {
            OnWatchChanged(new WatchChangedEventArgs(t, v, n, o));
        }

        public event WatchChangedEventHandler WatchChanged;

        /// <summary>
        /// Reports a value's own Updated event as Changed at its key's position. The key is found
        /// by a linear scan comparing by reference; if no entry holds the sender, the key stays
        /// null and the index is -1.
        /// </summary>
        private void WatchItem_Updated(object sender, EventArgs e)
        {
            if (EventsEnabled)
            {
                object key = null;
                foreach (DictionaryEntry entry in Dictionary)
                {
                    if (entry.Value == sender)
                    {
                        key = entry.Key;
                        break;
                    }
                }

                OnWatchChanged(WatchChangedType.Changed, sender, new ArrayList(Dictionary.Keys).IndexOf(key), -1);
            }
            else
            {
                dirty = true;
            }
        }
    }
}
