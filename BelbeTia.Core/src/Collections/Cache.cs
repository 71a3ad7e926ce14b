using System;
using System.Collections;

namespace BelbeTia.Core.Collections
{
    /// <summary>
    /// A simple cache that uses weak references to hold the cached entry.
    /// 
    /// When the object is no longer in use, hopefully the garbage collector will run
    /// and clean up the reference allowing the memory to be freed.
    /// 
    /// When a cached entry is accessed, it resets a timer to ensure that objects that
    /// are in use are still kept current. There is a periodic cleanup that gets called
    /// which removes all the dead weak references.
    /// </summary>
    public class Cache<TKey, TValue> where TValue : class
    {
        // The Cache
        private Hashtable theCache = new Hashtable();
        /// <summary>
        /// Cleanup runs at most once per TimeToLive minutes, measured from this time.
        /// </summary>
        private DateTime lastCacheCheck = DateTime.Now;
        /// <summary>
        /// Given in minutes. It is used both as the interval between cleanups and as the idle time
        /// before an entry loses its strong reference.
        /// </summary>
        private double timeToLive = 1.0;

        // The Cache Entry contains both a weak reference and strong reference,
        // so that the item can remain alive for so long as we use it.
        private class CacheEntry
        {
            // strongly referenced value
            private TValue strongValue;

            // weakly referenced value
            private WeakReference weakValue;

            // time this object was last accessed
            private DateTime time;

            /// <summary>
            /// Indicates if the object is still alive.
            /// </summary>
            public bool IsAlive
            {
                get { return this.weakValue.IsAlive; }
            }

            /// <summary>
            /// Gets the time the object was last accessed.
            /// </summary>
            public DateTime Time
            {
                get 
                {
                    return this.time;
                }
            }

            /// <summary>
            /// Gets or sets the value for this cache entry.
            /// </summary>
            public TValue Value
            {
                get
                {
                    TValue obj;

                    // it would suck if this was reclaimed between the 
                    // the IsAlive check and the actual get operation
                    obj = (TValue) this.weakValue.Target;

                    if (obj != null)
                    {
                        // set the time.
                        time = DateTime.Now;

                        // reset the strong value so that it avoids collection.
                        // If nobody uses this object, then it'll expire.
                        this.strongValue = obj;
                    }

                    return obj;
                }

                set
                {
                    // Setting null removes only the strong reference. The weak target and time
                    // stay as they were, so the entry survives until the object is collected.
                    this.strongValue = value;

                    if (value != null)
                    {
                        // set a weak reference that can be collected at will.
                        this.weakValue.Target = value;
                        
                        // set the time
                        time = DateTime.Now;
                    }
                }
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="value">Value for the entry.</param>
            public CacheEntry(TValue value)
            {
                // set the strongly referenced value
                this.strongValue = value;

                // set the weak reference
                this.weakValue = new WeakReference(value, false);

                // set lastTime to be now.
                this.time = DateTime.Now;
            }
        }

        /// <summary>
        /// Add an item to the cache.
        /// </summary>
        /// <param name="key">String index for the cache entry.</param>
        /// <param name="value">Object to cache.</param>
        public void Add(TKey key, TValue value)
        {
            // An existing key keeps its entry object, and only its value is replaced.
            if (this.theCache.Contains(key))
            {
                // update where we can.
                ((CacheEntry)theCache[key]).Value = value;
            }
            else
            {
                // create the cache entry wrapper.
                CacheEntry entry = new CacheEntry(value);

                // add it to the cache.
                this.theCache.Add(key, entry);
            }
        }

        /// <summary>
        /// Remove the specified key from the cache.
        /// </summary>
        /// <param name="key">Key to remove from cache.</param>
        public void Remove(TKey key)
        {
            this.theCache.Remove(key); 
        }

        /// <summary>
        /// Return the Number of cached entries.
        /// </summary>
        public int Count
        {
            get { return this.theCache.Count; }
        }

        /// <summary>
        /// Time in minutes to cleanup dead references in the cache.
        /// </summary>
        public double TimeToLive
        {
            get { return this.timeToLive; }
            set { this.timeToLive = value; }
        }

        /// <summary>
        /// Clears the contents of the cache.
        /// </summary>
        public void Clear()
        {
            this.theCache.Clear();
        }

        /// <summary>
        /// Get an item from the cache.
        /// </summary>
        /// <param name="key">Key for the cache.</param>
        /// <returns>Object if the key is in the cache, else null.</returns>
        public TValue this[TKey key]
        {
            get 
            {
                if (this.theCache.Contains(key))
                {
                    // Returns null if the value was collected even though the key is still
                    // present. Callers cannot tell this apart from a missing key.
                    return ((CacheEntry)this.theCache[key]).Value;
                }

                return null;
            }
        }

        #region "Garbage Collection" on cache

        // Call Think periodically            
        public void Think()
        {
            cacheCleanup();
        }

        private void cacheCleanup()
        {
            if (this.Count == 0)
                return;

            DateTime now = DateTime.Now;
            TimeSpan delta = now.Subtract(this.lastCacheCheck);

            // only perform cleanup if we go past the Specified period for 
            // cleanup
            if (delta.TotalMinutes < this.TimeToLive)
                return;

            // Keys are gathered first, because removing from a Hashtable while enumerating it
            // throws.
            ArrayList deleteItems = new ArrayList();
            foreach(DictionaryEntry kvp in this.theCache)
            {
                CacheEntry entry = (CacheEntry)kvp.Value;

                delta = now.Subtract(entry.Time);

                // clear out the value if its not been used in a bit.
                // this will only clear out values if we run clear on 
                // a frequent basis, and this doesn't run toooo frequently.. 
                if (delta.TotalMinutes > this.TimeToLive)
                {
                    // clear out value
                    entry.Value = null;
                }

                // weak reference not alive anymore
                if (!entry.IsAlive)
                {
                    deleteItems.Add(kvp.Key);
                }
            }
            
            // clear out dead cache entries.
            foreach(TKey key in deleteItems)
            {
                this.theCache.Remove(key);
            }

            this.lastCacheCheck = DateTime.Now;
        }

        #endregion
    }
}
