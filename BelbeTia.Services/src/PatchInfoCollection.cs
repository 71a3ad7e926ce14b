/*
 * Holds patch entries that observers can watch, and finds the first entry whose Service equals the
 * given one by ==.
 */
using System.Collections.ObjectModel;

namespace BelbeTia.Services
{
	public class PatchInfoCollection : ObservableCollection<PatchInfo>
	{
		public PatchInfo Find(Service service)
		{
			foreach(PatchInfo p in this)
			{
				if(p.Service == service)
					return p;
			}
			return null;
		}
	}
}
