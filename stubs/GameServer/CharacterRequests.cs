// Stand-in for the game server: what happens in the game map. A character's movement, rotation and animation are
// passed on to the other players (a step too long is corrected instead), damage to creatures and
// characters, experience, mana and health, and the creature and NPC lists.
using System;
using System.Linq;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using NetworkShared.Packets.ServerClient;
using Renredor.Client.Data;

namespace Renredor.GameServer
{
    public partial class Server
    {
        private void SendEquipmentStatus(Session s)
        {
            CharacterState c = InGame(s, "EquipmentStatusRequest");
            if (c != null)
            {
                Send(s.Peer, _world.EquipmentStatus(c));
            }
        }

        private void SendCreatureStatus(Session s)
        {
            Send(s.Peer, new Net_OnSceneCreatureStatus { SceneCreatureList = _world.Creatures.Select(c => _world.ToDto(c)).ToArray() });
        }

        private void SendNpcStatus(Session s)
        {
            Send(s.Peer, new Net_OnSceneNpcStatus { SceneNpcList = _world.Npcs.Select(n => _world.ToDto(n)).ToArray() });
        }

        /// <summary>
        /// A character's move goes to the others unless it is longer than MaxStep from the last
        /// known position, or the character is dead: then the sender gets that position back. A
        /// creature's or NPC's move is kept and passed on as it is.
        /// </summary>
        private void Move(Session s, Net_MovementRequest p)
        {
            CharacterState c = InGame(s, "MovementRequest");
            Position to = p.Position;
            if (c == null || to == null || p.EntityType != EntityType.Character)
            {
                return;
            }

            float dx = to.X - c.Position.X, dy = to.Y - c.Position.Y, dz = to.Z - c.Position.Z;
            float step = MathF.Sqrt(dx * dx + dy * dy + dz * dz);
            if (!float.IsFinite(step) || step > MaxStep || c.Health.CurrentHealth <= 0)
            {
                Log($"{c.Name} moved {step:0.##} units (most is {MaxStep}) or is dead: position corrected.");
                Send(s.Peer, new Net_OnPositionCorrection { Position = World.Copy(c.Position) });
                return;
            }
            c.Position = World.Copy(to);
            SendToPlayers(new Net_OnMovement { PlayerId = c.Id, EntityType = EntityType.Character, Position = World.Copy(to) }, s);
        }

        private void Rotate(Session s, Net_RotationRequest p)
        {
            CharacterState c = InGame(s, "RotationRequest");
            if (c == null || p.Rotation == null || p.EntityType != EntityType.Character)
            {
                return;
            }
            (c.Rotation.X, c.Rotation.Y, c.Rotation.Z) = (p.Rotation.X, p.Rotation.Y, p.Rotation.Z);
            SendToPlayers(new Net_OnRotation { PlayerId = c.Id, EntityType = EntityType.Character, Rotation = World.Copy(c.Rotation) }, s);
        }

        private void Animate(Session s, Net_AnimationRequest p)
        {
            CharacterState c = InGame(s, "AnimationRequest");
            if (c == null || !Enum.TryParse(p.AnimationType, out AnimationType animation) || p.EntityType != EntityType.Character)
            {
                return;
            }
            c.AnimationType = animation;
            SendToPlayers(new Net_OnAnimation { Id = c.Id, EntityType = EntityType.Character, AnimationType = animation.ToString() }, s);
        }

        /// <summary>
        /// EntityType Creature: a player (Id) hits a creature (CharacterId). EntityType Character: a
        /// creature (Id) hurts a player (CharacterId). Health is floored at 0, the dead take no more
        /// damage, and everyone in the game gets the new health.
        /// </summary>
        private void Damage(Session s, Net_DamageRequest p)
        {
            CharacterState attacker = InGame(s, "DamageRequest");
            if (attacker == null || p.DamageAmount < 0)
            {
                return;
            }
            SceneCreatureState creature = p.EntityType == EntityType.Creature ? _world.FindCreature(p.CharacterId) : null;
            CharacterState target = p.EntityType == EntityType.Character ? _world.FindCharacter(p.CharacterId) : null;
            Health health = creature?.Health ?? (target != null && target.IsOnline ? target.Health : null);
            if (health == null || health.CurrentHealth <= 0)
            {
                Log($"DamageRequest ignored: no live {p.EntityType} {p.CharacterId} in the game.");
                return;
            }
            if (creature != null && !SpendMana(attacker))
            {
                return;
            }

            health.CurrentHealth = Math.Max(0, health.CurrentHealth - p.DamageAmount);
            if (health.CurrentHealth == 0 && creature != null)
            {
                creature.AnimationType = AnimationType.Dead;
                creature.DiedAt = _clock.Elapsed.TotalSeconds;
                Log($"{creature.Creature.Name} ({creature.Id}) was killed.");
            }
            else if (health.CurrentHealth == 0)
            {
                target.AnimationType = AnimationType.Dead;
                Log($"{target.Name} ({target.Id}) died.");
            }
            SendToPlayers(new Net_OnDamage { PlayerId = p.CharacterId, DamageAmount = p.DamageAmount, EntityType = p.EntityType, Health = World.Copy(health) });
        }

        /// <summary>
        /// A hit with a mage weapon costs its ManaRequired (CharacterAttack checks the mana before
        /// firing but never spends it); without enough mana the hit does not count.
        /// </summary>
        private bool SpendMana(CharacterState attacker)
        {
            if (attacker.Equipment[(int)EquipmentSlot.Weapon] is not WeaponItem weapon || weapon.WeaponType != WeaponType.Mage)
            {
                return true;
            }
            if (attacker.Mana.CurrentMana < weapon.ManaRequired)
            {
                Log($"{attacker.Name}'s hit ignored: {attacker.Mana.CurrentMana} mana, {weapon.Name} needs {weapon.ManaRequired}.");
                return false;
            }
            attacker.Mana.CurrentMana -= weapon.ManaRequired;
            SendToPlayers(new Net_OnCharacterMana { CharacterId = attacker.Id, Mana = new Mana(attacker.Mana.CurrentMana, attacker.Mana.MaxMana) });
            return true;
        }

        /// <summary>
        /// Adds to the server's own count (the request's Experience is the client's view, unused):
        /// each time the current amount reaches the requirement the level goes up, the rest carries
        /// over and the requirement doubles, as CharacterExperience.UpdateLevel does.
        /// </summary>
        private void GainExperience(Session s, Net_ExperienceRequest p)
        {
            CharacterState c = InGame(s, "ExperienceRequest");
            if (c == null)
            {
                return;
            }
            if (p.Amount < 0)
            {
                Send(s.Peer, new Net_OnExperienceFail { PlayerId = c.Id, PlayerExperience = (ushort)Math.Min(c.Experience.CurrentExperience, ushort.MaxValue), ErrorMessage = "Experience can not be taken away." });
                return;
            }
            AddExperience(c.Experience, p.Amount);
            Send(s.Peer, new Net_OnExperience { PlayerId = c.Id, Experience = World.Copy(c.Experience) });
        }

        private static void AddExperience(Experience e, int amount)
        {
            e.CurrentExperience += amount;
            e.TotalExperience += amount;
            while (e.ExperienceRequiredForNextLevel > 0 && e.CurrentExperience >= e.ExperienceRequiredForNextLevel)
            {
                e.CurrentExperience -= e.ExperienceRequiredForNextLevel;
                e.Level++;
                e.ExperienceRequiredForNextLevel *= 2;
            }
        }

        /// <summary>
        /// New mana = current + Amount, kept between 0 and the maximum; everyone in the game hears.
        /// </summary>
        private void ChangeMana(Session s, Net_CharacterManaRequest p)
        {
            CharacterState c = InGame(s, "ManaRequest");
            if (c == null)
            {
                return;
            }
            c.Mana.CurrentMana = Math.Clamp(c.Mana.CurrentMana + p.Amount, 0, c.Mana.MaxMana);
            SendToPlayers(new Net_OnCharacterMana { CharacterId = c.Id, Mana = new Mana(c.Mana.CurrentMana, c.Mana.MaxMana) });
        }

        /// <summary>
        /// The client reports its own health (after a potion, or when restored); the others hear it.
        /// </summary>
        private void SetHealth(Session s, Net_CharacterHealthRequest p)
        {
            CharacterState c = InGame(s, "HealthRequest");
            if (c == null || p.Health == null)
            {
                return;
            }
            c.Health.CurrentHealth = Math.Clamp(p.Health.CurrentHealth, 0, c.Health.MaxHealth);
            if (c.Health.CurrentHealth == 0)
            {
                c.AnimationType = AnimationType.Dead;
            }
            else if (c.AnimationType == AnimationType.Dead)
            {
                c.AnimationType = AnimationType.Idle;
            }
            SendToPlayers(new Net_OnCharacterHealth { PlayerId = c.Id, Health = World.Copy(c.Health) }, s);
        }

        /// <summary>
        /// The one attribute the packet can carry back is experience: "Experience" adds Amount, any
        /// other name only reads it.
        /// </summary>
        private void ChangeAttribute(Session s, Net_CharacterAttributeRequest p)
        {
            CharacterState c = InGame(s, "CharacterAttributeRequest");
            if (c == null)
            {
                return;
            }
            if (string.Equals(p.Attribute, "Experience", StringComparison.OrdinalIgnoreCase) && p.Amount > 0)
            {
                AddExperience(c.Experience, p.Amount);
            }
            Send(s.Peer, new Net_OnCharacterAttribute { CharacterId = c.Id, Attribute = p.Attribute ?? "", Experience = World.Copy(c.Experience) });
        }

        /// <summary>
        /// A creature dead for CreatureRespawnSeconds leaves the map and a new one of its kind
        /// appears at its home.
        /// </summary>
        private void RespawnCreatures()
        {
            double now = _clock.Elapsed.TotalSeconds;
            foreach (SceneCreatureState dead in _world.Creatures.Where(c => c.Health.CurrentHealth <= 0 && now - c.DiedAt >= CreatureRespawnSeconds).ToList())
            {
                SceneCreatureState fresh = _world.Respawn(dead);
                Log($"{fresh.Creature.Name} respawned as {fresh.Id}.");
                SendToPlayers(new Net_OnDeleteSceneEntity { EntityId = dead.Id, EntityType = EntityType.Creature });
                SendToPlayers(new Net_OnCreateSceneCreature { SceneCreature = _world.ToDto(fresh) });
            }
        }
    }
}
