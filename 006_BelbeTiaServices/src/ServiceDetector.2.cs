using System;
using System.Windows.Forms;
using BelbeTia.Core;

namespace BelbeTia.Services {
	public sealed class ServiceDetector {
		#region EventArgs
		/// <summary>
		/// This is nested in ServiceDetector, so handlers refer to it as
		/// ServiceDetector.ServicePathFoundEventArgs.
		/// </summary>
		public class ServicePathFoundEventArgs:EventArgs { 
			public ServicePathFoundEventArgs(string scope) { }
			public string Scope { 
				get { 
					return null; 
		} } }
		#endregion
	}
}
