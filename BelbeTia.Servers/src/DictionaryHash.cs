using System.Collections;
using System.Collections.ObjectModel;

namespace BelbeTia.Servers
{
    /// <summary>
    /// A collection of DictionaryEntry.
    /// </summary>
    public class DictionaryHash : KeyedCollection<string, DictionaryEntry>
    {
        /// <summary>
        /// Key selector method.
        /// </summary>
        /// <param name="entry">the entry.</param>
        /// <returns>The key of the DictionaryEntry.</returns>
        protected override string GetKeyForItem(DictionaryEntry entry)
        {
            // The cast throws if an entry's key is not a string; a null key cannot be used as a
            // key, and duplicate keys throw on add.
            return (string)entry.Key; // returns the entry's key
        }
    }
}
