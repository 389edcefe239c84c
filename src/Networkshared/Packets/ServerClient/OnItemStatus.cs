/*
 * Sends a list of items with positions: a ushort count, then for each ItemNetDto its id, name,
 * description and three position floats, after the OnItemStatus type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;
using NetworkShared.Packets.ServerClient;
using System;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnItemStatus : INetPacket
    {
        public PacketType Type => PacketType.OnItemStatus;
        public ItemNetDto[] ItemList { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            // A count of zero gives an empty array, and the ushort limits the list to 65535 items.
            var dataLength = reader.GetUShort();
            ItemList = new ItemNetDto[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                ItemList[i] = reader.Get<ItemNetDto>();
            }
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put((ushort)ItemList.Length);

            for (int i = 0; i < ItemList.Length; i++)
            {
                writer.Put(ItemList[i]);
            }
        }
    }

    /// <summary>
    /// Unlike SceneItemNetDto, this carries no polymorphic Item, only plain strings and a position.
    /// </summary>
    public struct ItemNetDto : INetSerializable
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Position Position { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            Id = reader.GetString();
            Name = reader.GetString();
            Description = reader.GetString();
            // Position floats are read as X, Y, Z, in the order Serialize writes them.
            Position = new Position(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(Id);
            writer.Put(Name);
            writer.Put(Description);
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
        }
    }
}
