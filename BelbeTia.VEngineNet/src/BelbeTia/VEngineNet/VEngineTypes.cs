using System;
using System.Runtime.InteropServices;

namespace BelbeTia.VEngineNet
{
    public enum BatchUpdateState
    {
        Begin,

        SourceUpdate,

        Ping,

        TopLevelQuery,

        TopLevelQueryWithPing,

        FullData,

        Done
    }

    /// <summary>
    /// Bit flags that can be combined. Ping has the value 2 because it follows 1 implicitly.
    /// </summary>
    public enum BatchUpdateSteps
    {
        SourceUpdate = 1,

        Ping,

        TopLevelQuery = 4,

        TopLevelQueryWithPing = 8,

        FullData = 16
    }

    public enum ClientFilterError
    {
        None,

        MissingOperator,

        MissingOperand,

        ParenOverageRight,

        ParenOverageLeft,

        StringLiteral,

        MissingIs,

        /// <summary>
        /// Has the explicit value 7, which leaves 6 unused.
        /// </summary>
        MissingNull = 7
    }

    public enum ClientFilterType
    {
        NoFilter,

        SQL,

        Callback,

        SQLAndCallback,

        SQLOrCallback
    }

    public delegate void FullDataEnumDelegate(int serverIndex, string key, string value, KeyType keyType, int index);

    public interface IVEngineAsyncCallbacks
    {
        void ItemCountUpdated(int newCount);

        void VisibleItemUpdated(int firstUpdatedDisplayIndex, int lastUpdatedDisplayIndex);

        void VisibleItemUpdated(int displayIndex);

        void VisibleRangeUpdated(int firstItemVisible, int delta);

        void SelectedItemUpdated(int selectedItemIndex);

        void BatchUpdateProgress(BatchUpdateState currentStep, int curStepPercent);

        void FullDataUpdated(int serverIndex);
    }

    /// <summary>
    /// Callbacks the engine makes inline on its own thread while it builds the display, so they
    /// cannot be marshalled to another thread.
    /// </summary>
    public unsafe interface IVEngineSyncCallbacks
    {
        /// <summary>
        /// True keeps the server in the display.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ClientFilter(VEngine* vEngine, int serverIndex);

        /// <summary>
        /// Compares two servers: less than zero puts serverIndex1 first, zero leaves the order to
        /// the engine.
        /// </summary>
        int ClientSort(VEngine* vEngine, int serverIndex1, int serverIndex2);
    }

    public enum KeyType
    {
        Server,

        Player,

        Team
    }

    /// <summary>
    /// Ping sentinels at the top of the ushort range that GetPing returns. NotResponding is 65534
    /// and NotPinged is 65535.
    /// </summary>
    public enum PingValues
    {
        NotResponding = 65534,

        NotPinged
    }

    public enum QueryType
    {
        Ping,

        TopLevelQuery,

        TopLevelQueryAndPing,

        FullQuery,

        FullQueryAndPing
    }

    /// <summary>
    /// How the engine stores the value of a top-level rule.
    /// </summary>
    public enum RuleStorageMethod
    {
        String,

        Int
    }

    /// <summary>
    /// The kind of server list a GM3 list source asks the master server for.
    /// </summary>
    public enum ServerType
    {
        Internet,

        Lan
    }

    public delegate void TLDCallbackDelegate(int serverIndex, string key);

    /// <summary>
    /// Bit flags: where the engine takes a top-level rule's value from. MasterServer is the list a
    /// source gets when it asks for top-level data; ServerQuery is the server's own answer.
    /// </summary>
    [Flags]
    public enum TldObtainFrom
    {
        MasterServer = 1,

        ServerQuery
    }

    /// <summary>
    /// Bit flags: a server's state byte can hold several at once. HasTLD has the value 2.
    /// </summary>
    public enum VEServerState
    {
        Pinged = 1,

        HasTLD,

        HasFull = 4,

        PingFailed = 8,

        Querying = 16,

        QueryFailed = 32
    }
}
