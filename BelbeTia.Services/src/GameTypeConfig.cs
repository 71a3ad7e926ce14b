using System;
using BelbeTia.Core;
using System.Text;
using BelbeTia.Core.Win32;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Services
{
	/// <summary>
	/// GameTypeConfig represents the "gametype.cfg" file within GRiMReaper.  This class provides
	/// utilities for accessing the different sections within the file and changing them into
	/// a usable format.
	/// </summary>
	public class GameTypeConfig
	{
		/// <summary>
		/// Name of the file that service.GetFilePath resolves for every lookup in this class.
		/// </summary>
		public static string FileName = "gametype.cfg";

		private Service service;
		/// <summary>
		/// Loaded once by initRules and never refreshed. If the file is missing or unreadable, it
		/// stays an empty table for the life of this object.
		/// </summary>
		private System.Collections.Hashtable rules;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="service"></param>
		public GameTypeConfig(Service service)
		{
			if (service == null)
			{
				throw new ArgumentNullException("service");
			}
			this.service = service;
		}

		/// <summary>
		/// Retrieves the actual command that needs to be added to the command line.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="variant"></param>
		/// <returns></returns>
		public string GetExtraArgs(string type, string variant)
		{
			// The value is "Description\args". Splitting into at most two parts keeps any later
			// backslashes inside the args, so "CTF\-mode ctf" gives "-mode ctf". A value with no
			// backslash gives empty.
			string value = getValue("gametypes", type, variant);
			if (value != null && value.Length > 0)
			{
				string[] parts = value.Split(new char[] { '\\' }, 2);
				return parts.Length > 1 ? parts[1] : string.Empty;
			}
			return string.Empty;
		}

		/// <summary>
		/// Retrieves the description field, appropriate for display on a browser
		/// </summary>
		/// <param name="type"></param>
		/// <param name="variant"></param>
		/// <returns></returns>
		public string GetDescription(string type, string variant)
		{
			string value = getValue("gametypes", type, variant);
			if (value != null && value.Length > 0)
			{
				string[] parts = value.Split(new char[] { '\\' }, 2);
				// parts[0] is the text before the first backslash, or the whole value when there
				// is none.
				return parts.Length > 0 ? parts[0] : string.Empty;
			}
			return string.Empty;
		}

		/// <summary>
		/// Translates a GameType rule field, into a translated field.  This means, RULE_1234,
		/// or numeric fields to return a more friendly REGION_NAME
		/// </summary>
		/// <param name="rule"></param>
		/// <returns></returns>
		public string TranslateRule(string rule)
		{
			string sort, description, suffix, command;
			string[] parms;

			// The rule key itself is returned when the rule has no entry or its description is
			// empty. Any sort prefix has already been stripped.
			if (!parseRule(rule, out sort, out description, out suffix, out command, out parms))
			{
				return rule;
			}

			if (!Util.IsEmpty(description))
			{
				return description;
			}

			return rule;
		}

		/// <summary>
		/// Translates a numeric serverValue into a user-friendly version, using the rule
		/// information to decipher the formatting as it was intended.  Also, given by the
		/// rule information.
		/// </summary>
		/// <param name="rule"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public string TranslateRuleValue(string rule, string value)
		{
			string sort, description, suffix, command;
			string[] parms;

			if (!parseRule(rule, out sort, out description, out suffix, out command, out parms))
			{
				return value;
			}

			// The default result when no command applies or a command's conditions fail. A null
			// suffix leaves the value alone, so "30" with suffix " min" gives "30 min".
			string sRet = value + suffix;

			// Command names are matched case-sensitively, so only upper-case commands take effect.
			switch (command)
			{
				case "YESNO":
					// Null, or text starting with 0, f, F, n or N, means No. Anything else,
					// including an empty string, means Yes.
					if (value == null || value.StartsWith("0") || value.StartsWith("f") ||
						value.StartsWith("F") || value.StartsWith("n") || value.StartsWith("N"))
					{
						sRet = "No";
					}
					else
					{
						sRet = "Yes";
					}
					break;

				case "HASVAL":
					// An empty value shows parms[0], and a non-empty one shows parms[1]. "#VAL#"
					// shows the value with its suffix. With too few parms, the default result is
					// kept.
					if (parms != null)
					{
						if (Util.IsEmpty(value))
						{
							if (parms.Length >= 1)
							{
								sRet = parms[0];
							}
						}
						else
						{
							if (parms.Length >= 2)
							{
								if (parms[1] == "#VAL#")
								{
									sRet = value + suffix;
								}
								else
								{
									sRet = parms[1];
								}
							}
						}
					}
					break;
				case "PRINTF":
					// not implemented fully, maybe never will be
					Log.Warning("GameType.cfg PRINTF Not implemented: " + service.GetFilePath(FileName));
					// Falls through to value plus suffix, and warns again on every call.
					break;
				case "LOOKUP":
					// list of possible conversions, Note the //+2 for advancing, incase we have a default
					// value that has no match ("X=Y|X=Y|ZZZ") 
					if (parms != null)
					{
						// Parms are read as value/text pairs. A later matching pair overrides an
						// earlier one, and no match keeps value plus suffix.
						for (int i = 0; i + 1 < parms.Length; i += 2)
						{
							if (value == parms[i])
							{
								sRet = parms[i + 1];
							}
						}
					}
					break;
			}

			return sRet;
		}

		//==========================================================================================
		// Private
		//==========================================================================================
		#region Private

		/// <summary>
		/// Parse the data in a [Rule] section and return all the appropriate parts found.
		/// </summary>
		/// <param name="rule"></param>
		/// <param name="sort"></param>
		/// <param name="description"></param>
		/// <param name="suffix"></param>
		/// <param name="command"></param>
		/// <param name="parms"></param>
		/// <returns></returns>
		private bool parseRule(string rule,
			out string sort, out string description, out string suffix, out string command, out string[] parms)
		{
			sort = null;
			description = null;
			suffix = null;
			command = null;
			parms = null;

			// Get the raw data which should follow how the description states it should.
			string value = getRuleValue(rule);
			// False only when the rule has no entry. Otherwise true, with any missing parts left
			// null.
			if (Util.IsEmpty(value))
			{
				return false;
			}
			
			// Description\SUFFIX\COMMAND\param list
			string[] parts = value.Split("\\".ToCharArray());

			if (parts.Length >= 1)
			{
				// Format is:  Sort@BLAH, Sort^Blah, Sort~Blah, 00-99@Blah
				description = parts[0];
				// A sort prefix is two digits followed by a marker character: "05@Time Limit"
				// gives sort "05@" and description "Time Limit".
				if (description.Length >= 3 && (description[2] == '@' ||
					description[2] == '^' ||
					description[2] == '~'))
				{
					if (Util.IsNumeric(description.Substring(0, 2)))
					{
						sort = description.Substring(0, 3);
						description = description.Substring(3);
					}
				}
			}

			if (parts.Length >= 2)
			{
				suffix = parts[1];
			}
			if (parts.Length >= 3)
			{
				command = parts[2];
			}
			if (parts.Length >= 4)
			{
				parms = new string[parts.Length - 3];
				for (int i = 3; i < parts.Length; i++)
				{
					parms[i - 3] = parts[i];
				}
			}

			return true;
		}

		/// <summary>
		/// Gets the value of the given "key" in the [Rules] section.  The rule can take
		/// some translation calls if needed.
		/// </summary>
		/// <param name="rule"></param>
		/// <returns></returns>
		private string getRuleValue(string rule)
		{
			initRules();
			return rules[rule] as string;
		}

		/// <summary>
		/// Called to simply cache the [Rules] section in the cfg file.  These are name/value
		/// pairs.  Only translate, but don't provide parsing of the value itself.
		/// </summary>
		private void initRules()
		{
			if (rules != null)
			{
				return;
			}

			// The table is created before the file check, so a failed load is cached as empty and
			// never retried.
			rules = new System.Collections.Hashtable();

			string[] data = null;
			string[] parts;

			string file = service.GetFilePath(FileName);
			if (file == null)
			{
				return;
			}

			try
			{
				if (!Win32Helper.GetPrivateProfileSection("Rules", file, out data))
				{
					return;
				}
			}
			catch (Exception ex)
			{
				// After a logged failure, data stays null and the check below returns with no
				// rules.
				Log.Warning("Exception parsing file: " + file, ex);
			}

			if (data == null || data.Length == 0)
			{
				return;
			}

			char[] sep = new char[] { '=' };
			foreach (string section in data)
			{
				// Split at the first '=' only, so a value may hold '=' itself. A repeated key keeps
				// the last entry. "Key=" stores an empty value, which parseRule treats as no rule.
				parts = section.Split(sep, 2);
				if (parts.Length >= 2)
				{
					rules[parts[0]] = parts[1];
				}
			}
		}

		/// <summary>
		/// Retrieves the value from the cfg file, given the section, key name.  type and variant
		/// are an artifact from the game scanning platform since we then use that as a lookup
		/// into the gametype section.
		/// </summary>
		/// <param name="section"></param>
		/// <param name="type"></param>
		/// <param name="variant"></param>
		/// <returns></returns>
		private string getValue(string section, string type, string variant)
		{
			string value;

			// Variant or type
			if (type != null && type.Length > 0 &&
				variant != null && variant.Length > 0)
			{
				// Lookup order is "type:variant", then type, then "default". Type "ctf" with
				// variant "pro" tries "ctf:pro" first.
				value = getKeyValue(section, type + ":" + variant);
				if (!Util.IsEmpty(value))
				{
					return value;
				}
			}

			// If no variant just type
			if (type != null && type.Length > 0)
			{
				value = getKeyValue(section, type);
				if (!Util.IsEmpty(value))
				{
					return value;
				}
			}

			// Else default
			value = getKeyValue(section, "default");
			if (!Util.IsEmpty(value))
			{
				return value;
			}

			// No luck
			return string.Empty;
		}

		/// <summary>
		/// Retrieves the value given the section/key from the cfg file.
		/// </summary>
		/// <param name="section"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		private string getKeyValue(string section, string key)
		{
			string file = service.GetFilePath(FileName);
			if (file == null)
			{
				return string.Empty;
			}

			// The file is read again on every call, and the capacity is passed as the buffer size,
			// which bounds the value read.
			StringBuilder sb = new StringBuilder(1024);

			try
			{
				Win32Helper.GetPrivateProfileString(section, key, "", sb, sb.Capacity, file);
			}
			catch (Exception ex)
			{
				Log.Warning("Exception parsing file: " + file, ex);
			}

			return sb.Length > 0 ? sb.ToString() : string.Empty;
		}

		#endregion
	}
}
