/*
 * Packet describing an item action: item id, item code, quantity, container item id, an ActionType
 * sent by name, and the current and new slot indexes, in that order after the type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;
using System;

namespace Networkshared.Packets.ClientServer {
    public struct Net_ItemPickUpRequest : INetPacket {
        public PacketType Type => PacketType.ItemPickUpRequest;
        public string itemId { get; set; }
        public string itemCode { get; set; }
        public int quantity { get; set; }
        public string containerItemId { get; set; }
        public ActionType ActionType { get; set; }
        /// <summary>
        /// Both slot indexes are plain ints and are written and read without any range check.
        /// </summary>
        public int CurrentItemSlotIndex { get; set; }
        public int NewItemSlotIndex { get; set; }

        public void Deserialize(NetDataReader reader) {
            itemId = reader.GetString();
            itemCode = reader.GetString();
            quantity = reader.GetInt();
            containerItemId = reader.GetString();
            // ActionType travels as its enum name; Enum.Parse throws for a name the receiver
            // lacks, and both slot indexes are then left unread.
            ActionType = (ActionType)Enum.Parse(typeof(ActionType), reader.GetString());
            CurrentItemSlotIndex = reader.GetInt();
            NewItemSlotIndex = reader.GetInt();
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(itemId);
            writer.Put(itemCode);
            writer.Put(quantity);
            writer.Put(containerItemId);
            writer.Put(ActionType.ToString());
            writer.Put(CurrentItemSlotIndex);
            writer.Put(NewItemSlotIndex);
        }
    }
}
