using LiteNetLib.Utils;
using UnityEngine;

[CreateAssetMenu(fileName = "New Boots", menuName = "Items/Boots")]
public class BootsItem : EquipmentItem
{
    [Header("Information Boots")]
    public float Speed;

    public override void Serialize(NetDataWriter writer)
    {
        base.Serialize(writer);
        writer.Put(Speed);
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        Speed = reader.GetFloat();
    }
}
