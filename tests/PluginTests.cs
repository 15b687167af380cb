/*
 * Exercises the random-item plug-in end to end through static engine, network and item-database
 * helpers. A static constructor seeds the item database once, and each test's constructor resets
 * the engine, characters and connection before loading the plug-in. Tests then advance simulated
 * time, press keys or set window controls, and check what each character holds or what the
 * spawning pool contains. Tests run one at a time because all of this state is static.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using Photon.Pun;
using RandomItemGenerating;
using UnityEngine;
using Xunit;
using static ItemSpawner.ItemSpawner;
using static RandomItemGenerating.Plugin;

// Plugin, ItemSpawner and the stand-ins keep their state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    /// <summary>
    /// The two "Knight" entries give the duplicate filter something to drop. Each item's ID is its
    /// index in this array.
    /// </summary>
    private static readonly string[] names = { "Rope", "Backpack", "Fannypack", "Golden Grappling Hook", "Knight", "Knight", "Cheat Compass" };
    private static readonly StringWriter log = new();
    private readonly Character[] characters;

    static PluginTests()
    {
        // Filled before ItemSpawner copies the database into randomItemPool.
        for (int i = 0; i < names.Length; i++)
        {
            var item = new GameObject(names[i]).AddComponent<Item>();
            item.itemID = (ushort)i;
            // Only "Backpack" and "Fannypack" end in "pack", so only they become backpacks.
            if (names[i].EndsWith("pack")) item.gameObject.AddComponent<Backpack>();
            ItemDatabase.Instance.Objects.Add(item);
        }
        // Console output is captured so a test can search it for a logged "spawn failed".
        Console.SetOut(log);
    }

    // A new game: two characters, the plug-in loaded as the example loads it, and a connection.
    public PluginTests()
    {
        // Reset first, because characters and the local character would otherwise carry over from
        // the previous test.
        Engine.Reset();
        Character.AllCharacters.Clear();
        Character.localCharacter = null;
        characters = new[] { "Local", "Friend" }.Select(name => new GameObject(name).AddComponent<Character>()).ToArray();
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        PhotonNetwork.ConnectUsingSettings();
        // Cleared so a room created in an earlier test does not enable spawning here.
        LastHostedThisLobby = false;
    }

    private static Item Find(string name) => ItemDatabase.Instance.Objects.First(item => item.name == name);
    /// <summary>
    /// Reads item slots, then the backpack slot, then the hand slot, in that order, keeping only
    /// non-empty ones. The order of the expected arrays below depends on this.
    /// </summary>
    private static string[] Held(Character c) => c.player.itemSlots.Append(c.player.backpackSlot).Append(c.player.tempFullSlot)
        .Where(slot => !slot.IsEmpty()).Select(slot => slot.GetPrefabName()).ToArray();
    /// <summary>
    /// Counts follow AllCharacters order: Local, Friend, then any characters a test adds.
    /// </summary>
    private static int[] Counts() => Character.AllCharacters.Select(c => Held(c).Length).ToArray();
    private static string Pool() => string.Join(";", RandomItemGeneratingGUI.RandomItemGeneratingGUI.spawningRandomItemPool.Select(item => item.name));

    [Fact]
    public void Loading_BindsDefaults_CreatesTheHost_AndPatchesTheRoomCalls()
    {
        // "ScoutsHonor;Skull;" is 18 characters long, so only the start of the default disabled
        // list is compared.
        Assert.Equal((KeyCode.F1, 30, false, true, true, false, SpawnInHandMode.Off, "ScoutsHonor;Skull;"), (toggleKey, SpawnIntervalSeconds,
            sameItemForAll, removeDuplicateChessPieces, removeProblematicItems, addToBackpackNext, configSpawnInHandMode.Value, disabledItems[..18]));
        var host = GameObject.Find("ItemSpawnerHost");
        Assert.NotNull(host.GetComponent<ItemSpawner.ItemSpawner>());
        Assert.NotNull(host.GetComponent<RandomItemGeneratingGUI.RandomItemGeneratingGUI>());
        foreach (string call in new[] { "CreateRoom", "JoinRoom" })
            Assert.Contains(Harmony.GetPatchInfo(typeof(PhotonNetwork).GetMethod(call)).Postfixes, patch => patch.owner == "com.Zalnevo.RandomItemGenerating");
    }

    [Fact]
    public void SpawnCycle_GivesEachActivePlayerAnItemEveryInterval_AndGoesOnAfterAFailure()
    {
        // An inactive character is counted but never given anything, so its count stays 0.
        new GameObject("Away").AddComponent<Character>().gameObject.SetActive(false);
        PhotonNetwork.CreateRoom("Room");
        // The first cycle runs as soon as the room exists. Thirty seconds therefore give one item
        // each, and the next second crosses the 30-second mark and gives a second.
        Engine.Advance(30);
        Assert.Equal(new[] { 1, 1, 0 }, Counts());
        Engine.Advance(1);
        Assert.Equal(new[] { 2, 2, 0 }, Counts());

        // A character missing its parts fails the cycle, which is logged; the next one still runs.
        var data = characters[0].data;
        // With data missing, the whole cycle fails, and no one gains an item from it.
        characters[0].data = null;
        Engine.Advance(30);
        Assert.Contains("spawn failed", log.ToString());
        characters[0].data = data;
        Engine.Advance(30);
        Assert.Equal(new[] { 3, 3, 0 }, Counts());
    }

    [Fact]
    public void SameItemForAll_GivesEveryPlayerTheCyclesItem()
    {
        var third = new GameObject("Third").AddComponent<Character>();
        sameItemForAll = true;
        PhotonNetwork.CreateRoom("Room");
        // 61 seconds cover the cycles at 0, 30 and 60, so there are three items.
        Engine.Advance(61);
        Assert.Equal(3, Held(third).Length);
        Assert.All(characters, c => Assert.Equal(Held(third), Held(c)));
    }

    [Fact]
    public void Spawn_PutsTheItemWhereItFits()
    {
        var (local, friend) = (characters[0], characters[1]);
        // A dead or fully passed-out character receives nothing.
        local.data.dead = friend.data.fullyPassedOut = true;
        foreach (var c in characters) Spawn(Find("Rope"), c);
        Assert.Empty(Held(local).Concat(Held(friend)));
        local.data.dead = friend.data.fullyPassedOut = false;

        // A backpack goes into the empty backpack slot, anything else into the first empty item slot.
        foreach (string name in new[] { "Backpack", "Backpack", "Rope", "Rope", "Rope" }) Spawn(Find(name), local);
        // The first Backpack fills the backpack slot and the second takes the first item slot. Two
        // Ropes fill the rest, and the third is dropped because hand mode is off by default.
        Assert.Equal(new[] { "Backpack", "Rope", "Rope", "Backpack" }, Held(local));

        // Then into any slot of the worn backpack, and into the hand once all is full.
        addToBackpackNext = true;
        configSpawnInHandMode.Value = SpawnInHandMode.SpawnInHandLast;
        // Four Knights fill the worn backpack, and the fifth goes to the hand slot.
        for (int i = 0; i < 5; i++) Spawn(Find("Knight"), local);
        local.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackItemData, out BackpackData backpack);
        Assert.All(backpack.itemSlots.Append(local.player.tempFullSlot), slot => Assert.Equal("Knight", slot.GetPrefabName()));

        // A fannypack takes only its first two slots.
        for (int i = 0; i < 7; i++) Spawn(Find(i == 0 ? "Fannypack" : "Rope"), friend);
        friend.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackItemData, out BackpackData fannypack);
        Assert.Equal(new[] { false, false, true, true }, fannypack.itemSlots.Select(slot => slot.IsEmpty()));
        Assert.Equal("Rope", friend.player.tempFullSlot.GetPrefabName());
    }

    [Fact]
    public void Pool_LeavesOutDisabledProblematicAndDuplicateItems()
    {
        Engine.Press(KeyCode.F1);
        // The empty entry between the semicolons is ignored. A frame must pass before the window's
        // change reaches the pool.
        Engine.Act("DisabledItems", "Cheat Compass;;Rope");
        Engine.Advance(1);
        // The Golden Grappling Hook is left out as problematic, and the second Knight as a
        // duplicate.
        Assert.Equal("Backpack;Fannypack;Knight", Pool());
        Engine.Act("ExlcudeProblematicItems", false);
        Engine.Act("Filter&DisableUnusedDuplicateItems", false);
        Engine.Advance(1);
        // With both filters off, the hook and both Knights return, while Rope and Cheat Compass
        // stay disabled.
        Assert.Equal("Backpack;Fannypack;Golden Grappling Hook;Knight;Knight", Pool());
    }

    [Fact]
    public void Window_OpensOnTheToggleKey_ChangesTheNextCyclesPool_AndCloses()
    {
        Engine.Press(toggleKey);
        Engine.Act("DisabledItems", "Rope;Fannypack;Knight;Cheat Compass");
        Engine.Advance(1);
        foreach (string setting in new[] { "SpawnTimerSeconds", "SameItemForAll", "Filter&DisableUnusedDuplicateItems", "ExlcudeProblematicItems", "AddToBackpackAndFannypack", "SpawnInHandMode", "DisabledItems" })
            Assert.Contains(setting, Engine.Drawn);
        Assert.Equal("Rope;Fannypack;Knight;Cheat Compass", disabledItems);
        PhotonNetwork.CreateRoom("Room");
        Engine.Advance(30);
        // Only Backpack remains in the pool, because the hook is still excluded as problematic.
        Assert.All(characters, c => Assert.Equal(new[] { "Backpack" }, Held(c)));

        Engine.Press(toggleKey);
        Engine.Advance(1);
        // A second press closes the window, so nothing is drawn.
        Assert.Empty(Engine.Drawn);
    }

    [Fact]
    public void RoomPatches_SpawnOnlyInARoomThisClientCreated()
    {
        Assert.True(PhotonNetwork.CreateRoom("Mine"));
        Engine.Advance(1);
        Assert.Equal(new[] { 1, 1 }, Counts());

        // A guest whose CreateRoom fails does not spawn, even once it is master client.
        PhotonNetwork.ConnectUsingSettings();
        Assert.True(PhotonNetwork.JoinRoom("Theirs"));
        // CreateRoom fails while already in a room.
        Assert.False(PhotonNetwork.CreateRoom("Mine"));
        Assert.True(PhotonNetwork.SetMasterClient(PhotonNetwork.LocalPlayer));
        Engine.Advance(30);
        // Becoming master client does not start spawning, so counts stay at their earlier values.
        Assert.Equal(new[] { 1, 1 }, Counts());
    }
}
