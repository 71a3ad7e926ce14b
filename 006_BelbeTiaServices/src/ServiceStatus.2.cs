using System;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services {
	#region ServiceStatus

	/// <summary>
	/// Marked serializable so status keys can be serialized with the formatters; ServiceKey must
	/// also be serializable for this to work.
	/// </summary>
	[Serializable()]
	public class ServiceStatus : ServiceKey {
		/// <summary>
		/// A public parameterless constructor is required by XmlSerializer and lets callers fill in
		/// the key after creation.
		/// </summary>
		public ServiceStatus() {}
	}
	#endregion
}
