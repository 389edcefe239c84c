// Stand-in for the game server: items. The lists of what lies on the ground, and the five actions
// of Net_ItemPickUpRequest: pick up and equip, pick up into the backpack, use, equip from the
// backpack, unequip.
using System;
using System.Linq;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using NetworkShared.Packets.ServerClient;

namespace Renredor.GameServer
{
    public partial class Server
    {
        private Net_OnSceneItemStatus SceneItemStatus()
        {
            return new Net_OnSceneItemStatus { ItemList = _world.GroundItems.Select(g => _world.ToDto(g)).ToArray() };
        }

        /// <summary>
        /// The world item list for ItemManager: the same things on the ground, by scene id.
        /// </summary>
        private Net_OnItemStatus WorldItemStatus()
        {
            return new Net_OnItemStatus { ItemList = _world.GroundItems.Select(g => _world.ToWorldDto(g)).ToArray() };
        }

        private void HandleItem(Session s, Net_ItemPickUpRequest p)
        {
            CharacterState c = InGame(s, "ItemPickUpRequest");
            if (c == null)
            {
                return;
            }
            string refusal;
            switch (p.ActionType)
            {
                case ActionType.PickUpAndEquipItem: refusal = PickUpAndEquip(s, c, p); break;
                case ActionType.PickUpAtOwnerContainer: refusal = PickUpIntoContainer(s, c, p); break;
                case ActionType.Use: refusal = Use(s, c, p); break;
                case ActionType.Equip: refusal = EquipFromContainer(s, c, p); break;
                case ActionType.Unequip: refusal = Unequip(s, c, p); break;
                default: refusal = "unknown action"; break;
            }
            if (refusal != null)
            {
                Log($"{p.ActionType} of {p.itemId} by {c.Name} refused: {refusal}.");
            }
        }

        private void SendPickUp(Session s, CharacterState c, ActionType action, string sceneItemId, string itemId, int quantity, Position position, Item item, int slot)
        {
            Send(s.Peer, new Net_OnItemPickUp
            {
                CharacterId = c.Id,
                SceneItemId = sceneItemId,
                ItemId = itemId,
                Quantity = quantity,
                Position = World.Copy(position),
                ActionType = action,
                Item = item,
                NewItemSlotIndex = slot
            });
        }

        /// <summary>
        /// Takes amount from a ground stack: the item itself when the whole stack goes (and then the
        /// stack leaves the ground for everyone), else a new item of its kind.
        /// </summary>
        private Item TakeFromGround(GroundItem ground, int amount)
        {
            ground.Quantity -= amount;
            if (ground.Quantity > 0)
            {
                return _world.NewItem(ground.Item.Name, amount);
            }
            _world.GroundItems.Remove(ground);
            ground.Item.Quantity = amount;
            return ground.Item;
        }

        private void AnnounceGroundGone(GroundItem ground)
        {
            if (ground.Quantity > 0)
            {
                return;
            }
            SendToPlayers(new Net_OnDeleteSceneEntity { EntityId = ground.Id, EntityType = EntityType.Item });
            SendToPlayers(WorldItemStatus());
        }

        private ContainerItem Container(CharacterState c, string containerId)
        {
            ContainerItem backpack = c.Backpack;
            return backpack != null && (string.IsNullOrEmpty(containerId) || backpack.ID == containerId) ? backpack : null;
        }

        private static int FirstEmptySlot(ContainerItem container) => Array.IndexOf(container.Items, null);

        private string PickUpAndEquip(Session s, CharacterState c, Net_ItemPickUpRequest p)
        {
            GroundItem ground = _world.FindGroundItem(p.itemId);
            if (ground == null)
            {
                return "nothing of that id on the ground";
            }
            if (ground.Item is not EquipmentItem equipment)
            {
                return "it can not be equipped";
            }
            if (c.Equipment[(int)equipment.EquipmentSlot] != null)
            {
                return $"the {equipment.EquipmentSlot} slot is taken";
            }
            Item item = TakeFromGround(ground, 1);
            c.Equipment[(int)equipment.EquipmentSlot] = item;
            SendPickUp(s, c, ActionType.PickUpAndEquipItem, ground.Id, item.ID, ground.Quantity, ground.Position, item, (int)equipment.EquipmentSlot);
            Send(s.Peer, _world.EquipmentStatus(c));
            AnnounceGroundGone(ground);
            return null;
        }

        /// <summary>
        /// Puts what was asked for (all of the stack when quantity is not positive) into the first
        /// empty slot of the backpack, as the client's ContainerManager.AddItem does.
        /// </summary>
        private string PickUpIntoContainer(Session s, CharacterState c, Net_ItemPickUpRequest p)
        {
            GroundItem ground = _world.FindGroundItem(p.itemId);
            ContainerItem container = Container(c, p.containerItemId);
            if (ground == null || container == null)
            {
                return ground == null ? "nothing of that id on the ground" : "no such container equipped";
            }
            int slot = FirstEmptySlot(container);
            if (slot < 0)
            {
                return "the container is full";
            }
            int amount = p.quantity > 0 ? Math.Min(p.quantity, ground.Quantity) : ground.Quantity;
            Item item = TakeFromGround(ground, amount);
            container.Items[slot] = item;
            SendPickUp(s, c, ActionType.PickUpAtOwnerContainer, ground.Id, container.ID, amount, ground.Position, item, slot);
            AnnounceGroundGone(ground);
            return null;
        }

        /// <summary>
        /// One of the stack in the slot is used up. A health potion heals here; a mana potion's
        /// mana comes through the ManaRequest that the client sends before this request.
        /// </summary>
        private string Use(Session s, CharacterState c, Net_ItemPickUpRequest p)
        {
            ContainerItem container = Container(c, p.containerItemId);
            int slot = p.CurrentItemSlotIndex;
            Item item = container != null && slot >= 0 && slot < container.Items.Length ? container.Items[slot] : null;
            if (item == null || (!string.IsNullOrEmpty(p.itemId) && item.ID != p.itemId))
            {
                return "no such item in that slot";
            }
            if (!item.Consumable || item.Quantity <= 0)
            {
                return "it can not be used";
            }
            item.Quantity--;
            if (item.Quantity == 0)
            {
                container.Items[slot] = null;
            }
            if (item is HealthPotionItem potion && c.Health.CurrentHealth > 0)
            {
                c.Health.CurrentHealth = Math.Min(c.Health.MaxHealth, c.Health.CurrentHealth + potion.HealthAmount);
            }
            SendPickUp(s, c, ActionType.Use, container.ID, item.ID, item.Quantity, c.Position, item, slot);
            return null;
        }

        private string EquipFromContainer(Session s, CharacterState c, Net_ItemPickUpRequest p)
        {
            ContainerItem container = Container(c, p.containerItemId);
            int slot = p.CurrentItemSlotIndex;
            Item item = container != null && slot >= 0 && slot < container.Items.Length ? container.Items[slot] : null;
            if (item == null || (!string.IsNullOrEmpty(p.itemId) && item.ID != p.itemId))
            {
                return "no such item in that slot";
            }
            if (item is not EquipmentItem equipment)
            {
                return "it can not be equipped";
            }
            if (c.Equipment[(int)equipment.EquipmentSlot] != null)
            {
                return $"the {equipment.EquipmentSlot} slot is taken";
            }
            container.Items[slot] = null;
            c.Equipment[(int)equipment.EquipmentSlot] = item;
            SendPickUp(s, c, ActionType.Equip, "", container.ID, item.Quantity, c.Position, item, slot);
            Send(s.Peer, _world.EquipmentStatus(c));
            return null;
        }

        /// <summary>
        /// An equipped item (by id) goes into the first empty slot of the backpack. An item in a
        /// backpack slot (the client's "unequip" from its window) is dropped on the ground at the
        /// character's feet, and everyone gets the new ground lists.
        /// </summary>
        private string Unequip(Session s, CharacterState c, Net_ItemPickUpRequest p)
        {
            ContainerItem container = Container(c, p.containerItemId);
            if (container == null)
            {
                return "no such container equipped";
            }
            int equipped = Array.FindIndex(c.Equipment, i => i != null && i.ID == p.itemId);
            if (equipped >= 0)
            {
                int free = FirstEmptySlot(container);
                if (equipped == (int)EquipmentSlot.Container || free < 0)
                {
                    return free < 0 ? "the container is full" : "the backpack can not go inside itself";
                }
                Item item = c.Equipment[equipped];
                c.Equipment[equipped] = null;
                container.Items[free] = item;
                SendPickUp(s, c, ActionType.Unequip, "", container.ID, item.Quantity, c.Position, item, free);
                Send(s.Peer, _world.EquipmentStatus(c));
                return null;
            }

            int slot = p.CurrentItemSlotIndex;
            Item dropped = slot >= 0 && slot < container.Items.Length ? container.Items[slot] : null;
            if (dropped == null || (!string.IsNullOrEmpty(p.itemId) && dropped.ID != p.itemId))
            {
                return "no such item equipped or in that slot";
            }
            container.Items[slot] = null;
            GroundItem ground = _world.AddGroundItem(dropped, World.Copy(c.Position));
            SendPickUp(s, c, ActionType.Unequip, ground.Id, container.ID, dropped.Quantity, ground.Position, dropped, slot);
            SendToPlayers(SceneItemStatus());
            SendToPlayers(WorldItemStatus());
            return null;
        }
    }
}
