// The host's part: a small world, the plug-in loaded as the mod loader loads it, a hosted room and
// the game's frames.
using System;
using System.Linq;
using Photon.Pun;
using RandomItemGenerating;
using UnityEngine;

string[] names = { "Rope", "Bandage", "Backpack", "Fannypack" };
for (int i = 0; i < names.Length; i++)
{
    var item = new GameObject(names[i]).AddComponent<Item>();
    item.itemID = (ushort)i;
    if (i > 1) item.gameObject.AddComponent<Backpack>();
    ItemDatabase.Instance.Objects.Add(item);
}
foreach (string name in new[] { "Local", "Friend", "Guest" }) new GameObject(name).AddComponent<Character>();
new GameObject("BepInEx_Manager").AddComponent<Plugin>();
PhotonNetwork.ConnectUsingSettings();
PhotonNetwork.CreateRoom("Room");

Engine.Press(Plugin.toggleKey);
Engine.Advance(1);
Console.WriteLine(Engine.Drawn);
// Through the window, only the backpacks are left for the next cycles.
Engine.Act("DisabledItems", "Rope;Bandage");
for (int cycle = 1; cycle <= 3; cycle++)
{
    if (cycle > 1) Engine.Advance(Plugin.SpawnIntervalSeconds);
    Console.WriteLine($"After cycle {cycle}:");
    foreach (var player in Character.AllCharacters.Select(c => c.player))
        Console.WriteLine("  " + string.Join(" | ", player.itemSlots.Append(player.backpackSlot).Append(player.tempFullSlot)
            .Select(slot => slot.IsEmpty() ? "-" : slot.GetPrefabName())));
}
