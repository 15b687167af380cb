// Stand-in for the game's own classes: its item database, characters, players, item slots and
// the instance data that a worn backpack carries.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the game's item database, characters and inventories in memory: Player.AddItem puts an
/// item with a Backpack component into an empty backpack slot, otherwise into the first empty of
/// three item slots, returning false when none is free, and SpawnItemInHand fills the temporary
/// slot.
/// </summary>
public class Item : MonoBehaviour
{
    public ushort itemID;
    public ItemInstanceData data;
}

public class Backpack : MonoBehaviour { }

public class ItemDatabase
{
    public static ItemDatabase Instance = new();
    public List<Item> Objects = new();
}

public class Character : MonoBehaviour
{
    public static List<Character> AllCharacters = new();
    public static Character localCharacter;
    public CharacterData data = new();
    public Player player = new();
    public CharacterRefs refs = new();

    // The first character made is this client's.
    private void Awake()
    {
        refs.items.player = player;
        AllCharacters.Add(this);
        localCharacter ??= this;
    }
}

public class CharacterData
{
    public bool dead, fullyPassedOut;
}

public class CharacterRefs
{
    public CharacterAfflictions afflictions = new();
    public CharacterItems items = new();
}

public class CharacterAfflictions
{
    // Carried weight only slows the character, and nothing here moves.
    public void UpdateWeight() { }
}

public class CharacterItems
{
    internal Player player;
    public void SpawnItemInHand(string itemName) =>
        player.tempFullSlot.SetItem(ItemDatabase.Instance.Objects.First(i => i.name == itemName), new ItemInstanceData(Guid.NewGuid()));
}

public class Player
{
    public ItemSlot[] itemSlots = { new(), new(), new() };
    public ItemSlot backpackSlot = new(), tempFullSlot = new();

    public bool AddItem(ushort itemID, out ItemSlot slot)
    {
        Item item = ItemDatabase.Instance.Objects.First(i => i.itemID == itemID);
        slot = item.GetComponent<Backpack>() && backpackSlot.IsEmpty() ? backpackSlot : itemSlots.FirstOrDefault(s => s.IsEmpty());
        if (slot == null) return false;
        var data = new ItemInstanceData(Guid.NewGuid());
        // A worn backpack or fannypack has slots of its own.
        if (slot == backpackSlot) data.entries[DataEntryKey.BackpackItemData] = new BackpackData();
        slot.SetItem(item, data);
        return true;
    }
}

public class ItemSlot
{
    public Item prefab;
    public ItemInstanceData data;
    public bool IsEmpty() => prefab == null;
    public string GetPrefabName() => prefab.name;
    public void SetItem(Item item, ItemInstanceData data) => (prefab, this.data) = (item, data);
}

public enum DataEntryKey { BackpackItemData }

public class BackpackData
{
    public ItemSlot[] itemSlots = { new(), new(), new(), new() };
}

public class ItemInstanceData(Guid guid)
{
    public Guid guid = guid;
    public Dictionary<DataEntryKey, object> entries = new();
    public bool TryGetDataEntry<T>(DataEntryKey key, out T value) where T : class => (value = entries.GetValueOrDefault(key) as T) != null;
}

public static class ItemInstanceDataHandler
{
    // Nothing here looks instance data up again.
    public static void AddInstanceData(ItemInstanceData data) { }
}
