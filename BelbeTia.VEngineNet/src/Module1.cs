internal partial class Module1 {
    /// <summary>
    /// Each static field marked FixedAddressValueType keeps one fixed address for the life of the
    /// app domain, so native code can hold raw pointers to it. domainUnloadHandled starts at 0.
    /// DomainUnload swaps it to 1 with Interlocked.Exchange, so that method's body runs at most
    /// once until ResetDomainUnloadHandled sets it back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int domainUnloadHandled;
    /// <summary>
    /// ResetPerProcessState returns this to default(c.Progress.State). The other c.Progress.State
    /// fields below are reset the same way by their own Reset methods.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static c.Progress.State perProcessState;
    /// <summary>
    /// ResetModuleInitialized sets this back to false. Nothing in this class sets it to true.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool moduleInitialized;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static c.Progress.State perAppDomainState;
    /// <summary>
    /// DomainUnload does nothing while this is 0, so the unload work only happens for a domain that
    /// has marked the module as entered. ResetModuleEntered zeroes it again.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int moduleEntered;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static c.Progress.State vtablesState;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static c.Progress.State nativeState;
    /// <summary>
    /// _initatexit_app_domain sets this to 32 when it allocates the 128-byte buffer that the begin
    /// and end pointers below refer to.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// This holds the value returned by _encode_pointer, not the raw buffer address. Code that
    /// walks the list must pass it through _decode_pointer before dereferencing it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// _initatexit_app_domain sets this equal to the begin pointer, so the list starts with no
    /// entries between begin and end.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// When non-null, this holds the IntPtr form of a GCHandle, and GetLockHandle converts it back.
    /// A null value means "no handle", and GetLockHandle then returns null instead of converting.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe void* lockHandle;
    /// <summary>
    /// AddLockReference raises this count and the Remove/Release methods lower it. A drop to
    /// exactly 0 triggers gc. The count is reset to 0 only when AddLockReference finds that no lock
    /// exists yet.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int lockRefCount;
    /// <summary>
    /// Declarations carrying MethodImplOptions.Unmanaged and no DllImport have bodies in unmanaged
    /// code. PreserveSig hands their return value straight back with no HRESULT-to-exception
    /// conversion, and SuppressUnmanagedCodeSecurity skips the security stack walk on each call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe CStr* go(CStr* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* gp(CStr* p0);
    /// <summary>
    /// MarshalAs U1 passes the bool as a single byte, 0 for false and 1 for true, rather than the
    /// default four-byte Win32 BOOL.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void gq(VEngine* p0, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p1);
    /// <summary>
    /// The DllImport declarations set SetLastError, so after each call the runtime saves the native
    /// last-error code, readable through Marshal.GetLastWin32Error. Most use Cdecl. inet_ntoa,
    /// ntohs and Sleep use StdCall instead.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxDetectRethrow(void* p0);
    /// <summary>
    /// in_addr is passed by value, as the Winsock signature takes it. The returned sbyte* points to
    /// a null-terminated dotted-decimal string owned by the native side, so copy it into a managed
    /// string before another call can replace it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* inet_ntoa(in_addr p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe CStr* gr(CStr* p0, CStr* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void gs(CStr* p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);
    /// <summary>
    /// ntohs converts a 16-bit value from network (big-endian) order to host order. On a
    /// little-endian host, 0x1F90 comes back as 0x901F. On a big-endian host the value is returned
    /// unchanged.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern ushort ntohs(ushort p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe VEGM3ListSource* gt(VEGM3ListSource* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void gu(VEGM3ListSource* p0, sbyte* p1, int p2, sbyte* p3, sbyte* p4, int p5, sbyte* p6, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p7);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe VEngine* gv(VEngine* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void gw(VEngine* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void gx(VEngine* p0, VEngineSyncCallbacks* p1, VEngineAsyncCallbacks* p2);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void gy(VEngine* p0, int p1, int p2, int p3, int p4, int p5);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe csf.Error* gz(VEngine* p0, csf.Error* p1, int p2, sbyte* p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ha(VEngine* p0, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p1, sbyte** p2, bool* p3, int p4);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hc(VEngine* p0, VEListSource* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hd(VEngine* p0, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void he(VEngine* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hf(VEngine* p0, int p1, int p2);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hg(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hh(VEngine* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hi(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hj(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hk(VEngine* p0, int p1, int p2);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hl(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hm(VEngine* p0, int p1, int p2);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hn(VEngine* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ho(VEngine* p0, int p1, int p2, int p3, int p4);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hp(VEngine* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hq(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hr(VEngine* p0);
    /// <summary>
    /// With MarshalAs U1 on the return, the native one-byte result is read as false for 0 and true
    /// for any other value.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool hs(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ushort hu(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe byte hv(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hw(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hx(VEngine* p0, int p1, sbyte* p2, int p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hy(VEngine* p0, int p1, uint* p2, ushort* p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hz(VEngine* p0, int p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ia(VEngine* p0, int p1, sbyte* p2);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe CStr* ib(VEngine* p0, CStr* p1, int p2, sbyte* p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ic(VEngine* p0, int p1, sbyte* p2, int p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void id(VEngine* p0, int p1, sbyte* p2, sbyte* p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ie(VEngine* p0, int p1, sbyte* p2, int p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe CStr* ig(VEngine* p0, CStr* p1, int p2, sbyte* p3);
    /// <summary>
    /// ih, ii and ij each have two overloads: one takes a uint and a ushort where the other takes a
    /// single int. C# picks the overload by argument types, so a call passing an int literal such
    /// as 5 binds to the int version, and a uint variable plus a ushort binds to the other.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ih(VEngine* p0, uint p1, ushort p2, sbyte* p3, int p4);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ih(VEngine* p0, int p1, sbyte* p2, int p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ii(VEngine* p0, uint p1, ushort p2, sbyte* p3, sbyte* p4);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ii(VEngine* p0, int p1, sbyte* p2, sbyte* p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ij(VEngine* p0, uint p1, ushort p2, sbyte* p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ij(VEngine* p0, int p1, sbyte* p2);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ik(VEngine* p0, sbyte* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool il(VEngine* p0, sbyte* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool im(VEngine* p0, sbyte* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void io(VEngine* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool ip(VEngine* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool iq(VEngine* p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ir(VEListSource* p0, VEListStorage* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId();
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();
    /// <summary>
    /// Sleep blocks the calling thread for the given number of milliseconds. A value of 0 gives up
    /// the rest of the time slice without a fixed wait.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);
    /// <summary>
    /// Initialize uses the two-argument form, passing the current message text together with the
    /// caught exception.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void it(string p0, System.Exception p1);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void it(string p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void iu();
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void iv(System.Exception p0, System.Exception p1);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void iw(System.EventHandler p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer(void* p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer(void* p0);
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();
    /// <summary>
    /// The async-callback holder sits 12 bytes into the dispatch and the sync holder 8 bytes in.
    /// Both holders must already contain live handles from InitAsyncHandle/InitSyncHandle, because
    /// the Set methods only replace the handle's target. Passing null for either interface clears
    /// that side, and the On* methods then skip it.
    /// </summary>
    internal static unsafe void SetCallbacks(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, BelbeTia.VEngineNet.IVEngineSyncCallbacks syncCallbacks, BelbeTia.VEngineNet.IVEngineAsyncCallbacks asyncCallbacks) {
        SetAsyncCallbacks((x*)((nint)dispatch + 12), asyncCallbacks);
        SetSyncCallbacks((w*)((nint)dispatch + 8), syncCallbacks);
    }
    /// <summary>
    /// Every async notifier below follows one pattern: read the async holder at offset 12, and
    /// forward the call only when its handle target is non-null. With no listener set, the
    /// notification is dropped silently rather than raising an error.
    /// </summary>
    internal static unsafe void OnItemCountUpdated(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, int newCount) {
        if (GetAsyncCallbacks((x*)((nint)dispatch + 12)) != null) {
            DerefAsyncCallbacks((x*)((nint)dispatch + 12)).ItemCountUpdated(newCount);
        }
    }
    /// <summary>
    /// This overload reports a single display index. The next overload reports an inclusive-looking
    /// first/last pair, and both forward unchanged to the listener method of the same name.
    /// </summary>
    internal static unsafe void OnVisibleItemUpdated(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, int displayIndex) {
        if (GetAsyncCallbacks((x*)((nint)dispatch + 12)) != null) {
            DerefAsyncCallbacks((x*)((nint)dispatch + 12)).VisibleItemUpdated(displayIndex);
        }
    }
    internal static unsafe void OnVisibleItemUpdated(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, int firstUpdatedDisplayIndex, int lastUpdatedDisplayIndex) {
        if (GetAsyncCallbacks((x*)((nint)dispatch + 12)) != null) {
            DerefAsyncCallbacks((x*)((nint)dispatch + 12)).VisibleItemUpdated(firstUpdatedDisplayIndex, lastUpdatedDisplayIndex);
        }
    }
    /// <summary>
    /// firstItemVisible and delta are passed on as received; no range or sign checks are made here.
    /// </summary>
    internal static unsafe void OnVisibleRangeUpdated(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, int firstItemVisible, int delta) {
        if (GetAsyncCallbacks((x*)((nint)dispatch + 12)) != null) {
            DerefAsyncCallbacks((x*)((nint)dispatch + 12)).VisibleRangeUpdated(firstItemVisible, delta);
        }
    }
    internal static unsafe void OnSelectedItemUpdated(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, int selectedItemIndex) {
        if (GetAsyncCallbacks((x*)((nint)dispatch + 12)) != null) {
            DerefAsyncCallbacks((x*)((nint)dispatch + 12)).SelectedItemUpdated(selectedItemIndex);
        }
    }
    /// <summary>
    /// currentStep is cast to BatchUpdateState without validation. C# enum casts accept any int, so
    /// a value with no matching member reaches the listener as an undefined enum value.
    /// </summary>
    internal static unsafe void OnBatchUpdateProgress(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, int currentStep, int curStepPercent) {
        if (GetAsyncCallbacks((x*)((nint)dispatch + 12)) != null) {
            DerefAsyncCallbacks((x*)((nint)dispatch + 12)).BatchUpdateProgress((BelbeTia.VEngineNet.BatchUpdateState)currentStep, curStepPercent);
        }
    }
    /// <summary>
    /// serverIndex is forwarded as-is to FullDataUpdated when an async listener is present.
    /// </summary>
    internal static unsafe void OnFullDataUpdated(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, int serverIndex) {
        if (GetAsyncCallbacks((x*)((nint)dispatch + 12)) != null) {
            DerefAsyncCallbacks((x*)((nint)dispatch + 12)).FullDataUpdated(serverIndex);
        }
    }
    /// <summary>
    /// When no sync listener is present, the filter result defaults to true, so every item passes
    /// the filter. Otherwise the listener's ClientFilter result is returned, and it receives the
    /// same vEngine pointer and server index.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool OnClientFilter(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, VEngine* vEngine, int serverIndex) {
        bool result;
        if (GetSyncCallbacks((w*)((nint)dispatch - 4 + 8)) != null) {
            result = DerefSyncCallbacks((w*)((nint)dispatch - 4 + 8)).ClientFilter(vEngine, serverIndex);
        } else {
            result = true;
        }
        return result;
    }
    internal static unsafe int OnClientSort(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, VEngine* vEngine, int serverIndex1, int serverIndex2) {
        // The listener's comparison is returned; with no listener every pair compares equal.
        if (GetSyncCallbacks((w*)((nint)dispatch - 4 + 8)) != null) {
            return DerefSyncCallbacks((w*)((nint)dispatch - 4 + 8)).ClientSort(vEngine, serverIndex1, serverIndex2);
        }
        int result = 0;
        return result;
    }
    /// <summary>
    /// This calls dz on the dispatch first, then frees the memory only when bit 0 of flags is set.
    /// With flags 1 the object is torn down and deleted; with flags 0 only dz runs and the memory
    /// stays with the caller. The original pointer is returned in both cases, and after a delete it
    /// must not be dereferenced.
    /// </summary>
    internal static unsafe void* DeleteCallbacksDispatch(BelbeTia.VEngineNet.VECallbacksDispatch* dispatch, uint flags) {
        dz(dispatch);
        if ((flags & 1u) != 0u) {
            delete((void*)dispatch);
        }
        void* result = (void*)dispatch;
        return result;
    }
    /// <summary>
    /// The same flag rule as DeleteCallbacksDispatch applies, with gw run on the engine before the
    /// optional delete. For example, flags 3 has bit 0 set and frees the engine, while flags 2 does
    /// not.
    /// </summary>
    internal static unsafe void* DeleteEngine(VEngine* engine, uint flags) {
        gw(engine);
        if ((flags & 1u) != 0u) {
            delete((void*)engine);
        }
        void* result = (void*)engine;
        return result;
    }
    /// <summary>
    /// param must be the IntPtr form of a live GCHandle whose target is a VEngineInterop; a
    /// different target type makes the cast throw. key and value are copied from null-terminated
    /// native strings into managed strings before the delegate runs, so the delegate never sees
    /// native pointers. keyType is cast to KeyType without a range check.
    /// </summary>
    internal static unsafe void FullDataEnumCallback(int serverIndex, sbyte* key, sbyte* value, int keyType, int index, void* param) {
        nint handlePointer = new System.IntPtr(param);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        BelbeTia.VEngineNet.VEngineInterop interop = (BelbeTia.VEngineNet.VEngineInterop)handle.Target;
        string keyText = new string(key);
        string valueText = new string(value);
        interop.fullDataEnumDelegate.Invoke(serverIndex, keyText, valueText, (BelbeTia.VEngineNet.KeyType)keyType, index);
    }
    /// <summary>
    /// userData is handled the same way as in FullDataEnumCallback: it is turned back into a
    /// GCHandle, its target cast to VEngineInterop, and topLevelDataDelegate invoked with the
    /// copied key text. A null handle target would fail at the field access.
    /// </summary>
    internal static unsafe void TopLevelDataCallback(int serverIndex, sbyte* key, void* userData) {
        nint handlePointer = new System.IntPtr(userData);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        BelbeTia.VEngineNet.VEngineInterop interop = (BelbeTia.VEngineNet.VEngineInterop)handle.Target;
        string keyText = new string(key);
        interop.topLevelDataDelegate.Invoke(serverIndex, keyText);
    }
    /// <summary>
    /// A normal GCHandle is allocated with a null target, and its value is written into the first
    /// int of the holder. Until SetSyncCallbacks runs, GetSyncCallbacks returns null, which is why
    /// the On* callers test for null before dispatching.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe w* InitSyncHandle(w* holder) {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *(int*)holder = (int)handle.ToPointer();
        return holder;
    }
    /// <summary>
    /// The handle is freed, and then the holder's stored value is zeroed so that later readers
    /// don't reach a handle that no longer exists. Call this once per InitSyncHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeSyncHandle(w* holder) {
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Free();
        *(int*)holder = 0;
    }
    /// <summary>
    /// Only the target of the existing handle is replaced; no new handle is allocated, so the
    /// holder value stays the same. The holder is returned to allow chaining.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe w* SetSyncCallbacks(w* holder, BelbeTia.VEngineNet.IVEngineSyncCallbacks callbacks) {
        w* result;
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Target = (object)callbacks;
        result = holder;
        return result;
    }
    /// <summary>
    /// The stored value is read back as a GCHandle and its target cast to IVEngineSyncCallbacks.
    /// The result is null after InitSyncHandle, or after a Set with null.
    /// </summary>
    internal static unsafe BelbeTia.VEngineNet.IVEngineSyncCallbacks GetSyncCallbacks(w* holder) {
        BelbeTia.VEngineNet.IVEngineSyncCallbacks result;
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        result = (BelbeTia.VEngineNet.IVEngineSyncCallbacks)handle.Target;
        return result;
    }
    /// <summary>
    /// The body is the same as GetSyncCallbacks. The On* methods call it right after the null
    /// check, so the handle target is read twice per dispatch.
    /// </summary>
    internal static unsafe BelbeTia.VEngineNet.IVEngineSyncCallbacks DerefSyncCallbacks(w* holder) {
        BelbeTia.VEngineNet.IVEngineSyncCallbacks result;
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        result = (BelbeTia.VEngineNet.IVEngineSyncCallbacks)handle.Target;
        return result;
    }
    /// <summary>
    /// This mirrors InitSyncHandle for the async holder: the handle starts with a null target and
    /// its value goes into the holder's first int.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe x* InitAsyncHandle(x* holder) {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *(int*)holder = (int)handle.ToPointer();
        return holder;
    }
    /// <summary>
    /// This frees the async handle and zeroes the holder, mirroring FreeSyncHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeAsyncHandle(x* holder) {
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Free();
        *(int*)holder = 0;
    }
    /// <summary>
    /// Only the handle's target changes, as in SetSyncCallbacks; null clears the async listener.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe x* SetAsyncCallbacks(x* holder, BelbeTia.VEngineNet.IVEngineAsyncCallbacks callbacks) {
        x* result;
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Target = (object)callbacks;
        result = holder;
        return result;
    }
    /// <summary>
    /// This returns the async listener, or null when none is set; every async On* method uses it as
    /// its guard.
    /// </summary>
    internal static unsafe BelbeTia.VEngineNet.IVEngineAsyncCallbacks GetAsyncCallbacks(x* holder) {
        BelbeTia.VEngineNet.IVEngineAsyncCallbacks result;
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        result = (BelbeTia.VEngineNet.IVEngineAsyncCallbacks)handle.Target;
        return result;
    }
    /// <summary>
    /// The body is the same as GetAsyncCallbacks; it is used after the guard to make the actual
    /// call.
    /// </summary>
    internal static unsafe BelbeTia.VEngineNet.IVEngineAsyncCallbacks DerefAsyncCallbacks(x* holder) {
        BelbeTia.VEngineNet.IVEngineAsyncCallbacks result;
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        result = (BelbeTia.VEngineNet.IVEngineAsyncCallbacks)handle.Target;
        return result;
    }
    /// <summary>
    /// uint.MaxValue in __native_dllmain_reason marks "not inside DllMain". Any other value,
    /// including 0, counts as inside.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsInDllMain() {
        int result;
        if (__native_dllmain_reason == uint.MaxValue) {
            result = 0;
        } else {
            result = 1;
        }
        return (byte)result != 0;
    }
    /// <summary>
    /// True only when the recorded reason is 1, the DLL_PROCESS_ATTACH code passed to DllMain.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsInProcessAttach() {
        return (byte)(__native_dllmain_reason == 1u ? 1 : 0) != 0;
    }
    /// <summary>
    /// True only when the recorded reason is 0, the DLL_PROCESS_DETACH code. Note that 0 still
    /// counts as "in DllMain" for IsInDllMain.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsInProcessDetach() {
        return (byte)(__native_dllmain_reason == 0u ? 1 : 0) != 0;
    }
    /// <summary>
    /// This applies the same sentinel rule as IsInDllMain, but to __native_vcclrit_reason.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsInVcclrit() {
        int result;
        if (__native_vcclrit_reason == uint.MaxValue) {
            result = 0;
        } else {
            result = 1;
        }
        return (byte)result != 0;
    }
    /// <summary>
    /// Initialization is allowed outside DllMain, or while the vcclrit reason is set. Inside
    /// DllMain otherwise, it is allowed only when the reason is neither process attach (1) nor
    /// detach (0). For example, reason 2 with vcclrit at uint.MaxValue gives true; reason 1 gives
    /// false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsInitializationAllowed() {
        int inDllMain;
        if (__native_dllmain_reason == uint.MaxValue) {
            inDllMain = 0;
        } else {
            inDllMain = 1;
        }
        if ((byte)inDllMain == 0) {
            return true;
        }
        int inVcclrit;
        if (__native_vcclrit_reason == uint.MaxValue) {
            inVcclrit = 0;
        } else {
            inVcclrit = 1;
        }
        if ((byte)inVcclrit != 0) {
            return true;
        }
        int result;
        if ((byte)(__native_dllmain_reason == 1u ? 1 : 0) == 0 && (byte)(__native_dllmain_reason == 0u ? 1 : 0) == 0) {
            result = 1;
        } else {
            result = 0;
        }
        return (byte)result != 0;
    }
    /// <summary>
    /// The cookie argument is ignored and the result is always 0.
    /// </summary>
    internal static unsafe int KeepAliveCallback(void* cookie) {
        System.GC.KeepAlive((object)int.MaxValue);
        return 0;
    }
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this reads as (et() and not cp) or (eu() and not
    /// cr and the startup state equal to its default). A true first group is enough on its own,
    /// whatever the second group holds.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool NeedsInitialization() {
        int result;
        if (et() && !cp || eu() && !cr && __native_startup_state == default(__enative_startup_state)) {
            result = 1;
        } else {
            result = 0;
        }
        return (byte)result != 0;
    }
    /// <summary>
    /// This simply reports the value of cq.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsInitialized() {
        return cq;
    }
    /// <summary>
    /// Each Reset method below writes the zero or default value into one field, with no locking and
    /// no other side effect.
    /// </summary>
    internal static void ResetModuleEntered() {
        moduleEntered = 0;
    }
    internal static void ResetDomainUnloadHandled() {
        domainUnloadHandled = 0;
    }
    internal static void ResetModuleInitialized() {
        moduleInitialized = false;
    }
    internal static void ResetVtablesState() {
        vtablesState = default(c.Progress.State);
    }
    internal static void ResetPerAppDomainState() {
        perAppDomainState = default(c.Progress.State);
    }
    internal static void ResetNativeState() {
        nativeState = default(c.Progress.State);
    }
    internal static void ResetPerProcessState() {
        perProcessState = default(c.Progress.State);
    }
    /// <summary>
    /// The failure message is stored before ex() runs, so if ex() throws, the handler reading the
    /// message reports this default-appdomain text.
    /// </summary>
    internal static unsafe void InitializeDefaultAppDomain(c.LanguageSupport* languageSupport) {
        SetMessage((at*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        ex();
    }
    /// <summary>
    /// As in InitializeDefaultAppDomain, the message is set first so that a failure while passing
    /// the DomainUnload handler to iw is reported with the unload-registration text.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(c.LanguageSupport* languageSupport) {
        SetMessage((at*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
        iw(new System.EventHandler(DomainUnload));
    }
    /// <summary>
    /// This is a direct pass-through used by Cleanup; DomainUnload calls _app_exit_callback itself.
    /// </summary>
    internal static void RunAppExitCallbacks() {
        _app_exit_callback();
    }
    /// <summary>
    /// After _exit_callback, cp is cleared unconditionally. _cexit runs, the startup state is reset
    /// and da is cleared only if da was set, so a second call with da already false skips _cexit.
    /// cr is cleared last, and the method always returns 0.
    /// </summary>
    internal static unsafe int NativeExitCallback(void* cookie) {
        _exit_callback();
        cp = false;
        if (da) {
            _cexit();
            __native_startup_state = default(__enative_startup_state);
            da = false;
        }
        cr = false;
        return 0;
    }
    /// <summary>
    /// The CER attributes ask the runtime to prepare this method ahead of time, so it can run
    /// during unload without JIT failures.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    internal static void DomainUnload(object source, System.EventArgs arguments) {
        // Two conditions gate the body: the module must be entered, and this must be the first
        // call to swap domainUnloadHandled from 0. Then cs is decremented and the app exit
        // callbacks run. Only the call that brings cs to 0 goes on to fo. For example, with cs at
        // 2 the count drops to 1 and fo is skipped; with cs at 1 it reaches 0 and fo runs.
        if (moduleEntered != 0 && System.Threading.Interlocked.Exchange(ref domainUnloadHandled, 1) == 0) {
            bool lastReference = System.Threading.Interlocked.Decrement(ref cs) == 0;
            _app_exit_callback();
            if ((byte)(lastReference ? 1 : 0) != 0) {
                fo();
            }
        }
    }
    /// <summary>
    /// This undoes the reference that Initialize added to cs, using the same
    /// decrement-then-exit-callbacks-then-maybe-fo order as DomainUnload. Any exception thrown here
    /// is caught and handed to iv together with the original initialization failure, so neither
    /// exception is lost.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void Cleanup(c.LanguageSupport* languageSupport, System.Exception innerException) {
        try {
            bool lastReference = (byte)(System.Threading.Interlocked.Decrement(ref cs) == 0 ? 1 : 0) != 0;
            RunAppExitCallbacks();
            if (lastReference) {
                fo();
            }
        } catch (System.Exception exception) {
            iv(innerException, exception);
        }
    }
    /// <summary>
    /// The sequence is: set the default failure message, take a reference on cs, then call fl. If
    /// anything throws, Cleanup undoes the reference only if it was actually taken, and it then
    /// receives the message current in the holder along with the exception.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void Initialize(c.LanguageSupport* languageSupport) {
        bool referenceTaken = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetMessage((at*)languageSupport, "The C++ module failed to load.\n");
            // The increment and the flag assignment sit in the finally of an empty try inside a
            // constrained region, so a thread abort cannot land between them. Without this, cs
            // could be raised while referenceTaken stays false, and the catch would skip the
            // matching decrement.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try {
            } finally {
                System.Threading.Interlocked.Increment(ref cs);
                referenceTaken = true;
            }
            // fl runs only after the reference is recorded, so any exception from it takes the
            // Cleanup path.
            fl(languageSupport);
        } catch (System.Exception exception) {
            // When the failure came from SetMessage, before the increment, there is nothing to
            // undo on cs, so Cleanup is skipped.
            if (referenceTaken) {
                Cleanup(languageSupport, exception);
            }
            it(GetMessage((at*)languageSupport), exception);
        }
    }
    /// <summary>
    /// The message holder occupies the start of the LanguageSupport block, which is why the pointer
    /// is cast straight to at*. This must run before any SetMessage or GetMessage on that block.
    /// </summary>
    internal static unsafe c.LanguageSupport* ConstructLanguageSupport(c.LanguageSupport* languageSupport) {
        InitMessageHandle((at*)languageSupport);
        return languageSupport;
    }
    /// <summary>
    /// This frees the message handle allocated by ConstructLanguageSupport and zeroes its stored
    /// value; the two calls are meant to be paired one to one.
    /// </summary>
    internal static unsafe void DestructLanguageSupport(c.LanguageSupport* languageSupport) {
        FreeMessageHandle((at*)languageSupport);
    }
    /// <summary>
    /// The layout matches the sync and async holders: a GCHandle with a null target, its value
    /// stored in the holder's first int. GetMessage returns null until SetMessage has run.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe at* InitMessageHandle(at* holder) {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *(int*)holder = (int)handle.ToPointer();
        return holder;
    }
    /// <summary>
    /// After the handle is freed, the stored value is set to 0 so that the freed handle is not
    /// reused.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeMessageHandle(at* holder) {
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Free();
        *(int*)holder = 0;
    }
    /// <summary>
    /// This replaces the message text in place on the existing handle, so each later SetMessage
    /// overwrites the previous one; only the most recent message is kept.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe at* SetMessage(at* holder, string message) {
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Target = (object)message;
        return holder;
    }
    /// <summary>
    /// The cast to string assumes the handle target is a string or null, which SetMessage is the
    /// only shown writer to guarantee.
    /// </summary>
    internal static unsafe string GetMessage(at* holder) {
        nint handlePointer = new System.IntPtr(*(int*)holder);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        return (string)handle.Target;
    }
    /// <summary>
    /// When lockHandle is set, its value is turned back into a GCHandle and returned boxed as a
    /// ValueType. When it is null, null is returned, so callers must check before unboxing.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe System.ValueType GetLockHandle() {
        if (lockHandle != null) {
            nint handlePointer = new System.IntPtr(lockHandle);
            return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(handlePointer);
        }
        return null;
    }
    /// <summary>
    /// lockHandle is cleared before value is passed to ga, so any handle it referred to is dropped
    /// here rather than freed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void SetLockObject(object value) {
        lockHandle = null;
        ga(value);
    }
    /// <summary>
    /// The lock counts as created whenever gb() returns non-null; no other state is consulted.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsLockCreated() {
        int result;
        if (gb() == null) {
            result = 0;
        } else {
            result = 1;
        }
        return (byte)result != 0;
    }
    /// <summary>
    /// The first reference creates a fresh lock object, passes it to ga and restarts the count at
    /// 0. Every call then adds one, so after the first call the count is 1, and a second call
    /// without a release makes it 2.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void AddLockReference() {
        if (!IsLockCreated()) {
            object lockObject = new object();
            lockHandle = null;
            ga(lockObject);
            lockRefCount = 0;
        }
        lockRefCount = lockRefCount + 1;
    }
    /// <summary>
    /// The count is decremented, and gc is called only when it lands exactly on 0. Extra calls push
    /// the count below 0, and gc is then not called again.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static void RemoveLockReference() {
        lockRefCount = lockRefCount - 1;
        if (lockRefCount == 0) {
            gc();
        }
    }
    /// <summary>
    /// No check is made here. If gb() returns null, Monitor.Enter throws ArgumentNullException, so
    /// a reference must be held first. Monitor locks are re-entrant on the same thread, and
    /// ExitLock must run on the thread that entered.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static void EnterLock() {
        System.Threading.Monitor.Enter(gb());
    }
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ExitLock() {
        System.Threading.Monitor.Exit(gb());
    }
    /// <summary>
    /// This is the checking form of EnterLock: it enters only when a lock exists and reports
    /// whether it did. Pair it with TryExitLock only after it returned true.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterLock() {
        bool entered = false;
        if (IsLockCreated()) {
            System.Threading.Monitor.Enter(gb());
            entered = true;
        }
        return entered;
    }
    /// <summary>
    /// This exits whenever a lock exists, without knowing whether this thread entered it.
    /// Monitor.Exit throws SynchronizationLockException if the calling thread does not own the
    /// lock, so it should follow a successful TryEnterLock on the same thread.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitLock() {
        bool exited = false;
        if (IsLockCreated()) {
            System.Threading.Monitor.Exit(gb());
            exited = true;
        }
        return exited;
    }
    /// <summary>
    /// The return value reflects whether gb() is non-null after the reference is added; both
    /// _initatexit methods require it to be true before they allocate their buffers.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool AddLockReferenceAndCheck() {
        AddLockReference();
        return IsLockCreated();
    }
    /// <summary>
    /// The body is the same as RemoveLockReference: decrement, then call gc on reaching exactly 0.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ReleaseLockReference() {
        lockRefCount = lockRefCount - 1;
        if (lockRefCount == 0) {
            gc();
        }
    }
    /// <summary>
    /// When the lock check succeeds, a 128-byte unmanaged block is allocated and its encoded
    /// address stored in both df and dg, so the list starts with begin equal to end; de is set to
    /// 32, and 1 is returned. Otherwise nothing is allocated and the result is 0. The block comes
    /// from AllocHGlobal, so it must be released with Marshal.FreeHGlobal on the decoded address.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        bool expected = true;
        int result = 0;
        if (AddLockReferenceAndCheck() == expected) {
            System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            df = (delegate*<void>*)_encode_pointer(buffer.ToPointer());
            dg = df;
            de = 32u;
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// This takes the same steps as _initatexit_m, but fills the app-domain fields. It returns 1
    /// whether or not the lock check let the allocation happen, so callers cannot use the result to
    /// tell the two cases apart.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain() {
        bool expected = true;
        if (AddLockReferenceAndCheck() == expected) {
            System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(buffer.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }
    /// <summary>
    /// This is the handle of the module that defines c.ThisModule; ResolveFunctionPointer resolves
    /// tokens against it, so the tokens must come from that module.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle() {
        return typeof(c.ThisModule).Module.ModuleHandle;
    }
    /// <summary>
    /// The incoming pointer value is cast to int and treated as a metadata method token. For
    /// example, a value of 0x06000012 resolves to method row 0x12 of this module. The runtime then
    /// supplies a callable entry address, which is returned as a function pointer. A value that is
    /// not a valid method token makes ResolveMethodHandle throw.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken) {
        System.IntPtr pointer;
        System.RuntimeMethodHandle methodHandle;
        System.ModuleHandle moduleHandle = GetThisModuleHandle();
        methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
        pointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)pointer.ToPointer();
    }
}
