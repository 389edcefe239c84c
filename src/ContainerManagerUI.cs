/*
 * Builds and maintains on-screen panels for item containers, one per container ID, and drives a
 * floating action panel for the slot the player selects. Start subscribes CreateContainer to
 * ContainerManager's change callback. Each change then either instantiates a new panel with one
 * slot per capacity unit or refreshes the existing panel from
 * ContainerManager.GetItemsInContainer. Update polls the EventSystem every frame to track the
 * selected InventorySlot. While this component is enabled, a left-click interaction on a filled
 * slot shows the action panel above that slot, and its Use and Equip buttons act on SelectedSlot.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContainerManagerUI : MonoBehaviour
{
    public static ContainerManagerUI Instance { get; private set; }
    public Transform containerParent;
    public GameObject containerPrefab;
    public GameObject slotPrefab; // Prefab para los slots del inventario 

    /// <summary>
    /// Maps a container item ID to its instantiated panel. Entries are added on first creation and
    /// never removed in this class, so closing only hides a panel, and a later change for the same
    /// ID refreshes it instead of building a duplicate.
    /// </summary>
    private Dictionary<string, GameObject> activeContainers = new Dictionary<string, GameObject>();

    [SerializeField] private GameObject panelButtons;
    /// <summary>
    /// Single shared copy of panelButtons. ShowPanelAboveSlot creates it lazily under
    /// containerParent and reuses it for every slot afterwards.
    /// </summary>
    private GameObject instancePanelButtons;

    /// <summary>
    /// The first instance to wake claims Instance; any later copy destroys its own GameObject, so
    /// only one manager serves the scene.
    /// </summary>
    private void Awake()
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

    private void Start()
    {
        // ContainerManager.Instance must exist by Start. When it is null the method returns early
        // and CreateContainer is never subscribed, so no container panels are built.
        if (ContainerManager.Instance == null)
        {
            Debug.LogError("ContainerManager no ha sido inicializado.");
            return;
        }
        ContainerManager.Instance.onContainerItemChangedCallback += CreateContainer;
    }

    /// <summary>
    /// Receives the container's ID, display name and slot capacity. Slots are built only the first
    /// time an ID is seen. Later calls with the same ID ignore slots and go through
    /// UpdateContainerUI, so a changed capacity neither adds nor removes slot objects.
    /// </summary>
    private void CreateContainer(string itemId, string itemName, int slots)
    {
        Debug.Log($"Intentando crear contenedor para ID {itemId}");

        if (containerPrefab == null || slotPrefab == null || containerParent == null)
        {
            Debug.LogWarning("Faltan asignaciones en el Inspector.");
            return;
        }

        //es para actualizar el contenedor, si existe ya. NO habra duplicacion de contenedores
        if (activeContainers.ContainsKey(itemId))
        {
            Debug.LogWarning("El contenedor para el ítem " + itemId + " ya existe. Solo actualizamos");
            UpdateContainerUI(itemId);
            return;
        }

        GameObject containerInstance = Instantiate(containerPrefab, containerParent);
        // The entry is stored before the child lookups, so even if ItemsParent is missing below,
        // the ID already counts as existing and later calls only try to update it.
        activeContainers[itemId] = containerInstance;

        // Configuración del contenedor
        Button closeButton = containerInstance.transform.Find("Container/Close - Button")?.GetComponent<Button>();
        if (closeButton != null)
        {
            // The lambda captures this itemId, so each panel's close button hides only its own
            // panel.
            closeButton.onClick.AddListener(() => CloseContainer(itemId));
        }
        // Paths are relative to the prefab root; if a child is renamed, Find returns null and the
        // step is skipped without an error.
        TextMeshProUGUI titleText = containerInstance.transform.Find("Container/Title - TMP")?.GetComponentInChildren<TextMeshProUGUI>();
        if (titleText != null)
        {
            titleText.text = itemName;
            Debug.LogWarning(itemName + ".....");
        }

        Transform itemsParent = containerInstance.transform.Find("Container/ItemsParent");
        if (itemsParent == null)
        {
            Debug.LogWarning("El contenedor no tiene un objeto hijo llamado 'ItemsParent'.");
            return;
        }

        var itemsInContainer = ContainerManager.Instance.GetItemsInContainer(itemId);
        
        // Instancia los slots según la capacidad del contenedor y marca si están ocupados
        for (int i = 0; i < slots; i++)
        {
            GameObject slot = Instantiate(slotPrefab, itemsParent);
            InventorySlot inventorySlot = slot.GetComponent<InventorySlot>();
            // Index and ContainerId tie this slot to position i of this container.
            inventorySlot.Index = i;
            inventorySlot.ContainerId = itemId;

            if (i < itemsInContainer.Length && itemsInContainer[i] != null)
            {
                // Clearing first resets whatever the prefab showed before AddItem fills the slot.
                inventorySlot.ClearSlot();//por si acaso ara el no mostrar item activo
                if(inventorySlot != null)
                {
                    inventorySlot.AddItem(itemsInContainer[i]);
                }
            }
            else
            {
                inventorySlot.ClearSlot();
            }
        }
    }

    // Abrir contenedor
    public void OpenClosePanelContainer(string itemId, bool open)
    {
        if (activeContainers.ContainsKey(itemId))
        {
            activeContainers[itemId].SetActive(open);
            Debug.Log($"Contenedor {itemId} {(open ? "abierto" : "cerrado")}.");
        }
    }

    // Cerrar contenedor
    public void CloseContainer(string itemId)
    {
        if (activeContainers.ContainsKey(itemId))
        {
            activeContainers[itemId].SetActive(false);
            Debug.Log($"Contenedor {itemId} ocultado.");
        }
    }

    // Actualizar contenedor
    public void UpdateContainerUI(string containerItemId)
    {
        if (!activeContainers.ContainsKey(containerItemId))
        {
            Debug.LogWarning($"No se puede actualizar el contenedor {containerItemId} porque no está activo.");
            return;
        }

        Transform itemsParent = activeContainers[containerItemId].transform.Find("Container/ItemsParent");
        if (itemsParent == null)
        {
            Debug.LogWarning($"El contenedor {containerItemId} no tiene un 'ItemsParent'.");
            return;
        }

        // Obtén los ítems del contenedor y su tamaño
        var itemsInContainer = ContainerManager.Instance.GetItemsInContainer(containerItemId);

        // Obtén los slots actuales del contenedor
        InventorySlot[] currentSlots = itemsParent.GetComponentsInChildren<InventorySlot>();

        // Recorremos los ítems del contenedor y actualizamos los slots
        for (int i = 0; i < currentSlots.Length; i++)
        {
            if (i < itemsInContainer.Length && itemsInContainer[i] != null)
            {
                // Añade el ítem al slot
                currentSlots[i].AddItem(itemsInContainer[i]);
            }
            else
            {
                // Limpia el slot si no hay ítem
                currentSlots[i].ClearSlot();
            }

            // No destruimos los slots, solo actualizamos su contenido
        }

        Debug.Log($"Interfaz de contenedor {containerItemId} actualizada.");
    }

    /// <summary>
    /// Refreshes a single slot by position, using the same hierarchy order as UpdateContainerUI.
    /// indexItem values outside 0 to count minus 1 are logged and ignored. A non-null item
    /// reactivates the slot and fills it with the given quantity; a null item clears it.
    /// </summary>
    public void DrawItemInventory(string containerItemId, Item inventoryItem, int quantity, int indexItem)
    {
        // Verificamos si el contenedor existe en los contenedores activos
        if (!activeContainers.ContainsKey(containerItemId))
        {
            Debug.LogWarning($"El contenedor {containerItemId} no está activo.");
            return;
        }

        // Busca el objeto hijo llamado "ItemsParent" dentro del contenedor
        Transform itemsParent = activeContainers[containerItemId].transform.Find("Container/ItemsParent");
        if (itemsParent == null)
        {
            Debug.LogWarning($"El contenedor {containerItemId} no tiene un 'ItemsParent'.");
            return;
        }

        // Obtiene los slots actuales del inventario
        InventorySlot[] currentSlots = itemsParent.GetComponentsInChildren<InventorySlot>();

        // Verifica si el índice está dentro de los límites de los slots
        if (indexItem < 0 || indexItem >= currentSlots.Length)
        {
            Debug.LogWarning($"Índice {indexItem} fuera de rango en el contenedor {containerItemId}.");
            return;
        }

        // Obtiene el slot correcto utilizando el índice
        InventorySlot targetSlot = currentSlots[indexItem];

        // Si el ítem es válido, lo actualizamos en el slot correspondiente
        if (inventoryItem != null)
        {
            // Activa el slot antes de agregarlo (por si acaso está desactivado)
            targetSlot.ActiveSlotUI(true);

            // Actualiza el slot con el nuevo ítem
            targetSlot.UpdateSlot(inventoryItem, quantity);
            Debug.Log($"Actualizado el slot {indexItem} en {containerItemId} con el ítem {inventoryItem.Name} (x{quantity}).");
        }
        else
        {
            // Si no hay ítem válido, limpiamos el slot
            targetSlot.ClearSlot();
            Debug.Log($"Slot {indexItem} en {containerItemId} limpiado.");
        }
    }


    // -> Selected Slot Button // <-
    public InventorySlot SelectedSlot { get; private set; }
    /// <summary>
    /// Bound to the action panel's Use button and does nothing without a selected slot. After the
    /// item is used, the slot is selected, the shared panel is hidden, and the slot is deselected,
    /// in that order.
    /// </summary>
    public void UseItem()
    {
        Debug.Log("UseItem SelectedSlot: "+ SelectedSlot?.name + ".");
        if (SelectedSlot != null)
        {
            SelectedSlot.SlotUseItem();
            SelectedSlot.SelectSlot();
            instancePanelButtons.SetActive(false);
            SelectedSlot.DeselectSlot(); // Desseleccionar el slot después de usar el ítem
            Debug.Log($"panelButtons ocultado.");
        }
    }
    /// <summary>
    /// Bound to the Equip button; equips from the selected slot, deselects it and hides the shared
    /// panel.
    /// </summary>
    public void EquipItem()
    {      
        Debug.Log("EquipItem.");
        if (SelectedSlot != null)
        {
            SelectedSlot.SlotEquipItem();
            SelectedSlot.DeselectSlot();
            instancePanelButtons.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike Use and Equip, this leaves the action panel as it is and reselects the slot
    /// afterwards.
    /// </summary>
    public void UnequipItem()
    {
        Debug.Log("UnequipItem.");
        if (SelectedSlot != null)
        {
            SelectedSlot.SlotUnequipItem();
            SelectedSlot.SelectSlot();// es para poder darle uso al item desueveado.
        }
    }
    public void DropItem()
    {
        Debug.Log("DropItem.");
    }

    public void MoveItemInsideInventory()
    {
        Debug.Log("MoveItemInsideInventory");
    }

    /// <summary>
    /// Keeps SelectedSlot in step with the EventSystem selection every frame.
    /// </summary>
    private void Update()
    {
        UpdateSelectedSlot();
    }

    private void UpdateSelectedSlot()
    {
        GameObject currentSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        if (currentSelected == null)
        {
            return; // No hay objeto seleccionado
        }

        // Selected objects without an InventorySlot, such as buttons on the action panel, leave
        // SelectedSlot unchanged.
        InventorySlot slot = currentSelected.GetComponent<InventorySlot>();

        if (slot != null)
        {
            SelectedSlot = slot;
        }
    }

    /// <summary>
    /// Handles interactions raised by any InventorySlot. An unknown container ID, or an empty
    /// position at index, hides the action panel. Otherwise a left click opens the panel at the
    /// position of SelectedSlot, which is the slot tracked from the EventSystem rather than one
    /// looked up by index.
    /// </summary>
    private void SlotInteractionResponse(string containerItemId, InteractionType interactionType, int index)
    {
        Debug.Log($"Escuchando ContainerManagerUI containerItemId: {containerItemId}, interactionType: {interactionType.ToString()}, index: {index}.");
        Debug.Log($"verificando item: {ContainerManager.Instance.ContainerSlots.GetValueOrDefault(containerItemId)?[index]}.");

        if (!ContainerManager.Instance.ContainerSlots.ContainsKey(containerItemId) || ContainerManager.Instance.ContainerSlots[containerItemId][index] == null)
        {
            Debug.LogWarning("Ocultamos Panel Buttons porque ha seleccionado un Slot vacío.");
            Singleton<DebugManager>.Instance.ShowMessage("Ocultamos Panel Buttons porque ha seleccionado un Slot vacío.");
            if (instancePanelButtons != null)
            {
                instancePanelButtons.SetActive(false);
            }
            return;
        }

        if (interactionType == InteractionType.LeftClick)
        {
            Vector3 slotPosition = SelectedSlot.transform.position;
            ShowPanelAboveSlot(index, slotPosition);
        }
    }

    /// <summary>
    /// The first call instantiates the panel from panelButtons and binds its buttons once. Every
    /// call then moves the panel to the slot's world position plus an offset of (50, -150, 0); for
    /// example, a slot at (400, 300, 0) places the panel at (450, 150, 0).
    /// </summary>
    public void ShowPanelAboveSlot(int index, Vector3 slotPosition)
    {
        Debug.Log("ShowPanelAboveSlot llamado");

        if (panelButtons == null)
        {
            Debug.LogWarning("panelButtons es nulo.");
            return;
        }

        if (instancePanelButtons == null)
        {
            instancePanelButtons = Instantiate(panelButtons, containerParent);
            // Starts hidden so it appears only after it has been positioned below.
            instancePanelButtons.SetActive(false);
            Debug.Log($"PanelButtons instanciado por primera vez.");

            AssignButtonActions(instancePanelButtons, index);
        }

        // Mover el panel a una posición sobre el slot
        instancePanelButtons.transform.position = slotPosition + new Vector3(50, -150, 0);
        instancePanelButtons.SetActive(true); // Activar el panel
        Debug.Log($"PanelButtons mostrado en: {instancePanelButtons.transform.position}");
    }

    // Método para asignar las acciones de los botones
    private void AssignButtonActions(GameObject panel, int slotIndex)
    {
        // Asociar los botones dentro del panel con acciones
        Debug.LogWarning("AssignButtonActions");
        Button useButton = panel.transform.Find("Use - Button")?.GetComponent<Button>();
        if (useButton != null)
        {
            Debug.LogWarning("useButton NO null");
            useButton.onClick.RemoveAllListeners();  
            useButton.onClick.AddListener(() => UseItem());
        }
        else
        {
            Debug.LogWarning("No se encontró el 'Use - Button'.");
        }

        Button equipButton = panel.transform.Find("Equip - Button")?.GetComponent<Button>();
        if (equipButton != null)
        {
            equipButton.onClick.RemoveAllListeners();  
            equipButton.onClick.AddListener(() => EquipItem());
        }
        else
        {
            Debug.LogWarning("No se encontró el 'Equip - Button'.");
        }

        Debug.Log("Métodos asignados a los botones.");
    }

    private void OnEnable()
    {
        // InventorySlot.EventSlotInteraction is static, so it is subscribed only while this
        // component is enabled and removed in OnDisable. This keeps a disabled or destroyed UI
        // from receiving slot interactions.
        InventorySlot.EventSlotInteraction += SlotInteractionResponse;
    }

    private void OnDisable()
    {
        InventorySlot.EventSlotInteraction -= SlotInteractionResponse;
    }
}
