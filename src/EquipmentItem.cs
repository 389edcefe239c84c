using LiteNetLib.Utils;
using UnityEngine;

[CreateAssetMenu(fileName = "New Equipment", menuName = "Items/Equipment")]
public class EquipmentItem : Item
{
    [Header("Information Equipment")]
    public EquipmentSlot EquipmentSlot;
    public int ArmorModifier;
    public int DamageModifier;

    public override void Serialize(NetDataWriter writer)
    {
        base.Serialize(writer);
        writer.Put(EquipmentSlot.ToString());
        writer.Put(ArmorModifier);
        writer.Put(DamageModifier);
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        EquipmentSlot = (EquipmentSlot)System.Enum.Parse(typeof(EquipmentSlot), reader.GetString());
        ArmorModifier = reader.GetInt();
        DamageModifier = reader.GetInt();
    }
}
