using System;

namespace BelbeTia.Core
{
    /// <summary>
    /// EventArgs subclass for operation events, usable with EventHandler&lt;OperationEventArgs&gt;.
    /// </summary>
    public class OperationEventArgs : EventArgs
    {
        public OperationEventArgs(Operation o)
            : base()
        {
        }

        public Operation Operation
        {
            get
            {
                return null;
            }
        }
    }
}
