// Stand-in for the game server: the world it keeps in memory (accounts, characters, creatures,
// NPCs and the items lying on the ground), how it makes new things, and how it writes them into
// the client's packet records.
using System;
using System.Collections.Generic;
using System.Linq;
using Networkshared.Packets.ServerClient;
using NetworkShared.Packets.ServerClient;
using Renredor.Client.Data;
using UnityEngine;

namespace Renredor.GameServer
{
    public class Account
    {
        public string Id;
        public string Username;
        public string Email;
        public string Password;
    }

    public class CharacterState
    {
        public string Id;
        public string AccountId;
        public string Name;
        public string Gender;
        public string Scene = "01_Main";
        public bool IsOnline;
        public Position Position;
        public Rotation Rotation = new Rotation();
        public Health Health = new Health(100, 100);
        public Mana Mana = new Mana(100, 100);
        public Experience Experience = new Experience(0, 0, 1, 100);
        public Speed Speed = new Speed(2f);
        public AnimationType AnimationType = AnimationType.Idle;

        /// <summary>
        /// Indexed by EquipmentSlot; null is an empty slot.
        /// </summary>
        public Item[] Equipment = new Item[Enum.GetValues<EquipmentSlot>().Length];

        public ContainerItem Backpack => Equipment[(int)EquipmentSlot.Container] as ContainerItem;
    }

    public class GroundItem
    {
        public string Id;
        public Item Item;
        public int Quantity;
        public Position Position;
    }

    public class SceneCreatureState
    {
        public string Id;
        public Creature Creature;
        public Position Home;
        public Position Position;
        public Rotation Rotation = new Rotation();
        public Health Health;
        public AnimationType AnimationType = AnimationType.Idle;
        public double DiedAt;
    }

    public class SceneNpcState
    {
        public string Id;
        public Npc Npc;
        public Position Home;
        public Position Position;
        public Rotation Rotation = new Rotation();
        public AnimationType AnimationType = AnimationType.Idle;
    }

    public class World
    {
        public static readonly Position Spawn = new Position(15f, 0f, 15f);

        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<CharacterState> Characters = new List<CharacterState>();
        public readonly List<GroundItem> GroundItems = new List<GroundItem>();
        public readonly List<SceneCreatureState> Creatures = new List<SceneCreatureState>();
        public readonly List<SceneNpcState> Npcs = new List<SceneNpcState>();

        private static readonly string[] ItemNames = { "HealthPotion", "ManaPotion", "WoodenSword", "MageStaff", "LeatherBoots", "Backpack" };
        private readonly Dictionary<string, int> _counters = new Dictionary<string, int>();
        private readonly Dictionary<string, Sprite> _icons = new Dictionary<string, Sprite>();
        private readonly Projectile _projectile;

        /// <summary>
        /// Loads every icon and the projectile once, on the thread that starts the server, then lays
        /// out the map: items on the ground around the spawn point, three creatures, two NPCs.
        /// </summary>
        public World()
        {
            foreach (string name in ItemNames)
            {
                _icons[name] = Resources.Load<Sprite>("Icons/" + name);
            }
            _projectile = Resources.Load<Projectile>("Projectile");

            AddGroundItem(NewItem("HealthPotion", 5), new Position(17f, 0f, 15f));
            AddGroundItem(NewItem("ManaPotion", 5), new Position(17f, 0f, 17f));
            AddGroundItem(NewItem("WoodenSword", 1), new Position(13f, 0f, 15f));
            AddGroundItem(NewItem("MageStaff", 1), new Position(13f, 0f, 17f));
            AddGroundItem(NewItem("LeatherBoots", 1), new Position(15f, 0f, 18f));
            AddGroundItem(NewItem("Backpack", 1), new Position(15f, 0f, 12f));

            AddCreature(new CreatureFire { Id = "fire", Name = "Fire", Description = "Burns whoever stands in it.", Gender = "", DamageAmount = 10 }, 100, new Position(20f, 0f, 20f));
            AddCreature(new Creature { Id = "wolf", Name = "Wolf", Description = "A grey wolf.", Gender = "Male" }, 60, new Position(10f, 0f, 22f));
            AddCreature(new Creature { Id = "bear", Name = "Bear", Description = "A brown bear.", Gender = "Female" }, 120, new Position(22f, 0f, 8f));

            AddNpc(new Npc { Id = "bruno", Name = "Bruno", Description = "The blacksmith.", Health = new Health(100, 100), Gender = "Male" }, new Position(8f, 0f, 12f));
            AddNpc(new Npc { Id = "elena", Name = "Elena", Description = "The herbalist.", Health = new Health(100, 100), Gender = "Female" }, new Position(8f, 0f, 8f));
        }

        public string NextId(string prefix)
        {
            _counters.TryGetValue(prefix, out int n);
            _counters[prefix] = ++n;
            return prefix + "-" + n;
        }

        /// <summary>
        /// A new item of one of the known kinds, with a fresh id. ItemCode and Name are the values
        /// that the client's SceneItemManager switch and prefab lists look for.
        /// </summary>
        public Item NewItem(string name, int quantity)
        {
            Item item;
            switch (name)
            {
                case "HealthPotion":
                    item = new HealthPotionItem { ItemCode = "HealthPotion", Description = "Restores 25 health points.", Consumable = true, Acumulable = true, MaxAcumulable = 20, HealthAmount = 25 };
                    break;
                case "ManaPotion":
                    item = new ManaPotionItem { ItemCode = "ManaPotion", Description = "Restores 25 mana points.", Consumable = true, Acumulable = true, MaxAcumulable = 20, ManaAmount = 25 };
                    break;
                case "WoodenSword":
                    item = new WeaponItem { ItemCode = "WoodenSword", Description = "A training sword.", MaxAcumulable = 1, EquipmentSlot = EquipmentSlot.Weapon, DamageModifier = 5, WeaponType = WeaponType.Melee, Damage = 10, Range = 2f };
                    break;
                case "MageStaff":
                    item = new WeaponItem { ItemCode = "Weapon", Description = "Casts bolts at a distance.", MaxAcumulable = 1, EquipmentSlot = EquipmentSlot.Weapon, DamageModifier = 8, WeaponType = WeaponType.Mage, Damage = 15, Range = 8f, ManaRequired = 10, ProjectilePrefab = _projectile };
                    break;
                case "LeatherBoots":
                    item = new BootsItem { ItemCode = "LeatherBoots", Description = "Light boots: walk faster.", MaxAcumulable = 1, EquipmentSlot = EquipmentSlot.Boots, ArmorModifier = 2, Speed = 1f };
                    break;
                case "Backpack":
                    item = new ContainerItem { ItemCode = "Container", Description = "Holds eight things.", MaxAcumulable = 1, EquipmentSlot = EquipmentSlot.Container, SlotQuantity = 8, Items = new Item[8] };
                    break;
                default:
                    throw new ArgumentException("Unknown item kind: " + name);
            }
            item.ID = NextId("item");
            item.Name = name;
            item.Icon = _icons[name];
            item.Quantity = quantity;
            return item;
        }

        public GroundItem AddGroundItem(Item item, Position position)
        {
            var groundItem = new GroundItem { Id = NextId("scene-item"), Item = item, Quantity = item.Quantity, Position = position };
            GroundItems.Add(groundItem);
            return groundItem;
        }

        public CharacterState CreateCharacter(string accountId, string name, string gender)
        {
            var backpack = (ContainerItem)NewItem("Backpack", 1);
            backpack.Items[0] = NewItem("HealthPotion", 5);
            backpack.Items[1] = NewItem("ManaPotion", 5);
            var character = new CharacterState
            {
                Id = NextId("char"),
                AccountId = accountId,
                Name = name,
                Gender = gender,
                Position = new Position(Spawn.X, Spawn.Y, Spawn.Z)
            };
            character.Equipment[(int)EquipmentSlot.Container] = backpack;
            Characters.Add(character);
            return character;
        }

        private void AddCreature(Creature creature, int health, Position position)
        {
            Creatures.Add(new SceneCreatureState
            {
                Id = NextId("creature"),
                Creature = creature,
                Home = position,
                Position = new Position(position.X, position.Y, position.Z),
                Health = new Health(health, health)
            });
        }

        /// <summary>
        /// Takes a dead creature off the map and puts a new one of its kind, under a new id, back at
        /// its home with full health.
        /// </summary>
        public SceneCreatureState Respawn(SceneCreatureState dead)
        {
            var fresh = new SceneCreatureState
            {
                Id = NextId("creature"),
                Creature = dead.Creature,
                Home = dead.Home,
                Position = new Position(dead.Home.X, dead.Home.Y, dead.Home.Z),
                Health = new Health(dead.Health.MaxHealth, dead.Health.MaxHealth)
            };
            Creatures[Creatures.IndexOf(dead)] = fresh;
            return fresh;
        }

        private void AddNpc(Npc npc, Position position)
        {
            Npcs.Add(new SceneNpcState { Id = NextId("npc"), Npc = npc, Home = position, Position = Copy(position) });
        }

        public Account FindAccount(string id) => Accounts.FirstOrDefault(a => a.Id == id);

        public CharacterState FindCharacter(string id) => Characters.FirstOrDefault(c => c.Id == id);

        public GroundItem FindGroundItem(string id) => GroundItems.FirstOrDefault(g => g.Id == id || g.Item.ID == id);

        public SceneCreatureState FindCreature(string id) => Creatures.FirstOrDefault(c => c.Id == id);

        public static Position Copy(Position p) => new Position(p.X, p.Y, p.Z);

        public static Rotation Copy(Rotation r) => new Rotation { X = r.X, Y = r.Y, Z = r.Z };

        public static Health Copy(Health h) => new Health(h.CurrentHealth, h.MaxHealth);

        public static Experience Copy(Experience e) => new Experience(e.CurrentExperience, e.TotalExperience, e.Level, e.ExperienceRequiredForNextLevel);

        /// <summary>
        /// An empty equipment slot as the client reads it: a plain Item whose ID is empty.
        /// </summary>
        public static Item EmptySlot() => new Item { ID = "", ItemCode = "", Name = "", Description = "" };

        public PlayerNetDto ToDto(CharacterState c) => new PlayerNetDto
        {
            Id = c.Id,
            Name = c.Name,
            IsOnline = c.IsOnline,
            Position = Copy(c.Position),
            Rotation = Copy(c.Rotation),
            Health = Copy(c.Health),
            Mana = new Mana(c.Mana.CurrentMana, c.Mana.MaxMana),
            AnimationType = c.AnimationType,
            Gender = c.Gender,
            Experience = Copy(c.Experience),
            Speed = new Speed(c.Speed.CurrentSpeed)
        };

        public SceneItemNetDto ToDto(GroundItem g)
        {
            g.Item.Quantity = g.Quantity;
            return new SceneItemNetDto { Id = g.Id, ItemId = g.Item.ID, Quantity = g.Quantity, Position = Copy(g.Position), Item = g.Item };
        }

        public ItemNetDto ToWorldDto(GroundItem g) => new ItemNetDto
        {
            Id = g.Id,
            Name = g.Item.Name,
            Description = g.Item.Description,
            Position = Copy(g.Position)
        };

        public SceneCreatureNetDto ToDto(SceneCreatureState c) => new SceneCreatureNetDto
        {
            Id = c.Id,
            CreatureId = c.Creature.Id,
            Position = Copy(c.Position),
            Rotation = Copy(c.Rotation),
            Health = Copy(c.Health),
            AnimationType = c.AnimationType,
            Creature = c.Creature
        };

        public SceneNpcNetDto ToDto(SceneNpcState n) => new SceneNpcNetDto
        {
            Id = n.Id,
            NpcId = n.Npc.Id,
            Position = Copy(n.Position),
            Rotation = Copy(n.Rotation),
            AnimationType = n.AnimationType,
            Npc = n.Npc
        };

        /// <summary>
        /// One item per EquipmentSlot, in slot order; an empty slot is an Item with an empty ID.
        /// </summary>
        public Net_OnEquipmentStatus EquipmentStatus(CharacterState c) => new Net_OnEquipmentStatus
        {
            Id = "equipment-" + c.Id,
            CharacterId = c.Id,
            Quantity = c.Equipment.Count(i => i != null),
            Items = c.Equipment.Select(i => i ?? EmptySlot()).ToArray()
        };
    }
}
