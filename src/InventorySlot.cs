using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One slot of a container window. It draws the item it is given and reports clicks and the
/// panel buttons' actions by container id and index; the managers own the items.
/// </summary>
public class InventorySlot : MonoBehaviour, IPointerClickHandler
{
    public static event Action<string, InteractionType, int> EventSlotInteraction;

    [SerializeField] private Image itemIcon;
    [SerializeField] private GameObject quantityBackground;
    [SerializeField] private TextMeshProUGUI quantityText;

    public int Index { get; set; }
    public string ContainerId { get; set; }

    private bool clickPending;

    public void AddItem(Item item)
    {
        ActiveSlotUI(true);
        UpdateSlot(item, item.Quantity);
    }

    public void UpdateSlot(Item item, int quantity)
    {
        itemIcon.sprite = item.Icon;
        quantityText.text = quantity.ToString();
        // A single item needs no count.
        quantityBackground.SetActive(quantity > 1);
    }

    public void ClearSlot()
    {
        itemIcon.sprite = null;
        quantityText.text = string.Empty;
        ActiveSlotUI(false);
    }

    public void ActiveSlotUI(bool state)
    {
        itemIcon.gameObject.SetActive(state);
        quantityBackground.SetActive(state);
    }

    public void SelectSlot()
    {
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void DeselectSlot()
    {
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void SlotUseItem()
    {
        RaiseInteraction(InteractionType.Use);
    }

    public void SlotEquipItem()
    {
        RaiseInteraction(InteractionType.Equip);
    }

    public void SlotUnequipItem()
    {
        RaiseInteraction(InteractionType.Unequip);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        SelectSlot();
        clickPending = true;
    }

    /// <summary>
    /// The click is reported here, after every Update, because ContainerManagerUI places its
    /// button panel at SelectedSlot, which it only picks up from the selection in its own Update.
    /// </summary>
    private void LateUpdate()
    {
        if (!clickPending)
        {
            return;
        }

        clickPending = false;
        RaiseInteraction(InteractionType.LeftClick);
    }

    private void RaiseInteraction(InteractionType interactionType)
    {
        Debug.Log($"InventorySlot {ContainerId}[{Index}]: {interactionType}.");
        EventSlotInteraction?.Invoke(ContainerId, interactionType, Index);
    }
}
