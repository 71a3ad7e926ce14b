using System;

namespace BelbeTia.Core.Reactions
{
	/// <summary>
	/// Something that happened in the application, passed to each <see cref="Action"/> that reacts to it.
	/// </summary>
	[Serializable]
	public class Event
	{
		public Event()
		{
		}
	}
}
