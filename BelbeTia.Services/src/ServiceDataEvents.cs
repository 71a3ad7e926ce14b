using System;

namespace BelbeTia.Services {
	public delegate void ServiceDataErrorEventHandler(object sender, ServiceDataErrorEventArgs e);
	/// <summary>
	/// This carries a DataError plus an extra info string.
	/// </summary>
	public class ServiceDataErrorEventArgs:EventArgs {
		private DataError error;
		private string info;
		/// <summary>
		/// The info is the name of the remote call that failed, or the address of the file that
		/// could not be downloaded.
		/// </summary>
		public ServiceDataErrorEventArgs(DataError de,string i){
			error = de;
			info = i;
		}
		public DataError Error { 
			get {
				return error;
			} 
		}
		public string Info { 
			get { 
			return info; 
		} }
	}
	public delegate void ServiceDataStateEventHandler(object sender, ServiceDataStateEventArgs e);
	public class ServiceDataStateEventArgs: EventArgs { 
		private DataState state;
		public ServiceDataStateEventArgs(DataState ds){
			state = ds;
		}
		public DataState State { 
			get { 
			return state; 
		} 
	} 
	}
}
