using System;

namespace BelbeTia.Core
{
	/// <summary>
	/// One sound of the application: its name, a description for the user, and where its file is.
	/// </summary>
	/// <remarks>
	/// Public properties and a parameterless constructor, so that the sound configuration
	/// (<see cref="SoundsConfig"/>) can be written and read with the XmlSerializer.
	/// </remarks>
	[Serializable]
	public class Sound
	{
		private string name;
		private string description;
		private string location;
		private bool muted;

		public Sound()
		{
		}

		/// <summary>
		/// Makes an independent copy of a sound.
		/// </summary>
		public Sound(Sound s)
		{
			name = s.name;
			description = s.description;
			location = s.location;
			muted = s.muted;
		}

		/// <param name="name">Name of the sound; without a location, also the name of its file in the theme.</param>
		/// <param name="description">Description shown to the user.</param>
		/// <param name="location">Path of the sound file; empty or null to take it from the theme.</param>
		/// <param name="muted">Whether the sound is silent.</param>
		public Sound(string name, string description, string location, bool muted)
		{
			this.name = name;
			this.description = description;
			this.location = location;
			this.muted = muted;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Path of the sound file. Empty or null plays the file of the current theme.
		/// </summary>
		public string Location
		{
			get { return location; }
			set { location = value; }
		}

		public bool Muted
		{
			get { return muted; }
			set { muted = value; }
		}
	}
}
