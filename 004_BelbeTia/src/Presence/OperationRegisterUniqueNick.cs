using BelbeTia.GOA;

namespace BelbeTia.Presence
{
    /// <summary>
    /// Registers the desired nick for the currently logged-in profile.
    /// </summary>
    public class OperationRegisterUniqueNick : OperationConnection
    {
        /// <summary>
        /// Initializes the operation.
        /// </summary>
        /// <param name="conn">Presence connection to use.</param>
        /// <param name="desiredNick">Desired nick.</param>
        public OperationRegisterUniqueNick(Connection conn, string desiredNick) : base (null)
        {
        }

        /// <summary>
        /// Message describing the current state of the object.
        /// </summary>
        public override string Message
        {
            // Null, so user-facing progress text must allow for a missing message.
            get { return null; }
        }

        /// <summary>
        /// Gets the user's nickname.
        /// </summary>
        public string DesiredNick
        {
            // Null whatever nick was passed to the constructor. Callers that need the requested
            // nick afterwards, for example to show it once registration succeeds, must keep it
            // themselves.
            get { return null; }
        }
        #region Overrides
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
        #endregion
        
        /// <summary>
        /// Called when the RegisterUniqueNick is complete.
        /// </summary>
        /// <param name="conn">Connection this query was issued on</param>
        /// <param name="result">Result of the request</param>
        private void RegisterUniqueNickCB(GPConn conn, GPResult result)
        {
        }
    }
}
