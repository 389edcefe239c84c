/*
 * Tells the client to remove an entity from the scene. It sends the entity's id and its
 * EntityType, as an enum-name string, after the type byte.
 */
using LiteNetLib.Utils;
using UnityEngine;
using NetworkShared;
namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnDeleteSceneEntity : INetPacket
    {
        public PacketType Type => PacketType.OnDeleteSceneEntity;
        public string EntityId { get; set; }
        public EntityType EntityType { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            EntityId = reader.GetString();
            // Enum.Parse throws ArgumentException when the string names no EntityType member.
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(EntityId);
            writer.Put(EntityType.ToString());
        }
    }
}
