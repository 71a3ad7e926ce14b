using System;

namespace BelbeTia.Presence
{
	#region QueuedAction Definition
	/// <summary>
	/// Delegate to queue presence actions
	/// </summary>
	internal delegate void QueuedAction();
	#endregion
}
