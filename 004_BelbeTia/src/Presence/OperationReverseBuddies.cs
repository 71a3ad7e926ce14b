using System.Collections.Generic;
using BelbeTia.GOA;

namespace BelbeTia.Presence
{
    /// <summary>
    /// Retrieves a list of buddy requests from other users.
    /// </summary>
    public class OperationReverseBuddies : OperationConnection
    {
        /// <summary>
        /// Initializes the operation.
        /// </summary>
        /// <param name="conn">Presence Connection in which to execute.</param>
        public OperationReverseBuddies(Connection conn) : base (null)
        {
        }

        /// <summary>
        /// Message describing the current state of the object.
        /// </summary>
        public override string Message
        {
            // Null, not empty text, so a status display that reads Message must handle a missing
            // description.
            get { return null; }
        }

        /// <summary>
        /// Buddy requests.
        /// </summary>
        public ProfileSearchMatch[] Matches
        {
            // Returns null rather than an empty array, so callers must check for null before
            // reading Length or looping. A result with no pending buddy requests and a result that
            // never arrived look the same here.
            get { return null; }
        }

        /// <summary>
        /// Called when the request should start execution.
        /// </summary>
        protected override void OnExecute()
        {
        }

        /// <summary>
        /// Called when the request should cancel execution.
        /// </summary>
        protected override void OnCancelling()
        {
        }
        
        /// <summary>
        /// Called when the operation is complete
        /// </summary>
        /// <param name="conn">Connection that this request is on</param>
        /// <param name="result">Result State returned by the request</param>
        /// <param name="matches">List of profile search matches returned from the request</param>
        private void ReverseBuddiesCB(GPConn conn, GPResult result, ProfileSearchMatch[] matches)
        {
        }
    }
}
