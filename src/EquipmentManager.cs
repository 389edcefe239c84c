using System;
using System.Collections.Generic;
using Renredor.Client.PacketHandlers;
using Networkshared.Packets.ServerClient;
using UnityEngine;

/// <summary>
/// The local character's equipped items, one per EquipmentSlot. The weapon goes on to
/// CharacterAttack, the boots to CharacterAttack and to PlayerMovement's speed, and the backpack
/// to ContainerManager.
/// </summary>
public class EquipmentManager : Singleton<EquipmentManager>
{
    [SerializeField]
    private Character character;

    /// <summary>
    /// Indexed by (int)EquipmentSlot; null is an empty slot.
    /// </summary>
    public Item[] currentEquipment = new Item[Enum.GetValues(typeof(EquipmentSlot)).Length];

    public Character Character => character;

    /// <summary>
    /// The equipment status can arrive before the character exists; what was stored by then is
    /// handed to the character here.
    /// </summary>
    public void SetPlayer(Character character)
    {
        if (this.character == character)
        {
            return;
        }

        this.character = character;

        if (currentEquipment[(int)EquipmentSlot.Weapon] is WeaponItem weaponItem)
        {
            PutWeaponOn(weaponItem);
        }

        if (currentEquipment[(int)EquipmentSlot.Boots] is BootsItem bootsItem)
        {
            PutBootsOn(bootsItem);
        }
    }

    /// <summary>
    /// The server repeats the whole status after every change, so an item already equipped (same
    /// ID) is left alone rather than handed on again.
    /// </summary>
    public void EquipWeapon(WeaponItem weaponItem)
    {
        if (IsEmpty(weaponItem) || IsEquipped(EquipmentSlot.Weapon, weaponItem))
        {
            return;
        }

        Unequip(EquipmentSlot.Weapon);
        currentEquipment[(int)EquipmentSlot.Weapon] = weaponItem;
        Debug.Log($"EquipmentManager EquipWeapon: {weaponItem.Name}, Damage: {weaponItem.Damage}, WeaponType: {weaponItem.WeaponType}.");
        PutWeaponOn(weaponItem);
    }

    public void EquipBoots(BootsItem bootsItem)
    {
        if (IsEmpty(bootsItem) || IsEquipped(EquipmentSlot.Boots, bootsItem))
        {
            return;
        }

        Unequip(EquipmentSlot.Boots);
        currentEquipment[(int)EquipmentSlot.Boots] = bootsItem;
        Debug.Log($"EquipmentManager EquipBoots: {bootsItem.Name}, Speed: {bootsItem.Speed}.");
        PutBootsOn(bootsItem);
    }

    /// <summary>
    /// Generic entry for an equip answer: weapons and boots take their own path, any other
    /// equipment item only fills its slot, and a backpack also gets its container.
    /// </summary>
    public void EquipResponse(Item item)
    {
        if (IsEmpty(item))
        {
            return;
        }

        switch (item)
        {
            case WeaponItem weaponItem:
                EquipWeapon(weaponItem);
                break;
            case BootsItem bootsItem:
                EquipBoots(bootsItem);
                break;
            case ContainerItem containerItem:
                currentEquipment[(int)EquipmentSlot.Container] = containerItem;
                Debug.Log($"EquipmentManager EquipResponse container: {containerItem.Name}, Slots: {containerItem.SlotQuantity}.");
                // An already registered container keeps its slots, so only a new one is handed
                // over; its window opens through ContainerManagerUI.
                if (ContainerManager.Instance != null && !ContainerManager.Instance.ContainerSlots.ContainsKey(containerItem.ID))
                {
                    ContainerManager.Instance.CreateContainerForItem(containerItem);
                }
                break;
            case EquipmentItem equipmentItem:
                currentEquipment[(int)equipmentItem.EquipmentSlot] = equipmentItem;
                Debug.Log($"EquipmentManager EquipResponse: {equipmentItem.Name} in {equipmentItem.EquipmentSlot}.");
                break;
            default:
                Debug.LogWarning($"EquipmentManager EquipResponse: {item.Name} is not an equipment item.");
                break;
        }
    }

    /// <summary>
    /// PlayersManager equips what the status lists; here whatever is equipped but no longer
    /// listed is taken off, so the slots follow the server.
    /// </summary>
    private void RefreshEquipmentStatus(Net_OnEquipmentStatus message)
    {
        if (!string.IsNullOrEmpty(message.CharacterId) && message.CharacterId != NetworkClient.Instance.LocalPlayerId)
        {
            return;
        }

        var listedIds = new HashSet<string>();
        foreach (Item item in message.Items ?? new Item[0])
        {
            if (!IsEmpty(item))
            {
                listedIds.Add(item.ID);
            }
        }

        for (int i = 0; i < currentEquipment.Length; i++)
        {
            if (currentEquipment[i] != null && !listedIds.Contains(currentEquipment[i].ID))
            {
                Unequip((EquipmentSlot)i);
            }
        }
    }

    private void Unequip(EquipmentSlot slot)
    {
        Item item = currentEquipment[(int)slot];
        if (item == null)
        {
            return;
        }

        currentEquipment[(int)slot] = null;
        Debug.Log($"EquipmentManager Unequip {slot}: {item.Name}.");

        if (slot == EquipmentSlot.Container)
        {
            ContainerManagerUI.Instance?.CloseContainer(item.ID);
        }

        if (character == null)
        {
            return;
        }

        if (slot == EquipmentSlot.Weapon)
        {
            character.CharacterAttack.UnequipWeapon();
        }
        else if (slot == EquipmentSlot.Boots && item is BootsItem bootsItem)
        {
            character.CharacterAttack.UnequipBoots();
            character.PlayerMovement.DecreaseSpeed(bootsItem.Speed);
        }
    }

    private void PutWeaponOn(WeaponItem weaponItem)
    {
        if (character == null)
        {
            Debug.Log("EquipmentManager: no character yet, the weapon is handed over in SetPlayer.");
            return;
        }

        character.CharacterAttack.EquipWeapon(weaponItem);
    }

    private void PutBootsOn(BootsItem bootsItem)
    {
        if (character == null)
        {
            Debug.Log("EquipmentManager: no character yet, the boots are handed over in SetPlayer.");
            return;
        }

        character.CharacterAttack.EquipBoots(bootsItem);
        character.PlayerMovement.IncreaseSpeed(bootsItem.Speed);
    }

    private bool IsEquipped(EquipmentSlot slot, Item item)
    {
        Item equipped = currentEquipment[(int)slot];
        return equipped != null && equipped.ID == item.ID;
    }

    private static bool IsEmpty(Item item)
    {
        return item == null || string.IsNullOrEmpty(item.ID);
    }

    private void OnEnable()
    {
        OnEquipmentStatusHandler.OnEquipmentStatus += RefreshEquipmentStatus;
    }

    private void OnDisable()
    {
        OnEquipmentStatusHandler.OnEquipmentStatus -= RefreshEquipmentStatus;
    }
}
