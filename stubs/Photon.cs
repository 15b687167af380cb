// Stand-in for the network library (Photon PUN): a local room model. Creating a room makes this
// client its master client, joining one makes it a guest; neither works unconnected or in a room.
using System.Runtime.CompilerServices;

namespace Photon.Realtime
{
    public class Player
    {
        public bool IsMasterClient { get; internal set; }
    }
}

namespace Photon.Pun
{
    // Inside the namespace, so that it wins over the game's Player.
    using Photon.Realtime;

    public static class PhotonNetwork
    {
        public static bool IsConnected { get; private set; }
        private static bool InRoom;
        public static Player LocalPlayer { get; } = new();

        public static void ConnectUsingSettings()
        {
            IsConnected = true;
            InRoom = LocalPlayer.IsMasterClient = false;
        }

        // Never inlined, so that the plug-in's patches always run.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateRoom(string roomName)
        {
            if (!IsConnected || InRoom) return false;
            return InRoom = LocalPlayer.IsMasterClient = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool JoinRoom(string roomName)
        {
            if (!IsConnected || InRoom) return false;
            LocalPlayer.IsMasterClient = false;
            return InRoom = true;
        }

        // The room hands the master client on when its master client leaves.
        public static bool SetMasterClient(Player masterClientPlayer) => InRoom && (masterClientPlayer.IsMasterClient = true);
    }
}
