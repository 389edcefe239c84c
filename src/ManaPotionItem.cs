/*
 * Defines a mana potion that, after the base Use, restores ManaAmount to the Inventory character
 * when that character can regain mana. It reports either outcome through DebugManager. It refuses
 * equipping and unequipping, and appends ManaAmount to the base network fields.
 */
using UnityEngine;
using LiteNetLib.Utils;

[CreateAssetMenuAttribute(fileName = "New ManaPotionItem", menuName = "Items/Potions/ManaPotionItem")]
public class ManaPotionItem : Item
{
    [Header("Information Mana Potion")]
    public int ManaAmount;

    public override bool Use()
    {
        // Runs before the mana check, so its effects happen even when no mana is restored.
        base.Use();
        if (Inventory.Instance.Character.CharacterMana.CanRegainMana)
        {
            Inventory.Instance.Character.CharacterMana.IncreaseMana(ManaAmount);
            // Quantity is read here, after both the base Use and IncreaseMana have run, so the
            // message shows its value at that point.
            DebugManager.Instance.ShowMessage(string.Format("Used 1 {0} of {1} successfully. Restored {2} mana points.", Name, Quantity, ManaAmount));
            return true;
        }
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
        // Deserialize reads this int back right after the base fields, so the two lists must match
        // in order.
        writer.Put(ManaAmount);
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        ManaAmount = reader.GetInt();
    }
}
