/*
 * Exercises creatures, NPCs and combat in the map scene against the test server. Many tests add a
 * second client (RemotePlayer), whose received packets confirm that a change reached every host.
 * Helpers find creatures and NPCs by their network ids, click objects through their screen
 * position, and walk the local character in small timed steps. Other helpers equip a weapon by
 * picking it up, and read the floating damage texts and the debug message line. Dispose releases
 * the second client before the base fixture.
 */
using System;
using System.IO;
using System.Linq;
using NetworkShared.Packets.ServerClient;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using Renredor.Client.Data;
using Renredor.Client.PacketHandlers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Renredor.Tests
{
    public class CreatureTests : HostFixture
    {
        private const string Local = "Players/MalePlayer(Clone)";
        private const string OutOfRange = "No estas dentro del rango de distancia para utilizar esta arma.";
        /// <summary>
        /// The second client, created only by OtherPlayer. It stays null in tests that never call
        /// OtherPlayer, hence the null check in Dispose.
        /// </summary>
        private RemotePlayer _other;

        public override void Dispose()
        {
            _other?.Dispose();
            base.Dispose();
        }

        private GameObject LocalPlayer => Find(Local);

        /// <summary>
        /// Stores the client and also returns it, so a test can chain Send and still reach it
        /// through _other afterwards.
        /// </summary>
        private RemotePlayer OtherPlayer() => _other = new RemotePlayer(Server.Port).Enter("Eva Sol", "Female");

        private static GameObject Creature(string id) => Object.FindObjectsOfType<CreatureId>().FirstOrDefault(c => c.GetCreatureId() == id)?.gameObject;

        private static GameObject Npc(string id) => Object.FindObjectsOfType<NpcId>().FirstOrDefault(n => n.GetNpcId() == id)?.gameObject;

        /// <summary>
        /// CharacterId carries the target's id even when the target is a creature. EntityType tells
        /// the server which kind it is, and it defaults to Creature.
        /// </summary>
        private static Net_DamageRequest Hit(string target, int amount, EntityType entityType = EntityType.Creature)
        {
            return new Net_DamageRequest { Id = "test", CharacterId = target, DamageAmount = amount, DamageType = DamageType.Normal, EntityType = entityType };
        }

        /// <summary>
        /// The world position is projected through the main camera to move the mouse there.
        /// FormattableString.Invariant keeps a decimal point in the coordinates under any culture,
        /// so 12.5 is never written as 12,5.
        /// </summary>
        private void ClickOn(GameObject target)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
            Run(FormattableString.Invariant($"mouse {screen.x} {screen.y}"));
            Run("click-mouse");
        }

        /// <summary>
        /// Moves the local character in steps the server accepts.
        /// </summary>
        private void WalkTo(float x, float z)
        {
            var to = new Vector3(x, 0f, z);
            // MoveTowards never overshoots and lands exactly on the target once it is within 4
            // units, so the exact comparison ends the loop. For example, a distance of 10 takes
            // steps of 4, 4 and 2, with 0.2 s waited after each.
            while (LocalPlayer.transform.position != to)
            {
                LocalPlayer.transform.position = Vector3.MoveTowards(LocalPlayer.transform.position, to, 4f);
                Host.Wait(0.2f);
            }
        }

        /// <summary>
        /// Picks the weapon up from the ground as its pick-up button does.
        /// </summary>
        private CharacterAttack Equip(string weapon)
        {
            // First throws if no item with that name lies in the scene.
            Object.FindObjectsOfType<ItemToAdd>().First(i => i.InventoryItem.Name == weapon).PickUpAndAddToInventory();
            var attack = LocalPlayer.GetComponent<CharacterAttack>();
            WaitUntil(() => attack.WeaponEquipped?.Name == weapon, what: weapon);
            return attack;
        }

        /// <summary>
        /// Floating damage numbers are recognised by a parent named CanvasDamageText(Clone).
        /// </summary>
        private static string[] DamageTexts() => Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.transform.parent.name == "CanvasDamageText(Clone)").Select(t => t.text).ToArray();

        /// <summary>
        /// Null when the message object does not exist.
        /// </summary>
        private string Message => Find("Canvas/Debug/Message")?.GetComponent<TMP_Text>().text;

        [Fact]
        public void CreaturesShowTheirModelsAndADeadOneArrivesWithItsCanvasOffAndRespawns()
        {
            // The wolf, creature-2, is killed before the local client enters, so it arrives
            // already dead. The 500 damage is far above the 60 health a fresh wolf shows below.
            OtherPlayer().Send(Hit("creature-2", 500));
            _other.Until<Net_OnDamage>();
            EnterMap("Ana Luz", "Hero One");
            WaitUntil(() => Creature("creature-3") != null, what: "the creatures");
            GameObject bear = Creature("creature-3");
            Assert.NotNull(bear.transform.Find("ModelContainer/Bear(Clone)"));
            Assert.NotNull(Creature("creature-1").transform.Find("ModelContainer/Fire(Clone)"));
            Assert.Equal("Bear", bear.GetComponent<CreatureName>().GetName());
            Assert.Equal(120f, bear.GetComponentInChildren<Slider>().value);
            Assert.True(bear.GetComponentInChildren<Canvas>().enabled);
            GameObject deadWolf = Creature("creature-2");
            Assert.False(deadWolf.GetComponentInChildren<Canvas>().enabled);
            Assert.Equal(AnimationType.Dead, deadWolf.GetComponent<CreatureAnimator>().CurrentAnimation);

            // The server deletes the dead wolf and creates a new one at its home.
            Server.CreatureRespawnSeconds = 0f;
            // A destroyed object compares equal to null, which is how the old wolf is seen to be
            // gone. The replacement arrives under a new id.
            WaitUntil(() => Creature("creature-4") != null && deadWolf == null, what: "the respawn");
            GameObject wolf = Creature("creature-4");
            Assert.Equal("Wolf", wolf.GetComponent<CreatureName>().GetName());
            Assert.Equal(new Vector3(10f, 0f, 22f), wolf.transform.position);
            Assert.Equal(AnimationType.Idle, wolf.GetComponent<CreatureAnimator>().CurrentAnimation);
            Assert.True(wolf.GetComponentInChildren<Canvas>().enabled);
            Assert.Equal(60f, wolf.GetComponentInChildren<Slider>().value);
        }

        [Fact]
        public void NpcsShowTheirGendersModelNameAndHealth()
        {
            EnterMap("Ana Luz", "Hero One");
            WaitUntil(() => Npc("npc-2") != null, what: "the NPCs");
            GameObject bruno = Npc("npc-1");
            Assert.NotNull(bruno.transform.Find("ModelContainer/MaleNpc1(Clone)"));
            Assert.NotNull(Npc("npc-2").transform.Find("ModelContainer/FemaleNpc1(Clone)"));
            Assert.Equal("Elena", Npc("npc-2").GetComponent<NpcName>().GetName());
            Assert.Equal(100f, bruno.GetComponentInChildren<Slider>().value);
            Assert.Equal(AnimationType.Idle, bruno.GetComponent<NpcAnimator>().CurrentAnimation);
        }

        [Fact]
        public void ACreatureWithoutAModelAndDamageForAnUnknownIdAreIgnored()
        {
            EnterMap("Ana Luz", "Hero One");
            WaitUntil(() => Creature("creature-3") != null, what: "the creatures");
            int creatures = Find("SceneCreatures").transform.childCount;
            // A creature with the "dragon" id, which the client has no model for.
            var dragon = new SceneCreatureNetDto { Id = "creature-9", CreatureId = "dragon", Position = new Position(5f, 0f, 5f), Rotation = new Rotation(), Health = new Health(50, 50), Creature = new Creature { Id = "dragon", Name = "Dragon", Description = "" } };

            // Both handlers are called directly with connection 0, and then one frame is stepped.
            // Neither the creature nor the damage for its unknown id may add a child or throw.
            new OnCreateSceneCreatureHandler().Handle(new Net_OnCreateSceneCreature { SceneCreature = dragon }, 0);
            new OnDamageHandler().Handle(new Net_OnDamage { PlayerId = "creature-9", DamageAmount = 5, EntityType = EntityType.Creature, Health = new Health(45, 50) }, 0);
            Host.Step();
            Assert.Equal(creatures, Find("SceneCreatures").transform.childCount);
            Assert.Null(Creature("creature-9"));
        }

        [Fact]
        public void TheServerWalksTheBearAndElenaBackAndForth()
        {
            EnterMap("Ana Luz", "Hero One");
            WaitUntil(() => Creature("creature-3") != null && Npc("npc-2") != null, what: "the bear and Elena");
            GameObject bear = Creature("creature-3"), elena = Npc("npc-2");
            // True only while the bear and Elena both play the given animation.
            Func<AnimationType, bool> both = animation => bear.GetComponent<CreatureAnimator>().CurrentAnimation == animation && elena.GetComponent<NpcAnimator>().CurrentAnimation == animation;
            WaitUntil(() => both(AnimationType.Idle), what: "both at rest");
            // The positions are taken at rest, so a finished walk can be told apart from the
            // starting pose.
            Vector3 bearWas = bear.transform.position, elenaWas = elena.transform.position;
            WaitUntil(() => both(AnimationType.Walk), what: "the walk");
            WaitUntil(() => both(AnimationType.Idle) && bear.transform.position != bearWas && elena.transform.position != elenaWas, what: "the walk's end");

            // East to two units from home, facing east; back home, facing west.
            bool east = bear.transform.position.x == 24f;
            // The bear's home x is 22 and its far point is 24. Elena's home x is 8 and her far
            // point is 10. The angle check rounds to one decimal place.
            Assert.Equal(east ? new Vector3(24f, 0f, 8f) : new Vector3(22f, 0f, 8f), bear.transform.position);
            Assert.Equal(east ? new Vector3(10f, 0f, 8f) : new Vector3(8f, 0f, 8f), elena.transform.position);
            Assert.Equal(east ? 90f : 270f, bear.transform.eulerAngles.y, 1);
            Assert.Equal(east ? 90f : 270f, elena.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void AClickTargetsAMeleeHitInRangeHurtsOnEveryHostAndAtZeroTheCreatureDies()
        {
            EnterMap("Ana Luz", "Hero One");
            OtherPlayer();
            CharacterAttack attack = Equip("WoodenSword");
            GameObject wolf = Creature("creature-2");
            GameObject marker = wolf.transform.Find("TargetFX").gameObject;
            var health = wolf.GetComponent<CreatureHealth>();

            ClickOn(wolf);
            // The first click targets the wolf and shows its TargetFX marker. The wolf is out of
            // reach, so only the range message appears and its health stays at 60.
            Assert.Same(wolf.GetComponent<CreatureInteraction>(), attack.CreatureTarget);
            Assert.True(marker.activeSelf);
            WaitUntil(() => Message == OutOfRange, what: "the range message");
            Assert.Equal(60, health.CurrentHealth);

            // Once close enough, the hit lands without another click. The wolf goes from 60 to 50,
            // and the second client must see the same health of 50.
            WalkTo(10f, 20.5f);
            WaitUntil(() => health.CurrentHealth == 50, what: "the hit");
            _other.Until<Net_OnDamage>(() => _other.Received<Net_OnDamage>().Any(d => d.PlayerId == "creature-2" && d.Health.CurrentHealth == 50));
            Assert.Contains("10", DamageTexts());
            Assert.Equal(50f, wolf.GetComponentInChildren<Slider>().value);

            // Clicking the current target again clears it and hides the marker.
            ClickOn(wolf);
            Assert.Null(attack.CreatureTarget);
            Assert.False(marker.activeSelf);

            ClickOn(wolf);
            // After re-targeting, the other client's 45 leaves 5 of the wolf's 50, and the fight
            // continues until the wolf dies. Death hides the marker and the health canvas and then
            // drops the target.
            _other.Send(Hit("creature-2", 45));
            WaitUntil(() => health.Death, what: "the death");
            Assert.False(marker.activeSelf);
            Assert.False(wolf.GetComponentInChildren<Canvas>().enabled);
            WaitUntil(() => attack.CreatureTarget == null, what: "the target to clear");

            // A dead creature is not targeted (TargetManager measures the distance to it instead).
            ClickOn(wolf);
            Assert.Null(attack.CreatureTarget);
            // No exception may have been logged during any of these clicks.
            Assert.DoesNotContain(Logs, log => log.StartsWith("Error: System."));
        }

        [Fact]
        public void AMageWeaponNeedsRangeAndManaAndFiresAPooledProjectileThatHits()
        {
            EnterMap("Ana Luz", "Hero One");
            CharacterAttack attack = Equip("MageStaff");
            ClickOn(Creature("creature-2"));
            // The staff cannot reach the wolf, but the fire, creature-1, is close enough to be
            // hit.
            WaitUntil(() => Message == OutOfRange, what: "the range message");

            GameObject fire = Creature("creature-1");
            ClickOn(fire);
            Assert.Same(fire.GetComponent<CreatureInteraction>(), attack.CreatureTarget);
            WaitUntil(() => fire.GetComponent<CreatureHealth>().CurrentHealth == 90, what: "the projectile's hit");
            // The pool still holds 10 children after the hit, so the projectile went back to the
            // pool. The hit costs the fire 10 health and the character 10 mana.
            Assert.Equal(10, Find("Pool - Projectile").transform.childCount);
            Assert.Contains("10", DamageTexts());
            WaitUntil(() => Text("Canvas/PlayerPanel/ManaText") == "90/100", what: "the mana spent");

            // Asking the server for -100 mana on top of 90 empties it. After that, the staff
            // refuses to fire and the fire's health stays the same for two seconds.
            NetworkClient.Instance.SendServer(new Net_CharacterManaRequest { Amount = -100, Mana = new Mana(90, 100) });
            WaitUntil(() => Message == "No tienes suficiente energia para utilizar esta arma.", what: "the mana message");
            int left = fire.GetComponent<CreatureHealth>().CurrentHealth;
            Host.Wait(2f);
            Assert.Equal(left, fire.GetComponent<CreatureHealth>().CurrentHealth);
        }

        [Fact]
        public void FireBurnsAtOnceAndEveryFiveSecondsUntilTheCharacterLeavesOrDies()
        {
            EnterMap("Ana Luz", "Hero One");
            OtherPlayer();
            string localId = NetworkClient.Instance.LocalPlayerId;
            // Stepping into the fire burns at once, taking health from 100 to 90. The second
            // client must receive that damage for the local character.
            WalkTo(19.5f, 19.5f);
            WaitUntil(() => Text("Canvas/PlayerPanel/HealthText") == "90/100", what: "the first burn");
            _other.Until<Net_OnDamage>(() => _other.Received<Net_OnDamage>().Any(d => d.PlayerId == localId));
            // Health is still 90 at 4.5 s, and the second burn must come within one more second,
            // which brackets the five-second repeat.
            Host.Wait(4.5f);
            Assert.Equal("90/100", Text("Canvas/PlayerPanel/HealthText"));
            WaitUntil(() => Text("Canvas/PlayerPanel/HealthText") == "80/100", 1f, "the second burn");

            // Outside the fire, six seconds pass with no further burn.
            WalkTo(17f, 17f);
            Host.Wait(6f);
            Assert.Equal("80/100", Text("Canvas/PlayerPanel/HealthText"));

            // Back in, then dead in the fire: the repeat reports the character no more, and the
            // server, which prints what it ignores, hears nothing.
            WalkTo(19.5f, 19.5f);
            WaitUntil(() => Text("Canvas/PlayerPanel/HealthText") == "70/100", what: "the burn on entering again");
            // Console output is captured so the server's prints can be checked. Synchronized makes
            // the capturing writer safe to write from several threads.
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                // 70 damage takes the remaining 70 health to zero.
                _other.Send(Hit(localId, 70, EntityType.Character));
                WaitUntil(() => LocalPlayer.GetComponent<CharacterHealth>().Death, what: "the death");
                // Only logs written after the death count as the repeat.
                int seen = Logs.Count;
                WaitUntil(() => Logs.Skip(seen).Any(log => log.Contains("daño repetido al jugador " + localId)), what: "the repeat");
                Host.Wait(0.5f);
            }
            finally
            {
                // Restored in finally so that a failed wait does not leave later tests writing
                // into this StringWriter.
                Console.SetOut(console);
            }
            Assert.DoesNotContain("DamageRequest ignored", printed.ToString());
        }

        [Fact]
        public void TheVisionAboveTheCharacterTracksWhatComesIntoItAndLeaves()
        {
            EnterMap("Ana Luz", "Hero One");
            var vision = Find($"{Local}/VisionTrigger").GetComponent<VisionTriggerHandler>();
            WaitUntil(() => vision.VisibleCreatures.Contains("creature-1"), what: "the fire in sight");
            Assert.Empty(vision.VisibleNpcs);

            // From (12, 12) both NPCs are in sight and the fire no longer is.
            WalkTo(12f, 12f);
            WaitUntil(() => vision.VisibleNpcs.Count == 2, what: "the NPCs in sight");
            Assert.Empty(vision.VisibleCreatures);
        }
    }
}
