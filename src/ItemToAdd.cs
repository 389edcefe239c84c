/*
 * Shows an interaction panel while the local player's character is inside this object's trigger,
 * and asks the server to pick up the configured item. Trigger enter and exit events for the local
 * player add and remove collider instance ids in a shared set. The panel stays visible while that
 * set is non-empty. The public pickup method reads the player's current equipment to choose
 * between equipping the item and storing it in the equipped container. It then hands off to a
 * private overload that builds a Net_ItemPickUpRequest and sends it to the server.
 */
using System.Collections.Generic;
using Networkshared.Packets.ClientServer;
using UnityEngine;

public class ItemToAdd : MonoBehaviour
{
    [Header("Configuration")]
    [SerializeField] private Item inventoryItem;
    [SerializeField] private int quantityToAdd;
    
    [Header("UI")]
    [SerializeField] private GameObject interactionPanel;

    // Instance de los personajes a los que sirve este item a recoger 
    private HashSet<int> collidersInTrigger = new HashSet<int>();
    /// <summary>
    /// Read and written at runtime; the same value is checked against container space and sent as
    /// the request quantity without any range check here.
    /// </summary>
    public int QuantityToAdd
    {
        get => quantityToAdd;
        set => quantityToAdd = value;
    }

    public Item InventoryItem
    {
        get => inventoryItem;
        set => inventoryItem = value;
    }

    /// <summary>
    /// Only colliders tagged Character whose parent PlayerId matches NetworkClient's LocalPlayerId
    /// are tracked, so other players entering the trigger never show this client's panel.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Character"))
        {
            // Verificar que sea local player
            string playerID = other.GetComponentInParent<PlayerId>().GetPlayerId();
            // The id belongs to the entering collider, not the player, so a character with several
            // tagged colliders adds one entry per collider, while a repeated enter from the same
            // collider leaves the set unchanged.
            int instanceId = other.GetInstanceID();
            bool isLocalPlayer = playerID == NetworkClient.Instance.LocalPlayerId;
            if (!isLocalPlayer)
            {
                return;
            }

            collidersInTrigger.Add(instanceId);
            interactionPanel.SetActive(true);
            
            // Calcula la posición del panel: por ejemplo, 0.9m
            Vector3 panelPosition = transform.position + Vector3.up * 0.9f;
            // The panel is moved on every qualifying enter to 0.9 units straight above this
            // object's pivot in world space.
            interactionPanel.transform.position = panelPosition;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Character"))
        {
            string playerID = other.GetComponentInParent<PlayerId>().GetPlayerId();
            int instanceId = other.GetInstanceID();
            bool isLocalPlayer = playerID == NetworkClient.Instance.LocalPlayerId;
            if (!isLocalPlayer)
            {
                return;
            }
            
            collidersInTrigger.Remove(instanceId);
            // The panel hides only when the last tracked collider leaves; with two colliders
            // inside, the first exit leaves a count of 1 and the panel stays up.
            if (collidersInTrigger.Count == 0)
            {
                interactionPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Verifica si el item se puede recoger:
    /// el item es equipable, si: lo recoges y te lo equipas de forma automática.
    /// el item no es equipable, pero tienes el item contenedor lo recoges en bp.
    /// </summary>
    public void PickUpAndAddToInventory()
    {
        // The later branches all dereference inventoryItem, so a missing item ends the call before
        // any equipment lookup.
        if (inventoryItem == null)
        {
            Debug.LogError("ERROR: Has Intentando recoger un ítem nulo.");
            return;
        }
        
        // The as-cast result goes through an implicit bool conversion, so any item that is not an
        // EquipmentItem skips this block and falls through to the container-only path.
        if (inventoryItem as EquipmentItem)
        {
            Debug.Log("ItemToAdd - inventoryItem as EquipmentItem");
            EquipmentItem equipmentItem = (EquipmentItem)inventoryItem;
            if (equipmentItem == null)
            {
                Debug.LogError($"Item equipmentItem: {equipmentItem}, es nulo.");
                return;
            }
            
            // verificar si tiene el equipable equipado en su correspondiente slot y no tiene el container item equipado
            if (EquipmentManager.Instance.currentEquipment[(int)equipmentItem.EquipmentSlot] != null &&
                EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container] == null)
            {
                string debugText = "El Item: " + inventoryItem?.Name + ", es" +
                                   " equipable pero ya tienes " + EquipmentManager.Instance
                                       .currentEquipment[(int)equipmentItem.EquipmentSlot]?.Name +
                                   " equipado y NO tienes backpack.";
                Debug.LogWarning(debugText);
                DebugManager.Instance.ShowMessage(debugText);
                return;
            }
            
            // verificar si tiene el equipable equipado en su correspondiente slot y SI tiene el container item equipado
            if (EquipmentManager.Instance.currentEquipment[(int)equipmentItem.EquipmentSlot] != null &&
                EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container] != null)
            {
                Debug.LogWarning($"Se supone que tiene bp: {EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container]}, id: {EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container].ID}, name: {EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container]}.");
                string bpId = EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container].ID;
                string bpName = EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container].Name;

                // Space is checked locally with the container's ID, the item and quantityToAdd
                // before sending; that same container ID travels in the request so the server
                // knows where to store it.
                if (ContainerManager.Instance.HasSpaceForItem(bpId, inventoryItem, quantityToAdd))
                {
                    Debug.LogWarning("Se supone que tiene espacio disponible.");
                    PickUpAndAddToInventory(inventoryItem.ID, quantityToAdd, bpId, ActionType.PickUpAtOwnerContainer);
                    return;
                }
                
                string debug = "No se puede equipar " + inventoryItem?.Name + " porque" +
                               " Ya tienes un WeaponItem: " + EquipmentManager.Instance
                                   .currentEquipment[(int)equipmentItem.EquipmentSlot]?.Name +
                               " y NO existe espacio disponible en el contenedor.";
                Debug.Log(debug);
                DebugManager.Instance.ShowMessage(debug);
                return;
            }

            Debug.Log($"Solicitamos equipar el EquipmentItem: {inventoryItem?.Name} porque el slot [{(int)equipmentItem.EquipmentSlot}]: {equipmentItem.EquipmentSlot} esta disponible.");
            // An empty container id goes with PickUpAndEquipItem because the item targets its
            // equipment slot, not a container.
            PickUpAndAddToInventory(inventoryItem.ID, quantityToAdd, "", ActionType.PickUpAndEquipItem);
            return;
        }
        
        // (no es equipable) verificar si tiene el item contenedor equipado:
        if (EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container] == null)
        {
            string debug = $"El Item: {inventoryItem}, se puede recoger pero NO tienes item contenedor.";
            Debug.LogWarning(debug);
            DebugManager.Instance.ShowMessage(debug);
            return;
        }
        
        Debug.LogWarning($"Se supone que tiene bp: {EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container]}, id: {EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container].ID}, name: {EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container]}.");
        string bpItemId = EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container].ID;
        string bpItemName = EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container].Name;

        // When the container lacks space, the method returns without sending a request and without
        // an on-screen message.
        if (ContainerManager.Instance.HasSpaceForItem(bpItemId, inventoryItem, quantityToAdd))
        {
            PickUpAndAddToInventory(inventoryItem.ID, quantityToAdd, bpItemId, ActionType.PickUpAtOwnerContainer);
        }
    }

    private void PickUpAndAddToInventory(string itemId, int quantity, string containerItemId, ActionType actionType)
    {
        // The request identifies this particular scene object through the ItemId component on the
        // same GameObject; without it nothing is sent.
        ItemId sceneItemId = GetComponent<ItemId>();
        if (sceneItemId == null)
        {
            Debug.LogWarning($"No se ha encontrado la clase SceneItemId: {sceneItemId}");
            return;
        }
        Debug.LogWarning($"ItemToAdd PickUpAndAddToInventory, itemId: {itemId}, " + $"quantity: {quantity}, " + 
                         $"containerItemId: {containerItemId}. " + $"actionType: {actionType}. " +
                         $"sceneItemId.GetItemId(: {sceneItemId.GetItemId()}, inventoryItem.ItemCode: {inventoryItem.ItemCode}.");
        // The server receives the scene object's unique id plus the item template code, and both
        // slot indices are sent as -1 instead of a chosen slot.
        var pickUpRequest = new Net_ItemPickUpRequest
        {
            itemId = sceneItemId.GetItemId(), // id único que tiene este item
            itemCode = inventoryItem.ItemCode, // item template code.
            quantity = quantity, // cuantos son a recoger
            containerItemId = containerItemId, 
            ActionType = actionType,
            CurrentItemSlotIndex = -1,
            NewItemSlotIndex = -1
        };
        // ReliableOrdered makes LiteNetLib retransmit until delivered and keep order; nothing
        // changes locally here, so any inventory update has to come back from the server.
        NetworkClient.Instance.SendServer(pickUpRequest, LiteNetLib.DeliveryMethod.ReliableOrdered);
    }
}
