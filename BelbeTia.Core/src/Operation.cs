using System;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Core
{
	/// <summary>
	/// Belbetia Operation.
	/// </summary>
	/// <remarks>
	/// When an operation is first created, it is in neither Completed state, yet it is still
	/// not executing because Execute has not been called.
	/// Once Cancelled has been called, it cannot be reactivated.
	/// Ideologically, its not a good idea to mix running this synchronously and asynchronously
	/// at the same time.
	/// </remarks>
	public abstract class Operation
	{
		private OperationState state = OperationState.Pending;
		private string reason;
		protected int retries;
		protected int retryDelay = 5000; // milliseconds
		protected object owner;
		protected bool canCancel;

		public abstract string Message { get; }

		public Operation(object owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			this.owner = owner;
		}

		private DateTime startTime;
	    private DateTime stopTime;

	    public event EventHandler StateChanged;

	    protected abstract void OnExecute();

	    protected abstract void OnCancelling();

	    public void Execute()
		{
			// Only a Pending operation runs; every other state makes the call a no-op.
			if (state != OperationState.Pending)
			{
				return;
			}

			try
			{
				// The state changes before OnExecute, so handlers see Executing. Any exception
				// marks the operation Failed and is rethrown.
				SetState(OperationState.Executing);
				startTime = DateTime.Now;
				OnExecute();
			}
			catch
			{
				SetState(OperationState.Failed);
				throw;
			}
		}

		public void Retry()
		{
			// Does nothing when no retries remain or the delay has not passed. With retryDelay
			// 5000 and a stop 3 seconds ago, no retry is used.
			if (retries <= 0)
			{
				return;
			}

			if ((DateTime.Now - stopTime).TotalMilliseconds < retryDelay)
			{
				return;
			}

			retries--;
			// A failed operation runs again from Pending.
			if (state == OperationState.Failed)
			{
				SetState(OperationState.Pending);
			}
			Execute();
		}

		public void Cancel()
		{
			// Underlying implementation needs to stop any executing code
			// For example, if we started a WinHttp request asynchronously 
			// its code needs to issue a Close();
			if (!Completed)
			{
				// OnCancelling runs only while not completed, which includes Pending, and in the
				// Cancelling state, so it may still Refuse. The state becomes Cancelled in every
				// case, even after success.
				SetState(OperationState.Cancelling);
				OnCancelling();
			}

			SetState(OperationState.Cancelled);
		}

		public override string ToString()
		{
			return base.ToString();
		}

		public bool TryAgain
		{
			// A negative count also reads as true.
			get { return retries != 0; }
		}

		public bool CanCancel
		{
			get { return canCancel; }
		}

		public bool Completed
		{
			// Every state ordered after Executing counts as completed.
			get { return state > OperationState.Executing; }
		}

		public bool Succeeded
		{
			get { return state == OperationState.Succeeded; }
		}

		public bool Cancelled
		{
			get { return state == OperationState.Cancelled; }
		}

		public bool Pending
		{
			get { return state == OperationState.Pending; }
		}

		public bool Executing
		{
			get { return state == OperationState.Executing; }
		}

		public OperationState State
		{
			get { return state; }
		}

		/// <summary>
		/// The reason given by the last Fault or Refuse; null when there was none.
		/// </summary>
		public string Reason
		{
			get { return reason; }
		}

		/// <summary>
		/// The current state, for derived operations.
		/// </summary>
		protected OperationState _state
		{
			get { return state; }
		}

		/// <summary>
		/// Marks the operation Succeeded, unless it has already finished.
		/// </summary>
		protected void NotifyComplete()
		{
			if (CanFinish)
			{
				SetState(OperationState.Succeeded);
			}
		}

		/// <summary>
		/// Marks the operation Failed with its reason, unless it has already finished.
		/// </summary>
		protected void Fault(string msg)
		{
			Finish(OperationState.Failed, msg);
		}

		/// <summary>
		/// Marks the operation Refused with its reason, unless it has already finished.
		/// </summary>
		protected void Refuse(string msg)
		{
			Finish(OperationState.Refused, msg);
		}

		private void Finish(OperationState s, string msg)
		{
			if (CanFinish)
			{
				reason = msg;
				SetState(s);
			}
		}

		private bool CanFinish
		{
			// Not yet finished: Pending, Executing, or Cancelling while OnCancelling runs.
			get { return state <= OperationState.Executing || state == OperationState.Cancelling; }
		}

		protected virtual void OnStateChanged()
		{
			EventHandler handler = StateChanged;
			
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected void SetState(OperationState s)
		{
			// Setting the current state again raises no StateChanged.
			if (s == state)
			{
				return;
			}

			// Set the stop time if changing from executing to some completed state
			if (state == OperationState.Executing && s > OperationState.Executing)
			{
				stopTime = DateTime.Now;
			}

			state = s;
			OnStateChanged();
		}
	}
}
