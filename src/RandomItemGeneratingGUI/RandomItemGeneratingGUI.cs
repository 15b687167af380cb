using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static RandomItemGenerating.Plugin;
namespace RandomItemGeneratingGUI
{
    public class RandomItemGeneratingGUI : MonoBehaviour
    {
        /// <summary>
        /// What ItemSpawner draws from: randomItemPool less disabled, problematic and duplicate items.
        /// </summary>
        public static Item[] spawningRandomItemPool;
        // The items that the ExlcudeProblematicItems description names.
        private static readonly string[] problematicItems = { "Skull", "Scouts Honor", "Golden Grappling Hook" };
        private bool showWindow;

        // Built in Awake, not Start, so the spawner's first cycle, run from its Start, has a pool.
        private void Awake() => BuildPool();

        private void Update()
        {
            if (Input.GetKeyDown(toggleKey)) showWindow = !showWindow;
        }

        private void OnGUI()
        {
            if (!showWindow) return;
            GUI.changed = false;
            GUILayout.Label("SpawnTimerSeconds");
            SpawnIntervalSeconds = (int)GUILayout.HorizontalSlider(SpawnIntervalSeconds, 5, 300);
            sameItemForAll = GUILayout.Toggle(sameItemForAll, "SameItemForAll");
            removeDuplicateChessPieces = GUILayout.Toggle(removeDuplicateChessPieces, "Filter&DisableUnusedDuplicateItems");
            removeProblematicItems = GUILayout.Toggle(removeProblematicItems, "ExlcudeProblematicItems");
            addToBackpackNext = GUILayout.Toggle(addToBackpackNext, "AddToBackpackAndFannypack");
            GUILayout.Label("SpawnInHandMode");
            configSpawnInHandMode.Value = (SpawnInHandMode)GUILayout.Toolbar((int)configSpawnInHandMode.Value, Enum.GetNames(typeof(SpawnInHandMode)));
            GUILayout.Label("DisabledItems");
            disabledItems = GUILayout.TextField(disabledItems);
            if (GUI.changed) BuildPool();
        }

        private static void BuildPool()
        {
            // Names may hold spaces, so only the semicolons separate them.
            string[] disabled = disabledItems.Split(';', StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<Item> pool = ItemSpawner.ItemSpawner.randomItemPool.Where(item => !disabled.Contains(item.name));
            if (removeProblematicItems) pool = pool.Where(item => !problematicItems.Contains(item.name));
            // Of items that share a name, the first in the pool is kept.
            if (removeDuplicateChessPieces) pool = pool.DistinctBy(item => item.name);
            spawningRandomItemPool = pool.ToArray();
        }
    }
}
