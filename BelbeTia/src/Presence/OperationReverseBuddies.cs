using BelbeTia.Core;
using BelbeTia.GOA;

namespace BelbeTia.Presence
{
	/// <summary>
	/// Asynchronous operation that acquires the logged in Profile's ReverseBuddy set.
	/// </summary>
	/// <remarks>
	/// This operation simply implements ReverseBuddies. It does nothing to refresh the 
	/// buddy status information.
	/// </remarks>
	public class OperationReverseBuddies : OperationConnection
	{

		/////////////////////////
		// Public Methods
		/////////////////////////

		public OperationReverseBuddies(Connection conn) : base (conn)
		{
			_message = "Acquiring reverse buddy list...";

		}


		//////////////////////////
		// Public Properties
		//////////////////////////

		/// <summary>
		/// Returns debugging and state related messages.
		/// </summary>
		public override string Message
		{
			get { return _message; }
		}

		/// <summary>
		/// Returns the matches found during the seach.
		/// </summary>
		public ProfileSearchMatch[] Matches
		{
			get { return _matches; }
		}

		//////////////////////////
		// Protected Methods
		//////////////////////////

		protected override void OnExecute()
		{
			// Matches are filled only by ReverseBuddiesCB; until it succeeds, Matches stays null.
			CoreMethods.ReverseBuddies(Connection.ProfilePtr, new GPReverseBuddiesCallback(ReverseBuddiesCB), null);
		}

		/// <summary>
		/// Refuses only while still Cancelling, so an already completed search keeps its matches.
		/// </summary>
		protected override void OnCancelling()
		{
			if (_state == OperationState.Cancelling)
			{
				Refuse("Reverse buddy profile search aborted.");
			}
		}
	

		/////////////////////////////
		// Private Methods
		/////////////////////////////

		private void ReverseBuddiesCB(GPConn conn, GPResult result, ProfileSearchMatch[] matches)
		{
			if (result ==  GPResult.GP_NO_ERROR)
			{
				// The callback's array is stored by reference as the result exposed through
				// Matches.
				_matches = matches;
				_message = "Reverse buddy search SUCCEEDED";
				NotifyComplete();
			}
			else
			{
				// The result value is appended to the message through its enum name rather than a
				// GP result string.
				Fault("Reverse buddy search FAILED due to GP error: "+result);
			}
			
		}


		////////////////////
		// Instance State 
		////////////////////

		private ProfileSearchMatch[] _matches;
		private string _message;
		

	}
}
