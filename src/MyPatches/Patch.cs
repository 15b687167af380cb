/*
 * Harmony postfixes keep LastHostedThisLobby current: joining any room clears it, and creating a
 * room sets it to whether CreateRoom succeeded.
 */
using HarmonyLib;
using Photon.Pun;
using static ItemSpawner.ItemSpawner;

namespace MyPatches
{
    [HarmonyPatch(typeof(PhotonNetwork), nameof(PhotonNetwork.JoinRoom))]
    public static class JoinRoomPatch
    {
        [HarmonyPostfix]
        public static void Postfix(string roomName, bool __result)
        {
            // Cleared whatever JoinRoom returned.
            LastHostedThisLobby = false;
        }
    }
    [HarmonyPatch(typeof(PhotonNetwork), nameof(PhotonNetwork.CreateRoom))]
    public static class CreateRoomPatch
    {
        [HarmonyPostfix]
        public static void PostFix(bool __result)
        {
            LastHostedThisLobby = __result;
        }
    }
}
