namespace BelbeTia.Core
{
    using System;

    /// <summary>
    /// Wraps one operation; the property is fixed at construction, never null-checked.
    /// </summary>
    public class OperationEventArgs : EventArgs
    {
        public OperationEventArgs(Operation o)
        {
            Operation = o;
        }

        public Operation Operation { get; }
    }
}
