/*
 * Keeps a set of named sounds keyed by sound name, together with a theme, a theme root folder and
 * a global mute flag. Play picks each sound's file: its own Location if set, otherwise a file
 * under the theme. Save writes the theme, the mute flag and all sounds as XML. Load only updates
 * sounds already present, so the defaults must be added before calling it.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Core
{
	/// <summary>
	/// Container class for sounds played in the application.
	/// </summary>
	public class Sounds : DictionaryBase
	{
		private string theme;
		private string themeRoot;
		private bool muted;

		public Sounds()
		{
			// Do dirty work of figuring out what our assembly location was.
			themeRoot = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
			themeRoot = Path.Combine(themeRoot, @"Data\Sounds");

			Theme = "Default";
		}

		/// <summary>
		/// Each Sound is rebuilt with new Sound(s), so the copy holds none of the source's Sound
		/// instances.
		/// </summary>
		public Sounds(Sounds sounds)
		{
			Theme = sounds.theme;
			muted = sounds.muted;
			themeRoot = sounds.themeRoot;

			foreach (Sound s in sounds.Values)
			{
				Add(new Sound(s));
			}
		}

		public string Theme
		{
			get { return theme; }
			set { theme = value ?? "Default"; }
		}

		public string ThemeRoot
		{
			get { return themeRoot; }
			set { themeRoot = value; }
		}

		public bool Muted
		{
			get { return muted; }
			set { muted = value; }
		}

		public void Add(Sound s)
		{
			// Indexer assignment replaces any existing sound of that name, while Add(string,
			// Sound) below uses Dictionary.Add and throws on a duplicate.
			Dictionary[s.Name] = s;
		}

		public void Add(string name, string description, string location, bool muted)
		{
			Add(new Sound(name, description, location, muted));
		}

		public void CopyTo(Sounds sounds)
		{
			sounds.Theme = theme;
			sounds.muted = muted;
			sounds.themeRoot = themeRoot;

			// The target is cleared first, so sounds it held that this collection lacks are
			// dropped.
			sounds.Clear();
			foreach (Sound s in Values)
			{
				sounds.Add(new Sound(s));
			}
		}

		public void Play(string name, bool ignoreMute)
		{
			if (!ignoreMute && muted)
			{
				return;
			}

			// The Hashtable behind Dictionary returns null for a missing key, so an unknown name
			// plays nothing and does not throw.
			Sound s = Dictionary[name] as Sound;

			if (s == null || s.Name == null)
			{
				return;
			}

			if (!ignoreMute && s.Muted)
			{
				return;
			}

			string location = s.Location;
			if (Util.IsEmpty(s.Location))
			{
				if (Directory.Exists(theme))
				{
					// if Theme is a path to a directory, use it instead of doing silly combinations
					location = Path.Combine(theme, s.Name);
				}
				else
				{
					// Unlike the directory branch, this path adds .wav; for example, root
					// Data\Sounds, theme Default and name Login give
					// Data\Sounds\Default\Login.wav.
					location = themeRoot;
					location = Path.Combine(location, theme);
					location = Path.Combine(location, s.Name + ".wav");
				}
			}

			MultiMedia.PlaySound(location);
		}

		public void Play(string name)
		{
			Play(name, false);
		}

		/// <summary>
		/// Previews a sound for the user.
		/// </summary>
		/// <remarks>This function will play a sound regardless of whether the sounds collection, or a specific sound, is muted or not.</remarks>
		/// <param name="name"></param>
		public void Preview(string name)
		{
			Play(name, true);
		}

		public void Save(string file)
		{
			SoundsConfig sounds = new SoundsConfig();
			sounds.Theme = theme;
			sounds.Muted = Muted;
			sounds.Sounds = new Sound[Dictionary.Values.Count];
			Dictionary.Values.CopyTo(sounds.Sounds, 0);

			try
			{
				Serializer.XmlSerialize(file, sounds);
			}
			catch (Exception e)
			{
				// A failed save is only logged, so the caller is not told whether the file was
				// written.
				Log.Warning("Unable to save sound configuration file: " + file, e);
			}
		}

		public void Load(string file)
		{
			if (!File.Exists(file))
			{
				return;
			}

			try
			{
				SoundsConfig sounds = (SoundsConfig)Serializer.XmlDeserialize(file, typeof(SoundsConfig));

				Theme = sounds.Theme;
				Muted = sounds.Muted;

				// If the file has no Sounds array this loop throws; the catch logs it, and the
				// Theme and Muted values read above stay applied.
				foreach (Sound s in sounds.Sounds)
				{
					Sound template = Dictionary[s.Name] as Sound;
					if (template != null)
					{
						template.Location = s.Location;
						template.Muted = s.Muted;
					}
				}
			}
			catch (Exception e)
			{
				Log.Warning("Unable to load sound configuration file: " + file, e);
			}
		}

		public Sound this[string name]
		{
			get { return (Sound)Dictionary[name]; }
			set { Dictionary[name] = value; }
		}

		public ICollection Keys
		{
			get { return Dictionary.Keys; }
		}

		public ICollection Values
		{
			get { return Dictionary.Values; }
		}

		public void Add(string name, Sound s)
		{
			Dictionary.Add(name, s);
		}

		public bool Contains(string name)
		{
			return Dictionary.Contains(name);
		}

		public void Remove(string name)
		{
			Dictionary.Remove(name);
		}
	}
}
