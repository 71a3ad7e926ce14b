using System;

namespace BelbeTia.Core.Reactions
{
	/// <summary>
	/// Something the application does in reaction to an <see cref="Event"/>, such as playing a sound.
	/// </summary>
	/// <remarks>
	/// Subclasses override <see cref="Execute"/>, and register their type with
	/// <see cref="EventActions.RegisterType"/> so that stored reactions can be read back.
	/// </remarks>
	[Serializable]
	public class Action
	{
		public Action()
		{
		}

		/// <summary>
		/// Carries out the action for the event that happened. The base action does nothing.
		/// </summary>
		/// <param name="e">The event that happened.</param>
		public virtual void Execute(Event e)
		{
		}
	}
}
