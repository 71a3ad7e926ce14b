using System;
using System.Collections.Generic;

namespace BelbeTia.Core.Reactions
{
	/// <summary>
	/// Keeps the kinds of <see cref="Action"/> known to the application.
	/// </summary>
	/// <remarks>
	/// Stored reactions hold subclasses of <see cref="Action"/>; the XmlSerializer must be given those
	/// types (<c>Serializer.XmlSerialize(file, o, EventActions.Types)</c>) to write and read them.
	/// </remarks>
	public static class EventActions
	{
		private static readonly List<Type> types = new List<Type>();

		/// <summary>
		/// Registers a subclass of <see cref="Action"/>. Registering a type twice keeps it once.
		/// </summary>
		public static void RegisterType(Type actionType)
		{
			lock (types)
			{
				if (!types.Contains(actionType))
				{
					types.Add(actionType);
				}
			}
		}

		/// <summary>
		/// The registered action types.
		/// </summary>
		public static Type[] Types
		{
			get
			{
				lock (types)
				{
					return types.ToArray();
				}
			}
		}
	}
}
