/*
 * BepInEx entry point that binds the mod's settings, publishes them through static properties, and
 * starts the runtime pieces. Awake binds every config entry, then stores Instance and Log, then
 * creates a persistent host object carrying the spawner and GUI components, and finally applies
 * all Harmony patches in the assembly. The static properties read and write the bound entries
 * through Instance. They are only usable after Awake has run; before that Instance is null.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using ItemSpawner;
using Photon.Pun;
using RandomItemGeneratingGUI;
using System.Linq;
using UnityEngine;
using static RandomItemGenerating.Plugin;
namespace RandomItemGenerating;

[BepInAutoPlugin(id: "com.Zalnevo.RandomItemGenerating", name: "RandomItemGenerating", version: "1.1.3")]
public partial class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Any value other than Off enables the in-hand fallback that Spawn uses after every other slot
    /// has failed.
    /// </summary>
    public enum SpawnInHandMode
    {
        Off,
        SpawnInHandLast
    }


    private ConfigEntry<int> configSpawnIntervalSeconds = null!;
    private ConfigEntry<bool> configSameItemForAll = null!;
    private ConfigEntry<bool> configRemoveDuplicateChessPieces = null!;
    private ConfigEntry<bool> configRemoveProblematicItems = null!;
    private ConfigEntry<bool> configAddToBackpackNext = null!;
    private ConfigEntry<string> configDisabledItems = null!;
    public static ConfigEntry<SpawnInHandMode> configSpawnInHandMode = null!;
    private ConfigEntry<KeyCode> configToggleKey = null!;
    /// <summary>
    /// Setters write through to the config entry, so BepInEx persists the value and applies its
    /// range rule.
    /// </summary>
    public static int SpawnIntervalSeconds
    {
        get => Instance.configSpawnIntervalSeconds.Value;
        set => Instance.configSpawnIntervalSeconds.Value = value;
    }
    public static bool sameItemForAll
    {
        get => Instance.configSameItemForAll.Value;
        set => Instance.configSameItemForAll.Value = value;
    }
    public static bool removeDuplicateChessPieces
    {
        get => Instance.configRemoveDuplicateChessPieces.Value;
        set => Instance.configRemoveDuplicateChessPieces.Value = value;
    }
    public static bool removeProblematicItems
    {
        get => Instance.configRemoveProblematicItems.Value;
        set => Instance.configRemoveProblematicItems.Value = value;
    }
    public static bool addToBackpackNext
    {
        get => Instance.configAddToBackpackNext.Value;
        set => Instance.configAddToBackpackNext.Value = value;
    }
    public static string disabledItems
    {
        get => Instance.configDisabledItems.Value;
        set => Instance.configDisabledItems.Value = value;
    }
    /// <summary>
    /// Read-only here; it can only be changed in the config file.
    /// </summary>
    public static KeyCode toggleKey
    {
        get => Instance.configToggleKey.Value;
    }

    internal static new ManualLogSource Log { get; private set; } = null!;
    public static Plugin Instance
    {
        get => _instance;
        private set => _instance = value;
    }

    private static Plugin _instance;

    /// <summary>
    /// The section and key strings, not the field names, identify saved values, so renaming a key
    /// drops what users already saved.
    /// </summary>
    private void Awake()
    {
        configToggleKey = Config.Bind(
            "General",
            "ToggleKey",
            KeyCode.F1,
            "The button to toggle the Configuration GUI."
        );
        // AcceptableValueRange makes BepInEx clamp the value, so a saved 2 becomes 5 and a saved
        // 400 becomes 300.
        configSpawnIntervalSeconds = Config.Bind(
            "General",
            "SpawnTimerSeconds",
            30, // Default value
            new ConfigDescription(
                "The interval (in seconds) between item spawns.",
                new AcceptableValueRange<int>(5, 300)
            )
        );
        configSameItemForAll = Config.Bind("General", "SameItemForAll", false, "If true, all players receive the same item ID for the current spawn cycle.");
        configRemoveDuplicateChessPieces = Config.Bind("General", "Filter&DisableUnusedDuplicateItems", true, "If true, this will filter and remove all duplicate chess pieces from the random spawn item pool");
        configRemoveProblematicItems = Config.Bind("General", "ExlcudeProblematicItems", true, "If true, this will filter and remove the Skull, Golden Grappling Hook, and Scouts Honor from random spawn item pool");
        configAddToBackpackNext = Config.Bind("General", "AddToBackpackAndFannypack", false, "If true, Items will also spawn in empty backpack or fannypack slots");
        // Stored as one string with names separated by semicolons.
        configDisabledItems = Config.Bind("General", "DisabledItems", "ScoutsHonor;Skull;Cheat Compass 1;Cheat Compass;Warp Compass;ScoutmasterSoul;RitualDagger;Passport;ClimbingChalk", "A list of all the items that are disabled");
        configSpawnInHandMode = Config.Bind("General", "SpawnInHandMode", SpawnInHandMode.Off, "Off, Spawn In Hand for Tempslot");
        // Instance and Log are set before the components are added, because those components read
        // the static properties and log through Log.
        Instance = this;
        Log = base.Logger;
        Log.LogInfo($"Plugin {Name} is loaded!");

        // Add a component to a GameObject to start handling the logic
        GameObject host = new("ItemSpawnerHost");
        host.AddComponent<ItemSpawner.ItemSpawner>();
        host.AddComponent<RandomItemGeneratingGUI.RandomItemGeneratingGUI>();
        // Keeps the spawner coroutine and the GUI alive across scene loads.
        DontDestroyOnLoad(host);

        // Apply Harmony patches
        var harmony = new HarmonyLib.Harmony(Id);
        // PatchAll also installs the room postfixes that the spawner relies on.
        harmony.PatchAll();
    }
}
