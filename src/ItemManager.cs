/*
 * Mirrors the server's list of world items as scene objects. Start subscribes RefreshItem to
 * OnItemStatusHandler.OnItemStatus and then sends one reliable, ordered Net_ItemStatusRequest.
 * Each status message is treated as the full set of items. Known IDs are moved to their reported
 * position, new IDs get a prefab instance under _itemsContainer, and any local ID missing from the
 * message is destroyed and dropped from _itemInstances.
 */
using Renredor.Client.PacketHandlers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;

public class ItemManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _itemsContainer; 

    /// <summary>
    /// Keyed by server item ID; it is filled only at runtime by CreateItemInstance.
    /// </summary>
    [SerializeField]
    private Dictionary<string, ItemId> _itemInstances = new Dictionary<string, ItemId>();

    [SerializeField]
    private GameObject _itemPrefab;

    void Start()
    {
        // The handler is subscribed before the request is sent, so it is in place when the reply
        // is dispatched.
        OnItemStatusHandler.OnItemStatus += RefreshItem;
        RequestItemStatus();
    }

    private void RefreshItem(Net_OnItemStatus message)
    {
        Debug.Log("ItemStatus Length: " + message.ItemList.Length);
        foreach (ItemNetDto item in message.ItemList)
        {
            Debug.Log("item: " + item.Id);

            if (_itemInstances.ContainsKey(item.Id))
            {
                UpdateItemInstance(item);
            }
            else
            {
                CreateItemInstance(item);
            }
        }
       
        RemoveItemInstancesNotInMessage(message);
    }

    /// <summary>
    /// Spawns the item at its reported position with a fixed rotation of 90 degrees about Y. The
    /// instance is then recorded under its ID so that later messages update it instead of spawning
    /// it again.
    /// </summary>
    private void CreateItemInstance(ItemNetDto item)
    {
        Vector3 cubePosition = new Vector3(item.Position.X, item.Position.Y, item.Position.Z);
        Quaternion cubeRotation = Quaternion.Euler(0f, 90f, 0f);
        ItemId itemStatus = Instantiate(_itemPrefab, cubePosition, cubeRotation)?.GetComponent<ItemId>();
        itemStatus.transform.parent = _itemsContainer.transform;

        if (itemStatus == null)
        {
            Debug.LogError("No se pudo instanciar el prefab del jugador.");
            return;
        }

        ItemId itemId = itemStatus?.GetComponent<ItemId>();

        if (itemId == null)
        {
            Debug.LogError("No se pudo encontrar el componente itemId en la instancia del item.");
            return;
        }

        // El nuevo item dentro de Container...
        itemId.SetItemId(item.Id);// Actualizar el ID después de instanciar

        // Guardar la referencia del objeto en el diccionario
        _itemInstances[item.Id] = itemStatus;
    }

    /// <summary>
    /// A destroyed Unity object compares equal to null, so an entry whose object was destroyed
    /// elsewhere is dropped here. No replacement is made for the current message, but the next
    /// message sees the ID as new and spawns a fresh instance.
    /// </summary>
    private void UpdateItemInstance(ItemNetDto item)
    {
        if (_itemInstances.ContainsKey(item.Id))
        {
            ItemId itemInstance = _itemInstances[item.Id];
            if (itemInstance != null)
            {
                // Comprobar si el objeto sigue existiendo antes de actualizar su posición
                itemInstance.transform.position = new Vector3(item.Position.X, item.Position.Y, item.Position.Z);
                Debug.Log("Actualizando posición de " + item.Name + " a (" + item.Position.X + ", " + item.Position.Y + ", " + item.Position.Z + ")");
            }
            else
            {
                // El objeto ha sido destruido, así que eliminamos su referencia
                _itemInstances.Remove(item.Id);
                Debug.LogWarning("Se intentó actualizar un objeto " + item.Name + " que ya no existe en la escena. Objeto eliminado del diccionario local.");
            }
        }
        else
        {
            Debug.LogWarning("Intento de actualizar un objeto " + item.Name + " que no está en la lista de instancias locales.");
        }
    }

    /// <summary>
    /// IDs are collected first and removed after the loop, because removing from a Dictionary while
    /// enumerating its Keys throws InvalidOperationException. The Any check scans the whole message
    /// for each local item, so the cost grows with the local count times the message length.
    /// </summary>
    private void RemoveItemInstancesNotInMessage(Net_OnItemStatus message)
    {
        List<string> itemsToRemove = new List<string>();

        // Recorrer los ítems en el diccionario
        foreach (var itemName in _itemInstances.Keys)
        {
            // Comprobamos si el item está en el mensaje
            if (!message.ItemList.Any(i => i.Id == itemName))
            {
                // El objeto en _itemInstances no está en el mensaje, lo destruimos
                Debug.Log("***Destroying item instance for item name: " + itemName);
                // Skips Destroy for objects that are already gone, but their keys are still queued
                // for removal.
                if (_itemInstances[itemName] != null)
                {
                    Destroy(_itemInstances[itemName].gameObject);
                }
                itemsToRemove.Add(itemName); // Marcar para eliminación del diccionario
            }
        }

        // Eliminar del diccionario los objetos que fueron destruidos
        foreach (var itemName in itemsToRemove)
        {
            Debug.Log("***Removing item instance for item name: " + itemName);
            _itemInstances.Remove(itemName);
        }

        Debug.Log("***RemoveItemInstancesNotInMessage END");
    }
    private void RequestItemStatus()
    {
        NetworkClient.Instance.SendServer(new Net_ItemStatusRequest(), LiteNetLib.DeliveryMethod.ReliableOrdered);
    }

    private void OnDestroy()
    {
        // OnItemStatus is static, so unsubscribing stops messages from reaching this destroyed
        // manager.
        OnItemStatusHandler.OnItemStatus -= RefreshItem;
    }
}
