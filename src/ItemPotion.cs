/*
 * Defines a potion that runs the base Use, then restores HealthAmount to the Inventory character
 * when that character can be healed. It shows a message on success and on failure. Equip and
 * Unequip are inherited from Item, and HealthAmount is sent after the base fields.
 */
using UnityEngine;
using LiteNetLib.Utils;

/// <summary>
/// This menu entry is labelled HealthPotion, which is separate from the HealthPotionItem entry.
/// </summary>
[CreateAssetMenu(fileName = "New Potion", menuName = "Items/Potions/HealthPotion")]
public class ItemPotion : Item
{
    [Header("Information Potion")]
    public int HealthAmount;

    public override bool Use()
    {
        base.Use();
        if (Inventory.Instance.Character.CharacterHealth.CanBeHealed)
        {
            // The amount is passed as stored. Health is raised only after CanBeHealed is true.
            Inventory.Instance.Character.CharacterHealth.IncreaseHealth(HealthAmount);
            DebugManager.Instance.ShowMessage(string.Format("Used 1 {0} successfully. Restored {1} health points.", Name, HealthAmount));
            return true;
        }
        DebugManager.Instance.ShowMessage("Can not use 1 " + Name + " successfully.");
        return false;
        
    }

    public override void Serialize(NetDataWriter writer)
    {
        base.Serialize(writer);
        // Must stay in step with Deserialize: base fields, then one int.
        writer.Put(HealthAmount);
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        HealthAmount = reader.GetInt();
    }

}
