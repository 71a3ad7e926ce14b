/*
 * Holds one service's serializable description on top of ServiceKey: its type, two names, a parent
 * ID and two unsigned modification counters, all given defaults by the parameterless constructor.
 */
using System;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services
{
	#region KnownService

	//---------------------------------------------------------
	// KnownService
	//---------------------------------------------------------
	//
	[Serializable]
	public class KnownService : ServiceKey
	{
		#region Properties

		public ServiceType		ServiceType;
		public string			UniqueName;
		public string			KnownName;
		public int				ParentID;
		
		public uint				KnownChildModTime;
		public uint				MyChildModTime;
	
		#endregion

		#region Constructors

		public KnownService() : base()
		{
			ServiceType = ServiceType.Unknown;
		
			// Names start as empty strings rather than null, so a fresh instance can be read
			// without null checks.
			UniqueName = "";
			KnownName = "";
			ParentID = -1;

			KnownChildModTime = 0;
			MyChildModTime = 0;
		}
	
		#endregion
	}

	//---------------------------------------------------------
	#endregion
}
