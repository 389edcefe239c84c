/*
 * Describes one NPC in the scene: an instance id, an NPC id, position, rotation and animation
 * name, followed by the nested Npc's own fields, with no leading type byte.
 */
using System;
using UnityEngine;
using LiteNetLib.Utils;
using Networkshared.Packets.ServerClient;

namespace Networkshared.Packets.ServerClient {
    public struct SceneNpcNetDto : INetSerializable {
        public string Id { get; set; }
        public string NpcId { get; set; }
        public NetworkShared.Packets.ServerClient.Position Position { get; set; }
        public Renredor.Client.Data.Rotation Rotation { get; set; }
        public AnimationType AnimationType { get; set; }
        public Npc Npc { get; set; }

        public void Deserialize(NetDataReader reader) {
            Id = reader.GetString();
            NpcId = reader.GetString();
            // Position is a class, so Serialize needs it set; the reads fill x, y and z left to
            // right.
            Position = new NetworkShared.Packets.ServerClient.Position(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
            Rotation = new Renredor.Client.Data.Rotation() {
                X = reader.GetFloat(),
                Y = reader.GetFloat(),
                Z = reader.GetFloat()
            };
            AnimationType = (AnimationType)Enum.Parse(typeof(AnimationType), reader.GetString());
            // A new Npc is created before reading so its Deserialize continues on the same reader
            // right after the animation name; Serialize calls Npc.Serialize last to keep that
            // order.
            Npc = new Npc();
            Npc.Deserialize(reader);
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put(Id);
            writer.Put(NpcId);
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
            writer.Put(Rotation.X);
            writer.Put(Rotation.Y);
            writer.Put(Rotation.Z);
            writer.Put(AnimationType.ToString());
            Npc.Serialize(writer);
        }
    }
}
