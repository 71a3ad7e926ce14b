/*
 * Keeps a local cache of service records for one backend and brings it up to date from a remote
 * service through a polled state machine. Think drives the work: each call advances at most one
 * step, first finishing a running file download, then a completed asynchronous remote call,
 * otherwise the step for the current DataState. The steps run from modifications through
 * detection, full data, file lists and file downloads, and then back to Idle. The five cached
 * stores are loaded by Init, saved by Shutdown, and linked by service id, with the known services
 * as the master list. Change and state events are queued as they happen and fired only at the end
 * of a successful Think; most query and update methods throw until Init has run.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Resources;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Messaging;

using BelbeTia.Core;
using BelbeTia.Core.Net;
using BelbeTia.Core.Diagnostics;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services {
	#region ServiceDataManager
	public sealed partial class ServiceDataManager {
		private static System.Runtime.Remoting.Channels.IChannel remoteChannel;	// registered once per process: a second registration of the channel throws
		private BelbeTia.ServiceSystem.IServiceData remoteServiceData;

		/// <summary>
		/// Creates the remote proxy on first use, after registering the client channel.
		/// Activator.GetObject builds a proxy without contacting the server, so connection errors
		/// surface on the first remote call. Init and Shutdown never clear the proxy, so a later
		/// Init with another serviceURL keeps the first one.
		/// </summary>
		private BelbeTia.ServiceSystem.IServiceData RemoteServiceData {
			get {
				if (remoteServiceData == null) {
					registerChannel();
					remoteServiceData = (BelbeTia.ServiceSystem.IServiceData)Activator.GetObject(typeof(BelbeTia.ServiceSystem.IServiceData), remoteServiceURL);
				}
				return remoteServiceData;
			}
		}

		private int backendID = 0;
		/// <summary>
		/// Current step of the update pipeline. After construction it changes only through
		/// setState, so each change queues a StateChanged event.
		/// </summary>
		private DataState state = DataState.Idle;
		/// <summary>
		/// Time of the last idle file check; idle uses it to run at most one check every half
		/// second.
		/// </summary>
		private DateTime lastIdle = DateTime.MinValue;
		/// <summary>
		/// While paused, Think returns before doing any work, so downloads and queued events wait
		/// too.
		/// </summary>
		private bool paused = false;
		private string localDir = null;
		private string remoteFilesRoot = null;
		private string remoteServiceURL = null;
		private int productID = 0;
		private int distributionID = 0;
		/// <summary>
		/// Feature ids become part of the known-data file name, so each feature combination gets
		/// its own cached list.
		/// </summary>
		private int[] featureIDs = new int[0];
		private KnownData knownData = null;
		private StatusData statusData = null;
		private DetectData detectData = null;
		private FullData fullData = null;
		private FilesData filesData = null;
		/// <summary>
		/// Events are queued here as data changes and fired together by Think after update
		/// succeeds. Shutdown discards whatever is still queued.
		/// </summary>
		private EventQueue pendingEvents = new EventQueue();
		/// <summary>
		/// Null means every listed file is wanted. Once FilesNeeded has been read, the collection
		/// exists and only the file names it contains are checked and downloaded, so an empty
		/// collection skips them all.
		/// </summary>
		private StringCollection filesNeeded = null;
		/// <summary>
		/// Pending downloads, kept sorted by Download's own comparison; the head is taken next.
		/// </summary>
		private ArrayList downloadItems = new ArrayList();
		/// <summary>
		/// Outstanding asynchronous remote call. While it is set, update waits for it instead of
		/// running the state machine, and the process methods null it once its result is read.
		/// </summary>
		private IAsyncResult asyncResult = null;
		/// <summary>
		/// Download currently handed to the downloader; while it is set, update only polls it.
		/// </summary>
		private Download download = null;
		private bool enableChangeEvents = false;
		private bool initialized = false;
		/// <summary>
		/// Time of the last failure of update or of a remote call; Think pauses for 60 seconds
		/// after it. Its default of DateTime.MinValue lets the first Think run.
		/// </summary>
		private DateTime failedAt;
		/// <summary>
		/// Cursor of the idle scan: the position of the known service being checked and the index
		/// of its next file.
		/// </summary>
		private int idleService = 0;
		private int idleFile = 0;
		/// <summary>
		/// When true, any file already at its expected local path counts as present, without a hash
		/// check or a download.
		/// </summary>
		private bool localFileOverride;

		public bool EnableChangeEvents {get{return enableChangeEvents;} set{enableChangeEvents = value;}}
		public DataState State {get{return state;}}
		public int BackendID {get{return backendID;}}
		public bool LocalFileOverride {
			get {
				return localFileOverride;
			}
			set {
				localFileOverride = value;
			}
		}
		/// <summary>
		/// Created on first read. From then on updateServiceFileStatus checks only the names listed
		/// here instead of every file.
		/// </summary>
		public StringCollection FilesNeeded {
			get {
				if (filesNeeded == null) {
					filesNeeded = new StringCollection();
				}
				return filesNeeded;
			}
		}

		/// <summary>
		/// One row of the download priority table: the rank given to a file for a given join state,
		/// download time and mandatory level.
		/// </summary>
		private struct Priority {
			public int priority;
			public JoinState joinstate;
			public DownloadTime dltime;
			public Mandatory mandatory;

			public Priority(int p, JoinState j, DownloadTime d, Mandatory m) {
				priority = p;
				joinstate = j;
				dltime = d;
				mandatory = m;
			}
		}

		/// <summary>
		/// Holds ranks 1 to 24 and is looked up by generatePriority. All Attempt rows come first,
		/// Join before Launch before Optional. After them the AtLeastOnce and Never rows are
		/// interleaved, with PreJoinUrgent ahead of PreJoin and PostJoin. Never has no PostJoin
		/// rows, and updateServiceFileStatus doesn't queue those files.
		/// </summary>
		static Priority[] downloadPriorities = new Priority[]{
			new Priority(1, JoinState.Attempt, DownloadTime.PreJoinUrgent, Mandatory.Join),
			new Priority(2, JoinState.Attempt, DownloadTime.PreJoin, Mandatory.Join),
			new Priority(3, JoinState.Attempt, DownloadTime.PostJoin, Mandatory.Join),
			new Priority(4, JoinState.Attempt, DownloadTime.PreJoinUrgent, Mandatory.Launch),
			new Priority(5, JoinState.Attempt, DownloadTime.PreJoin, Mandatory.Launch),
			new Priority(6, JoinState.Attempt, DownloadTime.PostJoin, Mandatory.Launch),
			new Priority(7, JoinState.Attempt, DownloadTime.PreJoinUrgent, Mandatory.Optional),
			new Priority(8, JoinState.Attempt, DownloadTime.PreJoin, Mandatory.Optional),
			new Priority(9, JoinState.Attempt, DownloadTime.PostJoin, Mandatory.Optional),
			new Priority(10, JoinState.AtLeastOnce, DownloadTime.PreJoinUrgent, Mandatory.Join),
			new Priority(11, JoinState.AtLeastOnce, DownloadTime.PreJoinUrgent, Mandatory.Launch),
			new Priority(12, JoinState.Never, DownloadTime.PreJoinUrgent, Mandatory.Join),
			new Priority(13, JoinState.Never, DownloadTime.PreJoinUrgent, Mandatory.Launch),
			new Priority(14, JoinState.AtLeastOnce, DownloadTime.PreJoinUrgent, Mandatory.Optional),
			new Priority(15, JoinState.Never, DownloadTime.PreJoinUrgent, Mandatory.Optional),
			new Priority(16, JoinState.AtLeastOnce, DownloadTime.PreJoin, Mandatory.Join),
			new Priority(17, JoinState.AtLeastOnce, DownloadTime.PostJoin, Mandatory.Join),
			new Priority(18, JoinState.AtLeastOnce, DownloadTime.PreJoin, Mandatory.Launch),
			new Priority(19, JoinState.AtLeastOnce, DownloadTime.PostJoin, Mandatory.Launch),
			new Priority(20, JoinState.Never, DownloadTime.PreJoin, Mandatory.Join),
			new Priority(21, JoinState.Never, DownloadTime.PreJoin, Mandatory.Launch),
			new Priority(22, JoinState.AtLeastOnce, DownloadTime.PreJoin, Mandatory.Optional),
			new Priority(23, JoinState.AtLeastOnce, DownloadTime.PostJoin, Mandatory.Optional),
			new Priority(24, JoinState.Never, DownloadTime.PreJoin, Mandatory.Optional)
		};

		/// <summary>
		/// Repeats the field initial values, then reads the LocalFileOverride app setting.
		/// </summary>
		public ServiceDataManager() {
			state = DataState.Idle;
			paused = false;
			localDir = null;
			remoteFilesRoot = null;
			remoteServiceURL = null;
			productID = 0;
			distributionID = 0;
			featureIDs = new int[0];
			knownData = null;
			statusData = null;
			detectData = null;
			fullData = null;
			filesData = null;
			pendingEvents = new EventQueue();
			downloadItems = new ArrayList();
			asyncResult = null;
			enableChangeEvents = false;
			initialized = false;

			// Boolean.Parse accepts "true" or "false" in any letter case. Any other value throws;
			// the exception is ignored and the override stays off.
			string sdmLocalFileOverride = ConfigurationSettings.AppSettings["ServiceDataManager.LocalFileOverride"];
			if (!Util.IsEmpty(sdmLocalFileOverride)) {
				try {
					localFileOverride = Boolean.Parse(sdmLocalFileOverride);
				} catch {}
			}
        }

		/// <summary>
		/// Stores the settings and loads all cached stores from files under localFilesRoot. Calling
		/// it again replaces every store with one loaded for the new settings but keeps the cached
		/// remote proxy.
		/// </summary>
		public void Init(int backendID, string localFilesRoot, string remoteFilesRoot, string serviceURL, int productID, int distributionID, int[] featureIDs) {
			this.backendID = backendID;
			this.localDir = localFilesRoot;
			this.remoteFilesRoot = remoteFilesRoot;
			this.remoteServiceURL = serviceURL;
			this.productID = productID;
			this.distributionID = distributionID;
			this.featureIDs = featureIDs;

			init();
		}

		/// <summary>
		/// Saves changed stores before dropping them, so data collected so far persists; afterwards
		/// the manager needs Init again. The StateChanged event that setState queues here is
		/// discarded by the Clear below.
		/// </summary>
		public void Shutdown() {
			saveChanges();
			initialized = false;
			setState(DataState.Idle);
			asyncResult = null;
			knownData = null;
			statusData = null;
			detectData = null;
			fullData = null;
			filesData = null;
			pendingEvents.Clear();
			downloadItems.Clear();
		}

		/// <summary>
		/// Starts a pipeline run only from Idle and returns false without changes while a run is in
		/// progress. The run itself happens in later Think calls.
		/// </summary>
		public bool StartUpdate() {
			if (getState() != DataState.Idle) return false;
			if (!initialized) throw new ApplicationException("ServiceDataManager not initialized");
			setState(DataState.GetModify);
			return true;
		}

		/// <summary>
		/// Drops straight to Idle. An outstanding remote call or download is left in place and is
		/// still processed by update, which may move the state again.
		/// </summary>
		public void CancelUpdate() {
			setState(DataState.Idle);
		}

		public void Pause() {
			paused = true;
		}

		public void Resume() {
			paused = false;
		}

		/// <summary>
		/// Asks every store to drop its cache and forces a garbage collection; update calls this
		/// when a run completes.
		/// </summary>
		public void ClearCache() {
			if (!initialized) return;

			knownData.ClearCache();
			statusData.ClearCache();
			detectData.ClearCache();
			fullData.ClearCache();
			filesData.ClearCache();
			System.GC.Collect();
		}

		/// <summary>
		/// One polling step. After a failure of update the next minute is skipped. The exception is
		/// rethrown to the caller, and queued events stay queued until a later successful call.
		/// </summary>
		public void Think() {
			if (!initialized) return;
			if (paused) return;
			if ((DateTime.Now - failedAt).TotalSeconds < 60) return;
			try {
				update();
			} catch {
				failedAt = DateTime.Now;
				throw;
			}
			pendingEvents.FireAll(this);
		}

		/// <summary>
		/// Marks a service as installed or not and queues a status event. Installing rewinds to
		/// GetModify, so the run refetches from modifications onward. That matters because
		/// updateNeeded skipped the service while it was uninstalled with JoinState Never.
		/// </summary>
		public void SetServiceInstalled(int id, bool installed) {
			if (!initialized) throw new ApplicationException("ServiceDataManager not initialized");

			ServiceStatus status = (ServiceStatus)statusData.Items[id];
			if (status == null) return;
			if (status.State.Installed == installed) return;
			status.State.Installed = installed;
			statusData.Changed = true;
			serviceDataChanged(id, ServiceDataType.Status, new ServiceState(status.State));
			if (installed) {
				rewindState(DataState.GetModify);
			}
		}

		/// <summary>
		/// Changing the join state recomputes which files are missing and queues them. For Never
		/// the run rewinds only to downloading files; any other state rewinds to GetFull, so full
		/// and file data are fetched again.
		/// </summary>
		public void SetServiceState(int id, JoinState sjs) {
			if (!initialized) throw new ApplicationException("ServiceDataManager not initialized");

			ServiceStatus status = (ServiceStatus)statusData.Items[id];
			if (status == null) return;
			if (status.State.JoinState == sjs) return;
			status.State.JoinState = sjs;
			statusData.Changed = true;
			serviceDataChanged(id, ServiceDataType.Status, new ServiceState(status.State));
			updateServiceFileStatus(id, false, null);
			if (status.State.JoinState == JoinState.Never) {
				rewindState(DataState.GetServiceFiles);
			} else {
				rewindState(DataState.GetFull);
			}
		}

		/// <summary>
		/// Unlike the other getters, it doesn't check initialized.
		/// </summary>
		public ICollection GetKnownServices() {
			return knownData.Items.Values;
		}

		public KnownService GetKnownService(int id) {
			KnownService ks = null;
			if (!initialized) {
				throw new ApplicationException("ServiceDataManager not initialized");
			}

			ks = (KnownService)knownData.Items[id];

			return ks;
		}

		/// <summary>
		/// Builds a colon-separated path of unique names from the root down by recursing through
		/// ParentID, where -1 marks a root. Example: chess with parent games gives "games:chess".
		/// If the parent id is unknown, the recursion returns null and the result is ":chess".
		/// </summary>
		public string GetServiceScope(int id) {
			if (!initialized) {
				throw new ApplicationException("ServiceDataManager not initialized");
			}
			KnownService ks = GetKnownService(id);
			if (ks == null) {
				return null;
			}
			if (ks.ParentID != -1) {
				return GetServiceScope(ks.ParentID) + ':' + ks.UniqueName;
			}

			return ks.UniqueName;
		}

		/// <summary>
		/// Compares scope case-insensitively against every known service's scope, rebuilding each
		/// scope in turn. Returns -1 when none matches.
		/// </summary>
		public int GetServiceID(string scope) {
			if (!initialized) {
				throw new ApplicationException("ServiceDataManager not initialized");
			}
			foreach (KnownService ks in knownData.Items.Values) {
				if (String.Compare(scope, GetServiceScope(ks.ID), true) == 0) {
					return ks.ID;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns null for services missing from knownData even if a status record remains, as
		/// happens after an unpublish.
		/// </summary>
		public ServiceState GetServiceState(int id) {
			if (!initialized) throw new ApplicationException("ServiceDataManager not initialized");
			if (knownData.Items[id] == null) return null;
			ServiceStatus status = (ServiceStatus)statusData.Items[id];
			if (status == null) return null;
			return status.State;
		}

		public DetectInfo GetDetectData(int id) {
			if (!initialized) throw new ApplicationException("ServiceDataManager not initialized");
			if (knownData.Items[id] == null) return null;
			DetectInfo detectInfo = (DetectInfo)detectData.Items[id];
			return detectInfo;
		}

		public FullInfo GetFullData(int id) {
			if (!initialized) throw new ApplicationException("ServiceDataManager not initialized");
			if (knownData.Items[id] == null) return null;
			FullInfo fullInfo = (FullInfo)fullData.Items[id];
			return fullInfo;
		}

		public FilesInfo GetFilesData(int id) {
			if (!initialized) throw new ApplicationException("ServiceDataManager not initialized");
			if (knownData.Items[id] == null) return null;
			FilesInfo filesInfo = (FilesInfo)filesData.Items[id];
			return filesInfo;
		}

		/// <summary>
		/// fullPath is set to the expected local path (localDir, then the service path, then
		/// fileName) before the file list is checked, so callers get it even when false is
		/// returned, except for unknown services. With the override on, any existing file counts.
		/// Otherwise the file must be listed, present and, if asked, match its MD5 hash.
		/// </summary>
		public bool ServiceFileExists(int id, string fileName, bool verifyHash, ref string fullPath) {
			if (!initialized) throw new ApplicationException("ServiceDataManager not initialized");
			if (knownData.Items[id] == null) return false;
			fullPath = Path.Combine(localDir, getServicePath(id));
			fullPath = Path.Combine(fullPath, fileName);
			FilesInfo fi = (FilesInfo)filesData.Items[id];
			if (fi == null) return false;
			if (checkLocalFileOverride(fileName,fullPath)) {
				return true;
			}
			foreach (BelbeTia.ServiceSystem.FileInfo f in fi.Files) {
				if (f.Filename == fileName) {
					if (!File.Exists(fullPath)) return false;
					if (verifyHash && !Hasher.MD5VerifyFileHash(fullPath, f.Filehash)) return false;
					return true;
				}
			}
			return false;
		}

		public event ServiceDataChangedEventHandler ServiceAdded;
		public event ServiceDataChangedEventHandler ServiceRemoved;
		public event ServiceDataChangedEventHandler ServiceStatusChanged;
		public event ServiceDataChangedEventHandler ServiceDetectChanged;
		public event ServiceDataChangedEventHandler ServiceFullChanged;
		public event ServiceDataChangedEventHandler ServiceFilesChanged;
		public event ServiceDataChangedEventHandler ServiceFileChanged;
		public event ServiceDataStateEventHandler StateChanged;
		public event ServiceDataErrorEventHandler ServiceDataError;

		/// <summary>
		/// Example: backend 3, product 7, distribution 2 and features 5 and 9 give
		/// "known-3-7-2-5-9." plus the serializer extension. The other stores are keyed by backend
		/// only.
		/// </summary>
		private string knownFilename {
			get {
				string filename = string.Format("known-{0}-{1}-{2}", backendID, productID, distributionID);
				for (int i = 0; i < featureIDs.Length; i++) {
					filename += "-";
					filename += featureIDs[i].ToString();
				}
				filename += "." + Serializer.Extension;
				return Path.Combine(localDir, filename);
			}
		}
		private string statusFilename {
			get {
				return Path.Combine(localDir, string.Format("status-{0}.{1}", backendID, Serializer.Extension));
			}
		}
		private string detectFilename {
			get {
				return Path.Combine(localDir, string.Format("detect-{0}.{1}", backendID, Serializer.Extension));
			}
		}
		private string fullFilename {
			get {
				return Path.Combine(localDir, string.Format("full-{0}.{1}", backendID, Serializer.Extension));
			}
		}
		private string filesFilename {
			get {
				return Path.Combine(localDir, string.Format("files-{0}.{1}", backendID, Serializer.Extension));
			}
		}

		/// <summary>
		/// Registers one HTTP client channel with the binary formatter for the whole process. Every
		/// instance shares it through the static field.
		/// </summary>
		private void registerChannel() {
			if (remoteChannel == null) {
				IChannel channel;
				System.Collections.Specialized.ListDictionary channelProperties = new System.Collections.Specialized.ListDictionary();
				channel = new HttpClientChannel(channelProperties, new BinaryClientFormatterSinkProvider());
				ChannelServices.RegisterChannel(channel, false);
				remoteChannel = channel;
			}
		}

		/// <summary>
		/// Does at most one thing per call, in this priority: poll the current download, then the
		/// current asynchronous call, then the state step. Done states only advance to the next
		/// fetch, so each fetch and its follow-up take separate Think calls.
		/// </summary>
		private void update() {
			if (download != null) {
				if (!download.IsBusy) {
					processDownload(download);
				}
			} else {
				// When the call has completed, the Executor stored as its async state runs with
				// its arguments.
				if ((asyncResult != null)) {
					if (asyncResult.IsCompleted) {
						Executor exec = (Executor)asyncResult.AsyncState;
						exec.Execute();
					}
				} else {
					switch (state) {
						case DataState.GetModify:
							getModifications();
							break;
						case DataState.GetModifyDone:
							setState(DataState.GetDetect);
							break;
						case DataState.GetDetect:
							getDetection();
							break;
						case DataState.GetDetectDone:
							setState(DataState.GetFull);
							break;
						case DataState.GetFull:
							getFull();
							break;
						case DataState.GetFullDone:
							setState(DataState.GetFile);
							break;
						case DataState.GetFile:
							getFile();
							break;
						// Refreshes file status for services whose files are incomplete, which
						// queues their downloads before the download state runs.
						case DataState.GetFileDone:
							updateServiceFiles();
							setState(DataState.GetServiceFiles);
							break;
						case DataState.GetServiceFiles:
							downloadFiles();
							break;
						case DataState.GetServiceFilesDone:
							setState(DataState.UpdateComplete);
							break;
						case DataState.UpdateComplete:
							ClearCache();
							setState(DataState.Idle);
							break;
						case DataState.Idle:
							idle();
							break;
						// Any unlisted state throws; Think records the failure time and rethrows.
						// In Aborting nothing runs, and the state stays until something else
						// changes it.
						default:
							throw new ApplicationException("Unexpected DataState");
						case DataState.Aborting:
							break;
					}
				}
			}
		}

		private void AsyncOperationComplete(System.IAsyncResult ar) {
		}

		/// <summary>
		/// Handles the answer to a modifications query. Unpublished services leave the known list;
		/// new ones are added with their names and parent, and each published one gets the server's
		/// modification times stored. LastUpdateTime is raised to the newest time seen. The queried
		/// services are then marked as having current children, and the step repeats while the
		/// answer is non-empty and some service still needs its children fetched.
		/// </summary>
		private void processModifications(int[] services) {
			if (asyncResult == null) {
				return;
			}
			if (!asyncResult.IsCompleted) {
				return;
			}

			// The delegate that started the call is recovered from the remoting AsyncResult, so
			// EndInvoke can collect its result or rethrow its exception.
			GetModificationsDelegate get = (GetModificationsDelegate)((AsyncResult)asyncResult).AsyncDelegate;
			ModInfo[] list = null;
			KnownService ks;
			try {
				list = get.EndInvoke(asyncResult);
			} catch(Exception e) {
				failedAt = DateTime.Now;
				asyncResult = null;
				sendServiceDataError(DataError.RemoteCall, "GetModifications");
				Log.Warning("Error processing Service Data modifications.", e);
				return;
			}
			asyncResult = null;

			foreach (ModInfo mi in list) {
				if (mi.Unpublished) {
					ks = (KnownService)knownData.Items[mi.ID];
					if (ks != null) {
						knownData.Items.Remove(mi.ID);
						knownData.Changed = true;
					}
				} else {
					// Existing entries keep their names and parent; only their times are
					// refreshed.
					ks = (KnownService)knownData.Items[mi.ID];
					if (ks == null) {
						ks = new KnownService();
						ks.ID = mi.ID;
						ks.ServiceType = (ServiceType)mi.ServiceType;
						ks.UniqueName = mi.UniqueName;
						ks.KnownName = mi.KnownName;
						ks.ParentID = mi.ParentID;
						knownData.Items[mi.ID] = ks;
						knownData.Changed = true;
					}
					updateServiceStatusKnownTimes(mi.ID, mi.DetectModTime, mi.FullModTime, mi.FileModTime, mi.ChildModTime);
				}
				// Example: times 100, 250, 90 and 0 on one entry raise LastUpdateTime to 250 if it
				// was lower.
				if (mi.DetectModTime > knownData.LastUpdateTime) {
					knownData.LastUpdateTime = mi.DetectModTime;
				}
				if (mi.FullModTime > knownData.LastUpdateTime) {
					knownData.LastUpdateTime = mi.FullModTime;
				}
				if (mi.FileModTime > knownData.LastUpdateTime) {
					knownData.LastUpdateTime = mi.FileModTime;
				}
				if (mi.ChildModTime > knownData.LastUpdateTime) {
					knownData.LastUpdateTime = mi.ChildModTime;
				}
			}

			// Copies each queried service's fresh KnownChildModTime, set by the loop above, into
			// its held child time. Without this, getServiceUpdateList below would list those
			// services again and the step would repeat.
			updateChildMyTimes(services);

			foreach (ModInfo mi in list) {
				serviceDataChanged(mi.ID, ServiceDataType.Modifications, !mi.Unpublished);
			}

			// Example: if the answer added a parent whose child time is newer than the held one,
			// that parent is listed and GetModify runs again. An empty answer always ends at
			// GetModifyDone.
			services = getServiceUpdateList(ServiceDataType.Child);
			if (list.Length > 0 && services.Length > 0) {
				setState(DataState.GetModify);
			} else {
				setState(DataState.GetModifyDone);
			}
		}

		/// <summary>
		/// Stores each returned detection record under its id, records its time as the one now
		/// held, and moves to GetDetectDone. The handler for full data below follows the same
		/// pattern.
		/// </summary>
		private void processDetection() {
			if (asyncResult == null) {
				return;
			}
			if (!asyncResult.IsCompleted) {
				return;
			}

			GetDetectionDelegate get = (GetDetectionDelegate)((AsyncResult)asyncResult).AsyncDelegate;
			DetectInfo[] list = null;
			try {
				list = get.EndInvoke(asyncResult);
			} catch(Exception e) {
				failedAt = DateTime.Now;
				asyncResult = null;
				sendServiceDataError(DataError.RemoteCall, "GetDetection");
				Log.Warning("Error processing Service Data detection.", e);
				return;
			}
			asyncResult = null;

			foreach (DetectInfo di in list) {
				detectData.Items[di.ID] = di;
				detectData.Changed = true;
			}

			updateServiceStatusMyTimes(list, ServiceDataType.Detect);
			
			setState(DataState.GetDetectDone);
		}

		private void processFull() {
			if (asyncResult == null) {
				return;
			}
			if (!asyncResult.IsCompleted) {
				return;
			}

			GetFullDelegate get = (GetFullDelegate)((AsyncResult)asyncResult).AsyncDelegate;
			FullInfo[] list = null;
			try {
				list = get.EndInvoke(asyncResult);
			} catch(Exception e) {
				failedAt = DateTime.Now;
				asyncResult = null;
				sendServiceDataError(DataError.RemoteCall, "GetFull");
				Log.Warning("Error processing Service Data full.", e);
				return;
			}
			asyncResult = null;

			foreach (FullInfo fi in list) {
				fullData.Items[fi.ID] = fi;
				fullData.Changed = true;
			}

			updateServiceStatusMyTimes(list, ServiceDataType.Full);
			
			setState(DataState.GetFullDone);
		}

		/// <summary>
		/// Same pattern for file lists, except that each old list is compared with its replacement
		/// first.
		/// </summary>
		private void processFile() {
			if (asyncResult == null) {
				return;
			}
			if (!asyncResult.IsCompleted) {
				return;
			}

			GetFileDelegate get = (GetFileDelegate)((AsyncResult)asyncResult).AsyncDelegate;
			FilesInfo[] list = null;
			try {
				list = get.EndInvoke(asyncResult);
			} catch(Exception e) {
				failedAt = DateTime.Now;
				asyncResult = null;
				sendServiceDataError(DataError.RemoteCall, "GetFiles");
				Log.Warning("Error processing Service Data file.", e);
				return;
			}
			asyncResult = null;

			foreach (FilesInfo fi in list) {
				// Must run before the entry is replaced: cleanupFiles reaches the old list through
				// ServiceFileExists, which reads filesData.Items.
				cleanupFiles(filesData.Items[fi.ID] as FilesInfo, fi);
				filesData.Items[fi.ID] = fi;
				filesData.Changed = true;
			}

			updateServiceStatusMyTimes(list, ServiceDataType.Files);
			
			setState(DataState.GetFileDone);
		}

		private BelbeTia.ServiceSystem.FileInfo findFileInfo(BelbeTia.ServiceSystem.FileInfo[] fia, string fileName) {
			foreach (BelbeTia.ServiceSystem.FileInfo fi in fia) {
				if (fi.Filename == fileName) {
					return fi;
				}
			}
			return null;
		}

		/// <summary>
		/// When a service's fileset version changes, deletes local files that the new list drops or
		/// lists with a different hash. Only files that still pass the old hash check (or, with the
		/// override on, that merely exist) are deleted. They are collected first and removed
		/// afterwards; a failed delete is logged and skipped. If either list is null or the
		/// versions are equal, nothing is done.
		/// </summary>
		private void cleanupFiles(FilesInfo ofsi, FilesInfo nfsi) {
			if (ofsi == null) return;
			if (nfsi == null) return;
			if (ofsi.FilesetVersionID == nfsi.FilesetVersionID) return;

			ArrayList delete = null;

			string fullPath = null;
			foreach (BelbeTia.ServiceSystem.FileInfo fi in ofsi.Files) {
				BelbeTia.ServiceSystem.FileInfo newFile = findFileInfo(nfsi.Files, fi.Filename);
				if (newFile == null || newFile.Filehash != fi.Filehash) {
					if (ServiceFileExists(ofsi.ID, fi.Filename, true, ref fullPath)) {
						if (delete == null) {
							delete = new ArrayList();
						}
						delete.Add(fullPath);
					}
				}
			}

			if (delete == null) return;

			foreach (string fileName in delete) {
				try {
					File.Delete(fileName);
				} catch (Exception e) {
					Log.Warning("Unable to delete file: " + fileName, e);
				}
			}
		}

		/// <summary>
		/// True only when the override is on and a file exists at fullPath.
		/// </summary>
		private bool checkLocalFileOverride(string fileName, string fullPath) {
			if (localFileOverride && File.Exists(fullPath)) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// After new file lists arrive, rechecks services that are installed or may be joined.
		/// Services that will never be joined want only HaveJoin; others also want HavePostJoin. A
		/// service missing any wanted bit gets its files rechecked and its downloads queued.
		/// </summary>
		private void updateServiceFiles() {
			foreach (KnownService ks in knownData.Items.Values) {
				ServiceStatus status = (ServiceStatus)statusData.Items[ks.ID];
				if (status != null) {
					if (status.State.Installed || status.State.JoinState != JoinState.Never) {
						FileState want = (status.State.JoinState == JoinState.Never) ? FileState.HaveJoin : (FileState.HaveJoin | FileState.HavePostJoin);
						if ((status.State.FileState & want) != want) {
							updateServiceFileStatus(ks.ID, false, null);
						}
					}
				}
			}
		}

		private void getFiles() {
			downloadFiles();
		}

		/// <summary>
		/// Recomputes a service's FileState from its file list. It starts from HaveAll and clears
		/// bits for each file that is missing or, when checked, fails its MD5 hash; a file that
		/// fails is deleted. checkHash checks every file, while checkFileHash names a single file
		/// to check. Each missing file that may be downloaded is queued and rewinds the state to
		/// GetServiceFiles. A status event is queued only if FileState actually changed.
		/// </summary>
		private void updateServiceFileStatus(int id, bool checkHash, string checkFileHash) {
			KnownService ks = (KnownService)knownData.Items[id];
			if (ks == null) return;
			ServiceStatus status = (ServiceStatus)statusData.Items[id];
			if (status == null) return;
			FilesInfo fi = (FilesInfo)filesData.Items[id];
			if (fi == null) return;
			FileState oldFileState = status.State.FileState;
			status.State.FileState = FileState.HaveAll;
			if (fi.Files != null) {
				foreach (BelbeTia.ServiceSystem.FileInfo f in fi.Files) {
					if ((filesNeeded != null) && !filesNeeded.Contains(f.Filename)) continue;
					string friendlyName = remoteFilesRoot + "/" + getServicePath(status.ID) + "/" + fi.FilesetVersionID + "/" + f.Filename;
					string fullPath = Path.Combine(localDir, getServicePath(status.ID));
					fullPath = Path.Combine(fullPath, f.Filename);
					if (checkLocalFileOverride(f.Filename,fullPath)) continue;
					if (File.Exists(fullPath)) {
						if (checkHash || (checkFileHash == f.Filename)) {
							if (!Hasher.MD5VerifyFileHash(fullPath, f.Filehash)) {
								try {
									File.Delete(fullPath);
								} catch {}
							} else {
								continue;
							}
						} else {
							continue;
						}
					}

					// Example: a missing PreJoin file that is Launch-mandatory clears HaveJoin and
					// HaveOptional; a missing PostJoin Optional file clears HavePostJoin and
					// HaveNone.
					if ((f.DownloadTimeInt == (int)DownloadTime.PreJoin) ||		// if not PreJoin then leave the bit set
						(f.DownloadTimeInt == (int)DownloadTime.PreJoinUrgent)) {
						status.State.FileState &= ~FileState.HaveJoin;
					} else if (f.DownloadTimeInt == (int)DownloadTime.PostJoin) {	// if not PostJoin then leave the bit set
						status.State.FileState &= ~FileState.HavePostJoin;
					}

					if (f.MandatoryInt == (int)Mandatory.Join) {				// if not Join then leave the bit set
						status.State.FileState &= ~FileState.HaveLaunch;
					} else if (f.MandatoryInt == (int)Mandatory.Launch) {		// if not Launch then leave the bit set
						status.State.FileState &= ~FileState.HaveOptional;
					} else if (f.MandatoryInt == (int)Mandatory.Optional) {		// if not Optional then leave the bit set
						status.State.FileState &= ~FileState.HaveNone;
					}

					if ((f.DownloadTimeInt != (int)DownloadTime.PostJoin) || 
						(status.State.JoinState != JoinState.Never)) {			// don't download PostJoin files for services we'll never join
						rewindState(DataState.GetServiceFiles);
						// A combination absent from the table gets priority 0.
						int priority = generatePriority(status.State.JoinState, (DownloadTime)f.DownloadTimeInt, (Mandatory)f.MandatoryInt);
						addDownloadItem(status.ID, priority, friendlyName, fullPath);
					}
				}
			}
			if (status.State.FileState != oldFileState) {
				serviceDataChanged(status.ID, ServiceDataType.Status, new ServiceState(status.State));
				statusData.Changed = true;
			}
		}

		/// <summary>
		/// Takes the head of the queue and hands it to the shared downloader, creating its
		/// directory first; update then polls it through the download field. An empty queue ends
		/// the step.
		/// </summary>
		private void downloadFiles() {
			download = getNextDownloadItem();
			if (download != null) {
				string dir = Path.GetDirectoryName(download.File);
				Directory.CreateDirectory(dir);
				Downloader.Default.Queue(download);
			} else {
				setState(DataState.GetServiceFilesDone);
			}
		}
		
		private delegate void processDownloadDelegate(Download d);

		/// <summary>
		/// Clearing the field lets the next update take the next queued item. A failed download is
		/// cancelled and reported but not requeued here. On success the service's file state is
		/// recomputed and a File event carries the file name; (int)d.Data is used as the service
		/// id.
		/// </summary>
		private void processDownload(Download d) {
			download = null;
			if (d.State == Download.TransferState.Error) {
				Downloader.Default.Cancel(d);
				sendServiceDataError(DataError.FileDownload,d.Url);
				Log.Warning("Error downloading Service Data file (" + d.File + ") from (" + d.Url + ")");
				return;
			}
			string fn = Path.GetFileName(d.File);
			updateServiceFileStatus((int)d.Data, false, null);
			serviceDataChanged((int)d.Data, ServiceDataType.File, fn);
		}

		/// <summary>
		/// Removes an entry equal under Download's equality before inserting, so queueing the same
		/// download again doesn't duplicate it. BinarySearch returns the complement of the
		/// insertion point when there is no match, so -3 becomes index 2. On a match, the new item
		/// goes in before the equally ranked one.
		/// </summary>
		private void addDownloadItem(int id, int priority, string url, string file) {
			Download d = new Download(url, file, priority, id);

			downloadItems.Remove(d);

			int i = downloadItems.BinarySearch(d);
			if (i >= 0)
				downloadItems.Insert(i, d);
			else
				downloadItems.Insert(~i, d);
		}

		/// <summary>
		/// Takes the first item, which sorts first under Download's comparison; returns null when
		/// the queue is empty.
		/// </summary>
		private Download getNextDownloadItem() {
			if (downloadItems.Count <= 0) return null;
			Download d = (Download)downloadItems[0];
			downloadItems.RemoveAt(0);
			return d;
		}

		/// <summary>
		/// Checks one file per call, walking known services in enumeration order with idleService
		/// and idleFile as a persistent cursor. Example: with A having 2 files, B no file list and
		/// C 1 file, calls one and two check A's files, and call three moves past A and B and
		/// checks C's file. Once idleService reaches the number of known services, the scan stops.
		/// The cursor counts positions, so changes to knownData shift which service it points to.
		/// </summary>
		private void idleCheckFiles() {
			if (idleService >= knownData.Items.Values.Count) return;
			FilesInfo fi = null;
			int i = 0;
			foreach (KnownService ks in knownData.Items.Values) {
				if (i >= idleService) {
					fi = (FilesInfo)filesData.Items[ks.ID];
					if (fi != null && idleFile < fi.Files.Length) break;
					idleFile = 0;
					++idleService;
					fi = null;
				}
				++i;
			}
			if (fi == null) return;
			if (idleFile < fi.Files.Length) {
				updateServiceFileStatus(fi.ID, false, fi.Files[idleFile].Filename);
			}
			++idleFile;
		}
			
		/// <summary>
		/// Runs the idle file check at most every half second, and only while the state is Idle.
		/// </summary>
		private void idle() {
			if ((DateTime.Now - lastIdle).TotalSeconds < (0.5)) {
				return;
			}
			idleCheckFiles();
			lastIdle = DateTime.Now;
        }

		/// <summary>
		/// Called by init to reconcile the status store with the data stores. A service without
		/// status gets a fresh record with zero times, and LastUpdateTime is reset to 0. Where a
		/// cached record is missing or newer than the time held for it, that time is zeroed, so
		/// updateNeeded treats the data as stale whenever the server's time is above zero.
		/// </summary>
		private void verifyServiceStatus() {
			foreach (KnownService ks in knownData.Items.Values) {
				ServiceStatus status = (ServiceStatus)statusData.Items[ks.ID];
				if (status == null) {
					updateServiceStatusKnownTimes(ks.ID, 0, 0, 0, 0);
					knownData.LastUpdateTime = 0;
				} else {
					DetectInfo di = (DetectInfo)detectData.Items[ks.ID];
					if (di == null) {
						status.MyModTimes[(int)ServiceDataType.Detect] = 0;
					} else if (di.ModTime > status.MyModTimes[(int)ServiceDataType.Detect]) {
						status.MyModTimes[(int)ServiceDataType.Detect] = 0;
					}
					FullInfo full = (FullInfo)fullData.Items[ks.ID];
					if (full == null) {
						status.MyModTimes[(int)ServiceDataType.Full] = 0;
					} else if (full.ModTime > status.MyModTimes[(int)ServiceDataType.Full]) {
						status.MyModTimes[(int)ServiceDataType.Full] = 0;
					}
					FilesInfo files = (FilesInfo)filesData.Items[ks.ID];
					if (files == null) {
						status.MyModTimes[(int)ServiceDataType.Files] = 0;
					} else if (files.ModTime > status.MyModTimes[(int)ServiceDataType.Files]) {
						status.MyModTimes[(int)ServiceDataType.Files] = 0;
					}
				}
			}
		}

		/// <summary>
		/// Creates the five stores for the current settings and loads them. initialized is set even
		/// if a load throws, and the exception still reaches Init's caller.
		/// </summary>
		private void init() {
			try {
				knownData = new KnownData(knownFilename);
				statusData = new StatusData(statusFilename);
				detectData = new DetectData(detectFilename);
				fullData = new FullData(fullFilename);
				filesData = new FilesData(filesFilename);

				knownData.Load();
				statusData.Load();
				detectData.Load();
				fullData.Load();
				filesData.Load();

				verifyServiceStatus();
			} finally {
				initialized = true;
			}
        }

		/// <summary>
		/// Ignores a repeated state, so StateChanged is queued only on a real change; exceptions
		/// from queuing are swallowed.
		/// </summary>
		private void setState(DataState sds) {
			if (sds == state) return;
			state = sds;
			try {
				OnServiceDataProgress(new ServiceDataStateEventArgs(sds));
			} catch {}
		}

		private DataState getState() {
			return state;
		}

		/// <summary>
		/// Moves back to ds only if the current state's numeric value is greater, or from Idle. An
		/// earlier state is kept, so the run reaches the later step in order anyway. Rewinding from
		/// Idle starts a run without StartUpdate.
		/// </summary>
		private void rewindState(DataState ds) {
			if ((int)getState() > (int)ds || getState() == DataState.Idle) {
				setState(ds);
			}
		}

		/// <summary>
		/// Saves the stores in a fixed order under one catch, so an exception in one Save skips the
		/// ones after it.
		/// </summary>
		private void saveChanges() {
			try {
				if (filesData != null) filesData.Save();
				if (fullData != null) fullData.Save();
				if (detectData != null) detectData.Save();
				if (statusData != null) statusData.Save();
				if (knownData != null) knownData.Save();
			} catch {}
		}

		/// <summary>
		/// Linear lookup in downloadPriorities that returns 0 when no row matches. Example:
		/// AtLeastOnce, PreJoin and Launch give 18.
		/// </summary>
		private int generatePriority(JoinState joinstate, DownloadTime dltime, Mandatory mandatory) {
			foreach (Priority p in downloadPriorities) {
				if ((p.joinstate == joinstate) && 
					(p.dltime == dltime) &&
					(p.mandatory == mandatory)) {
					return p.priority;
				}
			}
			return 0;
		}

		/// <summary>
		/// Records the server's latest modification times for a known service and ignores ids not
		/// in knownData. It creates the status record if needed, with FileState Unknown, JoinState
		/// Never and not installed. Changed flags are raised only when a value differs.
		/// </summary>
		private void updateServiceStatusKnownTimes(int id, uint detectTime, uint fullTime, uint fileTime, uint childTime) {
			KnownService ks = (KnownService)knownData.Items[id];
			if (ks == null) return;
			ServiceStatus status = (ServiceStatus)statusData.Items[id];
			if (status == null) {
				status = new ServiceStatus();
				status.ID = id;
				status.State.FileState = FileState.Unknown;
				status.State.JoinState = JoinState.Never;
				status.State.Installed = false;
				statusData.Items[id] = status;
				statusData.Changed = true;
			}
			if (status.KnownModTimes[(int)ServiceDataType.Detect] != detectTime) statusData.Changed = true;
			if (status.KnownModTimes[(int)ServiceDataType.Full] != fullTime) statusData.Changed = true;
			if (status.KnownModTimes[(int)ServiceDataType.Files] != fileTime) statusData.Changed = true;
			if (ks.KnownChildModTime != childTime) knownData.Changed = true;
			status.KnownModTimes[(int)ServiceDataType.Detect] = detectTime;
			status.KnownModTimes[(int)ServiceDataType.Full] = fullTime;
			status.KnownModTimes[(int)ServiceDataType.Files] = fileTime;
			ks.KnownChildModTime = childTime;
		}

		/// <summary>
		/// A service needs an update only when it is installed or may be joined, and the server's
		/// time for that data type is newer than the one held; for Child, the known service's child
		/// times are compared instead. A missing status means no update.
		/// </summary>
		private bool updateNeeded(ServiceDataType sd, int id) {
			ServiceStatus status = (ServiceStatus)statusData.Items[id];
			if (status == null) return false;
			if (!status.State.Installed && (status.State.JoinState == JoinState.Never)) return false;
			if (sd == ServiceDataType.Child) {
				KnownService ks = (KnownService)knownData.Items[id];
				if (ks == null) return true;
				if (ks.KnownChildModTime > ks.MyChildModTime) return true;
			} else if (status.KnownModTimes[(int)sd] > status.MyModTimes[(int)sd]) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the ids of all known services that need data of the given type.
		/// </summary>
		private int[] getServiceUpdateList(ServiceDataType sd) {
			ArrayList keys = new ArrayList();
			foreach (KnownService ks in knownData.Items.Values) {
				if (updateNeeded(sd, ks.ID)) {
					keys.Add(ks.ID);
				}
			}
			return (int[])keys.ToArray(typeof(int));
		}

		/// <summary>
		/// After a fetch, stores each record's ModTime as the time now held: on the known service
		/// for Child, otherwise on the status record. A new file list resets FileState to Unknown,
		/// so updateServiceFiles rechecks it. Each record queues a change event of the given type.
		/// </summary>
		private void updateServiceStatusMyTimes(Array arl, ServiceDataType sdt) {
			foreach (ServiceMod sm in arl) {
				if (sdt == ServiceDataType.Child) {
					KnownService ks = (KnownService)knownData.Items[sm.ID];
					if (ks == null) continue;
					ks.MyChildModTime = sm.ModTime;
				} else {
					ServiceStatus status = (ServiceStatus)statusData.Items[sm.ID];
					if (status == null) continue;
					if (status.MyModTimes[(int)sdt] != sm.ModTime) statusData.Changed = true;
					status.MyModTimes[(int)sdt] = sm.ModTime;
					if (sdt == ServiceDataType.Files) {
						status.State.FileState = FileState.Unknown;
					}
				}
				serviceDataChanged(sm.ID, sdt, sm);
			}
		}

		/// <summary>
		/// Sets each given service's held child time to the known one, ignoring unknown ids.
		/// </summary>
		private void updateChildMyTimes(int[] serviceIDs) {
			foreach (int id in serviceIDs) {
				KnownService ks = (KnownService)knownData.Items[id];
				if (ks == null) continue;
				if (ks.MyChildModTime != ks.KnownChildModTime) knownData.Changed = true;
				ks.MyChildModTime = ks.KnownChildModTime;
			}
		}

		/// <summary>
		/// These helpers queue an event only if it has subscribers at that moment; the handlers run
		/// later, in Think.
		/// </summary>
		private void OnServiceAdded(ServiceDataChangedEventArgs e) {
			if (ServiceAdded != null) pendingEvents.Enqueue(ServiceAdded, e);
		}

		private void OnServiceRemoved(ServiceDataChangedEventArgs e) {
			if (ServiceRemoved != null) pendingEvents.Enqueue(ServiceRemoved, e);
		}

		private void OnServiceStatusChanged(ServiceDataChangedEventArgs e) {
			if (ServiceStatusChanged != null) pendingEvents.Enqueue(ServiceStatusChanged, e);
		}

		private void OnServiceDetectChange(ServiceDataChangedEventArgs e) {
			if (ServiceDetectChanged != null) pendingEvents.Enqueue(ServiceDetectChanged, e);
		}

		private void OnServiceFullChanged(ServiceDataChangedEventArgs e) {
			if (ServiceFullChanged != null) pendingEvents.Enqueue(ServiceFullChanged, e);
		}

		private void OnServiceFilesChanged(ServiceDataChangedEventArgs e) {
			if (ServiceFilesChanged != null) pendingEvents.Enqueue(ServiceFilesChanged, e);
		}

		private void OnServiceFileChanged(ServiceDataChangedEventArgs e) {
			if (ServiceFileChanged != null) pendingEvents.Enqueue(ServiceFileChanged, e);
		}

		private void OnServiceDataProgress(ServiceDataStateEventArgs e) {
			if (this.StateChanged != null) pendingEvents.Enqueue(this.StateChanged, e);
		}

		private void OnServiceDataError(ServiceDataErrorEventArgs e) {
			if (ServiceDataError != null) pendingEvents.Enqueue(ServiceDataError, e);
		}

		/// <summary>
		/// Nothing is queued while EnableChangeEvents is off. For Modifications, extra is a bool
		/// that selects added or removed; other types pass extra through as the event data.
		/// Unlisted types are only logged.
		/// </summary>
		private void serviceDataChanged(int id, ServiceDataType sdt, object extra) {
			if (!enableChangeEvents) return;
			ServiceDataChangedEventArgs e = new ServiceDataChangedEventArgs(id, extra);
			switch (sdt) {
				case ServiceDataType.Modifications:
					if ((bool)extra) {
						OnServiceAdded(e);
					} else {
						OnServiceRemoved(e);
					}
					break;
				case ServiceDataType.Status:
					OnServiceStatusChanged(e);
					break;
				case ServiceDataType.Detect:
					OnServiceDetectChange(e);
					break;
				case ServiceDataType.Full:
					OnServiceFullChanged(e);
					break;
				case ServiceDataType.Files:
					OnServiceFilesChanged(e);
					break;
				case ServiceDataType.File:
					OnServiceFileChanged(e);
					break;
				default:
					Log.Error("Unexpected ServiceDataType");
					break;
			}
		}

		/// <summary>
		/// Reports errors through the event queue; any exception while queuing is swallowed.
		/// </summary>
		private void sendServiceDataError(DataError de, string info) {
			try {
				OnServiceDataError(new ServiceDataErrorEventArgs(de, info));
			} catch {}
		}

		/// <summary>
		/// Builds the relative path of unique names from the topmost known ancestor down, using
		/// Path.Combine, so chess under games becomes nested directories games then chess. The walk
		/// stops at the first parent id missing from knownData, such as -1. An unknown id gives an
		/// empty path.
		/// </summary>
		private string getServicePath(int id) {
			string rv = "";
			KnownService ks;
			ks = (KnownService)knownData.Items[id];
			if (ks == null) return rv;
			rv = ks.UniqueName;
			ks = (KnownService)knownData.Items[ks.ParentID];
			while (ks != null) {
				rv = Path.Combine(ks.UniqueName, rv);
				ks = (KnownService)knownData.Items[ks.ParentID];
			}
			return rv;
		}

		private delegate void processModificationsDelegate(int[] services);

		/// <summary>
		/// Pairs a delegate with its arguments so update can run it late-bound through
		/// DynamicInvoke once the asynchronous call finishes. A null Method does nothing.
		/// </summary>
		private class Executor {
			public Delegate Method;
			public object[] Args;
			public void Execute() {
				if (Method == null) return;
				Method.DynamicInvoke(Args);
			}
		}
	}
	#endregion
}
