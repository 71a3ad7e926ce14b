using System.Collections.ObjectModel;

namespace BelbeTia.Servers
{
    /// <summary>
    /// A collection of RuleData.
    /// </summary>
    public class RuleDataHash : KeyedCollection<string, RuleData>
    {
        /// <summary>
        /// Key selector method.
        /// </summary>
        /// <param name="data">A rule data.</param>
        /// <returns>The key of the RuleData.</returns>
        protected override string GetKeyForItem(RuleData data)
        {
            // Rules are keyed by name; a duplicate rule name throws on add, and the key must not
            // change while the rule is in the list.
            return data.Rule;
        }
    }
}
