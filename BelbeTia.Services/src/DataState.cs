using System;

namespace BelbeTia.Services
{
    /// <summary>
    /// The steps of a service data update, in the order they run: the manager rewinds to an
    /// earlier step by comparing the numbers, so keep this order. Idle is before any update.
    /// </summary>
    public enum DataState
    {
        Idle,
        GetModify,
        GetModifyDone,
        GetDetect,
        GetDetectDone,
        GetFull,
        GetFullDone,
        GetFile,
        GetFileDone,
        GetServiceFiles,
        GetServiceFilesDone,
        UpdateComplete,
        Aborting
    }
}
