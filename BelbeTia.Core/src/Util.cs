using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO.Compression;
using System.Management;


namespace BelbeTia.Core
{
	/// <summary>
	/// Represents a pending event that will be processed in the message queue.
	/// </summary>
    public class PendingEvent
    {
        private System.Delegate eventDelegate;
        private System.EventArgs eventArgs;

        // The object used to marshal the event call back onto the correct thread
        // If null, the event is raised from the same thread as the event queue processing (ie main thread or UI thread)
        private System.ComponentModel.ISynchronizeInvoke synchronizingObject;

        public PendingEvent(Delegate d, EventArgs a)
        {
            eventDelegate = d;
            eventArgs = a;
        }

        public ISynchronizeInvoke SynchronizingObject
        {
            set { synchronizingObject = value; }
            get { return synchronizingObject; }
        }

        /// <summary>
        /// Off the owning thread, Fire re-enters itself through Invoke, which blocks until it has
        /// run on that thread. There InvokeRequired is false, so the delegate is called directly.
        /// DynamicInvoke wraps handler exceptions in TargetInvocationException.
        /// </summary>
        public void Fire(object sender)
        {
            // Check if a marshalling is required
            if (synchronizingObject != null && synchronizingObject.InvokeRequired)
            {
                // Raise the event using the right thread
                synchronizingObject.Invoke(new FireDelegate(Fire), new object[]{sender});
            }
            else
            {
                // We are already in the right thread
                eventDelegate.DynamicInvoke(new object[] { sender, eventArgs });
            }
        }

        private delegate void FireDelegate( object sender );
    }

	/// <summary>
	/// Provides token based commands for use throughout the framework.
	/// </summary>
	public class ParameterString
	{
		private Hashtable parameters;
		private Dictionary<string, IParameterProvider> providers;

		public ParameterString()
		{
			this.parameters	= new Hashtable();
			this.providers	= new Dictionary<string, IParameterProvider>();

			// REGKEY is registered here, so adding another provider under that token throws.
			this.AddProvider("REGKEY", new RegistryProvider());
		}

        /// <summary>
        /// Specify a parameter that can be substituted into the contact info templates
        /// </summary>
        /// <param name="paramKey">parameter key</param>
        /// <param name="paramValue">parameter value</param>
        public void SetParam(string paramKey, string paramValue)
        {
            this.parameters[paramKey] = paramValue;
        }

		public string GetParam(string paramKey)
		{
			return (string)this.parameters[paramKey];
		}

		public void AddProvider(string token, IParameterProvider ipp)
		{
			this.providers.Add(token, ipp);
		}

		/// <summary>
		/// Processes the given source string for dynamic and registered parameters.
		/// </summary>
		/// <param name="source">Source string to process against registered parameters.</param>
		/// <returns>The source string with all provided parameters substituted for their values.</returns>
		public string Execute(string source)
		{
			if (source == null) return null;

			foreach (string key in providers.Keys)
			{
				// Provider values are only stored as parameters here; substitution happens in
				// ReplaceParams. For example, #REGKEY(HKCU\Software\Acme\Name)# stores the
				// registry data under REGKEY(HKCU\Software\Acme\Name), which ReplaceParams then
				// matches as #...#. Stored values stay in the table for later calls.
				ProcessDynamicTokens('#', key, providers[key], source);
				ProcessDynamicTokens('$', key, providers[key], source);
			}

			return ReplaceParams( source );
		}

		/// <summary>
		/// Looks for tokens preceded and followed by the given delimiter in the source string.
		/// </summary>
		/// <param name="delim">Delimiter, either '#' or '$', to use in searching.</param>
		/// <param name="token">Token to delimit.</param>
		/// <param name="ipp">Provides the tokenized value.</param>
		/// <param name="source">Source string to process.</param>
		private void ProcessDynamicTokens(char delim, string token, IParameterProvider ipp, string source)
		{
			string del1 = delim + token + "(";
			string del2 = ")" + delim;

			int idx1 = source.IndexOf(del1);

			while (idx1 != -1)
			{
				int idx2 = source.IndexOf(del2, idx1 + del1.Length);
				// An opening delimiter without a closing one ends the scan for this token and
				// delimiter.
				if (idx2 == -1) return;

				int start = idx1 + del1.Length;
				int end = idx2;

				string param	= source.Substring(start, end - start);
				string val		= (ipp != null)
					? ipp.GetValue(param)
					: string.Empty;

				// For $...$ a value of "0" counts as empty, so the conditional text it guards is
				// dropped.
				if (val == null || (val == "0" && delim == '$'))
				{
					this.SetParam(token + "(" + param + ")", "");
				}
				else
				{
					this.SetParam(token + "(" + param + ")", val);
				}

				idx1 = source.IndexOf(del1, idx2);
			}
		}

		private string ReplaceParams(string source)
		{
			string paramName, paramValue;

			IDictionaryEnumerator paramList;
			int atStart = -1;
			int atEnd   = -1;

            

			// now replace all the params
			string res = source;

            // Escape keyword handling code
            // People can prevent a '[' from being treated as an optional parameter
            // delimiter by preceeding it with '|'.  People can type '|[' to print
            // out '[' 
            
			res = res.Replace( "|[", "\x0C" ); // handie replacement chars to prevent
			// The control characters hide escaped brackets from the section search and are put
			// back at the end as plain brackets.
			res = res.Replace( "|]", "\x0B" ); // recursive '|[' being treated as repl param

			
			// Only the first '[' is handled here. It pairs with the nearest following ']', so
			// sections do not nest, and later sections are handled by the recursive call on the
			// tail.
			atStart = res.IndexOf("[");

			// The char after '['shouldn't be '\0' or '|'
			if (atStart + 1 > 0 && atStart + 1 < res.Length)
				atEnd = res.IndexOf("]", atStart + 1);

			// Each bracketed section is processed on its own, so an empty $name$ inside it blanks
			// only that section. For example, with PHONE set to "", Call [#PHONE#$PHONE$] becomes
			// "Call ".
			if (atStart != -1 && atEnd != -1 && atEnd > atStart)
				res = string.Format(
					"{0}{1}{2}",
					res.Substring(0, atStart),
					ReplaceParams(res.Substring(atStart + 1, atEnd - atStart - 1)),
					ReplaceParams(res.Substring(atEnd + 1)));

			paramList = this.parameters.GetEnumerator();

			while (paramList.MoveNext())
			{
				paramName	= (string)paramList.Key;
				paramValue	= (string)this.parameters[paramName];

				// $name$ is a condition marker. It is removed when the parameter has a value, and
				// the whole result becomes empty when the value is null or empty. A name not in
				// the table leaves the marker in place.
				if (res.IndexOf("$" + paramName + "$") != -1)
				{
					if (paramValue == null || paramValue == "")
					{
						res = "";
						break;
					}
					else
					{
						res = res.Replace("$" + paramName + "$", "");
					}
				}

				res = res.Replace("#" + paramName + "#", paramValue);
			}
			res = res.Replace( "\x0C", "[" );
			res = res.Replace( "\x0B", "]" );

			return res;
		}

		/// <summary>
		/// Pulls data from the registry.  Registry key should be in the form of $REGKEY(root_key|sub_key|value_name)$
		/// </summary>
		private class RegistryProvider : IParameterProvider
		{
			/// <summary>
			/// The text between the parentheses is parsed as a full registry path, so a malformed
			/// path or non-string data throws.
			/// </summary>
			string IParameterProvider.GetValue(string param)
			{
				return (string)RegistryHelper.GetValueByPath(param);
			}
		}
	}

    public class MultiMedia
    {
        // http://msdn2.microsoft.com/en-us/library/ms712879.aspx
        // values for wFlags parameter
        #region Flag constants
        private const int SND_SYNC = 0x0000;
        private const int SND_ASYNC = 0x0001;
        private const int SND_NODEFAULT = 0x0002;
        private const int SND_MEMORY = 0x0004;
        private const int SND_LOOP = 0x0008;
        private const int SND_NOSTOP = 0x0010;
        private const int SND_NOWAIT = 0x00002000;
        private const int SND_ALIAS = 0x00010000;
        private const int SND_ALIAS_ID = 0x00110000;
        private const int SND_FILENAME = 0x00020000;
        private const int SND_RESOURCE = 0x00040004;
        #endregion

        [System.Runtime.InteropServices.DllImport("winmm", EntryPoint = "PlaySound")]
        public static extern bool PlaySound(String pszSound, IntPtr hMod, UInt32 fdwSound);

        /// <summary>
        /// Plays the given sound file asynchronously, if the file exists.
        /// </summary>
        /// <param name="soundFile">Path of the sound file to play.</param>
        public static void PlaySound(string soundFile)
        {
            if (!File.Exists(soundFile)) return;
            // The sound plays without blocking, with no system default sound if the file cannot be
            // played, and without cutting off a sound already playing. The result is ignored.
            PlaySound(soundFile, IntPtr.Zero, SND_ASYNC | SND_NODEFAULT | SND_NOSTOP | SND_FILENAME);
        }
    }

	/// <summary>
	/// Small string and path helpers used throughout the framework.
	/// </summary>
	public static class Util
	{
		/// <summary>True for null or "".</summary>
		public static bool IsEmpty(string s)
		{
			return s == null || s.Length == 0;
		}

		/// <summary>True when the text is one or more digits.</summary>
		public static bool IsNumeric(string s)
		{
			if (IsEmpty(s))
				return false;
			foreach (char c in s)
				if (!char.IsDigit(c))
					return false;
			return true;
		}

		/// <summary>Escapes the XML markup characters of a text so it can stand as element text.</summary>
		public static string XmlEscape(string s)
		{
			if (s == null)
				return null;
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}

		/// <summary>The exact inverse of <see cref="XmlEscape"/>.</summary>
		public static string XmlUnescape(string s)
		{
			if (s == null)
				return null;
			return s.Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
		}

		/// <summary>
		/// Gives a path one separator style (backslashes) with no doubled separators; the case of
		/// the text is kept.
		/// </summary>
		public static string FixPath(string path)
		{
			if (path == null)
				return null;
			path = path.Replace('/', '\\');
			while (path.IndexOf(@"\\") >= 0)
				path = path.Replace(@"\\", @"\");
			return path;
		}

		/// <summary>
		/// Joins a folder and a relative part taken from data, such as @"..\bin\x.exe" or @"\x.exe":
		/// unlike Path.Combine, a part that starts with a separator is still joined to the folder.
		/// </summary>
		public static string CombinePaths(string folder, string part)
		{
			if (IsEmpty(folder))
				return part;
			if (IsEmpty(part))
				return folder;
			return FixPath(folder.TrimEnd('\\', '/') + @"\" + part.TrimStart('\\', '/'));
		}
	}
}
