/*
 * Keeps an item's string identifier on its GameObject, set in the Inspector or at runtime.
 */
using UnityEngine;

public class ItemId : MonoBehaviour
{
    [SerializeField]
    private string itemId;

    public void SetItemId(string itemId)
    {
        this.itemId = itemId;
    }

    public string GetItemId()
    {
        return itemId;
    }
}
