/*
 * Finds where services are installed on the local machine and records the paths it finds for each
 * service scope. Init supplies the service collection and must come before QuickScan() or
 * DeepScan(). A quick scan tries a fixed chain of cheap checks for each service: an earlier
 * result, the registry, the install directory and Steam paths. A deep scan then walks the start
 * directories looking for each service's executable name. Every candidate passes through
 * checkServiceExePath, and accepted ones go to AddFoundServicePath, which stores them by scope and
 * raises ServicePathFound. RegisterResults then copies each preferred path back onto the Service
 * objects, while Cancel sets a flag that the scan loops poll.
 */
namespace BelbeTia.Services 
{
	using System;
	using System.IO;
	using System.Xml.Serialization;
	using System.Configuration;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using System.Collections.Specialized;	// for StringCollection
	using Microsoft.Win32;
	using BelbeTia.Core;
	using BelbeTia.Core.Win32;
	using BelbeTia.Core.Diagnostics;
	using BelbeTia.ServiceSystem;


	public sealed class ServiceDetector 
	{
		public delegate void ServicePathFoundEventHandler(object sender, ServicePathFoundEventArgs e);

		/// <summary>
		/// Maps a service's Scope to its DetectedService. It is created in init, filled only by
		/// AddFoundServicePath and emptied by Init.
		/// </summary>
		private Hashtable	installedServices;

		/// <summary>
		/// Roots for the deep scan; only those that exist when the scan starts are walked.
		/// </summary>
		private string[]	startDirectories;
		/// <summary>
		/// A directory is skipped in the deep scan when its full name equals one of these, ignoring
		/// case.
		/// </summary>
		private string[]	omitDirectories;
		/// <summary>
		/// These are searched first and in full during the deep scan, and skipped in the main walk
		/// so they are not searched twice.
		/// </summary>
		private string[]	priorityDirectories;

		/// <summary>
		/// Maps a lower-cased executable name to the list of services that use it. It exists only
		/// while doDeepScan runs and is null otherwise.
		/// </summary>
		private Hashtable	svcFiles;

		/// <summary>
		/// This is the total sent with every progress event. The quick scan sets it to the service
		/// count, and the deep scan sets it to the number of directories it plans to report.
		/// </summary>
		private int			progressTotal;
		private int			progressCurrent;

		private ServiceCollection services;
		/// <summary>
		/// Set by Cancel and polled by the scan loops. Each scan pass clears it at its start, so a
		/// Cancel made before QuickScan() or DeepScan() begins has no effect.
		/// </summary>
		private bool cancel = false;
		/// <summary>
		/// True only while QuickScan() or DeepScan() runs. It is reset in a finally, so it clears
		/// even when a scan throws.
		/// </summary>
		private bool scanning = false;

		/// <summary>
		/// Process-wide caches filled on the first read of the matching Default property and never
		/// refreshed afterwards.
		/// </summary>
		private static string[] defaultStartDirectories = null;
		private static string[] defaultPriorityDirectories = null;
		private static string[] defaultOmitDirectories = null;


		/// <summary>
		/// Collects every distinct path found for one service, plus the index of the path to
		/// report; -1 means no preferred path.
		/// </summary>
		public class DetectedService 	
		{
			Service service;
			StringCollection paths = new StringCollection();
			int preferredPathIndex = -1;

			public DetectedService(Service svc)
			{
				this.service = svc;
			}

			public Service		Service		{ get { return service; } }
			public StringCollection Paths	{ get { return paths; } }
			/// <summary>
			/// The setter allows -1 to Paths.Count - 1. With no paths only -1 is accepted, so a
			/// path must be added before an index is chosen.
			/// </summary>
			public int			PreferredPathIndex
			{
				get 
				{ 
					return preferredPathIndex;
				}
				set
				{
					if (value < -1 || value >= paths.Count)
					{
						throw new ArgumentOutOfRangeException("PreferredPathIndex", 
							value, "Out of acceptable range for number of Paths");
					}
					preferredPathIndex = value;
				}
			}
			/// <summary>
			/// Throws rather than returning null when no valid index is set; check ValidPreferred
			/// first, as RegisterResults and GetInstallPath do.
			/// </summary>
			public string		PreferredPath
			{
				get
				{
					if (preferredPathIndex < 0 || preferredPathIndex >= paths.Count)
					{
						throw new ArgumentOutOfRangeException("PreferredPathIndex", 
							preferredPathIndex, "Out of acceptable range for number of Paths");
					}

					return 	paths[preferredPathIndex];
				}
			}

			public bool			ValidPreferred
			{
				get	
				{ 
					return (preferredPathIndex >= 0 && preferredPathIndex < paths.Count); 
				}
			}

		}


		/// <summary>
		/// Carries the scope of the service whose path was just recorded.
		/// </summary>
		public class ServicePathFoundEventArgs : EventArgs 
		{ 
			private string scope;
			public ServicePathFoundEventArgs(string scope)
			{
				this.scope = scope;
			}
			public string		Scope		{ get { return scope; } } 
		}

		/// <summary>
		/// Read once from the semicolon-separated Detection.StartDirectories setting, e.g.
		/// "C:\;D:\Games" gives two roots. The result is cached for every detector.
		/// </summary>
		public static string[] DefaultStartDirectories
		{
			get 
			{
				if (defaultStartDirectories != null)
				{
					return defaultStartDirectories;
				}

				string sDirStr = ConfigurationSettings.AppSettings["Detection.StartDirectories"];

				if (sDirStr == null)
				{
					// just get all local drives if not specified
					ArrayList drives = new ArrayList();
					foreach(string drive in Directory.GetLogicalDrives())
					{
						// Only fixed local drives are taken, so removable, network and
						// optical drives are not scanned by default.
						if (Win32Helper.GetDriveType(drive) == (uint)DriveType.Fixed)
						{
							drives.Add(drive);
						}
					}

					defaultStartDirectories = (string[]) drives.ToArray(typeof(string));
				}
				else
				{
					defaultStartDirectories = sDirStr.Split(';');
				}

				return defaultStartDirectories;
			}
		}

		/// <summary>
		/// Defaults to the Program Files folder alone when Detection.PriorityDirectories is not
		/// set.
		/// </summary>
		public static string[] DefaultPriorityDirectories
		{
			get 
			{
				if (defaultPriorityDirectories != null)
				{
					return defaultPriorityDirectories;
				}

				string sDirStr = ConfigurationSettings.AppSettings["Detection.PriorityDirectories"];

				if (sDirStr == null)
				{
					defaultPriorityDirectories = new string[]
					{
						Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
					};
				}
				else
				{
					defaultPriorityDirectories = sDirStr.Split(';');
				}

				return defaultPriorityDirectories;
			}
		}

		/// <summary>
		/// Without Detection.OmitDirectories, the defaults skip the system directory, the per-user
		/// and common application data folders, browser cookies, history and cache, and the music
		/// and picture folders.
		/// </summary>
		public static string[] DefaultOmitDirectories
		{
			get 
			{
				if (defaultOmitDirectories != null)
				{
					return defaultOmitDirectories;
				}

				string sDirStr = ConfigurationSettings.AppSettings["Detection.OmitDirectories"];

				if (sDirStr == null)
				{
					defaultOmitDirectories = new string[]
					{
						Environment.SystemDirectory,
						Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
						Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
						Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
						Environment.GetFolderPath(Environment.SpecialFolder.Cookies),
						Environment.GetFolderPath(Environment.SpecialFolder.History),
						Environment.GetFolderPath(Environment.SpecialFolder.InternetCache),
						Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
						Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
					};
				}
				else
				{
					defaultOmitDirectories = sDirStr.Split(';');
				}

				return defaultOmitDirectories;
			}
		}


		public ServiceDetector(
			)
		{
			init();
		}

		/// <summary>
		/// Takes the current defaults. services stays null until Init, so QuickScan() and
		/// DeepScan() throw if called before it.
		/// </summary>
		private void init()
		{
			installedServices = new Hashtable();
			SetDefaultDirectories();

			svcFiles = null;
			progressTotal = 1;
			progressCurrent = 0;
		}


		/// <summary>
		/// Keyed by scope with DetectedService values. The live table is returned, so callers see
		/// later additions.
		/// </summary>
		public Hashtable DetectedServices { get { return installedServices; } }

		public string[] StartDirectories
		{
			get { return startDirectories; }
			set { startDirectories = value; }
		}

		public string[] PriorityDirectories
		{
			get { return priorityDirectories; }
			set { priorityDirectories = value; }
		}

		public string[] OmitDirectories
		{
			get { return omitDirectories; }
			set { omitDirectories = value; }
		}


		/// <summary>
		/// Also drops results from earlier scans, so detections made for a previous collection do
		/// not carry over.
		/// </summary>
		public void Init(
			ServiceCollection  services
			)
		{
			this.services = services;
			installedServices.Clear();
		}

		/// <summary>
		/// Assigns the cached static arrays themselves, so changing an element through these
		/// properties also changes the defaults for every other detector.
		/// </summary>
		public void SetDefaultDirectories(
			)
		{
			this.startDirectories		= ServiceDetector.DefaultStartDirectories;
			this.priorityDirectories	= ServiceDetector.DefaultPriorityDirectories;
			this.omitDirectories		= ServiceDetector.DefaultOmitDirectories;
		}


		public void QuickScan(
			)
		{
			if (this.services == null)
			{
				throw new System.ApplicationException("Init must first be called");
			}

			try
			{
				this.scanning = true;
				this.doQuickScan();
			} 
			finally
			{
				this.scanning = false;
			}
		}

		/// <summary>
		/// Runs one service's checks without requiring Init, without setting the scanning flag and
		/// without clearing cancel.
		/// </summary>
		public void QuickScan(
			Service svc
			)
		{
			doQuickScan(svc);
		}

		public void DeepScan(
			)
		{
			if (this.services == null)
			{
				throw new System.ApplicationException("Init must first be called");
			}

			try
			{
				this.scanning = true;
				this.doQuickScan();
				// The deep scan runs after the quick scan, so paths from known locations are found
				// first and keep the preferred index 0. A cancel during the quick scan ends both.
				if (!this.CancelRequested())
				{
					this.doDeepScan();
				}
			}
			finally
			{
				this.scanning = false;
			}
		}

		public void Cancel()
		{
			this.cancel = true;
		}

		public bool IsScanning()
		{
			return this.scanning;
		}

		/// <summary>
		/// Counts detected entries whether or not their preferred path is valid.
		/// </summary>
		public int ThirdPartyCount()
		{
			int iCount = 0;
			foreach(DetectedService svc in installedServices.Values)
			{
				if (svc.Service.IsThirdParty()) iCount++;
			}
			return iCount;
		}

		/// <summary>
		/// Returns the index of the path in the service's list. A path seen before, compared after
		/// fixing and without case, returns its old index without raising the event again.
		/// </summary>
		public int AddFoundServicePath(			
			Service svc,
			string fullPath
			)
		{
			int index;

			// Get detected service.
			DetectedService ds = (DetectedService)installedServices[svc.Scope];
			// Entries are keyed by Scope exactly as given, so IsInstalled and GetInstallPath must
			// be passed the same case.
			if (ds == null)
			{
				// Not found; create same.
				ds = new DetectedService(svc);
				installedServices[svc.Scope] = ds;
			}

			// Fix up file path.
			if (fullPath != null)
			{
                fullPath = Util.FixPath(fullPath);
                               
			}

			// Check for pre-existence; the path keeps its case, so compare without case.
			for (index = 0; index < ds.Paths.Count; index++)
			{
				// A null fullPath from an ALWAYS rule is stored once as well: a second null
				// compares equal and returns index 0.
				if (string.Compare(ds.Paths[index], fullPath, true) == 0)
				{
					return index;
				}
			}

			// Add path.
			index = ds.Paths.Add(fullPath);

			// Set as preferred path if first addition.
			if (ds.Paths.Count == 1)
			{
				// The first path becomes preferred, so the earliest check in scan order decides
				// the reported path.
				ds.PreferredPathIndex = 0;
			}

			// Let the world know.
			try
			{
				// Handler exceptions are swallowed, so a failing subscriber does not end the scan.
				OnServicePathFound(svc.Scope);
			}
			catch {}

			return index;
		}

		/// <summary>
		/// Writes results onto every service in the collection. A valid preferred path sets
		/// FullFilePath and Installed = true. Anything else sets Installed = false and leaves
		/// FullFilePath unchanged.
		/// </summary>
		public void RegisterResults(
			)
		{
			foreach(Service svc in this.services)
			{
				DetectedService ds = installedServices[svc.Scope] as DetectedService;
				if (ds == null)
				{
					svc.Installed = false;
				}
				else
				{
					if (!ds.ValidPreferred)
					{
						svc.Installed = false;
					}
					else
					{
						svc.FullFilePath = ds.PreferredPath;
						svc.Installed = true;
					}
				}
			}
		}

		/// <summary>
		/// Unlike GetInstallPath, an unknown scope gives false instead of throwing.
		/// </summary>
		public bool IsInstalled(string scope)
		{
			if (!installedServices.Contains(scope))
			{
				return false;
			}
			DetectedService ds = (DetectedService)installedServices[scope];

			return ds.ValidPreferred;
		}

		/// <summary>
		/// Throws for a scope with no entry and returns null for an entry without a valid preferred
		/// path. An ALWAYS entry also yields null, because its stored path is null.
		/// </summary>
		public string GetInstallPath(string scope)
		{
			DetectedService ds = (DetectedService)installedServices[scope];
			if (ds == null)
			{
				throw new System.ArgumentException("Service not installed", "scope");
			}

			if (ds.ValidPreferred)
			{
				return ds.PreferredPath; 
			}

			return null;
		}

		/// <summary>
		/// Runs the per-service checks over the whole collection and reports progress after each
		/// service that has detection data. On Cancel it stops after the current service. Any
		/// exception ends the pass after logging, and the finally always reports the full total.
		/// </summary>
		private void doQuickScan(
			)
		{
			this.cancel = false;
			progressTotal = this.services.Count;
			int progressCurrent = 0;
				
			try
			{
				reportProgress(progressCurrent, null);

				foreach (Service svc in this.services)
				{
					if (svc.HasDetectData)
					{
						doQuickScan(svc);

						// The post-increment reports 0 after the first service, 1 after the
						// second, and so on.
						reportProgress(progressCurrent++, svc.UniqueName);

						if (this.CancelRequested())
						{
							return;
						}
					}
				}
			}	
			catch (Exception e) 
			{
				Log.Warning("Error during service detection quick scan.", e);
			}
			finally
			{
				reportProgress(progressTotal, null);
			}
		}

		/// <summary>
		/// Tries the checks in order and stops at the first one that records a path.
		/// DetectionComplete runs in the finally whether a check succeeded, none did, or one threw.
		/// </summary>
		private void doQuickScan(
			Service svc
			)
		{
			try
			{
				if (!svc.HasDetectData)
				{
					return;
				}

				if (svc.AlwaysInstalled)
				{
					this.AddFoundServicePath(svc, null);
					return;
				}

				// A path from earlier results is reused only while its file still exists.
				if (checkAlreadyInstalled(svc)) 
				{
					return;
				}

				if (checkRegistry(svc)) 
				{
					return;
				}
				if (checkInstallDir(svc)) 
				{
					return;
				}
				if (checkShortcuts(svc)) 
				{
					return;
				}

				if (checkSteam(svc))
				{
					return;
				}
			}
			catch (Exception e) 
			{
				Log.Warning("Error detecting service: " + svc.Scope, e);
			}
			finally 
			{
				svc.DetectionComplete();
			}
			return;
		}

		private bool checkAlreadyInstalled(
			Service svc
			)
		{
			if (!svc.Installed)
			{
				return false;
			}

			if (!string.IsNullOrEmpty(svc.FullFilePath)
				&& File.Exists(svc.FullFilePath))
			{
				AddFoundServicePath(svc, svc.FullFilePath);
				return true;
			}

			return false;
		}

		private bool checkRegistry(
			Service svc
			)
		{
			try
			{
				if (svc.FindRegKey == null)
				{
					return false;
				}
				// ALWAYS and ALWAYS2, in any case, mark the service found without a path.
				if (string.Compare(svc.FindRegKey, "ALWAYS", true) == 0
					|| string.Compare(svc.FindRegKey, "ALWAYS2", true) == 0)
				{
					AddFoundServicePath(svc, null);
					return true;
				}

				// Special key can check for failure.
				if (svc.FindRegKey.StartsWith("-") || svc.FindRegKey.StartsWith(":"))
				{
					return false;
				}

				// Special key for no reg key at all.
				if (string.Compare(svc.FindRegKey, "NOREGKEY", true) == 0)
				{
					return false;
				}

				// The registry value must be a string. A missing value gives null, and the service
				// falls through to the next check.
				string path = (string) BelbeTia.Core.RegistryHelper.GetValueByPath(svc.FindRegKey);
				if (path == null)
				{
					return false;
				}

				if (svc.AddToRegPath != null)
				{
					if (svc.AddToRegPath.StartsWith("::"))
					{
						// use regular expressions
						// ::regex-find-sstr::regex-replace-str::
						string s = svc.AddToRegPath;

						// remove prefix ::
						s = s.Substring(2);

						// find next ::
						int idx = s.IndexOf("::");
						// For "::old::new::", s becomes "old::new::" and idx is 3. The pattern is
						// then "old", and the replacement "new::" is trimmed to "new". TrimEnd
						// drops every trailing colon, so a replacement cannot end in ':'.
						string repl = s.Substring(idx + "::".Length);
						s = s.Substring(0, idx);
						repl = repl.TrimEnd(':');

						// replace
						path = Regex.Replace(path, s, repl);
					}
					else
					{
						// Otherwise the value is appended to the registry path as a relative part.
						path = Util.CombinePaths(path, svc.AddToRegPath);
					}
				}

				return checkServiceExePath(svc, path);
			}
			catch (Exception e)
			{
				Log.Warning("Service detection registry error for service: " + svc.Scope, e);
			}

			return false;
		}

		private bool checkInstallDir(
			Service svc
			)
		{
			try
			{
				if (svc.InstallDir == null)
				{
					return false;
				}

				// This is plain concatenation: InstallDir "C:\Game\" with FindExeName "game.exe"
				// gives "C:\Game\game.exe", so InstallDir needs its own trailing separator.
				return checkServiceExePath(svc, svc.InstallDir + svc.FindExeName);
			}
			catch (Exception e)
			{
				Log.Warning("Service detection installation directory error for service: " + svc.Scope, e);
			}

			return false;
		}

		private bool checkShortcuts(
			Service svc
			)
 		{
			return false;
		}


		private bool checkSteam(
			Service svc
			)
		{
			try
			{
				if (svc.FindSteam == null)
				{
					return false;
				}

				// Both Steam locations must be known before the placeholders can be replaced.
				if (SteamHelper.SteamInstallDir == null)
				{
					return false;
				}

				if (SteamHelper.SteamAppAccountDir == null)
				{
					return false;
				}

				string path = svc.FindSteam;

				// Replace Steam variables if necessary.
				path = path.Replace("#STEAMINSTDIR#", SteamHelper.SteamInstallDir);
				path = path.Replace("#STEAMAPPACCTDIR#", SteamHelper.SteamAppAccountDir);

				return checkServiceExePath(svc, path);
			}
			catch (Exception e)
			{
				Log.Warning("Service detection steam error for service: " + svc.Scope, e);
			}

			return false;
		}


		/// <summary>
		/// Walks the existing start directories in two phases. First, priority directories lying
		/// under a start directory are searched in full. Then each top-level subdirectory of each
		/// start directory is searched, except omitted and priority ones. Files are matched by name
		/// against svcFiles, which this method builds and clears in its finally.
		/// </summary>
		private void doDeepScan(
			)
		{
			// Remove invalid start directories.
			StringCollection starts = new StringCollection();
			foreach(string dir in this.startDirectories)
			{
				if (Directory.Exists(dir))
				{
					starts.Add(dir);
				}
			}

			this.cancel = false;

			try
			{
				// Store file names for reverse searching.
				svcFiles = new Hashtable ();
				// Several services may share one executable name, so each name maps to a list.
				foreach(Service svc in this.services)
				{
					if (svc.HasDetectData && svc.FindExeName != null)
					{
						this.addServiceFile(svc, svc.FindExeName);
					}
				}

				// Calculate total directories.
				this.progressCurrent = 0;
				this.progressTotal = 0;
				foreach(string startDir in starts)
				{
					try
					{
						DirectoryInfo diRoot = new DirectoryInfo(startDir);
						// A root that cannot be listed adds nothing to the total.
						this.progressTotal += diRoot.GetDirectories().Length;
					}
					catch {}
				}
				this.progressTotal += this.priorityDirectories.Length;

				// Search priority directories fully.
				foreach(string startDir in starts)
				{
					foreach(string prioDir in this.priorityDirectories)
					{
						// This is a case-insensitive prefix test. Start "C:\" and priority
						// "C:\Program Files" match, so that priority folder is searched for that
						// root.
						if (this.isSubDir(startDir, prioDir))
						{
							try
							{
								DirectoryInfo diPriority = new
									DirectoryInfo(prioDir);
								this.searchDirectory(diPriority);
							}
							catch (Exception e) 
							{
								Log.Warning("Service detection error during deep scan.", e);
							}
						}

						reportProgress(this.progressCurrent++,
							prioDir);

						if (this.CancelRequested())
						{
							return;
						}
					}
				}

				foreach(string startDir in starts)
				{
					try
					{
						DirectoryInfo diRoot = new DirectoryInfo(startDir);

						// Only the first level is listed here; searchDirectory recurses below it,
						// and each first-level directory counts as one progress step.
						foreach(DirectoryInfo di in diRoot.GetDirectories())
						{
							if (!this.skipDir(di))
							{
								this.searchDirectory(di);
							}

							reportProgress(this.progressCurrent++,
								di.FullName);

							if (this.CancelRequested())
							{
								return;
							}
						}
					}
					catch (Exception e) 
					{
						Log.Warning("Service detection error during deep scan.", e);
					}
				}
                            
			}
			catch (Exception e) 
			{
				Log.Warning("Service detection error during deep scan.", e);
			}
			finally
			{
				this.svcFiles = null;

				reportProgress(this.progressTotal, null);
			}
		}

		/// <summary>
		/// Depth-first: subdirectories are searched before this directory's own files. A failure in
		/// one directory is logged and ends only that directory's search, because each recursive
		/// call has its own catch.
		/// </summary>
		private void searchDirectory(
			DirectoryInfo di
			)
		{
			try
			{
				foreach(DirectoryInfo diSub in di.GetDirectories())
				{
					if (!this.skipDir(diSub))
					{
						this.searchDirectory(diSub);
					}

					if (this.CancelRequested())
					{
						return;
					}
				}

				// Reports the current count unchanged, so nested directories update only the
				// message.
				this.reportProgress(this.progressCurrent, di.FullName);

				foreach(System.IO.FileInfo fi in di.GetFiles())
				{
					// Lower-casing matches the keys built by addServiceFile, which makes the name
					// match case-insensitive.
					ArrayList svcs = (ArrayList)svcFiles[fi.Name.ToLower()];
					if (svcs != null)
					{
						foreach(Service svc in svcs)
						{
							this.checkServiceExePath (svc, fi.FullName);
						}
					}

					if (this.CancelRequested())
					{
						return;
					}
				}
			}
			catch (Exception e) 
			{
				Log.Warning("Service detection error during deep scan.", e);
			}
		}

		/// <summary>
		/// Matches full names exactly, ignoring case. Skipping a directory also skips everything
		/// under it, because searchDirectory never descends into it.
		/// </summary>
		private bool skipDir(
			DirectoryInfo di
			)
		{
			foreach(string omitDir in omitDirectories)
			{
				if (string.Compare(di.FullName, omitDir, true) == 0)
				{
					return true;
				}
			}
			
			foreach(string prioDir in priorityDirectories)
			{
				if (string.Compare(di.FullName, prioDir, true) == 0)	
				{
					return true;
				}
			}

			return false;
		}

		private bool isSubDir(string parentDir, string subDir)
		{
			return (subDir.ToLower().StartsWith(parentDir.ToLower()));
		}

		private void addServiceFile(
			Service svc,
			string file
			)
		{
			ArrayList svcs = (ArrayList)svcFiles[file.ToLower()];
			if (svcs == null)
			{
				svcs = new ArrayList();
				svcFiles[file.ToLower()] = svcs;
			}

			svcs.Add(svc);
		}

		private void OnServicePathFound(string scope) 
		{
			if (this.servicePathFoundEvent == null) 
			{
				return;
			}

			this.servicePathFoundEvent(this, new ServicePathFoundEventArgs(scope));
		}

		private bool CancelRequested() 
		{
			return this.cancel;
		}			

		/// <summary>
		/// The accessors lock on the detector instance, so subscriptions made from different
		/// threads do not interfere.
		/// </summary>
		public event ServicePathFoundEventHandler ServicePathFound 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.servicePathFoundEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.servicePathFoundEvent -= value; }
		}

		#region Detection file check

		/// <summary>
		/// Accepts a candidate only if the file exists, its lower-cased path contains PathMustInc
		/// or matches it as a regex, and the MustHave and MustNotHave files are present or absent
		/// in the executable's folder. Only then is the path recorded.
		/// </summary>
		private bool checkServiceExePath(Service svc, string fullPath)
		{
			try
			{
				if (fullPath == null)
				{
					return false;
				}

				if (!File.Exists(fullPath))
				{
					return false;				
				}

				// See if it matches .
				if (svc.PathMustInc != null)
				{
					// The value is a part of the path or a regular expression.
					if (fullPath.ToLower().IndexOf(svc.PathMustInc.ToLower()) == -1
						&& !Regex.IsMatch(fullPath.ToLower(), svc.PathMustInc.ToLower()))
					{
						return false;
					}
				}

				string pathName = System.IO.Path.GetDirectoryName(fullPath);

				if (svc.MustHave != null)
				{
					string checkPath = Util.CombinePaths(pathName, svc.MustHave);

					if (!File.Exists(checkPath))
					{
						return false;
					}
				}

				if (svc.MustNotHave != null)
				{
					string checkPath = Util.CombinePaths(pathName, svc.MustNotHave);

					if (File.Exists(checkPath))
					{
						return false;
					}
				}

				AddFoundServicePath(svc, fullPath);

				return true;
			}
			catch (Exception e)
			{
				Log.Warning("Error checking service path: " + fullPath + " for service: " + svc.Scope, e);
			}

			return false;
		}

		#endregion
		/// <summary>
		/// Finds a service in the collection by scope, ignoring case; returns null when none
		/// matches.
		/// </summary>
		private Service getService(
			string scope
			)
		{
			foreach(Service svc in this.services)
			{
				if (string.Compare(scope, svc.Scope, true) == 0)
				{
					return svc;
				}
			}
			return null;
		}

		private void OnProgressEvent(ProgressEventArgs e) 
		{
			if (this.progressEvent != null) 
			{
				this.progressEvent(this, e);
			}
		}

		/// <summary>
		/// One instance is reused for every report.
		/// </summary>
		private ProgressEventArgs progressEventArgs = new ProgressEventArgs();
		private void reportProgress(
			int current,
			string message
			)
		{
			// Handler exceptions are ignored, so progress reporting never interrupts a scan.
			try
			{
				progressEventArgs.SetCurrent(current);
				progressEventArgs.SetTotal(this.progressTotal);
				progressEventArgs.SetMessage(message);
				OnProgressEvent(progressEventArgs);
			}
			catch {}
		}

		public event ProgressEventHandler ProgressEvent		
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { progressEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { progressEvent -= value; }
		}

		private ProgressEventHandler progressEvent;

		/// <summary>
		/// Event raised when a service path is discovered.
		/// </summary>
		private ServicePathFoundEventHandler servicePathFoundEvent;
	}
}
