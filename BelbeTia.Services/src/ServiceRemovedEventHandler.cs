using System;

namespace BelbeTia.Services
{
    public delegate void ServiceRemovedEventHandler(object sender, ServiceRemovedEventArgs e);

	/// <summary>
	/// Only the numeric ID is passed, so handlers cannot inspect the removed entry's data.
	/// </summary>
	public class ServiceRemovedEventArgs : EventArgs
	{
        private int mServiceID;

		// defines constructor
        public ServiceRemovedEventArgs(int serviceID)
		{
            this.mServiceID = serviceID;
		}

		// defines gettor to retrieve the service id stored inside
        public int ServiceID
		{
			get
			{
                return this.mServiceID;
			}
		}
	}
}
