using System;

namespace BelbeTia.Core.Collections
{
	/// <summary>
	/// An item of a watched collection that tells when its own content changes, so that the
	/// collection can report the change.
	/// </summary>
	public interface IWatchableType
	{
		event EventHandler Updated;
	}
}
