using BelbeTia.Core;
using BelbeTia.GOA;

namespace BelbeTia.Presence
{
	/// <summary>
	/// Calls GP RegisterUniqueNick function to acquire a unique nick using a cd-key.
	/// </summary>
	/// <remarks>
	/// You cannot call RegisterUniqueNick once a profile has logged in.
	/// </remarks>
	public class OperationRegisterUniqueNick : OperationConnection
	{
		/////////////////////////
		// Public Methods
		/////////////////////////

		/// <summary>
		/// Initializes an operation to see acquire a uniquenick for a cdkey.
		/// </summary>
		/// <param name="desiredNick">The desired uniquenick.</param>
		public OperationRegisterUniqueNick(Connection conn, string desiredNick) : base (conn)
		{
			_desiredNick = desiredNick;
			_message = "Testing Uniquenick, "+desiredNick+", for availability...";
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
		/// Returns the uniquenick to be registered.
		/// </summary>
		public string DesiredNick
		{
			get { return _desiredNick; }
		}

		

		//////////////////////////
		// Protected Methods
		//////////////////////////

		protected override void OnExecute()
		{
			// Completion, refusal or fault is decided in RegisterUniqueNickCB when the
			// asynchronous call answers.
			CoreMethods.RegisterUniqueNick(Connection.ProfilePtr, _desiredNick, new GPRegisterUniqueNickCallback(RegisterUniqueNickCB), null);
		}

		/// <summary>
		/// The state check stops a late cancel from refusing an operation that has already
		/// finished.
		/// </summary>
		protected override void OnCancelling()
		{
			if (_state == OperationState.Cancelling)
			{
				Refuse("Uniquenick registration aborted.");
			}
		}

		/////////////////////////////
		// Private Methods
		/////////////////////////////

		private void RegisterUniqueNickCB(GPConn conn, GPResult result)
		{
			// Three outcomes: success completes, a parameter error refuses as an unavailable nick,
			// and every other result faults.
			if (result == GPResult.GP_NO_ERROR) 
			{
				_message = "Uniquenick registration SUCCEEDED.";
				NotifyComplete();
			}
			else if (result == GPResult.GP_PARAMETER_ERROR) 
			{
				// _message keeps a retry hint for display, while the refusal text omits it, so the
				// two strings differ on purpose.
				_message = "Uniquenick, "+_desiredNick+", was not available, try again.";
				Refuse("Uniquenick, "+_desiredNick+", was not available.");
			}

			else
			{
				// The specific GP result is not included in this fault message.
				Fault("Unable to register uniquenick due to GP error.");
			}
		}

		////////////////////
		// Instance State 
		////////////////////

		private string _desiredNick;
		private string _message;
		
	}
}
