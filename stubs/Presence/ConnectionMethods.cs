// Stand-in for the presence SDK's connection calls (connect, disconnect, process, result text),
// over the in-memory PresenceServer.
using System;

namespace BelbeTia.GOA
{
	/// <summary>
	/// Connection calls of the presence SDK.
	/// </summary>
	public static class ConnectionMethods
	{
		/// <summary>
		/// Logs in as the profile with this nick and address, creating it (and so registering the
		/// address) on its first login. A malformed address gives GP_PARAMETER_ERROR and no link.
		/// </summary>
		public static GPResult Connect(string nick, string email, out GPConn conn)
		{
			conn = null;
			if (string.IsNullOrEmpty(nick) || email == null || !PresenceServer.WellFormedEmail(email))
			{
				return GPResult.GP_PARAMETER_ERROR;
			}

			lock (PresenceServer.Lock)
			{
				PresenceServer.Profile profile = PresenceServer.Profiles.Find(p =>
					p.Nick == nick && string.Equals(p.EMail, email, StringComparison.OrdinalIgnoreCase));
				if (profile == null)
				{
					profile = new PresenceServer.Profile { Id = PresenceServer.Profiles.Count + 1, Nick = nick, EMail = email };
					PresenceServer.Profiles.Add(profile);
				}
				conn = new GPConn(profile);
			}
			return GPResult.GP_NO_ERROR;
		}

		/// <summary>
		/// Closes the link; answers not yet delivered are dropped.
		/// </summary>
		public static void Disconnect(GPConn conn)
		{
			PresenceServer.DropLink(conn);
		}

		/// <summary>
		/// Delivers the answers that arrived for this link, on the calling thread. Returns
		/// GP_NETWORK_ERROR once the link is closed.
		/// </summary>
		public static GPResult Process(GPConn conn)
		{
			while (true)
			{
				Action answer;
				lock (conn.answers)
				{
					if (!conn.Linked)
					{
						return GPResult.GP_NETWORK_ERROR;
					}
					if (conn.answers.Count == 0)
					{
						return GPResult.GP_NO_ERROR;
					}
					answer = conn.answers.Dequeue();
				}
				answer();
			}
		}

		/// <summary>
		/// Readable text for a result.
		/// </summary>
		public static string GetResultString(GPResult result)
		{
			switch (result)
			{
				case GPResult.GP_NO_ERROR: return "No error.";
				case GPResult.GP_MEMORY_ERROR: return "Out of memory.";
				case GPResult.GP_PARAMETER_ERROR: return "Invalid parameter.";
				case GPResult.GP_NETWORK_ERROR: return "Network error.";
				case GPResult.GP_SERVER_ERROR: return "The server reported an error.";
				default: return "Unknown result " + (int)result + ".";
			}
		}
	}
}
