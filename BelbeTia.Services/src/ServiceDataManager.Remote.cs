using System;
using System.Collections;
using System.Windows.Forms;

using BelbeTia.ServiceSystem;

namespace BelbeTia.Services {
	#region ServiceDataManager remote calls
	//
	// The calls to the service-data server. Each one is started with BeginInvoke on a delegate
	// bound to the remote object; the Executor passed as the async state names the process method
	// that update() runs once the call has completed, on the thread that calls Think().
	//
	public sealed partial class ServiceDataManager {
		private delegate ModInfo[] GetModificationsDelegate(int productID, int distributionID, int[] featureIDs, uint since, int[] parents);
		private delegate DetectInfo[] GetDetectionDelegate(int[] ids);
		private delegate FullInfo[] GetFullDelegate(int[] ids);
		private delegate FilesInfo[] GetFileDelegate(int[] ids);

		/// <summary>
		/// Asks for the services changed since the last update, and for the children of the
		/// installed or joinable services whose list of children changed.
		/// </summary>
		private void getModifications() {
			int[] parents = getServiceUpdateList(ServiceDataType.Child);
			Executor exec = new Executor();
			exec.Method = new processModificationsDelegate(processModifications);
			exec.Args = new object[] { parents };
			GetModificationsDelegate get = new GetModificationsDelegate(RemoteServiceData.GetModifications);
			asyncResult = get.BeginInvoke(productID, distributionID, featureIDs, knownData.LastUpdateTime, parents, new AsyncCallback(AsyncOperationComplete), exec);
		}

		/// <summary>
		/// Asks for the detection data of every known service whose detect data is newer, installed
		/// or not: detection needs it to find a service that is not installed yet.
		/// </summary>
		private void getDetection() {
			ArrayList keys = new ArrayList();
			foreach (KnownService ks in knownData.Items.Values) {
				ServiceStatus status = (ServiceStatus)statusData.Items[ks.ID];
				if (status == null) continue;
				if (status.KnownModTimes[(int)ServiceDataType.Detect] > status.MyModTimes[(int)ServiceDataType.Detect]) {
					keys.Add(ks.ID);
				}
			}
			int[] ids = (int[])keys.ToArray(typeof(int));
			if (ids.Length == 0) {
				setState(DataState.GetDetectDone);
				return;
			}
			GetDetectionDelegate get = new GetDetectionDelegate(RemoteServiceData.GetDetection);
			asyncResult = get.BeginInvoke(ids, new AsyncCallback(AsyncOperationComplete), newExecutor(new MethodInvoker(processDetection)));
		}

		/// <summary>
		/// Asks for the full data of the installed or joinable services whose full data is newer.
		/// </summary>
		private void getFull() {
			int[] ids = getServiceUpdateList(ServiceDataType.Full);
			if (ids.Length == 0) {
				setState(DataState.GetFullDone);
				return;
			}
			GetFullDelegate get = new GetFullDelegate(RemoteServiceData.GetFull);
			asyncResult = get.BeginInvoke(ids, new AsyncCallback(AsyncOperationComplete), newExecutor(new MethodInvoker(processFull)));
		}

		/// <summary>
		/// Asks for the file lists of the installed or joinable services whose file list is newer.
		/// </summary>
		private void getFile() {
			int[] ids = getServiceUpdateList(ServiceDataType.Files);
			if (ids.Length == 0) {
				setState(DataState.GetFileDone);
				return;
			}
			GetFileDelegate get = new GetFileDelegate(RemoteServiceData.GetFiles);
			asyncResult = get.BeginInvoke(ids, new AsyncCallback(AsyncOperationComplete), newExecutor(new MethodInvoker(processFile)));
		}

		private Executor newExecutor(MethodInvoker method) {
			Executor exec = new Executor();
			exec.Method = method;
			exec.Args = null;
			return exec;
		}
	}
	#endregion
}
