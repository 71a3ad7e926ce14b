namespace BelbeTia.Core
{
	/// <summary>
	/// The states of an <see cref="Operation"/>. Every state ordered after Executing counts as
	/// completed, so the order of the members matters.
	/// </summary>
	public enum OperationState
	{
		/// <summary>Created, Execute not yet called.</summary>
		Pending,

		/// <summary>Execute was called and no result has arrived yet.</summary>
		Executing,

		/// <summary>Cancel was called; OnCancelling runs in this state.</summary>
		Cancelling,

		/// <summary>The operation finished with its result.</summary>
		Succeeded,

		/// <summary>The operation failed.</summary>
		Failed,

		/// <summary>The operation was cancelled.</summary>
		Cancelled,

		/// <summary>The operation was turned down (a refusal, a dropped connection, an abort).</summary>
		Refused,

		/// <summary>Another name for Succeeded.</summary>
		Complete = Succeeded,

		/// <summary>Another name for Failed.</summary>
		Faulted = Failed
	}
}
