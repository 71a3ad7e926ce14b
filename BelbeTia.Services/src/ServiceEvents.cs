/*
 * Event argument types and their matching delegates carry details of services being added, removed
 * or changed, and of progress, from the code that raises an event to its handlers. Each type
 * stores the values given to its constructor and exposes them through read-only properties.
 * ProgressEventArgs is the exception: its internal setters let code in the same assembly update
 * one instance as work advances.
 */
using System;

namespace BelbeTia.Services {
	#region DataEvents
	public delegate void ServiceAddedEventHandler(object sender, ServiceAddedEventArgs e);
	public class ServiceAddedEventArgs:EventArgs {
		private int id;
		private ServiceType serviceType;
		private string uniqueName;
		private string knownName;
		private int parentID;
		/// <summary>
		/// Values are stored as given, with no check for null names or negative IDs.
		/// </summary>
		public ServiceAddedEventArgs(int id,ServiceType serviceType,string uniqueName,string knownName,int parentID) {
			this.id = id;
			this.serviceType = serviceType;
			this.uniqueName = uniqueName;
			this.knownName = knownName;
			this.parentID = parentID;
		}
		public int ID { 
			get { 
			return id; 
		} }
		public ServiceType ServiceType { 
			get { 
			return serviceType; 
		} }
		public string UniqueName { 
			get { 
			return uniqueName; 
		} }
		public string KnownName { 
			get { 
			return knownName; 
		} }
		public int ParentID { 
			get { 
			return parentID; 
		} }
	}
	public delegate void ServiceRemovedEventHandler(object sender, ServiceRemovedEventArgs e);
	public class ServiceRemovedEventArgs:EventArgs {
		private int id;
		public ServiceRemovedEventArgs(int id){
			this.id = id;
		}
		public int ID { 
			get { 
			return id; 
		} }
	}
	public delegate void ServiceDataChangedEventHandler(object sender, ServiceDataChangedEventArgs e);
	/// <summary>
	/// Extra is what changed: true/false for a service added/removed, a ServiceState copy for a
	/// status change, the new record for detect, full and files, the file name for a file.
	/// </summary>
	public class ServiceDataChangedEventArgs:EventArgs { 
		private int id;
		private object extra;
		public ServiceDataChangedEventArgs(int id,object extra){
			this.id = id;
			this.extra = extra;
		}
		public int ID { 
			get { 
				return id; 
		} } 
		public object Extra { 
			get { 
				return extra; 
			} } 
	}
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
	public class ProgressEventArgs:EventArgs {
		private int current;
		private int total;
		private string message;
		/// <summary>
		/// Leaves current and total at zero and message null, so Percent reads 0 until SetTotal is
		/// called with a positive value.
		/// </summary>
		public ProgressEventArgs(){}
		public ProgressEventArgs(int current,int total,string message){
			this.current = current;
			this.total = total;
			this.message = message;
		}

		public int Current { 
			get { 
				return current; 
		} } 
		public int Total { 
			get { 
				return total; 
		} } 
		public string Message { 
			get { 
				return message; 
		} } 
		/// <summary>
		/// Current as a percentage of Total; 0 while Total is not known.
		/// </summary>
		public float Percent { 
			get { 
				if (total <= 0) return 0;
				// The float cast comes before the multiply so the division is not integer: current
				// 3 and total 8 give 37.5 rather than 37. A Current above Total gives more than
				// 100.
				return (float)current * 100 / total; 
		} }
		
		/// <summary>
		/// These change the instance in place, so a handler that keeps a reference sees the later
		/// values.
		/// </summary>
		internal void SetCurrent(int c){ current = c; }
		internal void SetTotal(int t){ total = t; }
		internal void SetMessage(string m){ message = m; }
	}
	#endregion
}
