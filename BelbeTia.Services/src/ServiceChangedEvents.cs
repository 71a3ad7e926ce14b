/*
 * Event argument types for the service-level events that ServiceManager raises: one carries the
 * changed Service, and a subclass adds the name of the service file that arrived or changed.
 */
using System;

namespace BelbeTia.Services {
	#region ServiceChanged
	public delegate void ServiceChangedEventHandler(object sender, ServiceChangedEventArgs e);
	public class ServiceChangedEventArgs:EventArgs { 
		private Service service;
		public ServiceChangedEventArgs(Service svc) {
			service = svc;
		}
		public Service Service { 
			get { 
				return service; 
		} } 
	}

	public delegate void ServiceFileChangedEventHandler(object sender, ServiceFileChangedEventArgs e);
	/// <summary>
	/// Because it derives from ServiceChangedEventArgs, code that takes the base args can read
	/// Service from a file event too.
	/// </summary>
	public class ServiceFileChangedEventArgs:ServiceChangedEventArgs { 
		private string fileName;
		public ServiceFileChangedEventArgs(Service svc,string fileName):base(svc){
			this.fileName = fileName;
		}
		public string FileName { 
			get { 
				return fileName; 
		} } 
	}

	#endregion
}
