/*
 * Event data carrying the integer ID of a removed service.
 */
using System;

namespace BelbeTia.Services
{
	public class ServiceRemovedEventArgs: EventArgs
	{
		private int id;

		/// <summary>
		/// Private, so only code inside this class can create instances.
		/// </summary>
		private ServiceRemovedEventArgs(int id)
		{
			this.id = id;
		}

		public int ID { get { return id; } }
	}
}
