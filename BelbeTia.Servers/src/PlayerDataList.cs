using System;
using System.Collections.ObjectModel;

namespace BelbeTia.Servers
{
    /// <summary>
    /// Players are keyed by their index, so adding two players with the same index throws from the
    /// keyed collection.
    /// </summary>
    public class PlayerDataList : KeyedCollection<int, PlayerData>
    {
        /// <summary>
        /// Key selector method.
        /// </summary>
        /// <param name="data">A player data.</param>
        /// <returns>The key of the PlayerData.</returns>
        protected override int GetKeyForItem(PlayerData data)
        {
            return data.Index;
        }
    }
}
