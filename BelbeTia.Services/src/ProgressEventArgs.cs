using System;

namespace BelbeTia.Services
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

	/// <summary>
	/// Carries one progress snapshot to handlers; the info is stored as passed and may be null.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
        private ServiceProgressInfo mInfo;

		// defines constructor
		public ProgressEventArgs(ServiceProgressInfo info)
		{
			this.mInfo = info;
		}

		// defines gettor to retrieve the progress info stored inside
        public ServiceProgressInfo Progress
		{
			get
			{
				return this.mInfo;
			}
		}
	}
}
