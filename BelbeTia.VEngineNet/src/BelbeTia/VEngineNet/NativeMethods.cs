/*
 * Declares the P/Invoke surface of the native engine: the Cdecl delegate types the engine calls
 * back through, and the extern functions that create, configure, query and delete engines,
 * callback dispatchers and list sources. Every function takes or returns raw pointers to the
 * opaque native structs, so callers work in unsafe code and own the lifetime of what they create.
 * Strings cross as sbyte* 8-bit buffers that the caller allocates and frees around the call, as
 * VEngineInterop.AddTopLevelRule does with MarshalHelper. Most per-server calls name a server by
 * index; the ByAddress entry points take its public IP and port instead.
 */
using System;
using System.Runtime.InteropServices;

namespace BelbeTia.VEngineNet
{
    /// <summary>
    /// The C entry points of the native engine library. Overloads get their own entry point
    /// names; native bools are one byte (U1) and enums cross as int.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        /// <summary>
        /// Library name for every DllImport here; the runtime adds the platform's usual prefix and
        /// suffix, for example vengine.dll on Windows or libvengine.so on Linux.
        /// </summary>
        private const string Engine = "vengine";

        /// <summary>
        /// Set to 1 before a GM3 list source is initialised.
        /// </summary>
        public static int __GSIACResult;

        /// <summary>
        /// Cdecl on every callback delegate matches the convention of the imports. A delegate
        /// passed to native code must be kept reachable by its owner for as long as the engine may
        /// call it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void IntCallback(int value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void IntIntCallback(int value1, int value2);

        /// <summary>
        /// Receives the current BatchUpdateState step and curStepPercent; the enum crosses as a
        /// plain int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BatchUpdateProgressCallback(BatchUpdateState currentStep, int curStepPercent);

        /// <summary>
        /// The bool result is marshalled as one byte, so native code sees 0 or 1 rather than a
        /// four-byte Win32 BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool ClientFilterCallback(VEngine* vEngine, int serverIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int ClientSortCallback(VEngine* vEngine, int serverIndex1, int serverIndex2);

        /// <summary>
        /// VEngineInterop passes its GCHandle as userData to EngineAddTopLevelRule, and
        /// OnTopLevelData turns the userData it receives back into that object; key is read with
        /// Marshal.PtrToStringAnsi.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TopLevelDataCallback(int serverIndex, sbyte* key, IntPtr userData);

        /// <summary>
        /// Alloc and Free bind to the exported ve_new and ve_delete through EntryPoint; only their
        /// C# names differ.
        /// </summary>
        [DllImport(Engine, EntryPoint = "ve_new", CallingConvention = CallingConvention.Cdecl)]
        public static extern void* Alloc(uint size);

        [DllImport(Engine, EntryPoint = "ve_delete", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(void* p);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern VEngine* CreateEngine();

        /// <summary>
        /// Returns void* and takes a flags word, the same shape as DeleteCallbacksDispatch.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void* DeleteEngine(VEngine* e, uint flags);

        /// <summary>
        /// Each argument comes from Marshal.GetFunctionPointerForDelegate on a delegate of the
        /// matching type above. Because IntPtr hides the delegate types, a mismatched pointer is
        /// not caught at compile time.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern VECallbacksDispatch* CreateCallbacksDispatch(IntPtr itemCountUpdated, IntPtr visibleItemsUpdated, IntPtr visibleItemUpdated, IntPtr visibleRangeUpdated, IntPtr selectedItemUpdated, IntPtr batchUpdateProgress, IntPtr fullDataUpdated, IntPtr clientFilter, IntPtr clientSort);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void* DeleteCallbacksDispatch(VECallbacksDispatch* d, uint flags);

        /// <summary>
        /// The returned pointer starts at the same address as its VEListSource base, so it can be
        /// cast for DeleteListSource and EngineAddListSource.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern VEGM3ListSource* CreateGM3ListSource();

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeleteListSource(VEListSource* s);

        /// <summary>
        /// All string arguments are native 8-bit buffers owned by the caller; getTopLevelData
        /// crosses as one byte.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GM3ListSourceInit(VEGM3ListSource* s, sbyte* queryForGamename, int serverType, sbyte* queryFromGamename, sbyte* queryFromKey, int queryFromVersion, sbyte* serverFilter, [MarshalAs(UnmanagedType.U1)] bool getTopLevelData);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetCallbacks(VEngine* e, VEngineSyncCallbacks* sync, VEngineAsyncCallbacks* async);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineInitNewList(VEngine* e, int expectedServers, int stringHashItems, int stringHashBuckets, int stringHashSize, int fullDataSize);

        /// <summary>
        /// sortKeys is an array of native string pointers and sortAsc an array of C# bool, which is
        /// one byte per element; both are read alongside numSortKeys and must stay fixed in memory
        /// during the call.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetSortParameters(VEngine* e, [MarshalAs(UnmanagedType.U1)] bool useSortCallback, sbyte** sortKeys, bool* sortAsc, int numSortKeys);

        /// <summary>
        /// callback is IntPtr.Zero when no callback is wanted; storageMethod and ruleSources are
        /// enums passed as int.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineAddTopLevelRule(VEngine* e, sbyte* keyname, int storageMethod, int ruleSources, int defaultValue, IntPtr callback, IntPtr userData);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineAddListSource(VEngine* e, VEListSource* source);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineRemoveListSources(VEngine* e, [MarshalAs(UnmanagedType.U1)] bool deleteSources);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineClearStorage(VEngine* e);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetViewParams(VEngine* e, int firstItemVisible, int lastItemVisible);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetSelectedServer(VEngine* e, int selectedItemIndex);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EngineGetDisplayCount(VEngine* e);

        /// <summary>
        /// Display and server indices are separate index spaces, and these two calls map between
        /// them. Program maps each display position to a server index before reading that server's
        /// values.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EngineGetServerIndexForDisplay(VEngine* e, int displayIndex);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EngineGetDisplayIndexForServer(VEngine* e, int serverIndex);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetGlobalUpdateRate(VEngine* e, int packetsPerSecond, int maxOutstanding);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetHardPingFilter(VEngine* e, int maxPing);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineStartBatchUpdate(VEngine* e, int updateSteps, int retries);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineCancelBatchUpdate(VEngine* e);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineStartIndividualUpdate(VEngine* e, int serverIndex, int queryType, int retries, int redialInterval);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineCancelAllRedials(VEngine* e);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineCancelRedial(VEngine* e, int serverIndex);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineRemoveDeadServers(VEngine* e);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool EngineHasFullData(VEngine* e, int serverIndex);

        /// <summary>
        /// Ping fits in 16 bits; Program compares it with PingValues.NotResponding cast to ushort.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort EngineGetPing(VEngine* e, int serverIndex);

        /// <summary>
        /// The state comes back as one raw byte, not as a C# enum.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte EngineGetState(VEngine* e, int serverIndex);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EngineGetGameID(VEngine* e, int serverIndex);

        /// <summary>
        /// Writes into a buffer the caller provides, of maxLength bytes, instead of returning a
        /// string, so the caller allocates and frees that buffer.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineGetGamename(VEngine* e, int serverIndex, sbyte* buffer, int maxLength);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EngineGetUpdateAge(VEngine* e, int serverIndex);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EngineGetIntValue(VEngine* e, int serverIndex, sbyte* key);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetIntValue(VEngine* e, int serverIndex, sbyte* key, int value);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetStringValue(VEngine* e, int serverIndex, sbyte* key, sbyte* value);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EngineGetExtendedIntValue(VEngine* e, int serverIndex, sbyte* key, int defaultValue);

        /// <summary>
        /// This overload finds the server by public IP and port rather than by index, through the
        /// separate ByAddress entry point; the IP is a uint and the port a ushort.
        /// </summary>
        [DllImport(Engine, EntryPoint = "EngineSetExtendedIntValueByAddress", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetExtendedIntValue(VEngine* e, uint publicIP, ushort publicPort, sbyte* key, int value);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetExtendedIntValue(VEngine* e, int serverIndex, sbyte* key, int value);

        [DllImport(Engine, EntryPoint = "EngineSetExtendedStringValueByAddress", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetExtendedStringValue(VEngine* e, uint publicIP, ushort publicPort, sbyte* key, sbyte* value);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetExtendedStringValue(VEngine* e, int serverIndex, sbyte* key, sbyte* value);

        [DllImport(Engine, EntryPoint = "EngineRemoveExtendedValueByAddress", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineRemoveExtendedValue(VEngine* e, uint publicIP, ushort publicPort, sbyte* key);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineRemoveExtendedValue(VEngine* e, int serverIndex, sbyte* key);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetDiskRoot(VEngine* e, sbyte* diskRoot);

        /// <summary>
        /// Load and save report success as a one-byte bool; filename is a native 8-bit string.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool EngineLoadExtendedData(VEngine* e, sbyte* filename);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool EngineSaveExtendedData(VEngine* e, sbyte* filename);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineResortDisplay(VEngine* e);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool EngineLoadFromDisk(VEngine* e);

        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool EngineSaveToDisk(VEngine* e);

        /// <summary>
        /// Sets only the use-sort-callback flag, which is also the first argument of
        /// EngineSetSortParameters.
        /// </summary>
        [DllImport(Engine, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EngineSetUseSortCallback(VEngine* e, [MarshalAs(UnmanagedType.U1)] bool state);
    }
}
