using System;

namespace BelbeTia.Core
{
    /// <summary>
    /// This class is used to provide a more general eventargs class to simplify creation of custom ones for each event
    /// </summary>
    public class OperationEventArgs : EventArgs
    {
        /// <summary>
        /// Operation object that provides this event arg
        /// </summary>
        private Operation op;
        /// <summary>
        /// Creates new instance of OperationEventArgs
        /// </summary>
        /// <param name="o">Operation object that is assigned to this event</param>
        public OperationEventArgs(Operation o)
        {
            // The operation is stored as given. A null operation is not rejected, so handlers may
            // see a null Operation.
            this.op = o;
        }

        /// <summary>
        /// Operation assigned to this event
        /// </summary>
        public Operation Operation
        {
            get
            {
                return op;
            }
        }
    }
}
