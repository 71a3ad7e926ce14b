using System;

namespace BelbeTia.Services {
	/// <summary>
	/// This carries a DataError plus an extra info string.
	/// </summary>
	public class ServiceDataErrorEventArgs:EventArgs {
		public ServiceDataErrorEventArgs(DataError de,string i){}
		public DataError Error { 
			get {
				return DataError.RemoteCall;
			} 
		}
		public string Info { 
			get { 
			return null; 
		} }
	}
	public class ServiceDataStateEventArgs: EventArgs { 
		public ServiceDataStateEventArgs(DataState ds){}
		public DataState State { 
			get { 
			return DataState.GetModify; 
		} 
	} 
	}
}
