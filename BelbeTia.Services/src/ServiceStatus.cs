using System;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services
{
    /// <summary>
    /// The attribute is not inherited from ServiceKey; without it, binary serialization of this
    /// type throws.
    /// </summary>
    [Serializable]
    public class ServiceStatus : ServiceKey
    {
        /// <summary>
        /// Install, join and file state of the service.
        /// </summary>
        public ServiceState State;

        /// <summary>
        /// Mod times of the detect, full and files records as the server last listed them,
        /// indexed by ServiceDataType (Detect, Full, Files).
        /// </summary>
        public uint[] KnownModTimes;

        /// <summary>
        /// Mod times of the detect, full and files records held here, indexed the same way; a
        /// record needs fetching when its known time is greater.
        /// </summary>
        public uint[] MyModTimes;

        public ServiceStatus()
        {
            State = new ServiceState();
            KnownModTimes = new uint[3];
            MyModTimes = new uint[3];
        }
    }
}
