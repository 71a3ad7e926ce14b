using System;
using System.Collections;
using BelbeTia.Core;
using BelbeTia.Core.Diagnostics;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services
{
	/// <summary>
	/// One service: a game, a mod or map of a game, or a filter. Services come from the
	/// service-data server through the ServiceManager, which hands each one its detect and full
	/// name/value pairs and its service files; mods and maps may also be found on disk by a
	/// ModDetector. The base class keeps every pair itself, so that its getters answer for the
	/// service types that keep no copy of their own, and passes each pair to the SetDetectParam,
	/// SetFullParam and SetFileParam hooks of the derived classes.
	/// </summary>
	public class Service
	{
		#region Variables

		/* -1 for a service that the server does not know (found on disk) */
		private int					id = -1;
		private string				uniqueName;
		private ServiceType			serviceType = ServiceType.Unknown;
		private ServiceManager		serviceManager;
		private Service				parent;
		private ServiceCollection	children = new ServiceCollection();

		private string				fullFilePath;
		private bool				installed;

		/* Detect and full pairs by name (any case); detectParams stays null until detect data
		   arrives */
		private Hashtable			detectParams;
		private Hashtable			fullParams = new Hashtable(StringComparer.OrdinalIgnoreCase);

		#endregion

		#region Constructors

		public Service(string uniqueName, ServiceManager sm)
		{
			this.uniqueName = uniqueName;
			this.serviceManager = sm;
		}

		/// <summary>
		/// Factory over the Create methods of the derived classes; a type with no class of its own
		/// (Filter, Unknown) gives a plain Service of that type.
		/// </summary>
		public static Service CreateService(ServiceType t, string uniqueName, ServiceManager sm)
		{
			switch (t)
			{
				case ServiceType.Game:
					return GameService.Create(uniqueName, sm);
				case ServiceType.Mod:
					return ModService.Create(uniqueName, sm);
				case ServiceType.Map:
					return MapService.Create(uniqueName, sm);
			}
			Service svc = new Service(uniqueName, sm);
			svc.SetServiceType(t);
			return svc;
		}

		protected void SetServiceType(ServiceType t)
		{
			serviceType = t;
		}

		#endregion

		#region Identity

		/// <summary>
		/// The server's ID of the service, -1 for a service found only on disk.
		/// </summary>
		public int ID
		{
			get { return id; }
			internal set { id = value; }
		}

		public string UniqueName { get { return uniqueName; } }
		public ServiceType ServiceType { get { return serviceType; } }
		public ServiceManager ServiceManager { get { return serviceManager; } }
		public Service Parent { get { return parent; } }
		public ServiceCollection Children { get { return children; } }

		/// <summary>
		/// The unique names from the root service down to this one, joined by ':' (e.g.
		/// "game1:moda"), as ServiceDataManager.GetServiceScope gives them.
		/// </summary>
		public string Scope
		{
			get { return parent == null ? uniqueName : parent.Scope + ":" + uniqueName; }
		}

		/// <summary>
		/// The child of this unique name, in any case, or null.
		/// </summary>
		public Service GetChild(string uniqueName)
		{
			foreach (Service child in children)
			{
				if (string.Compare(child.UniqueName, uniqueName, true) == 0)
				{
					return child;
				}
			}
			return null;
		}

		public void AddChild(Service child)
		{
			child.parent = this;
			children.Add(child);
		}

		#endregion

		#region Install state

		/// <summary>
		/// Where the service was found: the executable of a game, the folder of a mod, the file
		/// of a map; null when it was found without a path.
		/// </summary>
		public string FullFilePath
		{
			get { return fullFilePath; }
			set { fullFilePath = value; }
		}

		/// <summary>
		/// Setting it also tells the data manager, which then fetches the full data and the files
		/// of installed services.
		/// </summary>
		public bool Installed
		{
			get { return installed; }
			set
			{
				installed = value;
				if (id != -1 && serviceManager != null)
				{
					serviceManager.DataManager.SetServiceInstalled(id, value);
				}
			}
		}

		/// <summary>
		/// Takes the installed flag from the data manager's state, without telling it back.
		/// </summary>
		internal void SetInstalled(bool value)
		{
			installed = value;
		}

		/// <summary>
		/// Services without detect pairs cannot be detected, so scans skip them.
		/// </summary>
		public bool HasDetectData { get { return detectParams != null && detectParams.Count > 0; } }

		/// <summary>
		/// True when the detect data marks the service as another publisher's ("thirdparty=1").
		/// </summary>
		public bool IsThirdParty()
		{
			return getDetect("thirdparty") == "1";
		}

		#endregion

		#region Detect parameters

		public virtual string FindRegKey { get { return getDetect("findregkey"); } }
		public string AddToRegPath { get { return getDetect("addtoregpath"); } }
		public string InstallDir { get { return getDetect("installdir"); } }
		public string FindExeName { get { return getDetect("findexename"); } }
		public string FindSteam { get { return getDetect("findsteam"); } }
		public string PathMustInc { get { return getDetect("pathmustinc"); } }
		public virtual string MustHave { get { return getDetect("musthave"); } }
		public virtual string MustNotHave { get { return getDetect("mustnothave"); } }
		public virtual bool AlwaysInstalled { get { return getDetect("alwaysinstalled") == "1"; } }

		public virtual string CommonName
		{
			get
			{
				string name = getDetect("commonname");
				return name == null ? uniqueName : name;
			}
		}

		public virtual string Group { get { return getDetect("group"); } }
		public virtual string InfoURL { get { return getDetect("infourl"); } }
		public virtual string PurchaseURL { get { return getDetect("purchaseurl"); } }
		public virtual string MatchKey { get { return getDetect("matchkey"); } }
		public virtual string PSA { get { return getDetect("psa"); } }

		public virtual int ProductID
		{
			get
			{
				int productID;
				int.TryParse(getDetect("productid"), out productID);
				return productID;
			}
		}

		/// <summary>
		/// The ModDetector method ("file") and its data (the mods folder below the top path)
		/// that find the mods and maps of an installed game.
		/// </summary>
		public string ModDetectMethod { get { return getDetect("moddetectmethod"); } }
		public string ModDetectData { get { return getDetect("moddetectdata"); } }

		#endregion

		#region Full parameters

		public virtual string FullName { get { return fullParams["fullname"] as string; } }

		#endregion

		#region Hooks

		/// <summary>
		/// Called once for each detect pair as the service's detect data arrives.
		/// </summary>
		protected virtual void SetDetectParam(string key, string value)
		{
		}

		/// <summary>
		/// Called once for each full pair as the service's full data arrives.
		/// </summary>
		protected virtual void SetFullParam(string key, string value)
		{
		}

		/// <summary>
		/// Called when one of the service's files has arrived or changed.
		/// </summary>
		protected virtual void SetFileParam(string fileName)
		{
		}

		/// <summary>
		/// Takes the detect data as the data manager holds it; null leaves the service without.
		/// </summary>
		internal void LoadDetectData(DetectInfo info)
		{
			if (info == null)
			{
				return;
			}
			detectParams = new Hashtable(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < info.Names.Length; i++)
			{
				detectParams[info.Names[i]] = info.Values[i];
				SetDetectParam(info.Names[i], info.Values[i]);
			}
		}

		internal void LoadFullData(FullInfo info)
		{
			if (info == null)
			{
				return;
			}
			fullParams.Clear();
			for (int i = 0; i < info.Names.Length; i++)
			{
				fullParams[info.Names[i]] = info.Values[i];
				SetFullParam(info.Names[i], info.Values[i]);
			}
		}

		internal void FileChanged(string fileName)
		{
			SetFileParam(fileName);
		}

		#endregion

		#region Paths

		/// <summary>
		/// The local path of one of the service's files, or null while the data manager does not
		/// have it.
		/// </summary>
		public string GetFilePath(string fileName)
		{
			string path = null;
			if (id == -1 || serviceManager == null)
			{
				return null;
			}
			if (serviceManager.DataManager.ServiceFileExists(id, fileName, false, ref path))
			{
				return path;
			}
			return null;
		}

		/// <summary>
		/// The install folder of the game the service belongs to, or null.
		/// </summary>
		public virtual string GetTopPath()
		{
			return parent == null ? null : parent.GetTopPath();
		}

		#endregion

		#region Detection

		/// <summary>
		/// Called by ServiceDetector when a scan is done with this service. An installed service
		/// whose detect data names a mod detector runs it, which adds the mods and maps found on
		/// disk as children.
		/// </summary>
		public virtual void DetectionComplete()
		{
			if (ModDetectMethod == null || !installed || Util.IsEmpty(fullFilePath))
			{
				return;
			}
			ModDetector md = ModDetector.Create(ModDetectMethod, ModDetectData);
			if (md == null)
			{
				return;
			}
			try
			{
				md.Detect(this);
			}
			catch (Exception e)
			{
				Log.Warning("Error detecting the mods of service: " + Scope, e);
			}
		}

		#endregion

		#region Private

		private string getDetect(string key)
		{
			return detectParams == null ? null : detectParams[key] as string;
		}

		#endregion
	}
}
