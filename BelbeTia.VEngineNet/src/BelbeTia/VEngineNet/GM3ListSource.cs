/*
 * Wraps a native GM3 list source. The constructor creates it and hands the pointer to the base
 * class as its Handle, so the object can be given to VEngineInterop.AddListSource; Init then
 * passes the query settings across as native strings.
 */
using System;
using System.Runtime.InteropServices;

namespace BelbeTia.VEngineNet
{
    public class GM3ListSource : ListSource
    {
        public unsafe GM3ListSource()
        {
            this.gm3ListSource = NativeMethods.CreateGM3ListSource();
            base.Handle = (VEListSource*)this.gm3ListSource;
        }

        public unsafe void Init(string queryForGamename, ServerType serverType, string queryFromGamename, string queryFromKey, int queryFromVersion, string serverFilter, [MarshalAs(UnmanagedType.U1)] bool getTopLevelData)
        {
            NativeMethods.__GSIACResult = 1;
            // Each string is copied to native memory, passed to the init call and freed right
            // after it returns, so the native copies only live for the call.
            sbyte* nativeForGamename = MarshalHelper.StringToCharPtr(queryForGamename);
            sbyte* nativeFromGamename = MarshalHelper.StringToCharPtr(queryFromGamename);
            sbyte* nativeFromKey = MarshalHelper.StringToCharPtr(queryFromKey);
            sbyte* nativeFilter = MarshalHelper.StringToCharPtr(serverFilter);
            NativeMethods.GM3ListSourceInit(this.gm3ListSource, nativeForGamename, (int)serverType, nativeFromGamename, nativeFromKey, queryFromVersion, nativeFilter, getTopLevelData);
            MarshalHelper.FreeCharPtr(nativeForGamename);
            MarshalHelper.FreeCharPtr(nativeFromGamename);
            MarshalHelper.FreeCharPtr(nativeFromKey);
            MarshalHelper.FreeCharPtr(nativeFilter);
        }

        public void Release()
        {
            GC.SuppressFinalize(this);
            // Finalization is suppressed first and the base finalizer is then called directly, so
            // its cleanup runs now and not again later.
            base.Finalize();
        }

        private unsafe VEGM3ListSource* gm3ListSource;
    }
}
