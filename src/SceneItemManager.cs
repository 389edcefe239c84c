/*
 * Keeps the client's scene items in step with server messages, with `_itemInstances` as the shared
 * map from each server scene item id to the spawned object's `ItemId` component. `Start`
 * subscribes to three static network events and asks the server for the full item list. A status
 * snapshot creates, moves or removes instances so the map matches the message. A pickup message
 * changes one instance's position and quantity, or spawns a bare one. A delete message destroys
 * one item. `OnDestroy` removes the same three subscriptions, so the event handlers stay attached
 * only while this component exists.
 */
using Renredor.Client;
using Renredor.Client.PacketHandlers;
using LiteNetLib;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneItemManager : MonoBehaviour
{
    /// <summary>
    /// Parent for every spawned scene item; both spawn paths reparent their new instance under this
    /// object's transform.
    /// </summary>
    [SerializeField]
    private GameObject _sceneItemsContainer;
    /// <summary>
    /// Shared root for every scene item. `CreateItemInstance` needs it to carry `ItemId` and
    /// `ItemToAdd` components and a direct child named "ModelContainer", or it stops partway with
    /// an error log.
    /// </summary>
    [SerializeField]
    private GameObject _sceneItemPrefab; // Referencia al prefab del item

    /// <summary>
    /// Matched by GameObject name against the item code, so each potion prefab must be named
    /// exactly like its code, such as "ManaPotion".
    /// </summary>
    [SerializeField]
    List<GameObject> _sceneItemPotionsPrefabs; // Lista de prefabs de pociones
    /// <summary>
    /// Despite its name, this list serves every branch that isn't a potion: swords, weapons, boots,
    /// containers and general equipment.
    /// </summary>
    [SerializeField]
    List<GameObject> _sceneItemSwordsPrefabs; // Lista de prefabs de espadas


    /// <summary>
    /// Keyed by the server's scene item id string. Unity does not serialize Dictionary fields, so
    /// the map exists only at runtime and starts empty. Values can become destroyed objects, which
    /// is why readers test them with Unity's overloaded null comparison before use.
    /// </summary>
    [SerializeField]
    private Dictionary<string, ItemId> _itemInstances = new Dictionary<string, ItemId>();

    /// <summary>
    /// Handlers are attached before the request is sent, so the status handler is already in place
    /// when the request goes out; the delete handler is attached last.
    /// </summary>
    void Start()
    {
        OnSceneItemStatusHandler.OnSceneItemStatus += RefreshSceneItem;
        OnItemPickUpHandler.OnItemPickUp += RefreshItemPickUp;
        RequestSceneItemStatus();
        OnDeleteSceneEntityHandler.OnDeleteSceneEntity += RefreshDeleteSceneCreature;
    }

    /// <summary>
    /// Treats the message as the complete set of items in the scene. Example: the map holds {a, b}
    /// and the message lists {b, c}: b is moved, c is created, and a is destroyed and dropped.
    /// </summary>
    private void RefreshSceneItem(Net_OnSceneItemStatus message)
    {
        Debug.Log("SceneItemStatus Length: " + message.ItemList.Length);
        foreach (var item in message.ItemList)
        {
            Debug.Log($"SceneItemId: {item.Id} ItemId {item.ItemId} Quantity: {item.Quantity}, " +
                $"Position: ({item.Position.X}, {item.Position.Y}, {item.Position.Z}), " +
                $"Item Details: Id: {item.Item.ID}, ItemCode: {item.Item.ItemCode}, Name: {item.Item.Name}, " +
                $"Description: {item.Item.Description}, Quantity: {item.Item.Quantity}");

            // Known ids are only repositioned; their item type, visual and quantity are not
            // rebuilt from the message.
            if (_itemInstances.ContainsKey(item.Id))
            {
                UpdateItemInstance(item);
            }
            else
            {
                CreateItemInstance(item);
            }
        }

        // Runs after the loop, so entries created just now are already present and survive,
        // because their ids are in the message.
        RemoveItemInstancesNotInMessage(message);
    }

    /// <summary>
    /// Builds a plain `Item` copy of the payload. In `CreateItemInstance` it only supplies the
    /// switch key and the log text; the object handed to `ItemToAdd` comes from the switch.
    /// </summary>
    private Item CreateItemData(SceneItemNetDto item)
    {
        Item itemData = ScriptableObject.CreateInstance<Item>();
        itemData.ID = item.Item.ID;
        itemData.ItemCode = item.Item.ItemCode;
        itemData.Name = item.Item.Name;
        // Keeps the same Sprite reference as the payload, while the switch branches reload the
        // sprite by name through `Resources`.
        itemData.Icon = item.Item?.Icon;
        itemData.Description = item.Item.Description;
        itemData.Consumable = item.Item.Consumable;
        itemData.Acumulable = item.Item.Acumulable;
        itemData.MaxAcumulable = item.Item.MaxAcumulable;
        return itemData;
    }

    /// <summary>
    /// Linear scan returning the first prefab whose name equals the key exactly (case-sensitive),
    /// or null when none matches; a null result makes `CreateItemInstance` give up.
    /// </summary>
    GameObject FindPrefabInList(List<GameObject> prefabList, string itemCode)
    {
        foreach (var prefab in prefabList)
        {
            if (prefab.name == itemCode)
            {
                return prefab;
            }
        }
        return null;
    }

    /// <summary>
    /// Diagnostic only: logs each prefab's name and its `ItemToAdd` settings, and changes nothing.
    /// </summary>
    void ShowPrefab(List<GameObject> prefabList)
    {
        foreach (var prefab in prefabList)
        {
            ItemToAdd itemScript = prefab.GetComponent<ItemToAdd>();
            Debug.Log($"prefab name: {prefab?.name}, QuantityToAdd: {itemScript?.QuantityToAdd}, ItemCode: {itemScript?.InventoryItem?.ItemCode}.");
        }
    }

    /// <summary>
    /// Turns one payload entry into a spawned object. The switch picks the concrete item subtype,
    /// the prefab list and the lookup key. The root prefab is then instantiated, the visual is
    /// placed under "ModelContainer", id and inventory data are attached, and the map is updated.
    /// The map gains an entry only if every step succeeds.
    /// </summary>
    private void CreateItemInstance(SceneItemNetDto item)
    {
        Item itemData = CreateItemData(item);

        Debug.LogWarning($"Create Item ScriptableObject itemData Id: {itemData?.ID}, " +
            $"Quantity: {item.Quantity}, Item.Quantity: {item.Item.Quantity}, " +
            $"Item.Icon: {item.Item?.Icon?.name}, itemDataicon: {itemData?.Icon?.name}, " +
            $"Name: {itemData.Name}, Icon: {itemData.Icon} Description: {itemData.Description}," +
            $" Consumable: {itemData.Consumable}, Acumulable: {itemData.Acumulable}, " +
            $"MaxAcumulable: {itemData.MaxAcumulable}, Description: {itemData.Description}");
        Debug.LogWarning($"Create Item ScriptableObject itemData Id: {itemData?.ID}, " +
            $"Quantity: {item.Quantity}, Item.Quantity: {item.Item.Quantity}, " +
            $"Item.Icon: {item.Item?.Icon}, Item.Icon name: {item.Item?.Icon?.name}, itemDataicon: {itemData?.Icon?.name}, " +
            $"Name: {itemData.Name}, Icon: {itemData.Icon} Description: {itemData.Description}," +
            $" Consumable: {itemData.Consumable}, Acumulable: {itemData.Acumulable}, " +
            $"MaxAcumulable: {itemData.MaxAcumulable}, Description: {itemData.Description}");

        GameObject prefabToInstantiate = null;

        Item inventoryItem = null;
        Debug.Log("itemData.ItemCode: " + itemData.ItemCode + " == item.Item.ItemCode: " + item.Item.ItemCode);
        // Several codes share a branch, for example "HealthPotion" and "Potion", so both build a
        // `HealthPotionItem`.
        switch (itemData.ItemCode)
        {
            case "HealthPotion":
            case "Potion":
                HealthPotionItem potionItem = ScriptableObject.CreateInstance<HealthPotionItem>();
                potionItem.ID = item.Item.ID;
                potionItem.ItemCode = item.Item.ItemCode;
                potionItem.Name = item.Item.Name;
                potionItem.Description = item.Item.Description;
                // Requires `item.Item.Icon` to be non-null, or reading `.name` throws.
                // `Resources.Load` returns null when no Sprite with that name lies under a
                // Resources folder.
                potionItem.Icon = Resources.Load<Sprite>(item.Item.Icon.name);
                potionItem.Description = item.Item.Description;
                potionItem.Consumable = item.Item.Consumable;
                potionItem.Acumulable = item.Item.Acumulable;
                potionItem.MaxAcumulable = item.Item.MaxAcumulable;
                // The amount comes from the payload only when it already is a `HealthPotionItem`;
                // otherwise it is 99. For example, a base `Item` with code "Potion" yields a
                // HealthAmount of 99.
                potionItem.HealthAmount = (item.Item as HealthPotionItem)?.HealthAmount ?? 99;
                inventoryItem = potionItem;
                Debug.Log($"HealthPotionItem Amount: {potionItem.HealthAmount}");
                // Potions look up their prefab by item code, so code "HealthPotion" needs a prefab
                // named "HealthPotion".
                prefabToInstantiate = FindPrefabInList(_sceneItemPotionsPrefabs, item.Item.ItemCode);
                Debug.Log("Potion item.Item.ItemCode: " + item.Item.ItemCode);
                ShowPrefab(_sceneItemPotionsPrefabs);

                break;
            case "ManaPotion":
                ManaPotionItem manaPotionItem = ScriptableObject.CreateInstance<ManaPotionItem>();
                manaPotionItem.ID = item.Item.ID;
                manaPotionItem.ItemCode = item.Item.ItemCode;
                manaPotionItem.Name = item.Item.Name;
                manaPotionItem.Description = item.Item.Description;
                manaPotionItem.Icon = Resources.Load<Sprite>(item.Item.Icon.name);
                manaPotionItem.Description = item.Item.Description;
                manaPotionItem.Consumable = item.Item.Consumable;
                manaPotionItem.Acumulable = item.Item.Acumulable;
                manaPotionItem.MaxAcumulable = item.Item.MaxAcumulable;
                // Same fallback as the health potion: a payload that isn't a `ManaPotionItem` gets
                // a ManaAmount of 99.
                manaPotionItem.ManaAmount = (item.Item as ManaPotionItem)?.ManaAmount ?? 99;
                inventoryItem = manaPotionItem;
                Debug.Log($"ManaPotionItem Amount: {manaPotionItem.ManaAmount}");
                prefabToInstantiate = FindPrefabInList(_sceneItemPotionsPrefabs, item.Item.ItemCode);
                Debug.Log("Potion item.Item.ItemCode: " + item.Item.ItemCode);
                ShowPrefab(_sceneItemPotionsPrefabs);

                break;
            case "Sword":
                EquipmentItem equipmentItem = ScriptableObject.CreateInstance<EquipmentItem>();
                equipmentItem.ID = item.Item.ID;
                equipmentItem.ItemCode = item.Item.ItemCode;
                equipmentItem.Name = item.Item.Name;
                equipmentItem.Description = item.Item.Description;
                equipmentItem.Icon = Resources.Load<Sprite>(item.Item.Icon.name);
                equipmentItem.Description = item.Item.Description;
                equipmentItem.Consumable = item.Item.Consumable;
                equipmentItem.Acumulable = item.Item.Acumulable;
                equipmentItem.MaxAcumulable = item.Item.MaxAcumulable;
                // Sword modifiers are fixed at 10 armor and 20 damage, whatever the payload
                // carries.
                equipmentItem.ArmorModifier = 10;
                equipmentItem.DamageModifier = 20;
                inventoryItem = equipmentItem;

                prefabToInstantiate = FindPrefabInList(_sceneItemSwordsPrefabs, item.Item.ItemCode);
                Debug.LogWarning("Sword ItemCode: " + item.Item.ItemCode + ".");
                ShowPrefab(_sceneItemSwordsPrefabs);
                break;
            case "Weapon":
            case "WoodenSword":
            case "WoodenAxe":
                Debug.LogWarning("------Weapon item.Item.ItemCode: " + item.Item.ItemCode);
                WeaponItem weaponItem = ScriptableObject.CreateInstance<WeaponItem>();
                weaponItem.ID = item.Item.ID;
                weaponItem.ItemCode = item.Item.ItemCode;
                weaponItem.Name = item.Item.Name;
                weaponItem.Description = item.Item.Description;
                weaponItem.Icon = Resources.Load<Sprite>(item.Item.Icon.name);
                weaponItem.Description = item.Item.Description;
                weaponItem.Consumable = item.Item.Consumable;
                weaponItem.Acumulable = item.Item.Acumulable;
                weaponItem.MaxAcumulable = item.Item.MaxAcumulable;
                // Every weapon stat falls back to -1 (or -1f for Range) when the payload isn't a
                // `WeaponItem`, so -1 marks a value that was not received.
                weaponItem.ArmorModifier = (item.Item as WeaponItem)?.ArmorModifier ?? -1;
                weaponItem.DamageModifier = (item.Item as WeaponItem)?.DamageModifier ?? -1;
                // The `as` cast gives a nullable value; `??` supplies `EquipmentSlot.Weapon` when
                // the payload isn't a `WeaponItem`, and the outer cast restores the enum type.
                weaponItem.EquipmentSlot = (EquipmentSlot)((item.Item as WeaponItem)?.EquipmentSlot ?? EquipmentSlot.Weapon);
                weaponItem.Damage = (item.Item as WeaponItem)?.Damage ?? -1;
                weaponItem.WeaponType = (WeaponType)((item.Item as WeaponItem)?.WeaponType ?? 0);
                // Loads a Projectile asset by the name of the payload's projectile prefab.
                weaponItem.ProjectilePrefab = Resources.Load<Projectile>((item.Item as WeaponItem)?.ProjectilePrefab?.name);
                weaponItem.ManaRequired = (item.Item as WeaponItem)?.ManaRequired ?? -1;
                weaponItem.Range = (item.Item as WeaponItem)?.Range ?? -1f;
                inventoryItem = weaponItem;

                // Unlike the potion and sword branches, weapons match prefabs by display Name, so
                // a weapon named "Wooden Sword" needs a prefab with exactly that name.
                prefabToInstantiate = FindPrefabInList(_sceneItemSwordsPrefabs, item.Item.Name);
                Debug.LogWarning($"Weapon weaponItem: {weaponItem.ItemCode}, EquipmentSlot: {weaponItem.EquipmentSlot}, " +
                    $"ArmorModifier: {weaponItem.ArmorModifier}, DamageModifier: {weaponItem.DamageModifier}, Damage: {weaponItem.Damage}, " +
                    $"WeaponType: {weaponItem.WeaponType.ToString()} ProjectilePrefab: {weaponItem.ProjectilePrefab}, ManaRequired: {weaponItem.ManaRequired}, " +
                    $"Range: {weaponItem.Range}.");

                ShowPrefab(_sceneItemSwordsPrefabs);

                break;
            case "Boot":
            case "LeatherBoots":
                BootsItem bootItem = ScriptableObject.CreateInstance<BootsItem>();
                bootItem.ID = item.Item.ID;
                bootItem.ItemCode = item.Item.ItemCode;
                bootItem.Name = item.Item.Name;
                bootItem.Description = item.Item.Description;
                bootItem.Icon = Resources.Load<Sprite>(item.Item.Icon.name);
                bootItem.Description = item.Item.Description;
                bootItem.Consumable = item.Item.Consumable;
                bootItem.Acumulable = item.Item.Acumulable;
                bootItem.MaxAcumulable = item.Item.MaxAcumulable;
                bootItem.ArmorModifier = (item.Item as BootsItem)?.ArmorModifier ?? -1;
                bootItem.DamageModifier = (item.Item as EquipmentItem)?.DamageModifier ?? -1;
                // Boots that arrive without a `BootsItem` payload get the Weapon slot as their
                // fallback, the same default used by the other equipment branches.
                bootItem.EquipmentSlot = (EquipmentSlot)((item.Item as BootsItem)?.EquipmentSlot ?? EquipmentSlot.Weapon);
                bootItem.Speed = (item.Item as BootsItem)?.Speed ?? -1;
                inventoryItem = bootItem;

                prefabToInstantiate = FindPrefabInList(_sceneItemSwordsPrefabs, item.Item.ItemCode);
                Debug.LogWarning($"Boot bootItem Aft: {bootItem.ItemCode}, EquipmentSlot: {bootItem.EquipmentSlot}, ArmorModifier: {bootItem.ArmorModifier}, " +
                    $"DamageModifier: {bootItem.DamageModifier}, Speed: {bootItem.Speed}.");
                ShowPrefab(_sceneItemSwordsPrefabs);

                break;
            case "Container":
                ContainerItem containerItem = ScriptableObject.CreateInstance<ContainerItem>();
                containerItem.ID = item.Item.ID;
                containerItem.ItemCode = item.Item.ItemCode;
                containerItem.Name = item.Item.Name;
                containerItem.Description = item.Item.Description;
                containerItem.Icon = Resources.Load<Sprite>(item.Item.Icon.name);
                containerItem.Description = item.Item.Description;
                containerItem.Consumable = item.Item.Consumable;
                containerItem.Acumulable = item.Item.Acumulable;
                containerItem.MaxAcumulable = item.Item.MaxAcumulable;
                containerItem.ArmorModifier = (item.Item as ContainerItem)?.ArmorModifier ?? -1;
                containerItem.DamageModifier = (item.Item as ContainerItem)?.DamageModifier ?? -1;
                containerItem.EquipmentSlot = (EquipmentSlot)((item.Item as ContainerItem)?.EquipmentSlot ?? EquipmentSlot.Weapon);
                containerItem.SlotQuantity = (item.Item as ContainerItem)?.SlotQuantity ?? -1;
                // Keeps the payload's slot array if there is one; otherwise it sizes a new array
                // from SlotQuantity, clamped at zero. Example: SlotQuantity -1 gives an empty
                // array, and 4 gives four null slots.
                containerItem.Items = (item.Item as ContainerItem)?.Items ?? new Item[Math.Max(containerItem.SlotQuantity, 0)];
                inventoryItem = containerItem;

                prefabToInstantiate = FindPrefabInList(_sceneItemSwordsPrefabs, item.Item.ItemCode);
                Debug.LogWarning($"containerItem Aft: {containerItem.ItemCode}, " +
                    $"EquipmentSlot: {containerItem.EquipmentSlot}, " +
                    $"ArmorModifier: {containerItem.ArmorModifier}, " +
                    $"DamageModifier: {containerItem.DamageModifier}, " +
                    $"SlotQuiantity: {containerItem.SlotQuantity}, " +
                    $"SlotItemsSize: {containerItem.Items.Length}, " +
                    $"[2]: {containerItem.Items.ElementAtOrDefault(2)?.Name}.");
                // Logs every slot; empty slots print a blank name through the null-conditional
                // operator.
                for (int i = 0; i < containerItem.Items.Length; i++)
                {
                    Debug.LogWarning($"containerItem A containerItem [{i}]: {containerItem.Items[i]?.Name}.");
                }

                ShowPrefab(_sceneItemSwordsPrefabs);

                break;
            // Armor pieces, shields, backpacks and coins all become a plain `EquipmentItem`, with
            // -1 modifiers when the payload isn't an `EquipmentItem`.
            case "Equipment":
            case "LeatherHelmet":
            case "LeatherArmor":
            case "LeatherLegs":
            case "WoodenShield":
            case "Backpack":
            case "Coin":
                EquipmentItem armorItem = ScriptableObject.CreateInstance<EquipmentItem>();
                armorItem.ID = item.Item.ID;
                armorItem.ItemCode = item.Item.ItemCode;
                armorItem.Name = item.Item.Name;
                armorItem.Description = item.Item.Description;
                armorItem.Icon = Resources.Load<Sprite>(item.Item.Icon.name);
                armorItem.Description = item.Item.Description;
                armorItem.Consumable = item.Item.Consumable;
                armorItem.Acumulable = item.Item.Acumulable;
                armorItem.MaxAcumulable = item.Item.MaxAcumulable;
                armorItem.ArmorModifier = (item.Item as EquipmentItem)?.ArmorModifier ?? -1;
                armorItem.DamageModifier = (item.Item as EquipmentItem)?.DamageModifier ?? -1;
                armorItem.EquipmentSlot = (EquipmentSlot)((item.Item as EquipmentItem)?.EquipmentSlot ?? EquipmentSlot.Weapon);
                inventoryItem = armorItem;

                // Looked up by display Name, as in the weapon branch, not by item code.
                prefabToInstantiate = FindPrefabInList(_sceneItemSwordsPrefabs, item.Item.Name);
                Debug.LogWarning($"Equipment equipmentItem Aft: {armorItem.ItemCode}, EquipmentSlot: {armorItem.EquipmentSlot}, ArmorModifier: {armorItem.ArmorModifier}, DamageModifier: {armorItem.DamageModifier}.");
                ShowPrefab(_sceneItemSwordsPrefabs);

                break;

            // An unknown code leaves the prefab null, so the check below logs an error and returns
            // without spawning or recording anything.
            default:
                Debug.Log("default item.Item.ItemCode: " + item.Item.ItemCode);
                ShowPrefab(_sceneItemPotionsPrefabs);
                break;
        }

        // Both the shared container prefab and the per-item visual found by the switch are needed.
        if (_sceneItemPrefab == null || prefabToInstantiate == null)
        {
            Debug.LogError("Prefab not found for item code: " + item.Item.ItemCode);
            return;
        }
        // Instanciar el objeto en la posición especificada en sceneItemNetDto y añadir el componente ItemId
        Vector3 position = new(item.Position.X, item.Position.Y, item.Position.Z);
        // Identity rotation; the pickup spawn path in `CreateSceneItemInstance` uses a 90-degree
        // turn about Y instead.
        Quaternion rotation = Quaternion.Euler(0, 0, 0);
        // Yields null when the root prefab has no `ItemId` component.
        ItemId itemId = Instantiate(_sceneItemPrefab, position, rotation)?.GetComponent<ItemId>();
        if (itemId == null)
        {
            Debug.LogError("No se pudo instanciar el prefab del item.");
            return;
        }
        // Setting `transform.parent` keeps the world position, so the item stays at the server
        // coordinates after reparenting.
        itemId.transform.parent = _sceneItemsContainer.transform;
        // `Find` searches direct children by name only; the visual is instantiated under that
        // child and keeps its prefab-local offset relative to it.
        GameObject model = itemId?.transform.Find("ModelContainer").gameObject;
        GameObject visualItem = Instantiate(prefabToInstantiate, model.transform);

        // Stores the scene id, the same key used in the map, on the component.
        itemId.SetItemId(item.Id);
        ItemToAdd itemToAdd = itemId.GetComponent<ItemToAdd>();
        if (itemToAdd == null)
        {
            Debug.LogError("Component ItemToAdd is missing.");
            return;
        }
        // Uses the scene-level quantity, not `item.Item.Quantity`. The map entry below is written
        // only after this point, so an instance missing `ItemToAdd` stays unrecorded.
        itemToAdd.QuantityToAdd = item.Quantity;
        itemToAdd.InventoryItem = inventoryItem;


        // Guardar la instancia en el diccionario
        _itemInstances[item.Id] = itemId;
    }

    /// <summary>
    /// Only moves an existing instance. An entry whose object was already destroyed is dropped from
    /// the map instead, so the next snapshot's `Create` path can spawn it again.
    /// </summary>
    private void UpdateItemInstance(SceneItemNetDto sceneItem)
    {
        Debug.LogWarning("UpdateItemInstance: " + sceneItem.Id);
        if (_itemInstances.ContainsKey(sceneItem.Id))
        {
            var itemInstance = _itemInstances[sceneItem.Id];
            // Unity's overloaded `!=` treats destroyed objects as null, so this separates live
            // instances from stale entries.
            if (itemInstance != null)
            {
                itemInstance.transform.position = new(sceneItem.Position.X, sceneItem.Position.Y, sceneItem.Position.Z);
                Debug.Log($"Actualizando posición de {sceneItem.Item.Name} a ({sceneItem.Position.X}, {sceneItem.Position.Y}, {sceneItem.Position.Z})");
            }
            else
            {
                _itemInstances.Remove(sceneItem.Id);
                Debug.LogWarning($"Se intentó actualizar un objeto {sceneItem.Item.Name} que ya no existe en la escena. Objeto eliminado del diccionario local.");
            }
        }
        else
        {
            Debug.LogWarning($"Intento de actualizar un objeto {sceneItem.Item.Name} que no está en la lista de instancias locales.");
        }
    }

    /// <summary>
    /// Removes stale items: a key that no entry in the message matches is destroyed and scheduled
    /// for removal.
    /// </summary>
    private void RemoveItemInstancesNotInMessage(Net_OnSceneItemStatus message)
    {
        List<string> itemsToRemove = new List<string>();

        // Verificar cuáles objetos deben ser destruidos
        foreach (var itemName in _itemInstances.Keys)
        {
            // `Any` scans the whole message for each key, so the cost grows as keys times items.
            if (!message.ItemList.Any(i => i.Id == itemName))
            {
                Debug.Log("***Destroying item instance for item name: " + itemName);
                // A stale entry may already be destroyed; only live objects are passed to
                // `Destroy`, but the key is removed in both cases.
                if (_itemInstances[itemName] != null)
                {
                    Destroy(_itemInstances[itemName].gameObject);
                }
                // Keys are collected first because removing from a Dictionary while enumerating
                // its `Keys` throws InvalidOperationException.
                itemsToRemove.Add(itemName);
            }
        }

        // Eliminar los objetos destruidos del diccionario
        foreach (var itemName in itemsToRemove)
        {
            Debug.Log("***Removing item instance for item name: " + itemName);
            _itemInstances.Remove(itemName);
        }

        Debug.Log("***RemoveItemInstancesNotInMessage END");
    }

    /// <summary>
    /// ReliableOrdered in LiteNetLib guarantees the request arrives, in order with other
    /// reliable-ordered packets.
    /// </summary>
    private void RequestSceneItemStatus()
    {
        NetworkClient.Instance.SendServer(new Net_SceneItemStatusRequest(), DeliveryMethod.ReliableOrdered);
    }


    /// <summary>
    /// The events are static, so without these removals they would keep calling into this component
    /// after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        OnSceneItemStatusHandler.OnSceneItemStatus -= RefreshSceneItem;
        OnItemPickUpHandler.OnItemPickUp -= RefreshItemPickUp;
        OnDeleteSceneEntityHandler.OnDeleteSceneEntity -= RefreshDeleteSceneCreature;
    }

    /// <summary>
    /// Use, Equip and Unequip return early. PickUpAtOwnerContainer, and any other action value,
    /// falls through to update the known scene item or create a new one.
    /// </summary>
    private void RefreshItemPickUp(Net_OnItemPickUp sceneItem)
    {
        Debug.Log("START RefreshItemPickUp");
        Debug.Log($"SceneItemId: {sceneItem.SceneItemId} ItemId {sceneItem.ItemId} Quantity: {sceneItem.Quantity}, " +
            $"Position: ({sceneItem.Position.X}, {sceneItem.Position.Y}, {sceneItem.Position.Z}), " +
            $"ActionType: {sceneItem.ActionType}, " +
            $"Item.Name: {sceneItem.Item.Name}.");
        switch (sceneItem.ActionType)
        {
            case ActionType.Use:
                Debug.Log($"Action Use, no tiene nada que ver con la escena ahora mismo.");
                return;
            case ActionType.Equip:
                Debug.Log($"Action Equip, no tiene nada que ver con la escena ahora mismo.");
                return;
            case ActionType.Unequip:
                Debug.Log($"Action Unequip, no tiene nada que ver con la escena ahora mismo, en un futuro si para spawnear el item pero en DROP.");
                return;
            case ActionType.PickUpAtOwnerContainer:
                Debug.Log($"Action PickUpAtOwnerContainer, item: sceneQuantity: {sceneItem.Quantity}, {sceneItem.Item.Name}, quantity: {sceneItem.Item.Quantity}.");
                break;
        }
        Debug.Log($"Action PickUpAtOwnerContainer, sceneQuantity: {sceneItem.Quantity}, item: {sceneItem.Item.Name}, quantity: {sceneItem.Item.Quantity}. Fuera del Switch.");
        // The lookup uses the scene item id; `ItemId` in the same message is a separate field.
        if (_itemInstances.ContainsKey(sceneItem.SceneItemId))
        {
            Debug.Log($"Action PickUpAtOwnerContainer, sceneQuantity: {sceneItem.Quantity}, item: {sceneItem.Item.Name}, quantity: {sceneItem.Item.Quantity}. Update.");
            UpdateSceneItemInstance(sceneItem);
        }
        else
        {
            Debug.Log($"Action PickUpAtOwnerContainer, sceneQuantity: {sceneItem.Quantity}, item: {sceneItem.Item.Name}, quantity: {sceneItem.Item.Quantity}. Create.");
            CreateSceneItemInstance(sceneItem);
        }

        Debug.Log("\nEND.");
    }

    /// <summary>
    /// Spawns only the root prefab, with no visual under "ModelContainer" and no `ItemToAdd` data.
    /// The component receives `sceneItem.ItemId`, while the map key is `sceneItem.SceneItemId`.
    /// </summary>
    private void CreateSceneItemInstance(Net_OnItemPickUp sceneItem)
    {
        Vector3 position = new(sceneItem.Position.X, sceneItem.Position.Y, sceneItem.Position.Z);
        Quaternion rotation = Quaternion.Euler(0, 90, 0);

        ItemId itemId = Instantiate(_sceneItemPrefab, position, rotation)?.GetComponent<ItemId>();
        itemId.transform.parent = _sceneItemsContainer.transform;
        if (itemId == null)
        {
            Debug.LogError("No se pudo instanciar el prefab del sceneItem en el mapa.");
            return;
        }

        // Asegúrate de que el componente itemId exista en el item instanciado
        ItemId itemIDChild = itemId?.GetComponent<ItemId>();
        if (itemIDChild == null)
        {
            Debug.LogError("No se pudo encontrar el componente itemId en la instancia del item.");
            return;
        }

        itemIDChild.SetItemId(sceneItem.ItemId);
        // Guardar la instancia en el diccionario
        _itemInstances[sceneItem.SceneItemId] = itemId;
    }

    /// <summary>
    /// Applies the pickup message's position and remaining quantity to a known instance. A quantity
    /// of zero or less destroys it, and a destroyed entry is dropped from the map.
    /// </summary>
    private void UpdateSceneItemInstance(Net_OnItemPickUp sceneItem)
    {
        Debug.LogWarning($"UpdateItemInstance Net_OnItemPickUp: {sceneItem.SceneItemId}, ItemId: {sceneItem.ItemId}, Quantity: {sceneItem.Quantity}, Position: ({sceneItem.Position.X}, {sceneItem.Position.Y}, {sceneItem.Position.Z})");
        if (_itemInstances.ContainsKey(sceneItem.SceneItemId))
        {
            var itemInstance = _itemInstances[sceneItem.SceneItemId];
            if (itemInstance != null)
            {
                itemInstance.transform.position = new(sceneItem.Position.X, sceneItem.Position.Y, sceneItem.Position.Z);
                ItemId itemId = itemInstance?.GetComponent<ItemId>();
                if (itemId == null)
                {
                    Debug.LogError("No se pudo encontrar el componente itemId en la instancia del item.");
                    return;
                }
                Debug.Log("itemId: " + itemId.GetItemId());
                // Only logs when the stored id matches; the update below runs either way.
                if (sceneItem.SceneItemId == itemId.GetItemId())
                {
                    Debug.Log("Actualizamos este item porque coincide " + sceneItem.SceneItemId + " con el existente " + itemId.GetItemId());
                }
                ItemToAdd itemToAdd = itemInstance?.GetComponent<ItemToAdd>();
                if (itemToAdd == null)
                {
                    Debug.LogError("No se pudo encontrar el componente ItemToAdd en la instancia del item.");
                    return;
                }

                Debug.Log($"Before amount: {itemToAdd.QuantityToAdd}, new amount: {sceneItem.Quantity}.");
                itemToAdd.QuantityToAdd = sceneItem.Quantity;

                // Example: a pickup leaves Quantity 0, so the object is destroyed but its map key
                // remains. A later update or snapshot then finds it destroyed through Unity's null
                // check and removes the key.
                if (sceneItem.Quantity <= 0)
                {
                    Destroy(_itemInstances[sceneItem.SceneItemId].gameObject);
                }
            }
            else
            {
                _itemInstances.Remove(sceneItem.SceneItemId);
                Debug.LogWarning($"Se intentó actualizar un objeto {sceneItem.SceneItemId} que ya no existe en la escena. Objeto eliminado del diccionario local.");
            }
        }
        else
        {
            Debug.LogWarning($"Intento de actualizar un objeto {sceneItem.SceneItemId} que no está en la lista de instancias locales.");
        }
    }

    /// <summary>
    /// Keeps at most the single entry whose key equals the message's SceneItemId. Every other entry
    /// is destroyed and removed; with keys {a, b, c} and SceneItemId "b", a and c go.
    /// </summary>
    private void RemoveSceneItemInstancesNotInMessage(Net_OnItemPickUp sceneItem)
    {
        List<string> itemsToRemove = new List<string>();

        // Verificar cuáles objetos deben ser destruidos
        foreach (var itemName in _itemInstances.Keys.ToList())
        {
            if (!sceneItem.SceneItemId.Equals(itemName))
            {
                Debug.Log("***Destroying item instance for item name: " + itemName);
                if (_itemInstances[itemName] != null && _itemInstances[itemName].gameObject != null)
                {
                    Destroy(_itemInstances[itemName].gameObject);
                }
                itemsToRemove.Add(itemName);
            }
        }

        // Eliminar los objetos destruidos del diccionario
        foreach (var itemName in itemsToRemove)
        {
            Debug.Log("***Removing item instance for item name: " + itemName);
            _itemInstances.Remove(itemName);
        }

        Debug.Log("***RemoveItemInstancesNotInMessage END");
    }

    /// <summary>
    /// Handles server deletions; messages for entity types other than Item are ignored.
    /// </summary>
    private void RefreshDeleteSceneCreature(Net_OnDeleteSceneEntity message)
    {
        if (message.EntityType != EntityType.Item)
        {
            return;
        }
        
        // Unity's bool conversion is false for destroyed objects, so a missing key or an already
        // destroyed instance both end here with no change.
        bool exist = _itemInstances.TryGetValue(message.EntityId, out ItemId itemInstance) && (bool)itemInstance;
        if (!exist)
        {
            return;
        }
        // Destroys the object first, then drops the key, so the map no longer refers to it.
        Destroy(_itemInstances[message.EntityId].gameObject);
        _itemInstances.Remove(message.EntityId);
    }
}
