// Stand-in for the presence server behind the SDK. It is not the real server: one in-memory
// server shared by every connection in this process. It keeps the profiles that logged in (their
// addresses count as registered), the uniquenicks they registered and the buddy requests they
// sent; every answer is worked out from these.
using System;
using System.Collections.Generic;

namespace BelbeTia.GOA
{
	/// <summary>
	/// The in-memory presence server.
	/// </summary>
	public static class PresenceServer
	{
		internal class Profile
		{
			public int Id;
			public string Nick;
			public string EMail;
			public string UniqueNick;
			public readonly List<Profile> RequestsFrom = new List<Profile>();

			public ProfileSearchMatch ToMatch()
			{
				return new ProfileSearchMatch(Id, Nick, UniqueNick, EMail);
			}
		}

		internal static readonly object Lock = new object();
		internal static readonly List<Profile> Profiles = new List<Profile>();

		/// <summary>
		/// The network link of a connection fails: the server forgets its pending answers and the
		/// next ConnectionMethods.Process on it reports GP_NETWORK_ERROR.
		/// </summary>
		public static void DropLink(GPConn conn)
		{
			lock (conn.answers)
			{
				conn.Linked = false;
				conn.answers.Clear();
			}
		}

		internal static Profile FindByEmail(string email)
		{
			return Profiles.Find(p => string.Equals(p.EMail, email, StringComparison.OrdinalIgnoreCase));
		}

		internal static Profile FindByUniqueNick(string nick)
		{
			return Profiles.Find(p => string.Equals(p.UniqueNick, nick, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>An address with one @, a name before it and a dotted domain after it, no spaces.</summary>
		internal static bool WellFormedEmail(string email)
		{
			int at = email.IndexOf('@');
			return at > 0 && at == email.LastIndexOf('@') && email.IndexOf(' ') < 0
				&& email.IndexOf('.', at) > at + 1 && !email.EndsWith(".");
		}

		/// <summary>Queues an answer on the connection; it runs in the next Process.</summary>
		internal static GPResult Answer(GPConn conn, Action answer)
		{
			lock (conn.answers)
			{
				if (!conn.Linked)
				{
					return GPResult.GP_NETWORK_ERROR;
				}
				conn.answers.Enqueue(answer);
			}
			return GPResult.GP_NO_ERROR;
		}
	}
}
