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
        public ServiceStatus()
        {
        }
    }
}
