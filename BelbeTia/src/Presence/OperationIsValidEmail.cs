using BelbeTia.Core;
using BelbeTia.GOA;

namespace BelbeTia.Presence
{
	/// <summary>
	/// Queries GP to see if an email address is available.
	/// </summary>
	public class OperationIsValidEmail : OperationConnection
	{
		/////////////////////////////
		// Public Methods
		/////////////////////////////

		/// <summary>
		/// Initializes an operation to see if an email address is valid.
		/// </summary>
		/// <param name="email">The email address in question.</param>
		public OperationIsValidEmail(Connection conn, string email) : base(conn)
		{
			_valid = false;
			_email = email;
			_message = "Checking E-Mail address..";
		}

		/// <summary>
		/// If true, the email address was available.
		/// </summary>
		public bool Valid
		{
			get { return _valid; }
		}


		/// <summary>
		/// The email address that IsValidEmail was checking during this operation.
		/// </summary>
		public string EMail
		{
			get { return _email; }
		}

		/// <summary>
		/// A message describing the current state of the Operation.
		/// </summary>
		public override string Message
		{
			get { return _message; }
		}

		//////////////////////////////////
		// Protected Methods
		//////////////////////////////////

		protected override void OnExecute()
		{
			// The lookup is asynchronous; the operation finishes only when ValidEmailCB runs, not
			// when this call returns.
			CoreMethods.IsValidEmail(Connection.ProfilePtr, _email, new GPIsValidEmailCallback(ValidEmailCB), null);
		}

		/// <summary>
		/// Refusing only while the state is still Cancelling keeps a cancel from overwriting a
		/// result that arrived first.
		/// </summary>
		protected override void OnCancelling()
		{
			if (_state == OperationState.Cancelling)
			{
				Refuse("E-Mail validation aborted.");
			}
		}

		///////////////////////////
		// Private Methods
		///////////////////////////

		private void ValidEmailCB(GPConn conn, GPResult result, string email, bool isValid)
		{

			// A successful query with isValid false still completes; only a failed query faults.
			if (result == GPResult.GP_NO_ERROR)
			{
				_valid = isValid;
				// The message uses the address echoed by the callback, not the stored _email, so
				// it reports what was actually checked.
				_message = "E-Mail address " + email + (_valid ? " is" : " is not") + " available.";
				NotifyComplete();
			}
			else
			{
				// Faulted rather than Refused, so callers can tell a GP failure from a cancel or
				// network drop.
				Fault("Checking E-Mail address FAILED: " + ConnectionMethods.GetResultString(result));
			}

		}

		////////////////////
		// Instance State 
		////////////////////

		private bool _valid;
		private string _email;
		private string _message;
	}
}
