/*
 * ModService is a Service of type Mod whose detection and full metadata arrive as key/value pairs
 * through SetDetectParam and SetFullParam. Each method creates its private record on its first
 * call and stores one field per recognised key. The property overrides, which add PSA and
 * ProductID to the Map set, return the base value only while the relevant record is null. After
 * that they return the record's field even if it was never set. SetFileParam ignores its argument.
 */
using BelbeTia.Core;

namespace BelbeTia.Services
{
	/// <summary>
	/// Service that represents a single 'item' within the game, but not the game itself.
	/// This could just be all the [Mod X] entries in the master service.ini files, or we
	/// could even take it a step further and use the [MOD X] entries within the individual
	/// product service files as well.
	/// </summary>
	public class ModService : Service
	{
		/// <summary>
		/// Filled by SetDetectParam. productID stays 0 and the strings stay null until their keys
		/// arrive.
		/// </summary>
		private class ModDetectData
		{
			public int productID;
			public string commonName;
			public string psa;
			public bool alwaysInstalled;
			public string mustHave;
			public string mustNotHave;
			public string group;
			public string infoURL;
			public string purchaseURL;
			public string matchKey;
		}

		/// <summary>
		/// Filled by SetFullParam. Only fullName is read back, through FullName.
		/// </summary>
		private class ModFullData
		{
			public string fullName;
			public string copyright;
			public int dlFileID;
			public string niChannel;
			public string newsURL;
			public string planetURL;
			public string forumURL;
			public string helpURL;
		}

		/// <summary>
		/// Null until the first SetDetectParam call, and it decides whether each detection property
		/// uses this record or the base.
		/// </summary>
		private ModDetectData detectData;
		private ModFullData fullData;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sm"></param>
		public ModService(ServiceManager sm) : this(null, sm)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="uniqueName"></param>
		/// <param name="sm"></param>
		public ModService(string uniqueName, ServiceManager sm) : base(uniqueName, sm)
		{
			SetServiceType(ServiceType.Mod);
		}

		/// <summary>
		/// Factory method for creating objects derived from Service.  All derived classes
		/// should have this method, and (should) provide a new unique 'fourCC' name for
		/// the serviceType.
		/// </summary>
		/// <param name="uniqueName"></param>
		/// <param name="sm"></param>
		/// <returns></returns>
		public static ModService Create(string uniqueName, ServiceManager sm)
		{
			return new ModService(uniqueName, sm);
		}

		//==========================================================================================
		// Overridables
		//==========================================================================================
		#region Overridables
		public override string MustHave
		{
			get
			{
				if (detectData == null)
				{
					return base.MustHave;
				}
				// After detectData exists, mustHave is returned even if null, so setting any other
				// detect key hides base.MustHave.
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
				// A missing commonname falls back to UniqueName rather than base.CommonName.
				return detectData.commonName == null ? UniqueName : detectData.commonName;
			}
		}

		public override string PSA
		{
			get
			{
				if (detectData == null)
				{
					return base.PSA;
				}
				// psa is returned even when null once the record exists.
				return detectData.psa;
			}
		}

		public override int ProductID
		{
			get
			{
				if (detectData == null)
				{
					return base.ProductID;
				}
				// If detect keys were stored but "productid" was not, this returns 0, not
				// base.ProductID.
				return detectData.productID;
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

		public override string MatchKey
		{
			get
			{
				// Here a null or empty matchKey also falls back to the base, so "matchkey=" with
				// no text changes nothing.
				return detectData != null &&
					detectData.matchKey != null && detectData.matchKey.Length > 0 ?
					detectData.matchKey : base.MatchKey;
			}
		}

		public override string FullName
		{
			get
			{
				// Once any full key has been set, fullName is returned even if it is still null.
				return fullData == null ? base.FullName : fullData.fullName;
			}
		}

		protected override void SetDetectParam(string key, string value)
		{
			if (detectData == null)
			{
				// Created before the key is matched, so an unrecognised key still creates the
				// record and switches off the base values.
				detectData = new ModDetectData();
			}

			// Keys are matched ignoring case in an else-if chain, so at most one field changes per
			// call.
			if (string.Compare(key, "productid", true) == 0)
			{
				// int.Parse throws on an empty or non-numeric value, or on an out-of-range one
				// such as "3000000000". productID then keeps its old value.
				detectData.productID = int.Parse(value);
			}
			else if (string.Compare(key, "commonname", true) == 0)
			{
				detectData.commonName = value;
			}
			else if (string.Compare(key, "musthave", true) == 0)
			{
				detectData.mustHave = value;
			}
			else if (string.Compare(key, "mustnothave", true) == 0)
			{
				detectData.mustNotHave = value;
			}
			else if (string.Compare(key, "alwaysinstalled", true) == 0)
			{
				// Only 1 maps to true: "1" gives true, while "0" or "2" give false. A non-numeric
				// value throws out of this method.
				detectData.alwaysInstalled = int.Parse(value) == 1;
			}
			else if (string.Compare(key, "psa", true) == 0)
			{
				detectData.psa = value;
			}
			else if (string.Compare(key, "group", true) == 0)
			{
				detectData.group = value;
			}
			else if (string.Compare(key, "infourl", true) == 0)
			{
				detectData.infoURL = value;
			}
			else if (string.Compare(key, "purchaseurl", true) == 0)
			{
				detectData.purchaseURL = value;
			}
			else if (string.Compare(key, "matchkey", true) == 0)
			{
				// A key matching no branch is ignored.
				detectData.matchKey = value;
			}

		}

		protected override void SetFullParam(string key, string value)
		{
			if (fullData == null)
			{
				fullData = new ModFullData();
			}

			if (string.Compare(key, "fullname", true) == 0)
			{
				fullData.fullName = value;
			}
			else if (string.Compare(key, "newsurl", true) == 0)
			{
				fullData.newsURL = value;
			}
			else if (string.Compare(key, "planeturl", true) == 0)
			{
				fullData.planetURL = value;
			}
			else if (string.Compare(key, "nichannel", true) == 0)
			{
				// niChannel exists only on mods; MapFullData has no such field.
				fullData.niChannel = value;
			}
			else if (string.Compare(key, "copyright", true) == 0)
			{
				fullData.copyright = value;
			}
			else if (string.Compare(key, "forumurl", true) == 0)
			{
				fullData.forumURL = value;
			}
			else if (string.Compare(key, "helpURL", true) == 0)
			{
				fullData.helpURL = value;
			}
			else if (string.Compare(key, "dlfileid", true) == 0)
			{
				// A non-numeric value makes int.Parse throw, and dlFileID stays as it was.
				fullData.dlFileID = int.Parse(value);
			}
		}

		/// <summary>
		/// Empty body: the file name is ignored.
		/// </summary>
		protected override void SetFileParam(string fileName)
		{
		}

		#endregion
	}
}
