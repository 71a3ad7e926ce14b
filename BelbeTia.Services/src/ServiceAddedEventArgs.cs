using System;

namespace BelbeTia.Services
{
    public delegate void ServiceAddedEventHandler(object sender, ServiceAddedEventArgs e);

	/// <summary>
	/// Raised when an entry is added; the data reference is held as given, without a copy.
	/// </summary>
	public class ServiceAddedEventArgs : EventArgs
	{
        private ServiceData mData;

		// defines constructor
		public ServiceAddedEventArgs(ServiceData data)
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
