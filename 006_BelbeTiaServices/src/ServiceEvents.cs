using System;

namespace BelbeTia.Services {
	#region ServiceChanged
	public class ServiceChangedEventArgs:EventArgs { 
		public ServiceChangedEventArgs(Service svc) { }
		public Service Service { 
			get { 
				return null; 
		} } 
	}

	public class ServiceFileChangedEventArgs:ServiceChangedEventArgs { 
		public ServiceFileChangedEventArgs(Service svc,string fileName):base(null){ }
		public string FileName { 
			get { 
				return null; 
		} } 
	}

	#endregion
	#region DataEvents
	public class ServiceAddedEventArgs:EventArgs {
		public ServiceAddedEventArgs(int id,ServiceType serviceType,string uniqueName,string knownName,int parentID) { }
		public int ID { 
			get { 
			return 0; 
		} }
		public ServiceType ServiceType { 
			get { 
			return ServiceType.Unknown; 
		} }
		public string UniqueName { 
			get { 
			return null; 
		} }
		public string KnownName { 
			get { 
			return null; 
		} }
		public int ParentID { 
			get { 
			return 0; 
		} }
	}
	public class ServiceRemovedEventArgs:EventArgs {
		/// <summary>
		/// The constructor is private, so only code inside this class can create an instance.
		/// </summary>
		private ServiceRemovedEventArgs(int id){}
		public int ID { 
			get { 
			return 0; 
		} }
	}
	public class ServiceDataChangedEventArgs:EventArgs { 
		public ServiceDataChangedEventArgs(int id,object extra){}
		public int ID { 
			get { 
				return 0; 
		} } 
		public object Extra { 
			get { 
				return null; 
			} } 
	}
	public class ProgressEventArgs:EventArgs {
		/// <summary>
		/// This constructor is for an empty instance that the internal setters fill in afterwards.
		/// </summary>
		public ProgressEventArgs(){}
		public ProgressEventArgs(int current,int total,string message){ }

		public int Current { 
			get { 
				return 0; 
		} } 
		public int Total { 
			get { 
				return 0; 
		} } 
		public string Message { 
			get { 
				return null; 
		} } 
		public float Percent { 
			get { 
				return 0; 
		} }
		
		/// <summary>
		/// The setters are internal, so only this library can update progress.
		/// </summary>
		internal void SetCurrent(int c){ }
		internal void SetTotal(int t){ }
		internal void SetMessage(string m){ }
	}
	#endregion
}
