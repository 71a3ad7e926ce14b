using System;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services {
	/// <summary>
	/// Serializable is not inherited, so this subclass must declare it itself.
	/// </summary>
	[Serializable]
	public class KnownService : ServiceKey {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public KnownService() : base() {
		}
	}	
}
