/*
 * Tests presence operations against a PresenceServer shared by the whole process. Login connects a
 * new Connection for each nick. Run subscribes to StateChanged, executes an operation and calls
 * Think once so the connection delivers the server's answers. ErrorHandlers uses reflection to
 * count subscribers on the connection's private Error delegate. Each test checks the final state,
 * reason and message. Several also check that no Error handler is left once the operation has
 * finished, been dropped or been cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelbeTia.Core;
using BelbeTia.GOA;
using BelbeTia.Presence;
using Xunit;

namespace BelbeTia.Tests
{
    // The presence stand-in is one in-memory server for the process: every test uses its own names.
    public class PresenceTests
    {
        /// <summary>
        /// The address is built from the nick, so each distinct nick gets a distinct account
        /// address.
        /// </summary>
        static Connection Login(string nick)
        {
            var conn = new Connection();
            Assert.Equal(GPResult.GP_NO_ERROR, conn.Connect(nick, nick + "@presence.test"));
            return conn;
        }

        // Executes the operation and lets the connection deliver the answers; returns the states seen.
        static List<OperationState> Run(Connection conn, Operation op)
        {
            var states = new List<OperationState>();
            // The handler is attached before Execute so the Executing state is captured too.
            op.StateChanged += (s, e) => states.Add(op.State);
            op.Execute();
            // One Think is enough to deliver the server's answer for these operations.
            conn.Think();
            return states;
        }

        static int ErrorHandlers(Connection conn)
        {
            // A field-like event is backed by a private delegate field of the same name, which is
            // null when nothing is subscribed.
            var d = (Delegate)typeof(Connection).GetField("Error", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(conn);
            return d == null ? 0 : d.GetInvocationList().Length;
        }

        [Fact]
        public void EmailCheckTellsFreeFromTaken()
        {
            var conn = Login("mailer");
            var free = new OperationIsValidEmail(conn, "someone.new@presence.test");
            Assert.Equal(new[] { OperationState.Executing, OperationState.Complete }, Run(conn, free).ToArray());
            Assert.True(free.Valid);
            Assert.Equal("E-Mail address someone.new@presence.test is available.", free.Message);

            var taken = new OperationIsValidEmail(conn, "mailer@presence.test");
            Run(conn, taken);
            Assert.Equal(OperationState.Complete, taken.State);
            Assert.False(taken.Valid);
            // A finished check leaves no handler on the connection's Error event.
            Assert.Equal(0, ErrorHandlers(conn));

            // The server rejects this over-long address as an invalid parameter, which faults the
            // check rather than answering taken.
            var tooLong = new OperationIsValidEmail(conn, new string('x', 60) + "@presence.test");
            Run(conn, tooLong);
            Assert.Equal(OperationState.Faulted, tooLong.State);
            Assert.Equal("Checking E-Mail address FAILED: Invalid parameter.", tooLong.Reason);
        }

        [Fact]
        public void UniqueNickIsRegisteredOnceAndRefusedWhenTaken()
        {
            var first = Login("nickfirst");
            var second = Login("nicksecond");
            var mine = new OperationRegisterUniqueNick(first, "Champion");
            Run(first, mine);
            Assert.Equal(OperationState.Complete, mine.State);

            // "champion" is refused because "Champion" is held, so the match ignores case. The
            // Reason and the Message differ only by the closing "try again".
            var taken = new OperationRegisterUniqueNick(second, "champion");
            Run(second, taken);
            Assert.Equal(OperationState.Refused, taken.State);
            Assert.Equal("Uniquenick, champion, was not available.", taken.Reason);
            Assert.Equal("Uniquenick, champion, was not available, try again.", taken.Message);

            // a profile that already owns a uniquenick gets a server error: Faulted, not Refused
            var again = new OperationRegisterUniqueNick(first, "Another");
            Run(first, again);
            Assert.Equal(OperationState.Faulted, again.State);
            Assert.Equal("Unable to register uniquenick due to GP error.", again.Reason);
        }

        [Fact]
        public void ReverseBuddiesAreTheProfilesThatAsked()
        {
            var me = Login("popular");
            foreach (var nick in new[] { "fan1", "fan2" })
                Assert.Equal(GPResult.GP_NO_ERROR, CoreMethods.SendBuddyRequest(Login(nick).ProfilePtr, me.ProfilePtr.Profile, "hi"));

            var op = new OperationReverseBuddies(me);
            Run(me, op);
            Assert.Equal(OperationState.Complete, op.State);
            // Nicks are sorted before comparing, so the test does not depend on the server's
            // order.
            Assert.Equal(new[] { "fan1", "fan2" }, op.Matches.Select(m => m.Nick).OrderBy(n => n));
        }

        [Fact]
        public void DroppedConnectionRefusesTheOperationAndDetachesIt()
        {
            var conn = Login("dropped");
            var op = new OperationReverseBuddies(conn);
            op.Execute();
            // The server drops the link, and the following Think is where the connection finds out
            // and refuses the operation.
            PresenceServer.DropLink(conn.ProfilePtr);
            conn.Think();
            Assert.False(conn.Connected);
            Assert.Equal(OperationState.Refused, op.State);
            Assert.Equal("BelbeTia Operation aborted due to network error.", op.Reason);
            Assert.Equal(0, ErrorHandlers(conn));
        }

        [Fact]
        public void CancelWhileExecutingEndsCancelledAndIgnoresTheLateAnswer()
        {
            var conn = Login("canceller");
            var op = new OperationIsValidEmail(conn, "late@presence.test");
            var states = new List<OperationState>();
            op.StateChanged += (s, e) => states.Add(op.State);
            op.Execute();
            op.Cancel();
            conn.Think(); // the answer arrives after the cancel
            // Ends with the same sequence as a plain Operation cancel: the refusal made while
            // cancelling comes before Cancelled.
            Assert.Equal(new[] { OperationState.Executing, OperationState.Cancelling, OperationState.Refused, OperationState.Cancelled }, states.ToArray());
            Assert.Equal("E-Mail validation aborted.", op.Reason);
            Assert.Equal(0, ErrorHandlers(conn));
        }
    }
}
