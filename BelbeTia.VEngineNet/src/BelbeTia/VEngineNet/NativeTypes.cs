// Opaque native engine objects. Managed code only holds pointers to them; their layout belongs
// to the engine.

/// <summary>
/// A native server-list engine.
/// </summary>
public struct VEngine
{
}

/// <summary>
/// A native source of servers for an engine.
/// </summary>
public struct VEListSource
{
}

/// <summary>
/// A native list source that asks the master server for one game's servers. It starts at the
/// same address as its VEListSource base.
/// </summary>
public struct VEGM3ListSource
{
}

/// <summary>
/// The engine's table of synchronous callbacks (client filter and sort).
/// </summary>
public struct VEngineSyncCallbacks
{
}

/// <summary>
/// The engine's table of asynchronous callbacks (progress, counts and updated items).
/// </summary>
public struct VEngineAsyncCallbacks
{
}

namespace BelbeTia.VEngineNet
{
    /// <summary>
    /// A native object that implements both callback tables and forwards each call to the
    /// callbacks it was created with.
    /// </summary>
    public struct VECallbacksDispatch
    {
    }
}
