/*
 * Reads and writes the answer to an item request. After the type byte come the ids, the quantity,
 * the position as three floats, and the action as its enum name. Then come the item's class name
 * and body, and finally the new slot index. Deserialize starts after the type byte, which
 * NetworkClient has already used to choose this struct.
 */
using LiteNetLib.Utils;
using NetworkShared;
using NetworkShared.Packets.ServerClient;

namespace Networkshared.Packets.ServerClient
{
    /// <summary>
    /// The server's answer to an item request. ActionType travels by name and the Item as its
    /// class name followed by its body.
    /// </summary>
    public struct Net_OnItemPickUp : INetPacket
    {
        public PacketType Type => PacketType.OnItemPickUp;
        public string CharacterId { get; set; }
        public string SceneItemId { get; set; }
        public string ItemId { get; set; }
        public int Quantity { get; set; }
        public Position Position { get; set; }
        public ActionType ActionType { get; set; }
        public Item Item { get; set; }
        public int NewItemSlotIndex { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            CharacterId = reader.GetString();
            SceneItemId = reader.GetString();
            ItemId = reader.GetString();
            Quantity = reader.GetInt();
            // The floats arrive in the order X, Y, Z, the same order Serialize puts them.
            Position = new Position(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
            ActionType = (ActionType)System.Enum.Parse(typeof(ActionType), reader.GetString());
            // Create builds the class named by the string that Serialize wrote from
            // GetType().Name. The item then reads its own fields, so the slot index is only read
            // once the item's body has been fully consumed.
            Item = Item.Create(reader.GetString());
            Item.Deserialize(reader);
            NewItemSlotIndex = reader.GetInt();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(CharacterId);
            writer.Put(SceneItemId);
            writer.Put(ItemId);
            writer.Put(Quantity);
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
            writer.Put(ActionType.ToString());
            writer.Put(Item.GetType().Name);
            Item.Serialize(writer);
            writer.Put(NewItemSlotIndex);
        }
    }
}
