/*
 * Server status reply and the data types it carries. Net_OnServerStatus writes a type byte, a
 * player count, then a length-prefixed array of PlayerNetDto. Each entry serializes itself with no
 * type byte, because it sits inside the outer packet. PlayerNetDto flattens position, rotation,
 * health, mana, animation, gender, experience and speed into a fixed field order that its
 * Deserialize must mirror exactly. Position is a mutable class of three floats that other packets
 * also use.
 */
using LiteNetLib.Utils;

namespace NetworkShared.Packets.ServerClient
{
    public struct Net_OnServerStatus: INetPacket
    {
        public PacketType Type => PacketType.OnServerStatus;
        /// <summary>
        /// Sent as its own ushort, separate from the array length, so it can report more players
        /// than TopPlayers holds.
        /// </summary>
        public ushort PlayersCount { get; set; }
        public PlayerNetDto[] TopPlayers { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            PlayersCount = reader.GetUShort();

            // The second ushort is the array length prefix; for example, a count of 5 followed by
            // a length of 2 means five players online and two entries to read.
            var playersCount = reader.GetUShort();
            TopPlayers = new PlayerNetDto[playersCount];

            for (int i = 0; i < playersCount; i++)
            {
                // Get<T> constructs a PlayerNetDto and runs its Deserialize on the same reader,
                // consuming exactly one entry.
                TopPlayers[i] = reader.Get<PlayerNetDto>();
            }

        }
        
        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);

            writer.Put(PlayersCount);

            // TopPlayers must be non-null here, and because the length is cast to ushort, only
            // arrays of up to 65535 entries round-trip.
            writer.Put((ushort)TopPlayers.Length);

            for (int i = 0; i < TopPlayers.Length; i++)
            {
                // Putting an INetSerializable calls its Serialize, which appends the entry with no
                // type byte.
                writer.Put(TopPlayers[i]);
            }
        }
    }

    public struct PlayerNetDto : INetSerializable
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsOnline { get; set; }
        public Position Position { get; set; }
        public Renredor.Client.Data.Rotation Rotation { get; set; }
        public Renredor.Client.Data.Health Health { get; set; }
        public Renredor.Client.Data.Mana Mana { get; set; }
        public AnimationType AnimationType { get; set; }
        public string Gender { get; set; }
        public Renredor.Client.Data.Experience Experience { get; set; }
        public Renredor.Client.Data.Speed Speed { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            Id = reader.GetString();
            Name = reader.GetString();
            IsOnline = reader.GetBool();
            // Arguments evaluate left to right, so the three floats land in x, y and z as written.
            Position = new Position(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
            Rotation = new Renredor.Client.Data.Rotation
            {
                X = reader.GetFloat(),
                Y = reader.GetFloat(),
                Z = reader.GetFloat()
            };
            Health = new Renredor.Client.Data.Health(reader.GetInt(), reader.GetInt());
            Mana = new Renredor.Client.Data.Mana(reader.GetInt(), reader.GetInt());
            // An unknown animation name makes Enum.Parse throw partway through the entry.
            AnimationType = (AnimationType)System.Enum.Parse(typeof(AnimationType), reader.GetString());
            Gender = reader.GetString();
            Experience = new Renredor.Client.Data.Experience(reader.GetInt(),reader.GetInt(),reader.GetInt(),reader.GetInt());
            Speed = new Renredor.Client.Data.Speed(reader.GetFloat());
        }
        
        public void Serialize(NetDataWriter writer)
        {
            writer.Put(Id);
            writer.Put(Name);
            writer.Put(IsOnline);
            // Position is a class, so a PlayerNetDto whose Position was never set throws here.
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
            writer.Put(Rotation.X);
            writer.Put(Rotation.Y);
            writer.Put(Rotation.Z);
            writer.Put(Health.CurrentHealth);
            writer.Put(Health.MaxHealth);
            writer.Put(Mana.CurrentMana);
            writer.Put(Mana.MaxMana);
            writer.Put(AnimationType.ToString());
            writer.Put(Gender);
            writer.Put(Experience.CurrentExperience);
            writer.Put(Experience.TotalExperience);
            writer.Put(Experience.Level);
            writer.Put(Experience.ExperienceRequiredForNextLevel);
            writer.Put(Speed.CurrentSpeed);
        }
    }

    public class Position
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public Position(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
