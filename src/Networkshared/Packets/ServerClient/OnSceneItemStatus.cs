/*
 * Sends the items lying in a scene as a ushort count followed by each SceneItemNetDto. Each DTO
 * holds an id, an item id, a quantity, a position and a polymorphic Item. The Item is written as
 * its runtime class name followed by its own fields. Deserialize switches on that name to build
 * the matching subclass before letting it read. The names handled match those in the equipment
 * status packet.
 */
using LiteNetLib.Utils;
using UnityEngine;
using System;
using NetworkShared;
using NetworkShared.Packets.ServerClient;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnSceneItemStatus : INetPacket
    {
        public PacketType Type => PacketType.OnSceneItemStatus;
        public SceneItemNetDto[] ItemList { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            // The count is a ushort, so zero gives an empty array and more than 65535 entries
            // cannot be expressed.
            var dataLength = reader.GetUShort();
            ItemList = new SceneItemNetDto[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                ItemList[i] = reader.Get<SceneItemNetDto>();

            }
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            // ItemList must be set before Serialize runs, since its Length is read.
            writer.Put((ushort)ItemList.Length);

            for (int i = 0; i < ItemList.Length; i++)
            {
                writer.Put(ItemList[i]);
            }
        }
    }

    public struct SceneItemNetDto : INetSerializable
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public int Quantity { get; set; }
        public Position Position { get; set; }
        public Item Item { get; set; }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(Id);
            writer.Put(ItemId);
            writer.Put(Quantity);
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
            // GetType().Name is the simple class name, so it must equal one of the nameof cases
            // below for the item to come back as the same type.
            writer.Put(Item.GetType().Name); // Para deserializar el tipo correcto
            Item.Serialize(writer);
        }

        public void Deserialize(NetDataReader reader)
        {
            Id = reader.GetString();
            ItemId = reader.GetString();
            Quantity = reader.GetInt();
            Position = new Position(
                reader.GetFloat(),
                reader.GetFloat(),
                reader.GetFloat()
            );

            string typeName = reader.GetString();
            // For example, a WeaponItem is written as "WeaponItem", which matches
            // nameof(WeaponItem), so a new WeaponItem then reads its own fields.
            switch (typeName)
            {
                case nameof(ItemPotion):
                    Item = new ItemPotion();
                    break;
                case nameof(HealthPotionItem):
                    Item = new HealthPotionItem();
                    break;
                case nameof(ManaPotionItem):
                    Item = new ManaPotionItem();
                    break;
                case nameof(BootsItem):
                    Item = new BootsItem();
                    Console.WriteLine("Deserialize BootItem: " + typeName);
                    break;
                case nameof(WeaponItem):
                    Console.WriteLine("Deserialize WeaponItem: " + typeName);
                    Item = new WeaponItem();
                    break;
                case nameof(ContainerItem):
                    Item = new ContainerItem();
                    break;
                case nameof(EquipmentItem):
                    Console.WriteLine("Deserialize Equipment: " + typeName);
                    Item = new EquipmentItem();
                    break;
                // Any unlisted name is logged and falls back to a base Item.
                default:
                    Item = new Item();
                    Console.WriteLine("Deserialize Tipo desconocido: " + typeName);
                    break;
            }

            // This call runs after the switch, so every branch, including the fallback, reads the
            // item's fields from the stream.
            Item.Deserialize(reader);
        }
    }
}
