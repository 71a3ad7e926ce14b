using System;
using System.Collections;

namespace BelbeTia.Services
{
	/// <summary>
	/// Owns the Service objects of the services a ServiceDataManager knows: one per known service,
	/// under its parent, with its detect and full data and its installed flag. It follows the data
	/// manager's change events (which it turns on), so the services stay in step with each update,
	/// and raises service-level events of its own. The data manager must be initialized first.
	/// </summary>
	public class ServiceManager
	{
		private ServiceDataManager	dataManager;
		private Hashtable			servicesByID = new Hashtable();
		private ServiceCollection	services = new ServiceCollection();

		public ServiceManager(ServiceDataManager sdm)
		{
			dataManager = sdm;
			foreach (KnownService ks in new ArrayList(sdm.GetKnownServices()))
			{
				addService(ks.ID);
			}

			sdm.ServiceAdded += new ServiceDataChangedEventHandler(dataManager_ServiceAdded);
			sdm.ServiceRemoved += new ServiceDataChangedEventHandler(dataManager_ServiceRemoved);
			sdm.ServiceStatusChanged += new ServiceDataChangedEventHandler(dataManager_ServiceStatusChanged);
			sdm.ServiceDetectChanged += new ServiceDataChangedEventHandler(dataManager_ServiceDetectChanged);
			sdm.ServiceFullChanged += new ServiceDataChangedEventHandler(dataManager_ServiceFullChanged);
			sdm.ServiceFileChanged += new ServiceDataChangedEventHandler(dataManager_ServiceFileChanged);
			sdm.EnableChangeEvents = true;
		}

		#region Properties

		public ServiceDataManager DataManager { get { return dataManager; } }

		/// <summary>
		/// The top-level services the data manager knows (games and filters); this is the list to
		/// hand to ServiceDetector.Init. Their mods and maps are their Children, which the mod
		/// detector finds when the game is scanned.
		/// </summary>
		public ServiceCollection Services { get { return services; } }

		#endregion

		#region Lookups

		/// <summary>
		/// The service of this server ID, or null.
		/// </summary>
		public Service GetService(int id)
		{
			return servicesByID[id] as Service;
		}

		/// <summary>
		/// The service of a scope such as "game1:moda" (names in any case), children found on disk
		/// included; null when there is none.
		/// </summary>
		public Service GetFromScope(string scope)
		{
			Service svc = null;
			foreach (string name in scope.Split(':'))
			{
				svc = svc == null ? getRoot(name) : svc.GetChild(name);
				if (svc == null)
				{
					return null;
				}
			}
			return svc;
		}

		#endregion

		#region Events

		public event ServiceAddedEventHandler ServiceAdded;
		public event ServiceRemovedEventHandler ServiceRemoved;

		/// <summary>
		/// A service's installed flag, detect data or full data changed.
		/// </summary>
		public event ServiceChangedEventHandler ServiceChanged;
		public event ServiceFileChangedEventHandler ServiceFileChanged;

		#endregion

		#region Private

		private Service getRoot(string name)
		{
			foreach (Service svc in services)
			{
				if (string.Compare(svc.UniqueName, name, true) == 0)
				{
					return svc;
				}
			}
			return null;
		}

		/// <summary>
		/// Creates the service of a known ID (and its parents first) unless it exists.
		/// </summary>
		private Service addService(int id)
		{
			Service svc = GetService(id);
			if (svc != null)
			{
				return svc;
			}
			KnownService ks = dataManager.GetKnownService(id);
			if (ks == null)
			{
				return null;
			}
			Service parent = ks.ParentID == -1 ? null : addService(ks.ParentID);

			// A mod or map that detection found on disk before the server listed it becomes the
			// known service.
			svc = parent == null ? null : parent.GetChild(ks.UniqueName);
			bool foundOnDisk = svc != null && svc.ID == -1;
			if (!foundOnDisk)
			{
				svc = Service.CreateService(ks.ServiceType, ks.UniqueName, this);
				if (parent != null)
				{
					parent.AddChild(svc);
				}
			}
			svc.ID = id;
			servicesByID[id] = svc;
			if (parent == null)
			{
				services.Add(svc);
			}

			ServiceState state = dataManager.GetServiceState(id);
			if (foundOnDisk && svc.Installed)
			{
				dataManager.SetServiceInstalled(id, true);
			}
			else if (state != null)
			{
				svc.SetInstalled(state.Installed);
			}
			svc.LoadDetectData(dataManager.GetDetectData(id));
			svc.LoadFullData(dataManager.GetFullData(id));
			return svc;
		}

		private void onServiceChanged(Service svc)
		{
			if (ServiceChanged != null)
			{
				ServiceChanged(this, new ServiceChangedEventArgs(svc));
			}
		}

		private void dataManager_ServiceAdded(object sender, ServiceDataChangedEventArgs e)
		{
			if (GetService(e.ID) != null)
			{
				return;
			}
			Service svc = addService(e.ID);
			if (svc != null && ServiceAdded != null)
			{
				KnownService ks = dataManager.GetKnownService(e.ID);
				ServiceAdded(this, new ServiceAddedEventArgs(ks.ID, ks.ServiceType, ks.UniqueName, ks.KnownName, ks.ParentID));
			}
		}

		private void dataManager_ServiceRemoved(object sender, ServiceDataChangedEventArgs e)
		{
			Service svc = GetService(e.ID);
			if (svc == null)
			{
				return;
			}
			servicesByID.Remove(e.ID);
			services.Remove(svc);
			if (svc.Parent != null)
			{
				svc.Parent.Children.Remove(svc);
			}
			if (ServiceRemoved != null)
			{
				ServiceRemoved(this, new ServiceRemovedEventArgs(e.ID));
			}
		}

		private void dataManager_ServiceStatusChanged(object sender, ServiceDataChangedEventArgs e)
		{
			Service svc = GetService(e.ID);
			if (svc != null)
			{
				svc.SetInstalled(((ServiceState)e.Extra).Installed);
				onServiceChanged(svc);
			}
		}

		private void dataManager_ServiceDetectChanged(object sender, ServiceDataChangedEventArgs e)
		{
			Service svc = GetService(e.ID);
			if (svc != null)
			{
				svc.LoadDetectData((BelbeTia.ServiceSystem.DetectInfo)e.Extra);
				onServiceChanged(svc);
			}
		}

		private void dataManager_ServiceFullChanged(object sender, ServiceDataChangedEventArgs e)
		{
			Service svc = GetService(e.ID);
			if (svc != null)
			{
				svc.LoadFullData((BelbeTia.ServiceSystem.FullInfo)e.Extra);
				onServiceChanged(svc);
			}
		}

		private void dataManager_ServiceFileChanged(object sender, ServiceDataChangedEventArgs e)
		{
			Service svc = GetService(e.ID);
			if (svc != null)
			{
				svc.FileChanged((string)e.Extra);
				if (ServiceFileChanged != null)
				{
					ServiceFileChanged(this, new ServiceFileChangedEventArgs(svc, (string)e.Extra));
				}
			}
		}

		#endregion
	}
}
