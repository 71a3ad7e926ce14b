using System;
using BelbeTia.GOA;

namespace BelbeTia.Presence
{
	/// <summary>
	/// The presence session of this client: one link to the presence backend, logged in as one
	/// profile. Connection operations pass its <see cref="ProfilePtr"/> to every SDK call and
	/// are refused when it raises <see cref="Error"/>.
	/// </summary>
	public class Connection
	{
		/////////////////////////
		// Public Methods
		/////////////////////////

		/// <summary>
		/// Logs in as the profile with this nick and e-mail address.
		/// </summary>
		/// <returns>GP_NO_ERROR once connected; otherwise the SDK's result, and not connected.</returns>
		public GPResult Connect(string nick, string email)
		{
			GPResult result = ConnectionMethods.Connect(nick, email, out _profilePtr);
			_connected = result == GPResult.GP_NO_ERROR;
			return result;
		}

		/// <summary>
		/// Logs out. This is not an error: <see cref="Error"/> is not raised.
		/// </summary>
		public void Disconnect()
		{
			if (_connected)
			{
				_connected = false;
				ConnectionMethods.Disconnect(_profilePtr);
			}
		}

		/// <summary>
		/// Delivers the backend's answers to the operations waiting on them, on the calling
		/// thread; call it regularly. When the link has dropped, the session becomes disconnected
		/// and <see cref="Error"/> is raised.
		/// </summary>
		public void Think()
		{
			if (_connected && ConnectionMethods.Process(_profilePtr) != GPResult.GP_NO_ERROR)
			{
				_connected = false;
				EventHandler handler = Error;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		//////////////////////////
		// Public Properties
		//////////////////////////

		/// <summary>
		/// True from a successful Connect until Disconnect or a dropped link.
		/// </summary>
		public bool Connected
		{
			get { return _connected; }
		}

		/// <summary>
		/// The SDK handle of this session, passed to every SDK call.
		/// </summary>
		public GPConn ProfilePtr
		{
			get { return _profilePtr; }
		}

		/// <summary>
		/// Raised after the link has dropped; Connected is already false.
		/// </summary>
		public event EventHandler Error;

		////////////////////
		// Instance State
		////////////////////

		private GPConn _profilePtr;
		private bool _connected;
	}
}
