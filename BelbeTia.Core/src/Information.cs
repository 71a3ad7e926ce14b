using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using BelbeTia.Core.Configuration;
using BelbeTia.Core.Diagnostics;
using BelbeTia.Core.Properties;
using Microsoft.Win32;

namespace BelbeTia.Core
{
	/// <summary>
	/// Holds fixed addresses and file names plus derived local paths; the private constructor means
	/// it is only used through static members.
	/// </summary>
	public sealed class Information
	{
		private static string assetRoot;

		public const string ComradeURL = "http://community.example";
		public const string ManageBigBuddySubscriptionsURL = "http://community.example/Ambassadors";
		/// <summary>
		/// Entries containing {0}, {1} or {2} are format strings, and callers must supply the
		/// values in the order the placeholders appear.
		/// </summary>
		public const string ChallengePage = "http://matches.example/players/profileId/default.aspx?profid={0}";
		public const string D2DSupportURL = "http://store-support.example";
		public const string FileplanetSupportURL = "http://files-support.example/ics/support/default.asp?deptID=3232";
		public const string ProfilePage = "http://matches.example/players/profileId/default.aspx?profid={0}";
		public const string GameFileSearchURL = "http://files.example/search.aspx?q={0}";
		public const string GameDownloadURL = "http://files.example/download.aspx?f={0}";
		public const string GameInfoURL = "http://files.example/fileredirect.aspx?f={0}";
		public const string FilePlanetSubscribeURL = "http://links.example/linktrack/redirect.aspx?i=13427&t=http%3a%2f%2ffiles.example%2fsubscribe%2fsubscribe_comrade.shtml";

		public const string CompeteURL = "http://matches.example/games/pc/";
		public const string BelbeTiaComURL = "http://portal.example";
		public const string ProductSearchURL = "http://search.portal.example/products?query={0}";
		public const string IGNComURL = "http://media.example";
		public const string IGNComCheatSearchURL = "http://search.media.example/articles?genNav=true&typeName=33&query={0}&objtName=article";
		public const string IGNComGuideSearchURL = "http://search.media.example/articles?genNav=true&typeName=29&query={0}&objtName=article";
		public const string IGNComReviewSearchURL = "http://search.media.example/articles?genNav=true&typeName=7&query={0}&objtName=article";
		public const string ForgotPasswordURL = "https://login.community.example/lostpassword.aspx";
		public const string NaminatorURL = "http://portal.example/naminator";
		public const string PrivacyPolicyURL = "http://corp.media.example/user-agreement.html";
		public const string UniqueNicknamesURL = "http://arcade.example/support/nicknames.shtml";
		public const string ManualDownloadURL = "http://community.example/Download";
		public const string ServiceDataURL = "http://servicedata.portal.example/1.0.0.0/ServiceDataServer.rem";
		public const string ServiceDataFilesURL = "http://www.arcade.example:28900/software/services";
		public const string PortraitsURL = "http://www.arcade.example:28900/software/imglib/portraits";
		public const string ChangePortraitURL = "https://login.community.example/update.aspx";
		public const string InviteComradeURL = "http://community.example/community/invite.aspx";
		public const string ComradeHelpURL = "http://community.example/Help";
		public const string ComradeManagingComradesURL = "http://community.example/Help/#addfriends";
		public const string ComradeTermsURL = "http://corp.media.example/user-agreement.html";
		public const string ComradeFeedbackURL = "http://community.example/beta/info.aspx";
		public const string ComradeBetaFeedbackURL = "http://forums.portal.example/comrade_beta/b67485/p1";
		public const string SettingFileName = "settings.xml";
		public const string SakeUploadURL = "http://storage.portal.example/SakeFileServer/upload.aspx?gameid={0}&pid={1}";
		public const string SakeDownloadURL = "http://storage.portal.example/SakeFileServer/download.aspx?fileid={0}&gameid={1}&pid={2}";

		private Information()
		{
		}

		/// <summary>
		/// The data root is common application data plus "\BelbeTia". The remote setting handler is
		/// attached once, for the life of the process.
		/// </summary>
		static Information()
		{
			dataRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			dataRoot += @"\BelbeTia";

			RemoteSettings.Default.RemoteSettingChanged += new RemoteSettingChangedEventHandler(Default_RemoteSettingChanged);
		}

		private static void Default_RemoteSettingChanged(object sender, RemoteSettingChangedEventArgs e)
		{
			// A key such as "Information.Foo" assigns e.Value to Dynamic.Foo; a removed key (null
			// value) brings Dynamic.Foo back to its default. Keys with no matching property are
			// ignored.
			if (e.Key.StartsWith("Information."))
			{
				string name = e.Key.Replace("Information.", "");
				PropertyInfo property = Dynamic.GetType().GetProperty(name);
				if (property != null)
				{
					if (e.Value == null)
					{
						Dynamic.ClearValue((System.Windows.DependencyProperty)Dynamic.GetType().GetField(name + "Property").GetValue(null));
					}
					else
					{
						property.SetValue(Dynamic, e.Value, null);
					}
				}
			}
		}

		private static readonly DynamicInformation dynamic = new DynamicInformation();
		public static DynamicInformation Dynamic
		{
			get { return dynamic; }
		}

		private static string dataRoot;

		/// <summary>
		/// The trace, crash and profile paths are rebuilt from this on every read, so setting it
		/// redirects all of them from then on.
		/// </summary>
		public static string DataRoot
		{
			get { return dataRoot; }
			set { dataRoot = value; }
		}

		/// <summary>
		/// This location should be read only.  If we really need to load resources that are directly beneath the running executable,
		/// such as the audio clips, we can adjust these calls regularly.
		/// </summary>
		public static string AssetsRoot
		{
			get
			{
				// When no root has been stored, it is derived from the folder of the assembly
				// defining Information and kept for later reads.
				if (Util.IsEmpty(assetRoot))
				{
					// Documentation for GetDirectoryName says:
					// "Returns: The directory information for path, or null if path is denotes a root directory
					//  or is null. Returns Empty if path does not contain directory information."
					// ...So we'll rely upon this for this function, though it doesn't read 'directory.'
					assetRoot = Path.GetDirectoryName(typeof(Information).Assembly.Location);
				}

				return assetRoot;
			}
			set
			{
				assetRoot = value;
			}
		}

		public static string TraceLogFile
		{
			get { return dataRoot + @"\trace.log"; }
		}

		public static string CrashDumpFile
		{
			get { return dataRoot + @"\crash.dmp"; }
		}

		public static string ActiveProfilesFile
		{
			get { return dataRoot + @"\Profiles\ActiveProfiles.xml"; }
		}

		/// <summary>
		/// Determines if the specified Option was used on the command line.
		/// </summary>
		public static bool CommandLineIsSet(string option)
		{
			// Element 0 is the program path, and it is tested too. The match is by prefix, so
			// option "-log" is also true for "-logfile".
			string[] args = Environment.GetCommandLineArgs();

			foreach (string arg in args)
				if (arg.StartsWith(option))
					return true;

			return false;
		}

		/// <summary>
		/// If the specified command line Option exists, the value after it is returned.
		/// </summary>
		public static string CommandLineOptionParameter(string option)
		{
			string[] args = Environment.GetCommandLineArgs();

			// The value follows ':' or '=' directly after the option, so "/profile:abc" gives
			// "abc" and the first matching argument wins. "/profile:" with nothing after it gives
			// an empty string, the same result as when the option is absent.
			foreach (string arg in args)
				if (arg.StartsWith(option))
					if (arg.Length > (option.Length + 1))
						if (arg[option.Length] == ':' || arg[option.Length] == '=')
							return arg.Substring(option.Length + 1);

			return string.Empty;
		}
	}
}
