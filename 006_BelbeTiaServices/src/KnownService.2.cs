using System;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services
{
	/// <summary>
	/// Each derived key type must carry its own Serializable attribute for binary serialization.
	/// </summary>
	[Serializable]
	public class KnownService : ServiceKey
	{
        public KnownService()
		{
		}
	}
}
