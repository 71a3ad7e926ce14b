using System;

namespace BelbeTia.Services
{
    public delegate void ServiceDataErrorEventHandler(object sender, ServiceDataErrorEventArgs e);

	/// <summary>
	/// Reports a failed patch through the error object passed to the constructor; nothing is
	/// checked here.
	/// </summary>
	public class ServiceDataErrorEventArgs : EventArgs
	{
        private ServicePatchError mError;

		// defines constructor
		public ServiceDataErrorEventArgs(ServicePatchError error)
		{
			this.mError = error;
		}

		// defines gettor to retrieve the error stored inside
        public ServicePatchError Error
		{
			get
			{
				return this.mError;
			}
		}
	}
}
