/*
 * Abstract list base that reports inserts, replacements, removals, clears, moves and
 * IWatchableType item updates through WatchChanged. It uses the same gating scheme as WatchHash: a
 * nesting counter keeps events off until EnableEvents(true), and changes made while events are off
 * set a dirty flag that becomes one Reset on the next enable from 0 to 1. Move is built from
 * RemoveAt and Insert, with a moving flag that silences their Added and Removed reports so that
 * only Moved is raised. Indexes in events are list positions.
 */
using System;
using System.Collections;

namespace BelbeTia.Core.Collections
{
    public abstract class WatchList : CollectionBase, IWatchableCollection
    {
        /// <summary>
        /// Depth of EnableEvents(true) calls not yet undone; zero, the starting value, means events
        /// are off.
        /// </summary>
        private int eventsEnabled;
        /// <summary>
        /// Marks changes made while events were off, so the next enable from 0 to 1 raises one
        /// Reset.
        /// </summary>
        private bool dirty;
        /// <summary>
        /// Set during Move so the RemoveAt/Insert pair raises no Added or Removed and sets no dirty.
        /// Only the single Moved event is raised, or dirty set, by Move itself.
        /// </summary>
        private bool moving;
        /// <summary>
        /// Backing delegate for the explicit WatchChanged accessors below.
        /// </summary>
        private WatchChangedEventHandler watchChanged;

        public WatchList()
        {
        }

        public void Move(int oldIndex, int newIndex)
        {
            // Both indexes are checked against the count before anything changes, so a bad index
            // leaves the list untouched.
            if (oldIndex < 0 || oldIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("oldIndex", oldIndex, ErrorTable.GetMessage("OutOfRange"));
            }

            if (newIndex < 0 || newIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("newIndex", newIndex, ErrorTable.GetMessage("OutOfRange"));
            }

            if (oldIndex == newIndex)
            {
                return;
            }

            // Example: with [A,B,C,D], Move(0,2) removes A to give [B,C,D], then inserts it at 2
            // to give [B,C,A,D], so A ends at newIndex. The remove and insert still detach and
            // then reattach the item's Updated handler.
            object item = List[oldIndex];
            moving = true;
            List.RemoveAt(oldIndex);
            List.Insert(newIndex, item);
            moving = false;

            if (EventsEnabled)
            {
                // Moved carries the new position as NewIndex and the former position as OldIndex.
                OnWatchChanged(WatchChangedType.Moved, item, newIndex, oldIndex);
            }
            else
            {
                dirty = true;
            }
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
            // Same counter rule as WatchHash: every true call increments, and only the step from 0
            // to 1 with dirty set raises Reset.
            if (enable && ++eventsEnabled == 1 && dirty)
            {
                dirty = false;
                OnWatchChanged(WatchChangedType.Reset, null, -1, -1);
            }
            else if (!enable)
            {
                if (eventsEnabled <= 0)
                {
                    // A false call with no matching true call throws instead of letting the
                    // counter go negative.
                    throw new InvalidOperationException();
                }

                --eventsEnabled;
            }
        }

        public event WatchChangedEventHandler WatchChanged
        {
            add
            {
                watchChanged += value;
            }
            remove
            {
                watchChanged -= value;
            }
        }

        protected override void OnClear()
        {
            // Cleared items no longer report to this list.
            foreach (object value in InnerList)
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

        protected override void OnInsertComplete(int index, object value)
        {
            if (value is IWatchableType)
            {
                (value as IWatchableType).Updated += new EventHandler(WatchItem_Updated);
            }

            // During Move the insert neither raises Added nor sets dirty; Move does one or the
            // other once for the whole operation.
            if (EventsEnabled && !moving)
            {
                OnWatchChanged(WatchChangedType.Added, value, index, -1);
            }
            else if (!moving)
            {
                dirty = true;
            }
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            // Here the old value is detached after the set completes, whereas WatchHash does it in
            // OnSet.
            if (oldValue is IWatchableType)
            {
                (oldValue as IWatchableType).Updated -= new EventHandler(WatchItem_Updated);
            }

            if (newValue is IWatchableType)
            {
                (newValue as IWatchableType).Updated += new EventHandler(WatchItem_Updated);
            }

            if (EventsEnabled)
            {
                // List[index] is the value just set.
                OnWatchChanged(WatchChangedType.Changed, List[index], index, -1);
            }
            else
            {
                dirty = true;
            }
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            if (value is IWatchableType)
            {
                (value as IWatchableType).Updated -= new EventHandler(WatchItem_Updated);
            }

            if (EventsEnabled && !moving)
            {
                OnWatchChanged(WatchChangedType.Removed, value, -1, index);
            }
            else if (!moving)
            {
                dirty = true;
            }
        }

        /// <summary>
        /// This empty override drops CollectionBase's default null check, so null items are
        /// accepted.
        /// </summary>
        protected override void OnValidate(object value)
        {
        }

        /// <summary>
        /// Rechecks EventsEnabled, so every event routed through here, including the shared
        /// ResetEvent, is dropped while reporting is off.
        /// </summary>
        protected virtual void OnWatchChanged(WatchChangedEventArgs ea)
        {
            if (EventsEnabled)
            {
                if (watchChanged != null)
                {
                    watchChanged(this, ea);
                }
            }
        }

        private void OnWatchChanged(WatchChangedType t, object v, int n, int o)
        {
            OnWatchChanged(new WatchChangedEventArgs(t, v, n, o));
        }

        private void WatchItem_Updated(object sender, EventArgs e)
        {
            if (EventsEnabled)
            {
                // List.IndexOf compares with Equals and gives the updated item's current position,
                // which is reported as Changed.
                int index = List.IndexOf(sender);
                OnWatchChanged(WatchChangedType.Changed, List[index], index, -1);
            }
            else
            {
                dirty = true;
            }
        }
    }
}
