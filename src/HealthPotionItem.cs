/*
 * Defines a health potion asset whose Equip and Unequip always refuse with a message, and which
 * writes HealthAmount after the base fields. Use logs the amount and whether the character can be
 * healed, as seen through the Inventory, ContainerManager and EquipmentManager singletons. It then
 * reports success or failure based on the ContainerManager character alone.
 */
using UnityEngine;
using LiteNetLib.Utils;

[CreateAssetMenu(fileName = "New HealthPotionItem", menuName = "Items/Potions/HealthPotionItem")]
public class HealthPotionItem : Item
{
    [Header("Information Health Potion")]
    public int HealthAmount;

    public override bool Use()
    {
        Debug.LogWarning(string.Format("HealthPotionItem Use HealthAmount: {0}.", HealthAmount));
        // Each of these three lines reaches a different singleton's Character, so any of them
        // without a character would fail before the check below.
        Debug.LogError(string.Format("HealthPotionItem Inventory: {0}.", Inventory.Instance.Character.CharacterHealth.CanBeHealed));
        Debug.LogError(string.Format("HealthPotionItem ContainerManager: {0}.", ContainerManager.Instance.Character.CharacterHealth.CanBeHealed));
        Debug.LogError(string.Format("HealthPotionItem EquipmentManager: {0}.", EquipmentManager.Instance.Character.CharacterHealth.CanBeHealed));

        // Only ContainerManager's character decides the result; the logged Inventory and
        // EquipmentManager values do not.
        if (ContainerManager.Instance.Character.CharacterHealth.CanBeHealed)
        {
            return true;
        }
        // The message appears only on failure; the true path shows nothing.
        DebugManager.Instance.ShowMessage("Can not use 1 " + Name + " successfully.");
        return false;

    }

    public override bool Equip()
    {
        DebugManager.Instance.ShowMessage("Can not equip " + Name + ".");
        return false;
    }

    public override bool Unequip()
    {
        DebugManager.Instance.ShowMessage("Can not unequip " + Name + ".");
        return false;
    }

    public override void Serialize(NetDataWriter writer)
    {
        base.Serialize(writer);
        // Written after the base fields, and read back in that same order.
        writer.Put(HealthAmount);
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        HealthAmount = reader.GetInt();
    }
}
