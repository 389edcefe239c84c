/*
 * Keeps the local player's container contents as slot arrays keyed by container item ID, where a
 * null entry is an empty slot. Use, equip and unequip clicks arrive through
 * InventorySlot.EventSlotInteraction: use and equip are checked locally and sent to the server as
 * Net_ItemPickUpRequest, while unequip is applied locally. Server replies come back through
 * OnItemPickUpHandler.OnItemPickUp into RefreshItemPickUp, which updates slots, equipment, health
 * and the container UI. Both subscriptions are paired with unsubscriptions in the matching Unity
 * lifecycle methods.
 */
using System;
using System.Collections.Generic;
using Renredor.Client.PacketHandlers;
using LiteNetLib;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using UnityEngine;
using static Renredor.Client.PacketHandlers.OnItemPickUpHandler;


/// <summary>
/// Unity component reached through Instance; it reports container changes through
/// onContainerItemChangedCallback and ContainerManagerUI.
/// </summary>
public class ContainerManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances destroy their own GameObject, so
    /// only one stays reachable here.
    /// </summary>
    public static ContainerManager Instance { get; private set; }

    /// <summary>
    /// Assigned in the Inspector or replaced by SetPlayer; read in the Use branch of
    /// RefreshItemPickUp to restore health.
    /// </summary>
    [SerializeField]
    private Character character;

    /// <summary>
    /// Key is the container item's ID; the array length is the slot count and fixes capacity, since
    /// nothing here resizes it. CreateContainerForItem stores the container item's own Items array,
    /// so changes made here are also visible through that ContainerItem.
    /// </summary>
    private Dictionary<string, Item[]> containerSlots = new Dictionary<string, Item[]>();

    /// <summary>
    /// Returns the live dictionary itself, so callers that change it also change this manager's
    /// state.
    /// </summary>
    public Dictionary<string, Item[]> ContainerSlots => containerSlots;

    /// <summary>
    /// The last argument is a slot count: SlotQuantity when a container is created and slots.Length
    /// when an item is added.
    /// </summary>
    public delegate void OnContainerItemChanged(string itemId, string itemName, int slots);
    /// <summary>
    /// Raised after a container is registered and after AddItem fills a slot; it is not raised on
    /// removal, use or equip, which call ContainerManagerUI.UpdateContainerUI directly.
    /// </summary>
    public event OnContainerItemChanged onContainerItemChangedCallback;


    public Character Character => character;

    public void SetPlayer(Character character)
    {
        this.character = character;
    }

    /// <summary>
    /// Runs before Start, so the singleton is in place before the pickup handler subscription
    /// below.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so server replies are handled even while
        // the component is disabled, unlike slot interactions.
        OnItemPickUpHandler.OnItemPickUp += RefreshItemPickUp;
    }

    void OnDestroy()
    {
        OnItemPickUpHandler.OnItemPickUp -= RefreshItemPickUp;
    }

    /// <summary>
    /// Handles a server reply to an item request. It builds a fresh copy of message.Item and keeps
    /// the original typed references, then branches on ActionType. The container key comes from
    /// different message fields per action: SceneItemId for Use and ItemId for Equip and
    /// PickUpAtOwnerContainer.
    /// </summary>
    private void RefreshItemPickUp(Net_OnItemPickUp message)
    {
        Debug.Log($"SceneItemId: {message.SceneItemId} ItemId {message.ItemId} Quantity: {message.Quantity}, Position: ({message.Position.X}, {message.Position.Y}, {message.Position.Z}), Action: {message.ActionType}, Item Name: {message.Item?.Name}, Item quantity: {message.Item?.Quantity}, NewItemSlotIndex: {message.NewItemSlotIndex}.");

        // Replies for other characters are dropped, shown through DebugManager, and change no
        // local slot.
        if (message.CharacterId != NetworkClient.Instance.LocalPlayerId) {

            string logErrorId = $"RefreshItemPickUp NO Equipamos porque el peticionario es otro: {message.CharacterId}.";
            Debug.LogError(logErrorId);
            Singleton<DebugManager>.Instance.ShowMessage(logErrorId);
            return;
        }

        // item receives the rebuilt copy, while the three typed locals keep the original message
        // object and stay null unless that case matched. The Equip branch tests them in order.
        Item item;
        WeaponItem weaponItem1 = null;
        BootsItem bootsItem1 = null;
        ContainerItem containerItem1 = null;

        // The first matching case wins. Items not matched by the first three cases fall to
        // EquipmentItem. A null Item or any other type goes to default, which yields an empty
        // EquipmentItem, because type patterns never match null.
        switch (message.Item)
        {
            case BootsItem bootItem1:
                Debug.Log("BootsItem.");
                item = new BootsItem
                {
                    ID = bootItem1.ID,
                    ItemCode = bootItem1.ItemCode,
                    Name = bootItem1.Name,
                    Icon = bootItem1.Icon,
                    Description = bootItem1.Description,
                    Consumable = bootItem1.Consumable,
                    Acumulable = bootItem1.Acumulable,
                    MaxAcumulable = bootItem1.MaxAcumulable,
                    Quantity = bootItem1.Quantity,
                    ArmorModifier = bootItem1.ArmorModifier,
                    DamageModifier = bootItem1.DamageModifier,
                    EquipmentSlot = bootItem1.EquipmentSlot,
                    Speed = bootItem1.Speed
                };

                bootsItem1 = bootItem1;
                break;
            case WeaponItem weaponItem2:
                Debug.Log("WeaponItem.");
                item = new WeaponItem
                {
                    ID = weaponItem2.ID,
                    ItemCode = weaponItem2.ItemCode,
                    Name = weaponItem2.Name,
                    Icon = weaponItem2.Icon,
                    Description = weaponItem2.Description,
                    Consumable = weaponItem2.Consumable,
                    Acumulable = weaponItem2.Acumulable,
                    MaxAcumulable = weaponItem2.MaxAcumulable,
                    Quantity = weaponItem2.Quantity,
                    ArmorModifier = weaponItem2.ArmorModifier,
                    DamageModifier = weaponItem2.DamageModifier,
                    EquipmentSlot = weaponItem2.EquipmentSlot,
                    Damage = weaponItem2.Damage,
                    WeaponType = weaponItem2.WeaponType,
                    ProjectilePrefab = weaponItem2.ProjectilePrefab,
                    ManaRequired = weaponItem2.ManaRequired,
                    Range = weaponItem2.Range
                };

                weaponItem1 = weaponItem2;
                break;
            case ContainerItem containerItem2:
                Debug.Log("containerItem.");
                // Items keeps the message's array when it is present; otherwise it becomes a new
                // array of SlotQuantity nulls, so SlotQuantity 6 gives six empty slots.
                item = new ContainerItem
                {
                    ID = containerItem2.ID,
                    ItemCode = containerItem2.ItemCode,
                    Name = containerItem2.Name,
                    Icon = containerItem2.Icon,
                    Description = containerItem2.Description,
                    Consumable = containerItem2.Consumable,
                    Acumulable = containerItem2.Acumulable,
                    MaxAcumulable = containerItem2.MaxAcumulable,
                    Quantity = containerItem2.Quantity,
                    ArmorModifier = containerItem2.ArmorModifier,
                    DamageModifier = containerItem2.DamageModifier,
                    EquipmentSlot = containerItem2.EquipmentSlot,
                    SlotQuantity = (message.Item as ContainerItem)?.SlotQuantity ?? -1,
                    Items = (message.Item as ContainerItem)?.Items ?? new Item[containerItem2.SlotQuantity],
                };

                containerItem1 = containerItem2;
                break;
            case EquipmentItem equipmentItem:
                Debug.Log("equipmentItem.");
                item = new EquipmentItem
                {
                    ID = equipmentItem.ID,
                    ItemCode = equipmentItem.ItemCode,
                    Name = equipmentItem.Name,
                    Icon = equipmentItem.Icon,
                    Description = equipmentItem.Description,
                    Consumable = equipmentItem.Consumable,
                    Acumulable = equipmentItem.Acumulable,
                    MaxAcumulable = equipmentItem.MaxAcumulable,
                    Quantity = equipmentItem.Quantity,
                    ArmorModifier = equipmentItem.ArmorModifier,
                    DamageModifier = equipmentItem.DamageModifier,
                    EquipmentSlot = equipmentItem.EquipmentSlot,
                };
                break;
            default:
                item = new EquipmentItem();
                Debug.Log("new equipmentItem.");
                break;
        }

        // The default case comes first but still only runs for actions that no other case lists,
        // such as any not handled here.
        switch (message.ActionType)
        {
            default:
                break;

            // The server's quantity replaces the local one through UseItemResponse. For example, a
            // stack of 3 used once comes back as 2, and a reply of 0 clears the slot. Health is
            // raised only when the message item is a HealthPotionItem.
            case ActionType.Use:
                Debug.Log($"ContainerManager Action UseItem NewItemSlotIndex: {message.NewItemSlotIndex}, containerItem: {message.SceneItemId}");
                UseItemResponse(message.NewItemSlotIndex, message.SceneItemId, message.Item.Quantity);

                if (message.Item is HealthPotionItem healthPotion)
                {
                    Character.CharacterHealth.IncreaseHealth(healthPotion.HealthAmount);
                    Singleton<DebugManager>.Instance.ShowMessage($"Used 1 {message.Item.Name} successfully. Restored {healthPotion.HealthAmount} health points.");
                }
                break;

            // Weapons and boots go to their dedicated EquipmentManager methods using the original
            // message object. Everything else goes to EquipResponse with the rebuilt copy. The
            // container slot is cleared only here, once the server confirms, not when the request
            // is sent.
            case ActionType.Equip:

                Debug.Log($"ContainerManager Action Equip");
                if (weaponItem1 != null) { 
                    Debug.Log($"ContainerManager Action Equip weaponItem1: {weaponItem1}");
                    Singleton<EquipmentManager>.Instance.EquipWeapon(weaponItem1);
                } else if (bootsItem1 != null)
                {
                    Debug.Log($"ContainerManager Action Equip bootsItem1: {bootsItem1}");
                    Singleton<EquipmentManager>.Instance.EquipBoots(bootsItem1);
                }
                else
                {
                    Debug.Log($"ContainerManager Action Equip ELSE");
                    Singleton<EquipmentManager>.Instance.EquipResponse(item);
                }

                // ItemId is read as the container key and NewItemSlotIndex as the slot. The key
                // must already exist in containerSlots, or the dictionary indexer throws.
                string container = message.ItemId;
                int slotIndex = message.NewItemSlotIndex;
                Item[] slots = containerSlots[container];

                Debug.Log($"Item {slots[slotIndex].Name}, quantity: {slots[slotIndex]?.Quantity}, removido en slot {slotIndex} del contenedor {container}.");
                slots[slotIndex] = null;
                ContainerManagerUI.Instance.UpdateContainerUI(container);
                break;

            case ActionType.Unequip:
                Debug.Log("ContainerManager Action Unequip - No tiene nada que ver porque la backpack no desequipa item en su caso Dropea.");
                break;

            // Registers the picked-up container from the original message object, so its Items
            // array becomes the stored slot array.
            case ActionType.PickUpAndEquipItem:
                Debug.Log($"ContainerManager Action PickUpAndEquipItem containerItem1 Length: {containerItem1?.Items?.Length}");
                if (containerItem1 != null) // Verifica que el ítem sea un contenedor válido
                {
                    Instance.CreateContainerForItem(containerItem1);
                }
                break;

            // ItemId is passed both as the container key and as the name reported to
            // onContainerItemChangedCallback.
            case ActionType.PickUpAtOwnerContainer:
                Debug.Log("ContainerManager Action PickUpAtOwnerContainer");
                Instance.AddItem(message.ItemId, message.ItemId, message.Item, message.Quantity);
                break;
        }
    }

    /// <summary>
    /// If the ID already has a slot array, it only reopens the UI panel. The stored array and the
    /// event are left untouched, so an existing container's contents are not replaced.
    /// </summary>
    public void CreateContainerForItem(ContainerItem containerItem)
    {
        if (containerSlots.ContainsKey(containerItem.ID))
        {
            Debug.LogWarning($"El ítem con ID {containerItem.ID} ya tiene un contenedor. Por lo tanto solo lo activamos para que sea visible");
            ContainerManagerUI.Instance.OpenClosePanelContainer(containerItem.ID, true);
            return;
        }

        // Stores the container's Items array reference; a null Items array would also be stored as
        // is.
        containerSlots[containerItem.ID] = containerItem.Items;

        Debug.Log($"Creando contenedor para ítem ID: {containerItem.ID}, Slots: {containerItem.SlotQuantity}");
        onContainerItemChangedCallback?.Invoke(containerItem.ID, containerItem.Name, containerItem.SlotQuantity);
    }

    /// <summary>
    /// Places itemToAdd in the first empty slot. It never stacks onto an equal item already
    /// present. It writes quantityToAdd into the item object itself, so the caller's instance is
    /// changed too. If there is no empty slot, it only logs a warning and raises no event.
    /// </summary>
    public void AddItem(string containerItemId, string itemName, Item itemToAdd, int quantityToAdd)
    {
        if (!containerSlots.ContainsKey(containerItemId))
        {
            Debug.LogWarning($"El contenedor con ID {containerItemId} no existe. No se puede agregar el ítem.");
            return;
        }

        Item[] slots = containerSlots[containerItemId];

        for (int i = 0; i < slots.Length; i++)
        {
            // The loop runs from index 0, so with slots [A, null, null] the item goes to index 1.
            if (slots[i] == null)
            {
                slots[i] = itemToAdd;
                slots[i].Quantity = quantityToAdd;

                Debug.Log($"AFTER Item {itemToAdd.Name}, Quantity: {itemToAdd.Quantity} agregado en slot {i} del contenedor {containerItemId}.");

                onContainerItemChangedCallback?.Invoke(containerItemId, itemName, slots.Length);

                return;
            }
        }

        Debug.LogWarning($"No hay espacio disponible en el contenedor {containerItemId} array {slots.Length}, para agregar {itemToAdd.Name}.");
    }


    /// <summary>
    /// Checks that the container exists, that the index is in range and that the slot is filled, in
    /// that order. Only a real removal refreshes the UI; failed checks just log.
    /// </summary>
    public void RemoveItem(string containerItemId, Item item, int slotIndex)
    {
        if (!containerSlots.ContainsKey(containerItemId))
        {
            Debug.LogWarning($"El contenedor con ID {containerItemId} no existe. No se puede remover el ítem.");
            return;
        }

        Item[] slots = containerSlots[containerItemId];

        if (slotIndex < 0 || slotIndex >= slots.Length)
        {
            Debug.LogWarning($"Índice {slotIndex} fuera de rango en el contenedor {containerItemId}.");
            return;
        }

        if (slots[slotIndex] != null)
        {
            Debug.Log($"Item {slots[slotIndex].Name} removido en slot {slotIndex} del contenedor {containerItemId}.");

            slots[slotIndex] = null;

            ContainerManagerUI.Instance.UpdateContainerUI(containerItemId);
        }
        else
        {
            Debug.LogWarning($"No hay ítem en el slot {slotIndex} del contenedor {containerItemId}.");
        }
    }

    /// <summary>
    /// Runs the same checks as RemoveItem and also shows a message for an empty slot. When Use()
    /// returns true, it sends a Use request with NewItemSlotIndex -1. Slot contents change only
    /// when the reply reaches RefreshItemPickUp.
    /// </summary>
    private void UseItem(string containerItemId, int slotIndex)
    {
        if (!containerSlots.ContainsKey(containerItemId))
        {
            Debug.LogWarning($"El contenedor con ID {containerItemId} no existe. No se puede remover el ítem.");
            return;
        }

        Item[] slots = containerSlots[containerItemId];

        if (slotIndex < 0 || slotIndex >= slots.Length)
        {
            Debug.LogWarning($"Índice {slotIndex} fuera de rango en el contenedor {containerItemId}.");
            return;
        }

        if (slots[slotIndex] == null)
        {
            Debug.LogWarning($"No hay ítem en el slot {slotIndex} del contenedor {containerItemId}.");
            Singleton<DebugManager>.Instance.ShowMessage("Cannot use item. Slot is empty.");
            return;
        }

        if (slots[slotIndex].Use())
        {
            PickUpAndAddToInventory(slots[slotIndex].ID, slots[slotIndex].ItemCode, slots[slotIndex].Quantity, slotIndex, ActionType.Use, -1, containerItemId);
        }
    }

    /// <summary>
    /// Unlike RemoveItem, it does not check the key or the index first. The server's quantity is
    /// written before the zero test, so a reply of 0 or less empties the slot.
    /// </summary>
    private void UseItemResponse(int slotIndex, string containerItemId, int itemQuantity)
    {
        Item[] slots = containerSlots[containerItemId];

        Debug.Log($"Item {slots[slotIndex].Name}, quantity local: {slots[slotIndex]?.Quantity}, quantity received: {itemQuantity} removido en slot {slotIndex} del contenedor {containerItemId}.");

        slots[slotIndex].Quantity = itemQuantity;
        if(itemQuantity <= 0) slots[slotIndex] = null;

        ContainerManagerUI.Instance.UpdateContainerUI(containerItemId);
    }

    /// <summary>
    /// Builds a Net_ItemPickUpRequest from the slot data. It sends it with
    /// DeliveryMethod.ReliableOrdered, so LiteNetLib resends lost packets and delivers requests in
    /// the order they were sent.
    /// </summary>
    private void PickUpAndAddToInventory(string itemId, string itemCode, int quantity, int currentItemSlotIndex, ActionType actionType, int newItemSlotIndex, string containerItemId)
    {
        Debug.LogError("ItemToAdd PickUpAndAddToInventory, itemId: " + itemId + ", itemCode: " + itemCode + ", " +
 $"quantity: {quantity}, " +
 $"currentItemSlotIndex: {currentItemSlotIndex}, " +
 $"actionType: {actionType}, " +
 $"newItemSlotIndex: {newItemSlotIndex}, " +
 "containerItemId: " + containerItemId + ".");

        var item = new Net_ItemPickUpRequest
        {
            itemId = itemId,
            itemCode = itemCode,
            quantity = quantity,
            containerItemId = containerItemId,
            ActionType = actionType,
            CurrentItemSlotIndex = currentItemSlotIndex,
            NewItemSlotIndex = newItemSlotIndex
        };

        NetworkClient.Instance.SendServer(item, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// For an EquipmentItem, its EquipmentSlot is cast to int and used as the index into
    /// EquipmentManager.currentEquipment. If that entry is already filled, the request is blocked
    /// so the player unequips first. Items that are not EquipmentItem skip this check and are still
    /// sent.
    /// </summary>
    private void EquipItem(string containerItemId, int slotIndex)
    {
        Debug.Log($"Equipando Item Container: {containerItemId}, slotIndex: {slotIndex}.");

        Item[] slots = containerSlots[containerItemId];

        EquipmentItem equipmentItem = null;
        int indexEquipment = -1;

        if (slots[slotIndex] is EquipmentItem item)
        {
            indexEquipment = (int)item?.EquipmentSlot!;
            Debug.Log($"slotIndex equipmentItem: {indexEquipment}");
            equipmentItem = item;
        }

        if (equipmentItem != null && Singleton<EquipmentManager>.Instance.currentEquipment[indexEquipment] != null)
        {
            string messageErr = $"Ya tienes equipado {Singleton<EquipmentManager>.Instance.currentEquipment[indexEquipment].Name}, desquipalo para poder equipar.";
            Debug.LogError(messageErr);
            Singleton<DebugManager>.Instance.ShowMessage(messageErr);
            return;
        }

        equipmentItem = null;

        // The request carries the item's ID, code and quantity from the slot. The slot is emptied
        // later by the Equip branch of RefreshItemPickUp.
        EquipItemAndRemoveAtContainer(slots[slotIndex].ID, slots[slotIndex].ItemCode, slots[slotIndex].Quantity, containerItemId, ActionType.Equip, slotIndex);
    }

    /// <summary>
    /// Sends the same request type as PickUpAndAddToInventory, with the container slot as
    /// CurrentItemSlotIndex and NewItemSlotIndex fixed at -1.
    /// </summary>
    private void EquipItemAndRemoveAtContainer(string itemId, string itemCode, int quantity, string containerItemId, ActionType actionType, int slotIndex)
    {
        Debug.LogError("ItemToAdd PickUpAndAddToInventory, itemId: " + itemId + ", itemCode: " + itemCode + ", " +
        $"quantity: {quantity}, " +
        $"containerItemId: {containerItemId}, " +
        $"actionType: {actionType}, " +
        $"slotIndex: {slotIndex}.");

        var item = new Net_ItemPickUpRequest
        {
            itemId = itemId,
            itemCode = itemCode,
            quantity = quantity,
            containerItemId = containerItemId,
            ActionType = actionType,
            CurrentItemSlotIndex = slotIndex,
            NewItemSlotIndex = -1
        };

        NetworkClient.Instance.SendServer(item, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Applied locally with no server request. The slot is emptied and the UI redrawn only when the
    /// item's Unequip() returns true.
    /// </summary>
    private void UnequipItem(string containerItemId, int slotIndex)
    {
        Debug.Log($"Unequiping Item Container: {containerItemId}, slotIndex: {slotIndex}.");

        Item[] slots = containerSlots[containerItemId];

        if (slots[slotIndex].Unequip())
        {
            Debug.Log($"Item {slots[slotIndex].Name}, quantity: {slots[slotIndex]?.Quantity}, removido en slot {slotIndex} del contenedor {containerItemId}.");

            slots[slotIndex] = null;

            ContainerManagerUI.Instance.UpdateContainerUI(containerItemId);
        }
    }

    /// <summary>
    /// An unknown ID yields a new empty array that is not stored, so writes to it are lost.
    /// </summary>
    public Item[] GetItemsInContainer(string itemId)
    {
        return containerSlots.ContainsKey(itemId) ? containerSlots[itemId] : new Item[0];
    }

    /// <summary>
    /// An empty slot anywhere wins before stacking is considered. The stacking pass runs only when
    /// every slot is filled, and it looks for a slot with the same ID that is Acumulable and has
    /// room. For example, with a full container, Quantity 8, MaxAcumulable 10 and quantity 2, the
    /// check 8 + 2 &lt;= 10 passes; with quantity 3 it fails, and the scan moves on to the next
    /// match.
    /// </summary>
    public bool HasSpaceForItem(string containerItemId, Item item, int quantity)
    {
        if (!containerSlots.ContainsKey(containerItemId))
        {
            string message = $"El contenedor con ID {containerItemId} no existe.";

            Debug.LogWarning(message);
            Singleton<DebugManager>.Instance.ShowMessage(message);
            return false;
        }

        Item[] slots = containerSlots[containerItemId];

        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                Debug.Log($"Espacio disponible en el índice [{i}] slot vacío.");
                return true;
            }
        }

        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null && slots[i].ID == item.ID && slots[i].Acumulable)
            {
                int maxAcumulable = slots[i].MaxAcumulable;
                int currentSlotItemQuantity = slots[i].Quantity;

                if (currentSlotItemQuantity + quantity <= maxAcumulable)
                {
                    Debug.Log($"Espacio disponible en el índice {i}: el ítem {item.Name} puede apilarse.");
                    return true;
                }

                Debug.Log($"Ítem {item.Name} en índice {i} está lleno ({currentSlotItemQuantity} + quantity {quantity} superan el maximo permitido/ {maxAcumulable}) .");
            }
        }

        string messageErr = "No hay espacio disponible.";

        Debug.Log(messageErr);
        Singleton<DebugManager>.Instance.ShowMessage(messageErr);
        return false;
    }

    /// <summary>
    /// Uses the same rules and order as HasSpaceForItem, returning the chosen index instead of true
    /// and -1 where that method returns false. Callers can therefore tell an empty slot from a
    /// stack target only by checking the slot's contents.
    /// </summary>
    public int GetSlotIndexForItem(string containerItemId, Item item, int quantity)
    {
        if (!containerSlots.ContainsKey(containerItemId))
        {
            string message = $"El contenedor con ID {containerItemId} no existe.";

            Debug.LogWarning(message);
            Singleton<DebugManager>.Instance.ShowMessage(message);
            return -1;
        }

        Item[] slots = containerSlots[containerItemId];

        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                Debug.Log($"GetSlotIndexForItem Espacio disponible en el índice [{i}] slot vacío.");
                return i;
            }
        }

        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null && slots[i].ID == item.ID && slots[i].Acumulable)
            {
                int maxAcumulable = slots[i].MaxAcumulable;
                int currentSlotItemQuantity = slots[i].Quantity;

                if (currentSlotItemQuantity + quantity <= maxAcumulable)
                {
                    Debug.Log($"Espacio disponible en el índice {i}: el ítem {item.Name} puede apilarse.");
                    return i;
                }

                Debug.Log($"Ítem {item.Name} en índice {i} está lleno ({currentSlotItemQuantity} + quantity {quantity} superan el maximo permitido/ {maxAcumulable}) .");
            }
        }

        string messageErr = "No hay espacio disponible.";

        Debug.Log(messageErr);
        Singleton<DebugManager>.Instance.ShowMessage(messageErr);
        return -1;
    }

    //Non invoked
    private void DeleteItem(string containerItemId, int index)
    {
        Item[] slots = containerSlots[containerItemId];

        slots[index].Quantity--;

        if (slots[index].Quantity <= 0)
        {
            slots[index].Quantity = 0;
            slots[index] = null;
            ContainerManagerUI.Instance.DrawItemInventory(containerItemId, null, 0, index);
        }
        else
        {
            ContainerManagerUI.Instance.DrawItemInventory(containerItemId, slots[index], slots[index].Quantity, index);
        }
    }

    /// <summary>
    /// Routes a slot interaction by type, and any InteractionType not listed here is ignored. The
    /// index is passed on unchanged as the container slot.
    /// </summary>
    private void SlotInteractionResponse(string containerItemId, InteractionType interactionType, int index)
    {
        switch (interactionType)
        {
            default:
                break;
            case InteractionType.Use:
                Debug.Log("Usando Item Container Manager.");
                UseItem(containerItemId, index);
                break; ;
            case InteractionType.Equip:
                Debug.Log("Equipando Item Container Manager.");
                EquipItem(containerItemId, index);
                break;
            case InteractionType.Unequip:
                Debug.Log("Unequping Item Container Manager.");
                UnequipItem(containerItemId, index);
                break;
        }
    }

    /// <summary>
    /// Pairs with OnDisable, so disabling the component stops slot interactions from reaching this
    /// manager.
    /// </summary>
    void OnEnable()
    {
        InventorySlot.EventSlotInteraction += SlotInteractionResponse;
    }

    void OnDisable()
    {
        InventorySlot.EventSlotInteraction -= SlotInteractionResponse;
    }
}
