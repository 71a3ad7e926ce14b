using System;

namespace BelbeTia.Services
{
    public delegate void ServiceDataChangedEventHandler(object sender, ServiceDataChangedEventArgs e);

	/// <summary>
	/// Carries the changed data itself rather than an ID, so handlers read its current state
	/// directly.
	/// </summary>
	public class ServiceDataChangedEventArgs : EventArgs
	{
        private ServiceData mData;

		// defines constructor
		public ServiceDataChangedEventArgs(ServiceData data)
		{
			this.mData = data;
		}

		// defines gettor to retrieve the Data object stored inside
        public ServiceData Data
		{
			get
			{
				return this.mData;
			}
		}
	}
}
