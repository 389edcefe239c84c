/*
 * Sends an equipment snapshot for a character: an id, the character id, a quantity and a
 * polymorphic Item array. Each item goes out as its runtime class name followed by that item's own
 * Serialize output. Deserialize uses the name to pick which subclass to build, then lets that
 * object read its own fields. The array length travels as a ushort ahead of the items.
 */
using LiteNetLib.Utils;
using NetworkShared;
using System;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnEquipmentStatus : INetPacket
    {
        public PacketType Type => PacketType.OnEquipmentStatus;
        public string Id { get; set; }
        public string CharacterId { get; set; }
        public int Quantity { get; set; }
        public Item[] Items { get; set; }


        public void Deserialize(NetDataReader reader)
        {
            Id = reader.GetString();
            CharacterId = reader.GetString();
            Quantity = reader.GetInt();
            // The count is a ushort, so the list holds at most 65535 items. Serialize casts
            // Items.Length to match.
            var dataLength = reader.GetUShort();
            Items = new Item[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                string type = reader.GetString();
                Item item;
                // Names are matched against nameof, which gives the simple class name without a
                // namespace. A new Item subclass needs a case here and in SceneItemNetDto to come
                // back as itself.
                switch (type)
                {
                    case nameof(ItemPotion):
                        item = new ItemPotion();
                        break;
                    case nameof(HealthPotionItem):
                        item = new HealthPotionItem();
                        break;
                    case nameof(ManaPotionItem):
                        item = new ManaPotionItem();
                        break;
                    case nameof(BootsItem):
                        item = new BootsItem();
                        break;
                    case nameof(WeaponItem):
                        item = new WeaponItem();
                        break;
                    case nameof(ContainerItem):
                        item = new ContainerItem();
                        break;
                    case nameof(EquipmentItem):
                        item = new EquipmentItem();
                        break;
                    // An unknown name is logged and built as a base Item, which then reads from
                    // the stream.
                    default:
                        item = new Item();
                        Console.WriteLine("Tipo desconocido: " + type);
                        break;
                }
                item.Deserialize(reader);
                Items[i] = item;
            }
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(Id);
            writer.Put(CharacterId);
            writer.Put(Quantity);
            // Items must be non-null here, since its Length is read.
            writer.Put((ushort)Items.Length);

            for (int i = 0; i < Items.Length; i++)
            {
                writer.Put(Items[i].GetType().Name); // Enviar el nombre del tipo para deserializar correctamente
                Items[i].Serialize(writer);
            }
        }
    }


}
