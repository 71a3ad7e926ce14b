/*
 * Connects the native engine to managed handlers. The engine calls into one native dispatch block,
 * and each interface method here forwards the call to the sync or async handler set by
 * SetCallbackObject. Async notifications are moved onto the thread of SynchronizingObject when one
 * is set and the caller is on another thread. The filter and sort calls always run inline on the
 * calling thread. After Destroy or Release frees the dispatch block, SetCallbackObject hands the
 * engine null tables.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BelbeTia.VEngineNet
{
    public partial class CallbackSynchronizer : IDisposable, IVEngineSyncCallbacks, IVEngineAsyncCallbacks
    {
        public virtual void Dispose()
        {
            // Destroy runs before finalization is suppressed; Release does the same two steps in
            // the other order.
            this.Destroy();
            GC.SuppressFinalize(this);
        }

        public unsafe void Destroy()
        {
            // Null marks the block as already freed, so a second Destroy, or a Dispose after
            // Release, does nothing.
            if (this.dispatcher != null)
            {
                NativeMethods.DeleteCallbacksDispatch(this.dispatcher, 1u);
                this.dispatcher = null;
            }
        }

        public ISynchronizeInvoke SynchronizingObject
        {
            get
            {
                return this.synchronizingObject;
            }
            set
            {
                this.synchronizingObject = value;
            }
        }

        public unsafe void SetCallbackObject(IVEngineSyncCallbacks sync, IVEngineAsyncCallbacks async)
        {
            this.syncCallbacks = sync;
            this.asyncCallbacks = async;
            // One native block holds both tables: the async table starts at its base and the sync
            // table 4 bytes in. A table is passed as null when its handler is null, and both are
            // null once the dispatcher has been freed.
            VECallbacksDispatch* asyncTable = this.asyncCallbacks != null ? this.dispatcher : null;
            VECallbacksDispatch* syncDispatcher = this.syncCallbacks != null ? this.dispatcher : null;
            VECallbacksDispatch* syncTable = (syncDispatcher != null) ? ((VECallbacksDispatch*)((byte*)syncDispatcher + 4)) : null;
            // Handlers are stored before the native call, so a notification that arrives during
            // the call already sees the new objects.
            NativeMethods.EngineSetCallbacks(this.engine, (VEngineSyncCallbacks*)syncTable, (VEngineAsyncCallbacks*)asyncTable);
        }

        public virtual void ItemCountUpdated(int newCount)
        {
            // On a foreign thread, BeginInvoke queues the call onto the owner thread, which calls
            // this same method again. There InvokeRequired is false, so the event reaches
            // asyncCallbacks. The caller does not wait. asyncCallbacks is read when the queued
            // call runs, so a handler swapped in meanwhile receives the event.
            if (this.synchronizingObject != null && this.synchronizingObject.InvokeRequired)
            {
                object[] args = new object[]
                {
                    newCount
                };
                this.synchronizingObject.BeginInvoke(new CallbackSynchronizer.ItemCountUpdatedDelegate(this.ItemCountUpdated), args);
                return;
            }
            // With no async handler, the notification is dropped.
            if (this.asyncCallbacks != null)
            {
                this.asyncCallbacks.ItemCountUpdated(newCount);
            }
        }

        public virtual void VisibleItemUpdated(int firstUpdatedDisplayIndex, int lastUpdatedDisplayIndex)
        {
            // Same marshalling as ItemCountUpdated. The delegate type picks the two-index
            // overload, since both overloads share a name.
            if (this.synchronizingObject != null && this.synchronizingObject.InvokeRequired)
            {
                object[] args = new object[]
                {
                    firstUpdatedDisplayIndex,
                    lastUpdatedDisplayIndex
                };
                this.synchronizingObject.BeginInvoke(new CallbackSynchronizer.VisibleItemUpdatedRangeDelegate(this.VisibleItemUpdated), args);
                return;
            }
            if (this.asyncCallbacks != null)
            {
                this.asyncCallbacks.VisibleItemUpdated(firstUpdatedDisplayIndex, lastUpdatedDisplayIndex);
            }
        }

        public virtual void VisibleItemUpdated(int displayIndex)
        {
            // The single-index delegate type binds this one-argument overload when the call is
            // replayed.
            if (this.synchronizingObject != null && this.synchronizingObject.InvokeRequired)
            {
                object[] args = new object[]
                {
                    displayIndex
                };
                this.synchronizingObject.BeginInvoke(new CallbackSynchronizer.VisibleItemUpdatedDelegate(this.VisibleItemUpdated), args);
                return;
            }
            if (this.asyncCallbacks != null)
            {
                this.asyncCallbacks.VisibleItemUpdated(displayIndex);
            }
        }

        public virtual void VisibleRangeUpdated(int firstItemVisible, int delta)
        {
            if (this.synchronizingObject != null && this.synchronizingObject.InvokeRequired)
            {
                object[] args = new object[]
                {
                    firstItemVisible,
                    delta
                };
                this.synchronizingObject.BeginInvoke(new CallbackSynchronizer.VisibleRangeUpdatedDelegate(this.VisibleRangeUpdated), args);
                return;
            }
            if (this.asyncCallbacks != null)
            {
                this.asyncCallbacks.VisibleRangeUpdated(firstItemVisible, delta);
            }
        }

        public virtual void SelectedItemUpdated(int selectedItemIndex)
        {
            if (this.synchronizingObject != null && this.synchronizingObject.InvokeRequired)
            {
                object[] args = new object[]
                {
                    selectedItemIndex
                };
                this.synchronizingObject.BeginInvoke(new CallbackSynchronizer.SelectedItemUpdatedDelegate(this.SelectedItemUpdated), args);
                return;
            }
            if (this.asyncCallbacks != null)
            {
                this.asyncCallbacks.SelectedItemUpdated(selectedItemIndex);
            }
        }

        public virtual void BatchUpdateProgress(BatchUpdateState currentStep, int curStepPercent)
        {
            // The enum value is boxed into the args array and unboxed when the owner thread
            // replays the call.
            if (this.synchronizingObject != null && this.synchronizingObject.InvokeRequired)
            {
                object[] args = new object[]
                {
                    currentStep,
                    curStepPercent
                };
                this.synchronizingObject.BeginInvoke(new CallbackSynchronizer.BatchUpdateProgressDelegate(this.BatchUpdateProgress), args);
                return;
            }
            if (this.asyncCallbacks != null)
            {
                this.asyncCallbacks.BatchUpdateProgress(currentStep, curStepPercent);
            }
        }

        public virtual void FullDataUpdated(int serverIndex)
        {
            if (this.synchronizingObject != null && this.synchronizingObject.InvokeRequired)
            {
                object[] args = new object[]
                {
                    serverIndex
                };
                this.synchronizingObject.BeginInvoke(new CallbackSynchronizer.FullDataUpdatedDelegate(this.FullDataUpdated), args);
                return;
            }
            if (this.asyncCallbacks != null)
            {
                this.asyncCallbacks.FullDataUpdated(serverIndex);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool ClientFilter(VEngine* vEngine, int serverIndex)
        {
            bool result;
            // Runs on the engine's thread without marshalling, since the result goes straight back
            // to the engine. Without a sync handler, every server passes the filter.
            if (this.syncCallbacks != null)
            {
                result = this.syncCallbacks.ClientFilter(vEngine, serverIndex);
            }
            else
            {
                result = true;
            }
            return result;
        }

        public virtual unsafe int ClientSort(VEngine* vEngine, int serverIndex1, int serverIndex2)
        {
            if (this.syncCallbacks != null)
            {
                return this.syncCallbacks.ClientSort(vEngine, serverIndex1, serverIndex2);
            }
            // With no handler, zero is returned, so no client-side order is imposed between the
            // two servers.
            return 0;
        }

        public void Release()
        {
            GC.SuppressFinalize(this);
            this.Destroy();
        }

        /// <summary>
        /// Native engine whose callbacks this object receives; nothing here frees it.
        /// </summary>
        private unsafe VEngine* engine;

        /// <summary>
        /// Native dispatch block; null after Destroy.
        /// </summary>
        private unsafe VECallbacksDispatch* dispatcher;

        private IVEngineSyncCallbacks syncCallbacks;

        private IVEngineAsyncCallbacks asyncCallbacks;

        /// <summary>
        /// When null, async notifications run on whatever thread the engine used.
        /// </summary>
        private ISynchronizeInvoke synchronizingObject;

        /// <summary>
        /// Each of these delegate types matches one async method's signature and is used to replay
        /// that call through BeginInvoke.
        /// </summary>
        public delegate void ItemCountUpdatedDelegate(int newCount);

        public delegate void VisibleItemUpdatedRangeDelegate(int firstUpdatedDisplayIndex, int lastUpdatedDisplayIndex);

        public delegate void VisibleItemUpdatedDelegate(int displayIndex);

        public delegate void VisibleRangeUpdatedDelegate(int firstItemVisible, int delta);

        public delegate void SelectedItemUpdatedDelegate(int selectedItemIndex);

        public delegate void BatchUpdateProgressDelegate(BatchUpdateState currentStep, int curStepPercent);

        public delegate void FullDataUpdatedDelegate(int serverIndex);
    }
}
