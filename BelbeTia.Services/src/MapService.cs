/*
 * MapService is a Service of type Map whose detection and full metadata come from key/value pairs
 * passed to SetDetectParam and SetFullParam. Each of those methods creates its private record on
 * its first call and stores one field per recognised key. The property overrides read those
 * records. While a record is still null they fall back to the base implementation, and once it
 * exists they return its field even if that field was never set. FindRegKey returns null and
 * SetFileParam ignores its argument.
 */
using BelbeTia.Core;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Services
{
	/// <summary>
	/// Service that represents a single map (both single, and multi-player).  The meta-data
	/// like overhead image, etc. are all part of the service.
	/// </summary>
	public class MapService : Service
	{
		/// <summary>
		/// Filled by SetDetectParam. A field whose key never arrived stays null, or false for
		/// alwaysInstalled.
		/// </summary>
		private class MapDetectData
		{
			public string commonName;
			public bool alwaysInstalled;
			public string mustHave;
			public string mustNotHave;
			public string group;
			public string infoURL;
			public string purchaseURL;
			public string matchKey;
		}

		/// <summary>
		/// Filled by SetFullParam. dlFileID stays 0 until a "dlfileid" key is stored.
		/// </summary>
		private class MapFullData
		{
			public string fullName;
			public string copyright;
			public int dlFileID;
			public string newsURL;
			public string planetURL;
			public string forumURL;
			public string helpURL;
		}

		/// <summary>
		/// Null until the first SetDetectParam call. Every detection property checks it to choose
		/// between this record and the base value.
		/// </summary>
		private MapDetectData detectData;
		private MapFullData fullData;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sm"></param>
		public MapService(ServiceManager sm) : this(null, sm)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="uniqueName"></param>
		/// <param name="sm"></param>
		public MapService(string uniqueName, ServiceManager sm) : base(uniqueName, sm)
		{
			SetServiceType(ServiceType.Map);
		}

		/// <summary>
		/// Factory method for creating objects derived from Service.  All derived classes
		/// should have this method, and (should) provide a new unique 'fourCC' name for
		/// the serviceType.
		/// </summary>
		/// <param name="uniqueName"></param>
		/// <param name="sm"></param>
		/// <returns></returns>
		public static MapService Create(string uniqueName, ServiceManager sm)
		{
			return new MapService(uniqueName, sm);
		}

		//==========================================================================================
		// Overridables
		//==========================================================================================
		#region Overridables
		public override string FindRegKey
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Once detectData exists, mustHave is returned even when null. A record created for some
		/// other key therefore hides the base value here too.
		/// </summary>
		public override string MustHave
		{
			get
			{
				if (detectData == null)
				{
					return base.MustHave;
				}
				return detectData.mustHave;
			}
		}

		public override string MustNotHave
		{
			get
			{
				if (detectData == null)
				{
					return base.MustNotHave;
				}
				return detectData.mustNotHave;
			}
		}

		public override bool AlwaysInstalled
		{
			get
			{
				if (detectData == null)
				{
					return base.AlwaysInstalled;
				}
				return detectData.alwaysInstalled;
			}
		}

		public override string CommonName
		{
			get
			{
				if (detectData == null)
				{
					return base.CommonName;
				}
				// A missing commonname falls back to UniqueName, not to base.CommonName.
				return detectData.commonName == null ? UniqueName : detectData.commonName;
			}
		}

		public override string Group
		{
			get
			{
				if (detectData == null)
				{
					return base.Group;
				}
				return detectData.group;
			}
		}

		public override string InfoURL
		{
			get
			{
				if (detectData == null)
				{
					return base.InfoURL;
				}
				return detectData.infoURL;
			}
		}

		public override string PurchaseURL
		{
			get
			{
				if (detectData == null)
				{
					return base.PurchaseURL;
				}
				return detectData.purchaseURL;
			}
		}

		/// <summary>
		/// Unlike the other detection properties, a null or empty matchKey also falls back to
		/// base.MatchKey, so an empty "matchkey=" value never overrides it.
		/// </summary>
		public override string MatchKey
		{
			get
			{
				return detectData != null &&
					detectData.matchKey != null && detectData.matchKey.Length > 0 ?
					detectData.matchKey : base.MatchKey;
			}
		}

		public override string FullName
		{
			get
			{
				// Same rule as detectData: after any full key has been stored, fullName is
				// returned even if it is still null.
				return fullData == null ? base.FullName : fullData.fullName;
			}
		}

		protected override void SetDetectParam(string key, string value)
		{
			if (detectData == null)
			{
				// The record is created before the key is checked, so even an unrecognised key
				// switches the properties away from their base values.
				detectData = new MapDetectData();
			}

			// Keys are compared ignoring case, because the third argument is true. Each branch
			// returns right after storing, so one call changes at most one field.
			if (string.Compare(key, "commonname", true) == 0)
			{
                detectData.commonName = value;
                return;
			}
			if (string.Compare(key, "musthave", true) == 0)
			{
                detectData.mustHave = value;
                return;
			}
			if (string.Compare(key, "mustnothave", true) == 0)
			{
				detectData.mustNotHave = value;
                return;
			}
			if (string.Compare(key, "alwaysinstalled", true) == 0)
			{
				// Only exactly 1 counts as true: "1" gives true, while "0" or "2" gives false. A
				// non-numeric or empty value makes int.Parse throw, and the exception leaves this
				// method.
				detectData.alwaysInstalled = int.Parse(value) == 1;
                return;
			}
			if (string.Compare(key, "group", true) == 0)
			{
				detectData.group = value;
                return;
			}
			if (string.Compare(key, "infourl", true) == 0)
			{
				detectData.infoURL = value;
                return;
			}
			// Because case is ignored, "purchaseURL" here also matches "purchaseurl" or
			// "PURCHASEURL".
			if (string.Compare(key, "purchaseURL", true) == 0)
			{
				detectData.purchaseURL = value;
                return;
			}
			// A key matching none of the branches is dropped silently.
			if (string.Compare(key, "matchkey", true) == 0)
			{
				detectData.matchKey = value;
            }
		}

		protected override void SetFullParam(string key, string value)
		{
			if (fullData == null)
			{
				fullData = new MapFullData();
			}

			if (string.Compare(key, "fullname", true) == 0)
			{
                fullData.fullName = value;
                return;
			}
			if (string.Compare(key, "newsurl", true) == 0)
			{
                fullData.newsURL = value;
                return;
			}
			if (string.Compare(key, "planeturl", true) == 0)
			{
                fullData.planetURL = value;
                return;
			}
			if (string.Compare(key, "copyright", true) == 0)
			{
                fullData.copyright = value;
                return;
			}
			if (string.Compare(key, "forumurl", true) == 0)
			{
                fullData.forumURL = value;
                return;
			}
			if (string.Compare(key, "helpURL", true) == 0)
			{
                fullData.helpURL = value;
                return;
			}
			if (string.Compare(key, "dlfileid", true) == 0)
			{
				// A non-numeric or out-of-range value such as "abc" makes int.Parse throw.
				// dlFileID then keeps its previous value.
				fullData.dlFileID = int.Parse(value);
            }
		}

		/// <summary>
		/// Empty body: any file name passed in is ignored.
		/// </summary>
		protected override void SetFileParam(string fileName)
		{
		}
		#endregion
	}
}
