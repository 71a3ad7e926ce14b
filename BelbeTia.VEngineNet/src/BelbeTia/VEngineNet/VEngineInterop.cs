/*
 * Managed front end for a native engine that keeps a list of servers. Almost every method converts
 * its arguments to native form, calls one engine function on the stored engine pointer, and frees
 * any native strings or buffers before returning. Callback wiring and thread marshalling are
 * handled by a CallbackSynchronizer; SynchronizingObject and SetCallbackObject just forward to it.
 * Destroy tears down the engine, then the synchronizer, then the GC handle. Servers are addressed
 * by server index, by display index within the sorted view, or by public IP and port.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BelbeTia.VEngineNet
{
    public partial class VEngineInterop : IDisposable
    {
        public virtual void Dispose()
        {
            // Destroy comes first and finalization is suppressed only after it returns; Release
            // reverses the two steps.
            this.Destroy();
            GC.SuppressFinalize(this);
        }

        public unsafe void Destroy()
        {
            // The engine is deleted before the synchronizer because SetCallbackObject gave it
            // pointers into the synchronizer's dispatch block.
            if (this.engine != null)
            {
                NativeMethods.DeleteEngine(this.engine, 1u);
                this.engine = null;
            }
            // Release suppresses the synchronizer's finalizer and frees its dispatch block; the
            // field is nulled either way.
            if (this.synchronizer != null)
            {
                this.synchronizer.Release();
            }
            this.synchronizer = null;
            // GCHandle.Free throws on a handle that is not allocated, so this check lets Destroy
            // run more than once.
            if (this.handle.IsAllocated)
            {
                this.handle.Free();
            }
        }

        public ISynchronizeInvoke SynchronizingObject
        {
            get
            {
                // Needs a live synchronizer: after Destroy the field is null and this throws
                // NullReferenceException.
                return this.synchronizer.SynchronizingObject;
            }
            set
            {
                this.synchronizer.SynchronizingObject = value;
            }
        }

        public void SetCallbackObject(IVEngineSyncCallbacks sync, IVEngineAsyncCallbacks async)
        {
            // Handlers can be replaced at any time. Passing null for either one turns that side
            // off, so every server passes the filter or async events are dropped.
            this.synchronizer.SetCallbackObject(sync, async);
        }

        public unsafe void InitNewList(int expectedServers, int stringHashItems, int stringHashBuckets, int stringHashSize, int fullDataSize)
        {
            NativeMethods.EngineInitNewList(this.engine, expectedServers, stringHashItems, stringHashBuckets, stringHashSize, fullDataSize);
        }

        public void InitNewList(int expectedServers)
        {
            // Fills the remaining sizes with fixed defaults: 200 hash items, 100 buckets, then
            // 10000 and 20000 for the two sizes.
            this.InitNewList(expectedServers, 200, 100, 10000, 20000);
        }

        public unsafe void SetSortParameters([MarshalAs(UnmanagedType.U1)] bool useSortCallback, string[] sortKeys, bool[] sortAsc, int numSortKeys)
        {
            // Array size is the key count times the pointer size. The cap keeps the product
            // within uint; above it the request becomes uint.MaxValue.
            int keyCount = sortKeys.Length;
            uint keyArraySize;
            if (keyCount <= uint.MaxValue / (uint)sizeof(sbyte*))
            {
                keyArraySize = (uint)keyCount * (uint)sizeof(sbyte*);
            }
            else
            {
                keyArraySize = uint.MaxValue;
            }
            // The key array has one native pointer slot per key; with 8-byte pointers, 3 keys ask
            // for 24 bytes.
            sbyte** nativeSortKeys = (sbyte**)NativeMethods.Alloc(keyArraySize);
            // A C# bool is one byte, so Length bytes give one slot per flag.
            bool* nativeSortAsc = (bool*)NativeMethods.Alloc((uint)sortAsc.Length);
            for (int i = 0; i != sortKeys.Length; i++)
            {
                nativeSortKeys[i] = MarshalHelper.StringToCharPtr(sortKeys[i]);
            }
            for (int i = 0; i != sortAsc.Length; i++)
            {
                nativeSortAsc[i] = sortAsc[i];
            }
            // The engine is given numSortKeys as the count, separately from the two array lengths.
            NativeMethods.EngineSetSortParameters(this.engine, useSortCallback, nativeSortKeys, nativeSortAsc, numSortKeys);
            // The key strings and both arrays are freed as soon as the native call returns, so
            // they exist only for the duration of the call.
            for (int i = 0; i != sortKeys.Length; i++)
            {
                MarshalHelper.FreeCharPtr(nativeSortKeys[i]);
            }
            NativeMethods.Free(nativeSortKeys);
            NativeMethods.Free(nativeSortAsc);
        }

        public void AddTopLevelRule(string keyname, RuleStorageMethod storageMethod, TldObtainFrom ruleSources, int defaultValue)
        {
            // Passes null as the final argument of the fuller overload.
            this.AddTopLevelRule(keyname, storageMethod, ruleSources, defaultValue, null);
        }

        public unsafe void AddListSource(ListSource source)
        {
            // Only the native handle is passed on; this object keeps no reference to the managed
            // ListSource.
            NativeMethods.EngineAddListSource(this.engine, source.Handle);
        }

        public unsafe void RemoveListSources([MarshalAs(UnmanagedType.U1)] bool deleteSources)
        {
            NativeMethods.EngineRemoveListSources(this.engine, deleteSources);
        }

        public unsafe void ClearStorage()
        {
            // The managed top-level-data delegate is dropped along with the native stored data.
            this.topLevelDataDelegate = null;
            NativeMethods.EngineClearStorage(this.engine);
        }

        public unsafe void SetViewParams(int firstItemVisible, int lastItemVisible)
        {
            NativeMethods.EngineSetViewParams(this.engine, firstItemVisible, lastItemVisible);
        }

        public unsafe void SetSelectedServer(int selectedItemIndex)
        {
            NativeMethods.EngineSetSelectedServer(this.engine, selectedItemIndex);
        }

        public unsafe int GetDisplayCount()
        {
            return NativeMethods.EngineGetDisplayCount(this.engine);
        }

        public unsafe int GetServerIndexForDisplay(int displayIndex)
        {
            // Maps a display position to a server index; GetDisplayIndexForServer does the
            // reverse.
            return NativeMethods.EngineGetServerIndexForDisplay(this.engine, displayIndex);
        }

        public unsafe int GetDisplayIndexForServer(int serverIndex)
        {
            return NativeMethods.EngineGetDisplayIndexForServer(this.engine, serverIndex);
        }

        public unsafe void SetGlobalUpdateRate(int packetsPerSecond, int maxOutstanding)
        {
            NativeMethods.EngineSetGlobalUpdateRate(this.engine, packetsPerSecond, maxOutstanding);
        }

        public unsafe void SetHardPingFilter(int maxPing)
        {
            NativeMethods.EngineSetHardPingFilter(this.engine, maxPing);
        }

        public unsafe void StartBatchUpdate(BatchUpdateSteps updateSteps, int retries)
        {
            // The steps are bit flags and can be combined; for example, SourceUpdate | Ping passes
            // 3. Progress comes back through BatchUpdateProgress on the async handler.
            NativeMethods.EngineStartBatchUpdate(this.engine, (int)updateSteps, retries);
        }

        public unsafe void CancelBatchUpdate()
        {
            NativeMethods.EngineCancelBatchUpdate(this.engine);
        }

        public unsafe void StartIndividualUpdate(int serverIndex, QueryType queryType, int retries, int redialInterval)
        {
            // The query type is passed as its enum number, so FullQueryAndPing becomes 4.
            NativeMethods.EngineStartIndividualUpdate(this.engine, serverIndex, (int)queryType, retries, redialInterval);
        }

        public unsafe void CancelAllRedials()
        {
            NativeMethods.EngineCancelAllRedials(this.engine);
        }

        public unsafe void CancelRedial(int serverIndex)
        {
            NativeMethods.EngineCancelRedial(this.engine, serverIndex);
        }

        public unsafe void RemoveDeadServers()
        {
            NativeMethods.EngineRemoveDeadServers(this.engine);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool HasFullData(int serverIndex)
        {
            return NativeMethods.EngineHasFullData(this.engine, serverIndex);
        }

        public unsafe ushort GetPing(int serverIndex)
        {
            return NativeMethods.EngineGetPing(this.engine, serverIndex);
        }

        public unsafe byte GetState(int serverIndex)
        {
            return NativeMethods.EngineGetState(this.engine, serverIndex);
        }

        public unsafe int GetGameID(int serverIndex)
        {
            return NativeMethods.EngineGetGameID(this.engine, serverIndex);
        }

        /// <summary>
        /// maxLength sets the native buffer size in bytes.
        /// </summary>
        public unsafe void GetGamename(int serverIndex, out string gamenameOut, int maxLength)
        {
            sbyte* ptr = (sbyte*)NativeMethods.Alloc((uint)maxLength);
            // maxLength goes to the engine with the buffer; new string(sbyte*) then reads up to
            // the first zero byte.
            NativeMethods.EngineGetGamename(this.engine, serverIndex, ptr, maxLength);
            gamenameOut = new string(ptr);
            NativeMethods.Free(ptr);
        }

        public unsafe int GetUpdateAge(int serverIndex)
        {
            return NativeMethods.EngineGetUpdateAge(this.engine, serverIndex);
        }

        public unsafe int GetIntValue(int serverIndex, string key)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(key);
            int result = NativeMethods.EngineGetIntValue(this.engine, serverIndex, ptr);
            MarshalHelper.FreeCharPtr(ptr);
            return result;
        }

        public unsafe int GetSumIntValue(int serverCount, string key)
        {
            // Adds the key's value over server indexes 0 through serverCount - 1, using one native
            // key string for the whole loop. For example, serverCount 3 adds servers 0, 1 and 2,
            // while zero or a negative count returns 0. The int sum wraps on overflow in the
            // default unchecked context.
            int sum = 0;
            sbyte* ptr = MarshalHelper.StringToCharPtr(key);
            for (int serverIndex = 0; serverIndex < serverCount; serverIndex++)
            {
                sum += NativeMethods.EngineGetIntValue(this.engine, serverIndex, ptr);
            }
            MarshalHelper.FreeCharPtr(ptr);
            return sum;
        }

        public unsafe void SetIntValue(int serverIndex, string key, int value)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(key);
            NativeMethods.EngineSetIntValue(this.engine, serverIndex, ptr, value);
            MarshalHelper.FreeCharPtr(ptr);
        }

        public unsafe void SetStringValue(int serverIndex, string key, string value)
        {
            sbyte* nativeKey = MarshalHelper.StringToCharPtr(key);
            sbyte* nativeValue = MarshalHelper.StringToCharPtr(value);
            NativeMethods.EngineSetStringValue(this.engine, serverIndex, nativeKey, nativeValue);
            MarshalHelper.FreeCharPtr(nativeKey);
            MarshalHelper.FreeCharPtr(nativeValue);
        }

        public unsafe int GetExtendedIntValue(int serverIndex, string key, int defaultValue)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(key);
            // defaultValue goes to the engine together with the key, and the engine returns the
            // result.
            int result = NativeMethods.EngineGetExtendedIntValue(this.engine, serverIndex, ptr, defaultValue);
            MarshalHelper.FreeCharPtr(ptr);
            return result;
        }

        /// <summary>
        /// These overloads address an extended value either by the server's public IP and port or
        /// by its current server index.
        /// </summary>
        public unsafe void SetExtendedIntValue(uint publicIP, ushort publicPort, string key, int value)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(key);
            NativeMethods.EngineSetExtendedIntValue(this.engine, publicIP, publicPort, ptr, value);
            MarshalHelper.FreeCharPtr(ptr);
        }

        public unsafe void SetExtendedIntValue(int serverIndex, string key, int value)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(key);
            NativeMethods.EngineSetExtendedIntValue(this.engine, serverIndex, ptr, value);
            MarshalHelper.FreeCharPtr(ptr);
        }

        public unsafe void SetExtendedStringValue(uint publicIP, ushort publicPort, string key, string value)
        {
            sbyte* nativeKey = MarshalHelper.StringToCharPtr(key);
            sbyte* nativeValue = MarshalHelper.StringToCharPtr(value);
            NativeMethods.EngineSetExtendedStringValue(this.engine, publicIP, publicPort, nativeKey, nativeValue);
            MarshalHelper.FreeCharPtr(nativeKey);
            MarshalHelper.FreeCharPtr(nativeValue);
        }

        public unsafe void SetExtendedStringValue(int serverIndex, string key, string value)
        {
            sbyte* nativeKey = MarshalHelper.StringToCharPtr(key);
            sbyte* nativeValue = MarshalHelper.StringToCharPtr(value);
            NativeMethods.EngineSetExtendedStringValue(this.engine, serverIndex, nativeKey, nativeValue);
            MarshalHelper.FreeCharPtr(nativeKey);
            MarshalHelper.FreeCharPtr(nativeValue);
        }

        public unsafe void RemoveExtendedValue(uint publicIP, ushort publicPort, string key)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(key);
            NativeMethods.EngineRemoveExtendedValue(this.engine, publicIP, publicPort, ptr);
            MarshalHelper.FreeCharPtr(ptr);
        }

        public unsafe void RemoveExtendedValue(int serverIndex, string key)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(key);
            NativeMethods.EngineRemoveExtendedValue(this.engine, serverIndex, ptr);
            MarshalHelper.FreeCharPtr(ptr);
        }

        public unsafe void SetDiskRoot(string diskRoot)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(diskRoot);
            NativeMethods.EngineSetDiskRoot(this.engine, ptr);
            MarshalHelper.FreeCharPtr(ptr);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool LoadExtendedData(string filename)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(filename);
            // The native load's boolean result is returned unchanged.
            bool result = NativeMethods.EngineLoadExtendedData(this.engine, ptr);
            MarshalHelper.FreeCharPtr(ptr);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SaveExtendedData(string filename)
        {
            sbyte* ptr = MarshalHelper.StringToCharPtr(filename);
            bool result = NativeMethods.EngineSaveExtendedData(this.engine, ptr);
            MarshalHelper.FreeCharPtr(ptr);
            return result;
        }

        public unsafe void ResortDisplay()
        {
            // Re-sorts the display using the current sort settings.
            NativeMethods.EngineResortDisplay(this.engine);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool LoadFromDisk()
        {
            return NativeMethods.EngineLoadFromDisk(this.engine);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SaveToDisk()
        {
            return NativeMethods.EngineSaveToDisk(this.engine);
        }

        public unsafe void SetUseSortCallback([MarshalAs(UnmanagedType.U1)] bool bNewState)
        {
            NativeMethods.EngineSetUseSortCallback(this.engine, bNewState);
        }

        /// <summary>
        /// Same cleanup as Dispose, with the two steps in the other order.
        /// </summary>
        public void Release()
        {
            GC.SuppressFinalize(this);
            this.Destroy();
        }

        /// <summary>
        /// Null after Destroy; every engine call passes it on as it is.
        /// </summary>
        private unsafe VEngine* engine;

        /// <summary>
        /// Null after Destroy.
        /// </summary>
        private CallbackSynchronizer synchronizer;

        /// <summary>
        /// Destroy frees it only when it is allocated.
        /// </summary>
        private GCHandle handle;

        /// <summary>
        /// Public delegate fields held by this object; ClearStorage sets topLevelDataDelegate to
        /// null.
        /// </summary>
        public FullDataEnumDelegate fullDataEnumDelegate;

        public TLDCallbackDelegate topLevelDataDelegate;
    }
}
