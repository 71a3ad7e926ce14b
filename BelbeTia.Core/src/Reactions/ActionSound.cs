/*
 * Plays a sound file when a reaction fires, and its static constructor registers the type with
 * EventActions. A predefined action looks up SoundFile under Data\Sounds beside the calling
 * assembly; otherwise SoundFile is used as given. The static SuppressSounds flag stops playback
 * before the base Execute runs.
 */
using System;
using System.IO;
using System.Reflection;
using BelbeTia.Core.Diagnostics;
using BelbeTia.Core.Properties;

namespace BelbeTia.Core.Reactions
{
	[
	Serializable
	]
	public class ActionSound : Action
	{
		private string soundFile;
		private bool predefined;
		
		static ActionSound()
		{
			EventActions.RegisterType(typeof(ActionSound));
		}

		public static bool SuppressSounds = false;

		public ActionSound()
		{
		}

		public string SoundFile
		{
			get { return soundFile; }
			set { soundFile = value; }
		}

		public bool Predefined
		{
			get { return predefined; }
			set { predefined = value; }
		}

		public override void Execute(Event e)
		{
			if (SuppressSounds) return;

			base.Execute(e);

			string file = soundFile;

			if (predefined)
			{
				file = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
				file = Path.Combine(file, @"Data\Sounds");
				file = Path.Combine(file, soundFile);
			}

			MultiMedia.PlaySound(file);
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null || obj.GetType() != GetType())
				return false;

			// Only the file name is compared, ignoring case, so Predefined plays no part in
			// equality.
			return (string.Compare(soundFile, ((ActionSound)obj).SoundFile, true) == 0);
		}

		public override int GetHashCode()
		{
			// Equal actions, whose file names differ at most in case, give the same hash.
			return soundFile == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(soundFile);
		}
	}
}
