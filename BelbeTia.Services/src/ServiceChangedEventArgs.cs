using System;

namespace BelbeTia.Services
{
    public delegate void ServiceChangedEventHandler(object sender, ServiceChangedEventArgs e);

	/// <summary>
	/// Raised when an entry changes; the data reference is stored as passed and may be null.
	/// </summary>
	public class ServiceChangedEventArgs : EventArgs
	{
        private ServiceData mData;

		// defines constructor
		public ServiceChangedEventArgs(ServiceData data)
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
