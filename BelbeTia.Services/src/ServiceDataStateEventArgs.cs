using System;

namespace BelbeTia.Services
{
    public delegate void ServiceDataStateEventHandler(object sender, ServiceDataStateEventArgs e);

	/// <summary>
	/// Carries a whole list instead of a single entry, so one event can report state for several
	/// entries.
	/// </summary>
	public class ServiceDataStateEventArgs : EventArgs
	{
        private ServiceDataList mData;

		// defines constructor
		public ServiceDataStateEventArgs(ServiceDataList data)
		{
			this.mData = data;
		}

		// defines gettor to retrieve the Data object stored inside
        public ServiceDataList Data
		{
			get
			{
				return this.mData;
			}
		}
	}
}
