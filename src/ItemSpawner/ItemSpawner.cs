/*
 * Periodically hands random items to the active players, but only while the local client is the
 * master client and created the current room. A coroutine calls SpawnARandomItem once per
 * interval. That method draws items from the spawning pool and passes each one to Spawn. Spawn
 * tries, in order: the backpack slot for backpack items, a free inventory slot, a free bag slot,
 * and the hand. Settings are read live through the plugin's static properties, so a change applies
 * from the next cycle.
 */
using Photon.Pun;
using RandomItemGenerating;
using RandomItemGeneratingGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ItemInstanceDataHandler;
using static RandomItemGenerating.Plugin;
using static RandomItemGeneratingGUI.RandomItemGeneratingGUI;
namespace ItemSpawner
{
    public class ItemSpawner : MonoBehaviour
    {

        /// <summary>
        /// Points at the first ItemSpawner whose Start ran; later instances still run their own
        /// loops but never replace it.
        /// </summary>
        public static ItemSpawner Instance { get; private set; }

        private static readonly System.Random random = new();
        /// <summary>
        /// Copied once from the database list at type initialization, so later changes to the
        /// database do not reach it.
        /// </summary>
        public static List<Item> randomItemPool = new(ItemDatabase.Instance.Objects);
        /// <summary>
        /// Written by the Harmony room postfixes; true only when a CreateRoom after the last
        /// JoinRoom succeeded.
        /// </summary>
        public static bool LastHostedThisLobby = false;
        private void Start()
        {
            if (Instance == null) Instance = this;
            Plugin.Log.LogInfo($"Starting to spawn items soon");
            StartCoroutine(SpawnRoutine());
        }

        /// <summary>
        /// Loops for the life of the component. The yield must stay outside the try, because C#
        /// rejects a yield return inside a try that has a catch. As a result, a failed attempt
        /// still waits the full interval. The interval is reread on each pass.
        /// </summary>
        private IEnumerator SpawnRoutine()
        {
            while (true)
            {
                try
                {
                    // Joined clients, and a master who joined rather than created the room, never
                    // spawn anything.
                    if(PhotonNetwork.LocalPlayer.IsMasterClient && LastHostedThisLobby)
                        SpawnARandomItem();
                }
                catch (Exception ex)
                {
                    Plugin.Log.LogWarning($"[ERROR] Spawning logic failed: {ex.Message}");
                }
                yield return new WaitForSeconds(SpawnIntervalSeconds);
            }
        }
        public void SpawnARandomItem()
        {

            try
            {
                Item item = new();
                if (spawningRandomItemPool.Length != 0)
                {
                    // Inactive or null characters are dropped, and ToList fixes the list before
                    // any spawning begins.
                    List<Character> activePlayers = Character.AllCharacters.Where(plr => plr != null && plr.gameObject.activeSelf).ToList();
                    for (int i = 0; i < activePlayers.Count; i++)
                    {
                        // With sameItemForAll on, only the draw at index 0 happens, so three
                        // players all get that one item. The draw at i == 0 also means the item
                        // from new() never reaches Spawn.
                        if (i == 0 || !sameItemForAll)
                        {
                            // Next excludes its upper bound, so a pool of 4 gives indices 0 to 3.
                            item = spawningRandomItemPool[random.Next(0, spawningRandomItemPool.Length)];
                        }
                        Spawn(item, activePlayers[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning($"Finding random item to spawn failed: {ex.Message}");
            }
        }

        public static void Spawn(Item item, Character player)
        {
            if(PhotonNetwork.IsConnected && Character.localCharacter) // master/host trying to spawn to one player
            {
                // Dead or passed-out players get nothing this cycle; there is no retry.
                if (player.data.dead || player.data.fullyPassedOut) { return; }

                try
                {
                    if (item.gameObject.GetComponent<Backpack>() != null && player.player.backpackSlot.IsEmpty() )
                    {
                        player.player.AddItem(item.itemID, out _);
                    }
                    else
                    {
                        bool spawned = false;
                        // The loop only detects whether some slot is free; AddItem is called once
                        // and picks the slot itself.
                        for (int i = 0; i < player.player.itemSlots.Length; i++)
                        {
                            if (player.player.itemSlots[i].IsEmpty())
                            {
                                player.player.AddItem(item.itemID, out _);
                                spawned = true;
                                player.refs.afflictions.UpdateWeight();
                                break;
                            }
                        }
                        if (addToBackpackNext && !spawned && !player.player.backpackSlot.IsEmpty())
                        {
                            player.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackItemData, out BackpackData backpackData);
                            var backpackPrefab = player.player.backpackSlot.GetPrefabName();

                            if (backpackPrefab == "Fannypack" || backpackPrefab == "Backpack")
                            {
                                for (int i = 0; i < backpackData.itemSlots.Length; i++)
                                {
                                    // A fannypack accepts only indices 0 and 1, while a backpack
                                    // accepts any index.
                                    if (backpackData.itemSlots[i].IsEmpty() && (backpackPrefab == "Fannypack" && i <= 1 || backpackPrefab == "Backpack"))
                                    {
                                        item.data = new ItemInstanceData(Guid.NewGuid());
                                        AddInstanceData(item.data);
                                        backpackData.itemSlots[i].SetItem(item, item.data);
                                        player.refs.afflictions.UpdateWeight();
                                        spawned = true;
                                        break;
                                    }
                                }
                            }
                            else Plugin.Log.LogWarning($"BackpackData doesn't seem to exist here... hmm ");
                        }
                        // Last fallback: any mode other than Off spawns the item in hand by name
                        // when the temporary slot is free. If even that slot is taken, the player
                        // silently gets nothing.
                        if (configSpawnInHandMode.Value != SpawnInHandMode.Off && !spawned && player.player.tempFullSlot.IsEmpty())
                        {
                            player.refs.items.SpawnItemInHand(item.name);
                        }

                    }

                }
                catch (Exception ex)
                {
                    // Logging here lets SpawnARandomItem continue with the next player.
                    Plugin.Log.LogWarning($"Finding random item to spawn failed for item '{item?.name}':\n{ex}");
                }

            }
        }

    }
}
