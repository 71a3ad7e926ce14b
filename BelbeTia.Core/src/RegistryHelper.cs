using System;
using Microsoft.Win32;

namespace BelbeTia.Core
{
	/// <summary>
	/// Represents the path to a value of a registry key.
	/// </summary>
	public class RegistryKeyPath
	{
		private RegistryKey rootKey;
		private string subKey;
		private string valueName;

		/// <summary>
		/// Initializes a new instance of this class with the given full path information.
		/// </summary>
		/// <param name="fullPath">The full registry path. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name</param>
		/// <exception cref="ArgumentNullException">When fullPath is null.</exception>
		/// <exception cref="ApplicationException">When the value for the root key could not be determined.</exception>
		public RegistryKeyPath(string fullPath)
		{
			if (fullPath == null)
			{
				throw new ArgumentNullException("fullPath");
			}
			int idx = 0;
			string fixPath = fullPath;

			fixPath = Util.FixPath(fixPath);

			// Long and short root names are both accepted as prefixes. StartsWith here is
			// case-sensitive, so the prefix must match these spellings exactly.
			if (fixPath.StartsWith("HKEY_LOCAL_MACHINE") || fixPath.StartsWith("HKLM"))
			{
				rootKey = Registry.LocalMachine;
			}
			else if (fixPath.StartsWith("HKEY_CURRENT_USER") || fixPath.StartsWith("HKCU"))
			{
				rootKey = Registry.CurrentUser;
			}
			else if (fixPath.StartsWith("HKEY_CLASSES_ROOT") || fixPath.StartsWith("HKCR"))
			{
				rootKey = Registry.ClassesRoot;
			}
			else if (fixPath.StartsWith("HKEY_USERS") || fixPath.StartsWith("HKU"))
			{
				rootKey = Registry.Users;
			}
			else if (fixPath.StartsWith("HKEY_CURRENT_CONFIG") || fixPath.StartsWith("HKCC"))
			{
				rootKey = Registry.CurrentConfig;
			}
			else if (fixPath.StartsWith("HKEY_PERFORMANCE_DATA") || fixPath.StartsWith("HKPD"))
			{
				rootKey = Registry.PerformanceData;
			}
			else if (fixPath.StartsWith("HKEY_DYN_DATA") || fixPath.StartsWith("HKDD"))
			{
				rootKey = Registry.DynData;
			}
			else
			{
				throw new ApplicationException("Unable to determine root key for: " + fullPath);
			}

			// The first backslash ends the root name and the last one starts the value name. For
			// example, HKCU\Software\Acme\Volume gives SubKey Software\Acme and ValueName Volume.
			// The path needs a backslash after the root and another before the value name. With
			// only one, LastIndexOf returns -1 and taking the subkey throws.
			idx = fixPath.IndexOf("\\");
			fixPath = fixPath.Substring(idx + 1);
			idx = fixPath.LastIndexOf("\\");

			valueName = fixPath.Substring(idx + 1);
			subKey = fixPath.Substring(0, idx);
		}

		/// <summary>
		/// Gets or sets the root key for this <see cref="RegistryKeyPath"/>.
		/// </summary>
		public RegistryKey RootKey
		{
			get { return rootKey; }
			set { rootKey = value; }
		}

		/// <summary>
		/// Gets or sets the subkey for this <see cref="RegistryKeyPath"/>.
		/// </summary>
		public string SubKey
		{
			get { return subKey; }
			set { subKey = value; }
		}

		/// <summary>
		/// Gets or sets the value name for this <see cref="RegistryKeyPath"/>.
		/// </summary>
		public string ValueName
		{
			get { return valueName; }
			set { valueName = value; }
		}
	}

	/// <summary>
	/// Class <c>RegistryHelper</c> manipulates registry keys.
	/// </summary>
	public class RegistryHelper
	{
		// constructors

		public RegistryHelper()
		{
		}

		/// <summary>
		/// Gets the value of the key based on the given path.
		/// </summary>
		/// <param name="fullPath">The full path to the key to retrieve. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name.</param>
		/// <returns>The string value for the key given in the path, or null if the subkey does not exist.</returns>
		public static object GetValueByPath(RegistryKeyPath fullPath)
		{
			object returnValue;

			// A missing subkey gives null rather than an exception.
			using (RegistryKey subKey = fullPath.RootKey.OpenSubKey(fullPath.SubKey))
			{
				if (subKey == null) return null;

				// The cast means a value that is not a string, such as a DWORD, throws
				// InvalidCastException. A missing value name yields null.
				returnValue = (string)subKey.GetValue(fullPath.ValueName);
			}

			return returnValue;
		}

		/// <summary>
		/// Gets the value of the key based on the given path.
		/// </summary>
		/// <param name="fullPath">The full path to the key to retrieve. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name.</param>
		/// <returns>The string value for the key given in the path, or null if the subkey does not exist.</returns>
		public static object GetValueByPath(string fullPath)
		{
			return RegistryHelper.GetValueByPath(new RegistryKeyPath(fullPath));
		}

		/// <summary>
		/// Sets the value of the key at the given path
		/// </summary>
		/// <param name="fullPath">The full path to the key to set. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name.</param>
		/// <param name="value">The value that the key should receive.</param>
		public static void SetValueByPath(RegistryKeyPath fullPath, object value)
		{
			// CreateSubKey creates any missing keys along the path and opens the key for writing.
			using (RegistryKey subKey = fullPath.RootKey.CreateSubKey(fullPath.SubKey))
			{
				if (subKey == null) return;

				subKey.SetValue(fullPath.ValueName, value);
			}
		}

		/// <summary>
		/// Sets the value of the key at the given path
		/// </summary>
		/// <param name="fullPath">The full path to the key to set. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name.</param>
		/// <param name="value">The value that the key should receive.</param>
		public static void SetValueByPath(string fullPath, object value)
		{
			RegistryHelper.SetValueByPath(new RegistryKeyPath(fullPath), value);
		}

		/// <summary>
		/// Gets the <see cref="RegistryKey"/> from the given path
		/// </summary>
		/// <param name="fullPath">The full path to the key. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name.</param>
		/// <returns>The <see cref="RegistryKey"/> from the given path.</returns>
		public static RegistryKey OpenKeyFromPath(RegistryKeyPath fullPath)
		{
			// The key is opened read-only and the caller owns it and must close it. Null when the
			// subkey does not exist.
			return fullPath.RootKey.OpenSubKey(fullPath.SubKey);
		}

		/// <summary>
		/// Gets the <see cref="RegistryKey"/> from the given path
		/// </summary>
		/// <param name="fullPath">The full path to the key. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name.</param>
		/// <returns>The <see cref="RegistryKey"/> from the given path.</returns>
		public static RegistryKey OpenKeyFromPath(string fullPath)
		{
			return RegistryHelper.OpenKeyFromPath(new RegistryKeyPath(fullPath));
		}

		/// <summary>
		/// Searches for a value within the key given in the path.
		/// </summary>
		/// <param name="fullPath">The full path to look in. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name</param>
		/// <param name="value">The value to search for.</param>
		/// <returns>True if the value is found, false otherwise.</returns>
		public static bool ContainsValue(RegistryKeyPath fullPath, string value)
		{
			bool retVal = false;
			// Only the subkey is used. ValueName is ignored, and every value's data is compared
			// case-insensitively. Non-string data makes the cast throw.
			using (RegistryKey subKey = fullPath.RootKey.OpenSubKey(fullPath.SubKey))
			{
				if (subKey != null)
				{
					string[] names = subKey.GetValueNames();

					foreach (string name in names)
					{
						string val = (string)subKey.GetValue(name);

						if (String.Compare(val, value, true) == 0)
						{
							retVal = true;
							break;
						}
					}
				}
				else
				{
					retVal = false;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Searches for a value within the key given in the path.
		/// </summary>
		/// <param name="fullPath">The full path to look in. ie: HKEY_LOCAL_MACHINE\software\comp_name\value_name</param>
		/// <param name="value">The value to search for.</param>
		/// <returns>True if the value is found, false otherwise.</returns>
		public static bool ContainsValue(string fullPath, string value)
		{
			return RegistryHelper.ContainsValue(new RegistryKeyPath(fullPath), value);
		}

		/// <summary>
		/// Determines if the keyis contained at the given path.
		/// </summary>
		/// <param name="fullPath">Full path to the value of the key.</param>
		/// <returns>True if the path exists. False otherwise.</returns>
		public static bool Contains(RegistryKeyPath fullPath)
		{
			bool retVal = false;
			using (RegistryKey subKey = fullPath.RootKey.OpenSubKey(fullPath.SubKey))
			{
				if (subKey != null)
				{
					string[] names = subKey.GetValueNames();

					foreach (string name in names)
					{
						// Value names are compared case-insensitively, so any casing of the name
						// counts as present.
						if (String.Compare(fullPath.ValueName, name, true) == 0)
						{
							retVal = true;
							break;
						}
					}
				}
				else
				{
					retVal = false;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Determines if the keyis contained at the given path.
		/// </summary>
		/// <param name="fullPath">Full path to the value of the key.</param>
		/// <returns>True if the path exists. False otherwise.</returns>
		public static bool Contains(string fullPath)
		{
			return RegistryHelper.Contains(new RegistryKeyPath(fullPath));
		}

		/// <summary>
		/// Removes the key at the given path.
		/// </summary>
		/// <param name="fullPath">The path to the key to remove.</param>
		/// <example>RegistryHelper.RemoveByPath("HKEY_CURRENT_USER\\Software\\Company\\value_name") will remove the key named "value_name"</example>
		public static void RemoveByPath(RegistryKeyPath fullPath)
		{
			// The key is opened writable because DeleteValue needs write access. A value name that
			// is not present makes DeleteValue throw.
			RegistryKey subKey = fullPath.RootKey.OpenSubKey(fullPath.SubKey, true);
			if (subKey == null) return;

			try
			{
				subKey.DeleteValue(fullPath.ValueName);
			}
			finally
			{
				subKey.Close();
			}
		}

		/// <summary>
		/// Removes the key at the given path.
		/// </summary>
		/// <param name="fullPath">The path to the key to remove.</param>
		/// <example>RegistryHelper.RemoveByPath("HKEY_CURRENT_USER\\Software\\Company\\value_name") will remove the key named "value_name"</example>
		public static void RemoveByPath(string fullPath)
		{
			RegistryHelper.RemoveByPath(new RegistryKeyPath(fullPath));
		}

		/// <summary>
		/// Removes the given value within the path.
		/// </summary>
		/// <param name="fullPath">The path to search through.</param>
		/// <param name="value">The value to remove.</param>
		/// <example>RegistryHelper.RemoveValue("HKEY_CURRENT_USER\\Software\\Company", "data") will remove the first value whose data is "data"</example>
		public static void RemoveValue(RegistryKeyPath fullPath, string value)
		{
			using (RegistryKey subKey = fullPath.RootKey.OpenSubKey(fullPath.SubKey))
			{
				if (subKey == null) return;
				string[] names = subKey.GetValueNames();

				foreach (string name in names)
				{
					string val = (string)subKey.GetValue(name);

					if (String.Compare(val, value, true) == 0)
					{
						// This changes the caller's RegistryKeyPath, which keeps the matched name
						// afterwards.
						fullPath.ValueName = name;
						// The key opened above is read-only, so deletion goes through
						// RemoveByPath, which opens its own writable handle. Only the first
						// matching value is removed.
						RegistryHelper.RemoveByPath(fullPath);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Removes the given value within the path.
		/// </summary>
		/// <param name="fullPath">The path to search through.</param>
		/// <param name="value">The value to remove.</param>
		/// <example>RegistryHelper.RemoveValue("HKEY_CURRENT_USER\\Software\\Company", "data") will remove the first value whose data is "data"</example>
		public static void RemoveValue(string fullPath, string value)
		{
			RegistryHelper.RemoveValue(new RegistryKeyPath(fullPath), value);
		}
	}
}
