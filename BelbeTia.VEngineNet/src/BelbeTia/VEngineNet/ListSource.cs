using System;

namespace BelbeTia.VEngineNet
{
    /// <summary>
    /// A source of servers for the engine, owning one native list source.
    /// </summary>
    public class ListSource
    {
        /// <summary>
        /// The native source handed to the engine by VEngineInterop.AddListSource.
        /// </summary>
        public unsafe VEListSource* Handle
        {
            get
            {
                return this.handle;
            }
            protected set
            {
                this.handle = value;
            }
        }

        /// <summary>
        /// Lets go of the native source. This is a plain method, not a destructor, so the GC never
        /// calls it: subclasses call it from their Release. Safe to call more than once.
        /// </summary>
#pragma warning disable 0465 // meant: GM3ListSource.Release calls base.Finalize()
        protected unsafe void Finalize()
#pragma warning restore 0465
        {
            if (this.handle != null)
            {
                NativeMethods.DeleteListSource(this.handle);
                this.handle = null;
            }
        }

        private unsafe VEListSource* handle;
    }
}
