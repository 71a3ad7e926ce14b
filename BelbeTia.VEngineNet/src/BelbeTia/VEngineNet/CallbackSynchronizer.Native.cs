/*
 * Builds the native callback dispatcher for one engine. Each of the nine engine callbacks is
 * wrapped in a Cdecl delegate bound to an instance method, stored in a field, and its function
 * pointer is handed to NativeMethods.CreateCallbacksDispatch. The fields must live as long as the
 * dispatcher, because a pointer from Marshal.GetFunctionPointerForDelegate does not by itself keep
 * its delegate reachable.
 */
using System;
using System.Runtime.InteropServices;

namespace BelbeTia.VEngineNet
{
    public partial class CallbackSynchronizer
    {
        /// <summary>
        /// Creates the native dispatcher whose function pointers lead back to this object's
        /// callbacks. The delegates are kept in fields so that the GC does not collect them while
        /// the engine can still call them.
        /// </summary>
        public unsafe CallbackSynchronizer(VEngine* engine)
        {
            this.engine = engine;
            this.itemCountUpdatedCallback = new NativeMethods.IntCallback(this.ItemCountUpdated);
            this.visibleItemsUpdatedCallback = new NativeMethods.IntIntCallback(this.VisibleItemUpdated);
            this.visibleItemUpdatedCallback = new NativeMethods.IntCallback(this.VisibleItemUpdated);
            this.visibleRangeUpdatedCallback = new NativeMethods.IntIntCallback(this.VisibleRangeUpdated);
            this.selectedItemUpdatedCallback = new NativeMethods.IntCallback(this.SelectedItemUpdated);
            this.batchUpdateProgressCallback = new NativeMethods.BatchUpdateProgressCallback(this.BatchUpdateProgress);
            this.fullDataUpdatedCallback = new NativeMethods.IntCallback(this.FullDataUpdated);
            this.clientFilterCallback = new NativeMethods.ClientFilterCallback(this.ClientFilter);
            this.clientSortCallback = new NativeMethods.ClientSortCallback(this.ClientSort);
            // The nine pointers are passed by position, so their order must match the parameter
            // order of CreateCallbacksDispatch. Swapping two pointers of the same delegate type
            // would compile but route the engine's calls to the wrong handler.
            this.dispatcher = NativeMethods.CreateCallbacksDispatch(
                Marshal.GetFunctionPointerForDelegate(this.itemCountUpdatedCallback),
                Marshal.GetFunctionPointerForDelegate(this.visibleItemsUpdatedCallback),
                Marshal.GetFunctionPointerForDelegate(this.visibleItemUpdatedCallback),
                Marshal.GetFunctionPointerForDelegate(this.visibleRangeUpdatedCallback),
                Marshal.GetFunctionPointerForDelegate(this.selectedItemUpdatedCallback),
                Marshal.GetFunctionPointerForDelegate(this.batchUpdateProgressCallback),
                Marshal.GetFunctionPointerForDelegate(this.fullDataUpdatedCallback),
                Marshal.GetFunctionPointerForDelegate(this.clientFilterCallback),
                Marshal.GetFunctionPointerForDelegate(this.clientSortCallback));
        }

        /// <summary>
        /// Runs only when the object is collected, on the finalizer thread, and hands cleanup to
        /// Destroy.
        /// </summary>
        ~CallbackSynchronizer()
        {
            this.Destroy();
        }

        private NativeMethods.IntCallback itemCountUpdatedCallback;

        private NativeMethods.IntIntCallback visibleItemsUpdatedCallback;

        private NativeMethods.IntCallback visibleItemUpdatedCallback;

        private NativeMethods.IntIntCallback visibleRangeUpdatedCallback;

        private NativeMethods.IntCallback selectedItemUpdatedCallback;

        private NativeMethods.BatchUpdateProgressCallback batchUpdateProgressCallback;

        private NativeMethods.IntCallback fullDataUpdatedCallback;

        private NativeMethods.ClientFilterCallback clientFilterCallback;

        private NativeMethods.ClientSortCallback clientSortCallback;
    }
}
