using System;
using BelbeTia.Core;
using BelbeTia.GOA;
using BelbeTia.Presence;

namespace BelbeTia.Presence
{
	/// <summary>
	/// Base class for all GOA operations associated with a Connection.
	/// </summary>
	public abstract class OperationConnection : Operation
    {

		/// <summary>
		/// Initializes a connection operation by the connection that originated it.
		/// </summary>
		public OperationConnection(Connection conn) : base(conn)
		{
			_conn = conn;
			// Every connection operation listens for network errors from construction, so a
			// dropped connection refuses it even before it executes.
			conn.Error += new System.EventHandler(connection_Error);
		}

		////////////////////////
		// Public Properties
		////////////////////////

		/// <summary>
		/// Returns the GOA result that became the cause of this Operation's Faulted or Refused state.
		/// </summary>
		public GPResult Result
		{
			get { return _result; }
		}
		/// <summary>
		/// Returns the error code that became the cause of this Operation's Faulted or Refused state.
		/// </summary>
		public GPErrorCode ErrorCode
		{
			get { return _error_code; }
		}
		/// <summary>
		/// Returns the error string that became the cause of this Operation's Faulted or Refused state.
		/// </summary>
		public string ErrorString
		{
			get { return _error_str; }
		}

		//////////////////////
		// Protected Methods
		//////////////////////

		protected override void OnStateChanged() 
		{
			if (_state == OperationState.Complete || _state == OperationState.Faulted || _state == OperationState.Refused) 
			{
				// Detaching once the operation reaches a final state stops the connection from
				// holding this operation alive and refusing it again later.
				_conn.Error -= new System.EventHandler(connection_Error);
			}
			base.OnStateChanged();
		}

		/// <summary>
		/// The connection that originated this operation.
		/// </summary>
		protected Connection Connection
		{
			get { return _conn; }
		}

		/////////////////////
		// Private Methods
		/////////////////////

		private void connection_Error(object sender, EventArgs e)
		{
			System.Diagnostics.Debug.Assert(_conn.Connected == false);
			// A network error ends the operation as Refused rather than Faulted, with a fixed
			// message shared by every connection operation.
			Refuse("BelbeTia Operation aborted due to network error.");
		}

		////////////////////
		// Instance State 
		////////////////////

		private Connection _conn;
		/// <summary>
		/// No code in this class assigns the result, error code or error string, so these hold
		/// their default values here.
		/// </summary>
		private GPResult _result;
		private GPErrorCode _error_code;
		private string _error_str;

	}
}
