using System;

namespace BelbeTia.Services
{
    /// <summary>
    ///		Defines when a service should automatically join a multiplayer lobby
    /// </summary>
    [Serializable()]
    public enum JoinState 
    {
        /// <summary>
        /// The order of members fixes their serialized values, so append new states at the end
        /// rather than reordering.
        /// </summary>
        Never,
        AtLeastOnce,
        Attempt
    }
}
