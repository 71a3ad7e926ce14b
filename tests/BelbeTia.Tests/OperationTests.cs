/*
 * Drives Operation through TestOp, which records every State seen by StateChanged and exposes the
 * protected result calls NotifyComplete, Fault and Refuse. The tests show that the first result
 * after Execute decides the outcome and later ones are dropped. Cancel runs OnCancelling only
 * while the operation is unfinished, yet always ends Cancelled. An OnExecute that throws leaves
 * the operation Failed, and further Execute calls do nothing. Retry reruns a failed operation only
 * while retries remain.
 */
using System;
using System.Collections.Generic;
using BelbeTia.Core;
using Xunit;

namespace BelbeTia.Tests
{
    public class OperationTests
    {
        class TestOp : Operation
        {
            public readonly List<OperationState> States = new List<OperationState>();
            public OperationState? CancellingIn;
            public string RefuseOnCancel;
            public Exception Throw;

            /// <summary>
            /// The handler reads State when the event fires, so States is the order of the states
            /// entered.
            /// </summary>
            public TestOp() : base(new object()) { StateChanged += (s, e) => States.Add(State); }
            public override string Message { get { return "test"; } }
            public int Runs;
            /// <summary>
            /// Takes the retry count from the argument and zeroes the delay, so a retry needs no
            /// waiting.
            /// </summary>
            public TestOp(int retries) : this() { this.retries = retries; retryDelay = 0; }
            /// <summary>
            /// Runs counts how many times the operation actually ran. A set Throw makes the run
            /// fail by raising that exception.
            /// </summary>
            protected override void OnExecute() { Runs++; if (Throw != null) throw Throw; }
            protected override void OnCancelling()
            {
                // Records the state in force during OnCancelling; the tests find Cancelling here.
                CancellingIn = _state;
                // Refusing from inside OnCancelling stores the reason, and the operation still
                // goes on to Cancelled.
                if (RefuseOnCancel != null) Refuse(RefuseOnCancel);
            }
            public void Done() { NotifyComplete(); }
            public void Fail(string why) { Fault(why); }
            public void Deny(string why) { Refuse(why); }
        }

        [Fact]
        public void ExecuteThenCompleteSucceedsAndLaterResultsAreIgnored()
        {
            var op = new TestOp();
            op.Execute();
            op.Done();
            op.Fail("late");
            op.Deny("late");
            Assert.True(op.Succeeded);
            Assert.Equal(OperationState.Complete, op.State);
            Assert.Null(op.Reason);
            Assert.Equal(new[] { OperationState.Executing, OperationState.Succeeded }, op.States.ToArray());

            op.Cancel(); // after success: no OnCancelling, but Cancelled all the same
            Assert.Null(op.CancellingIn);
            Assert.True(op.Cancelled);
        }

        [Fact]
        public void RefusalAndFaultKeepTheirReason()
        {
            var refused = new TestOp();
            refused.Execute();
            refused.Deny("no");
            refused.Done();
            Assert.Equal(OperationState.Refused, refused.State);
            Assert.Equal("no", refused.Reason);
            // A refusal counts as Completed.
            Assert.True(refused.Completed);

            var failed = new TestOp();
            failed.Execute();
            failed.Fail("broken");
            // The late refusal neither changes the state nor replaces the fault's reason.
            failed.Deny("late");
            Assert.Equal(OperationState.Faulted, failed.State);
            Assert.Equal("broken", failed.Reason);
        }

        [Fact]
        public void CancelPassesThroughCancellingAndEndsCancelled()
        {
            var op = new TestOp { RefuseOnCancel = "aborted" };
            op.Execute();
            op.Cancel();
            op.Done(); // a result arriving after the cancel changes nothing
            Assert.Equal(OperationState.Cancelling, op.CancellingIn);
            // Refused appears between Cancelling and Cancelled because OnCancelling refused, and
            // its reason "aborted" is kept.
            Assert.Equal(new[] { OperationState.Executing, OperationState.Cancelling, OperationState.Refused, OperationState.Cancelled }, op.States.ToArray());
            Assert.Equal("aborted", op.Reason);
            Assert.True(op.Cancelled);
        }

        [Fact]
        public void ExecuteThatThrowsFailsAndDoesNotRunAgain()
        {
            var op = new TestOp { Throw = new InvalidOperationException() };
            // The exception from OnExecute reaches the caller of Execute.
            Assert.Throws<InvalidOperationException>(() => op.Execute());
            Assert.Equal(OperationState.Failed, op.State);
            // A second Execute on the failed operation records no new states.
            op.Execute();
            Assert.Equal(new[] { OperationState.Executing, OperationState.Failed }, op.States.ToArray());
        }

        [Fact]
        public void RetryRunsAFailedOperationAgainWhileRetriesRemain()
        {
            var op = new TestOp(1);
            op.Execute();
            op.Fail("busy");
            // Uses the single retry: OnExecute runs again and Runs reaches 2.
            op.Retry();
            op.Done();
            // After success, Retry does not run again, so Runs stays at 2.
            op.Retry();
            Assert.Equal(2, op.Runs);
            Assert.True(op.Succeeded);
            Assert.False(op.TryAgain);
        }
    }
}
