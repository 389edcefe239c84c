using LiteNetLib.Utils;
using UnityEngine;

[CreateAssetMenu(fileName = "New Container", menuName = "Items/Container")]
public class ContainerItem : EquipmentItem
{
    [Header("Information Container")]
    public int SlotQuantity;
    public Item[] Items;

    /// <summary>
    /// Each slot goes as its item's class name then its body, as Net_OnEquipmentStatus does; an
    /// empty slot is an empty name.
    /// </summary>
    public override void Serialize(NetDataWriter writer)
    {
        base.Serialize(writer);
        writer.Put(SlotQuantity);
        Item[] items = Items ?? new Item[0];
        writer.Put((ushort)items.Length);
        foreach (Item item in items)
        {
            writer.Put(item != null ? item.GetType().Name : "");
            item?.Serialize(writer);
        }
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        SlotQuantity = reader.GetInt();
        Items = new Item[reader.GetUShort()];
        for (int i = 0; i < Items.Length; i++)
        {
            string type = reader.GetString();
            if (type.Length == 0)
            {
                continue;
            }
            Items[i] = Create(type);
            Items[i].Deserialize(reader);
        }
    }
}
