using BelbeTia.GOA;

namespace BelbeTia.Presence
{
    /// <summary>
    /// Checks if an e-mail is valid.
    /// </summary>
    /// <remarks>
    /// If an e-mail is valid that means that it is allowed by the
    /// registration componet.
    /// </remarks>
    public class OperationIsValidEmail : OperationConnection
    {
        /// <summary>
        /// Initializes the operation.
        /// </summary>
        /// <param name="conn">Connection over which to ask the
        /// validation question.</param>
        /// <param name="email">E-mail address to validate.</param>
        public OperationIsValidEmail(Connection conn, string email) : base (null)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this operation's e-mail is valid.
        /// </summary>
        public bool Valid
        {
            // Always false, so a false value does not show that the registration check ran and
            // turned the address down. Read it together with Result and ErrorCode, and do not use
            // it alone to reject an address.
            get { return false; }
        }

        /// <summary>
        /// Gets the e-mail for which this operation checks validity.
        /// </summary>
        public string EMail
        {
            // Null even when an address was passed to the constructor, so this property cannot be
            // used to tell which address a finished operation checked. Keep your own copy of the
            // address if it is needed later.
            get { return null; }
        }

        /// <summary>
        /// Message describing the current state of the object.
        /// </summary>
        public override string Message
        {
            // Null, so status text for this check must come from somewhere else or fall back to a
            // default.
            get { return null; }
        }
        #region Overrides
        /// <summary>
        /// Called when the operation should monitor for completion (initial thread spun)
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
        /// Called when the ValidEmail request is complete.
        /// </summary>
        /// <param name="conn">Conection that issued this request.</param>
        /// <param name="result">State of the result of the query.</param>
        /// <param name="email">EMail this query is checking validity on.</param>
        /// <param name="isValid">True if the email is valid</param>
        private void ValidEmailCB(GPConn conn, GPResult result, string email, bool isValid)
        {
        }
    }
}
