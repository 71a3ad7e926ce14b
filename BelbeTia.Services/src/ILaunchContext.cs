/*
 * Read-only view of the values a game launch needs: whether play is single-player or hosted, the
 * server's address, port and password, the player's identity, and lobby, room and in-game details.
 * It exposes properties only, with no setters or methods.
 */
namespace BelbeTia.Services
{
    public interface ILaunchContext
    {
        bool IsSinglePlayer { get; }
        bool IsHost { get; }
        string LocalIP { get; }
        string ServerIP { get; }
        /// <summary>
        /// The port and counts such as MaxClients are strings, so callers must parse them before
        /// doing arithmetic.
        /// </summary>
        string ServerPort { get; }
        string ServerPW { get; }
        string AllIPs { get; }

        string GameTypeCmd { get; }

        string GameType { get; }
        string GameVariant { get; }

        string MaxClients { get; }
        string PlayerEmail { get; }
        string PlayerName { get; }
        string PlayerPID { get; }
        string PlayerPW { get; }
        string PlayerFirstName { get; }
        string PlayerLastName { get; }
        string PlayerPicID { get; }
        string NumBuddies { get; }
        string RoomName { get; }
        string GroupID { get; }
        string Location { get; }
        string ChatName { get; }
        string GPName { get; }
        string NumPlayers { get; }
        string HostData { get; }
        string Extra { get; }

        string GPLocationString { get; }
        string InGameName { get; }
        string InGamePassword { get; }
        string InGameCharacter { get; }
    }
}
