/*
 * Sends the creatures in a scene as a ushort count followed by each SceneCreatureNetDto. Each DTO
 * writes its ids, position, rotation, health and animation name. Last comes the runtime class name
 * of its Creature, followed by that creature's own fields. Deserialize reads the same sequence and
 * uses the class name to decide which Creature type to build before handing it the reader.
 */
using LiteNetLib.Utils;
using NetworkShared;
using NetworkShared.Packets.ServerClient;
using System;
using UnityEngine;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnSceneCreatureStatus : INetPacket
    {
        public PacketType Type => PacketType.OnSceneCreatureStatus;
        public SceneCreatureNetDto[] SceneCreatureList { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            // A count of zero yields an empty array, and the ushort caps the list at 65535.
            var dataLength = reader.GetUShort();

            SceneCreatureList = new SceneCreatureNetDto[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                SceneCreatureList[i] = reader.Get<SceneCreatureNetDto>();
            }
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put((ushort)SceneCreatureList.Length);

            for (int i = 0; i < SceneCreatureList.Length; i++)
            {
                writer.Put(SceneCreatureList[i]);
            }
        }
    }

    public struct SceneCreatureNetDto : INetSerializable
    {
        public string Id { get; set; }
        public string CreatureId { get; set; }
        public Position Position { get; set; }
        public Renredor.Client.Data.Rotation Rotation { get; set; }
        public Renredor.Client.Data.Health Health { get; set; }
        public AnimationType AnimationType { get; set; }
        /// <summary>
        /// Must be non-null when serializing, since its type name and fields are written last.
        /// </summary>
        public Creature Creature { get; set; }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(Id);
            writer.Put(CreatureId);
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
            writer.Put(Rotation.X);
            writer.Put(Rotation.Y);
            writer.Put(Rotation.Z);
            writer.Put(Health.CurrentHealth);
            writer.Put(Health.MaxHealth);
            // The animation is sent as its enum name and parsed back with Enum.Parse, which throws
            // on a name AnimationType lacks.
            writer.Put(AnimationType.ToString());
            writer.Put(Creature.GetType().Name);
            Creature.Serialize(writer);
        }

        public void Deserialize(NetDataReader reader)
        {
            Id = reader.GetString();
            CreatureId = reader.GetString();
            Position = new Position(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
            // Object initializers run in order, so X, Y and Z take the floats in the order they
            // were written.
            Rotation = new Renredor.Client.Data.Rotation
            {
                X = reader.GetFloat(),
                Y = reader.GetFloat(),
                Z = reader.GetFloat()
            };
            Health = new Renredor.Client.Data.Health(reader.GetInt(), reader.GetInt());
            AnimationType = (AnimationType)Enum.Parse(typeof(AnimationType), reader.GetString());
            string creatureType = reader.GetString();
            // Only CreatureFire is recognised by name. Any other name is rebuilt as a base
            // Creature before its fields are read.
            if (creatureType == nameof(CreatureFire))
            {
                Creature = new CreatureFire();
            }
            else
            {
                Creature = new Creature();
            }
            Creature.Deserialize(reader);

        }
    }
}
