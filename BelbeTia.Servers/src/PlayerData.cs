namespace BelbeTia.Servers
{
    /// <summary>
    /// One player on a server.
    /// </summary>
    public class PlayerData
    {
        /// <summary>
        /// The player's slot on the server.
        /// </summary>
        private int index;

        /// <summary>
        /// Instantiates a new instance of the PlayerData.
        /// </summary>
        /// <param name="index">The player's slot on the server.</param>
        public PlayerData(int index)
        {
            this.index = index;
        }

        /// <summary>
        /// Gets the player's slot on the server, which keys the player in a PlayerDataList.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
        }
    }
}
