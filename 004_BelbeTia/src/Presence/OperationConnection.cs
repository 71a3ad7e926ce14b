using System;
using BelbeTia.Core;
using BelbeTia.GOA;

namespace BelbeTia.Presence
{
    /// <summary>
    /// Abstract base class for presence operations that require a Connection.
    /// </summary>
    /// <remarks>
    /// Provides error handling, shutdown handling, and results for the underlying
    /// connection.
    /// </remarks>
    public abstract class OperationConnection : Core.Operation
    {
        #region Construction
        /// <summary>
        /// Initializes the operation.
        /// </summary>
        /// <param name="conn">Presence connection to use.</param>
        public OperationConnection(Connection conn) : base(null)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Error result code.
        /// </summary>
        public GPResult Result
        {
            // Always yields default(GPResult), whatever the connection reports, so a caller cannot
            // tell success from failure by this value alone.
            get { return default(GPResult); }
        }

        /// <summary>
        /// Error code.
        /// </summary>
        public GPErrorCode ErrorCode
        {
            // Always GP_GENERAL, even when no error occurred, so callers should not take this code
            // as proof that something failed.
            get { return GPErrorCode.GP_GENERAL; }
        }

        /// <summary>
        /// Message for the error.
        /// </summary>
        public string ErrorString
        {
            // Always null rather than an empty string, so anything that shows or joins this text
            // must check for null first.
            get { return null; }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Called when the connection's state changes.
        /// </summary>
        protected override void OnStateChanged()
        {
        }
 
        /// <summary>
        /// Called when an error occurs on the connection.
        /// </summary>
        /// <param name="sender">Sender of the message.</param>
        /// <param name="e">Arguments accompanying the message.</param>
        void connection_Error(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
