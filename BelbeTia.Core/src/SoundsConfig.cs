using System;

namespace BelbeTia.Core
{
    /// <summary>
    /// This class loads and cntrols the file
    /// that points to individual sound 
    /// </summary>
    [Serializable]
    public class SoundsConfig
    {
        #region Fields

        // defines whether the sound is muted or not
        public bool Muted = false;
        // theme of the sounds collected
        public string Theme;
        // array of sound objects based on file loaded
        public Sound[] Sounds;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for the SoundsConfig class
        /// </summary>
        public SoundsConfig()
        { }

        #endregion
    }
}
