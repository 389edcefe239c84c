/*
 * Defines a potion item, created from the Items/Potions menu, that adds ExperienceAmount to the
 * experience of the character reached through Inventory, but only when that character can gain
 * experience. Equip and Unequip always refuse with a message. ExperienceAmount is written to the
 * network stream after the base item's fields.
 */
using UnityEngine;
using LiteNetLib.Utils;

[CreateAssetMenu(fileName = "New ExperiencePotionItem", menuName = "Items/Potions/ExperiencePotionItem")]
public class ExperiencePotionItem : Item
{
    [Header("Information Experience Potion")]
    public int ExperienceAmount;

    public override bool Use()
    {
        // Whatever the base Use does runs before the check, so it happens whether or not
        // experience is gained.
        base.Use();
        if (Inventory.Instance.Character.CharacterExperience.CanGainExperience)
        {
            Inventory.Instance.Character.CharacterExperience.AddExperience(ExperienceAmount);
            DebugManager.Instance.ShowMessage(string.Format("Used 1 {0} successfully. Gained {1} experience points.", Name, ExperienceAmount));
            return true;
        }
        // No message is shown on this path, so the false return is the only sign that nothing was
        // gained.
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
        // Deserialize must read the same fields in the same order: base fields first, then this
        // int.
        writer.Put(ExperienceAmount);
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        ExperienceAmount = reader.GetInt();
    }
}
