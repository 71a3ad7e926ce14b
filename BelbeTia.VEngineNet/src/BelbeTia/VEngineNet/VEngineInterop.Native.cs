using System;
using System.Runtime.InteropServices;

namespace BelbeTia.VEngineNet
{
    public partial class VEngineInterop
    {
        /// <summary>
        /// Creates the native engine and its callback synchronizer. The GC handle keeps this
        /// object alive for the engine's callbacks until Dispose, Release or Destroy frees it.
        /// </summary>
        public unsafe VEngineInterop()
        {
            this.engine = NativeMethods.CreateEngine();
            this.synchronizer = new CallbackSynchronizer(this.engine);
            this.handle = GCHandle.Alloc(this);
        }

        ~VEngineInterop()
        {
            this.Destroy();
        }

        /// <summary>
        /// Adds a top-level rule: the engine fills the key on every server from the sources given,
        /// or with defaultValue when a server lacks it, and then calls the callback (if any) with
        /// the server index and the key. The callback runs on the engine's thread. All rules share
        /// one callback field, so a later callback replaces an earlier one.
        /// </summary>
        public unsafe void AddTopLevelRule(string keyname, RuleStorageMethod storageMethod, TldObtainFrom ruleSources, int defaultValue, TLDCallbackDelegate callback)
        {
            if (callback != null)
            {
                this.topLevelDataDelegate = callback;
            }
            sbyte* ptr = MarshalHelper.StringToCharPtr(keyname);
            IntPtr callbackPtr = (callback != null) ? Marshal.GetFunctionPointerForDelegate(VEngineInterop.topLevelDataCallback) : IntPtr.Zero;
            NativeMethods.EngineAddTopLevelRule(this.engine, ptr, (int)storageMethod, (int)ruleSources, defaultValue, callbackPtr, GCHandle.ToIntPtr(this.handle));
            MarshalHelper.FreeCharPtr(ptr);
        }

        /// <summary>
        /// Native entry for top-level data: userData is this object's GC handle.
        /// </summary>
        private static unsafe void OnTopLevelData(int serverIndex, sbyte* key, IntPtr userData)
        {
            VEngineInterop vEngineInterop = (VEngineInterop)GCHandle.FromIntPtr(userData).Target;
            TLDCallbackDelegate callback = vEngineInterop.topLevelDataDelegate;
            if (callback != null)
            {
                callback(serverIndex, Marshal.PtrToStringAnsi((IntPtr)key));
            }
        }

        private static unsafe readonly NativeMethods.TopLevelDataCallback topLevelDataCallback = new NativeMethods.TopLevelDataCallback(VEngineInterop.OnTopLevelData);
    }
}
