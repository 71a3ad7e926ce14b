using System;

namespace BelbeTia.Services
{
    public delegate void ServiceFileChangedEventHandler(object sender, ServiceFileChangedEventArgs e);

	/// <summary>
	/// Carries a single file, not a whole service entry, for changes at file level.
	/// </summary>
	public class ServiceFileChangedEventArgs : EventArgs
	{
        private ServiceFile mData;

		// defines constructor
		public ServiceFileChangedEventArgs(ServiceFile data)
		{
			this.mData = data;
		}

		// defines gettor to retrieve the Data object stored inside
        public ServiceFile Data
		{
			get
			{
				return this.mData;
			}
		}
	}
}
