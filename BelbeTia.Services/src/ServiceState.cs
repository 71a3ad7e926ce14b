using System;

namespace BelbeTia.Services
{
    /// <summary>
    /// Which service files a service has on disk. A missing or out-of-date file clears one bit
    /// for when it is wanted (PreJoin and PreJoinUrgent: HaveJoin, PostJoin: HavePostJoin) and
    /// one for what it is for (Mandatory.Join: HaveLaunch, Launch: HaveOptional, Optional:
    /// HaveNone). HaveAll holds every bit; Unknown holds none, so the files are checked again.
    /// </summary>
    [Flags]
    [Serializable()]
    public enum FileState
    {
        Unknown = 0x00,
        HaveJoin = 0x01,
        HavePostJoin = 0x02,
        HaveLaunch = 0x04,
        HaveOptional = 0x08,
        HaveNone = 0x10,
        HaveAll = HaveJoin | HavePostJoin | HaveLaunch | HaveOptional | HaveNone
    }

    /// <summary>
    /// The local state of one service: whether it is installed, when it should join, and which
    /// of its service files are on disk.
    /// </summary>
    [Serializable]
    public class ServiceState
    {
        private bool installed;
        private JoinState joinState;
        private FileState fileState;

        public ServiceState()
        {
            installed = false;
            joinState = JoinState.Never;
            fileState = FileState.Unknown;
        }

        /// <summary>
        /// Copies another state, so the copy can be handed out while the original changes.
        /// </summary>
        public ServiceState(ServiceState state)
        {
            installed = state.installed;
            joinState = state.joinState;
            fileState = state.fileState;
        }

        public bool Installed
        {
            get { return installed; }
            set { installed = value; }
        }

        public JoinState JoinState
        {
            get { return joinState; }
            set { joinState = value; }
        }

        public FileState FileState
        {
            get { return fileState; }
            set { fileState = value; }
        }
    }
}
