/*
 * Tests the main map with a local character entered through EnterMap and, where needed, a second
 * character driven by RemotePlayer over a real connection to the fixture's Server. The checks run
 * both ways. Local input must reach the other peer as packets, which are read back from its
 * Received list. Packets sent by the other peer must change the objects under Players. The remote
 * player is kept in _other so that Dispose can close its connection even when a test fails
 * partway. Timing depends on Host.Wait, WaitUntil and RemotePlayer.Until.
 */
using System.Linq;
using NetworkShared.Packets.ServerClient;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using Renredor.Client.Data;
using Renredor.Example;
using UnityEngine;
using Xunit;

namespace Renredor.Tests
{
    public class MapTests : HostFixture
    {
        /// <summary>
        /// The remote player enters as "Female", so the two characters are told apart by their
        /// clone object names.
        /// </summary>
        private const string Local = "Players/MalePlayer(Clone)";
        private const string Other = "Players/FemalePlayer(Clone)";
        private RemotePlayer _other;

        /// <summary>
        /// The remote connection is closed before the base fixture is torn down.
        /// </summary>
        public override void Dispose()
        {
            _other?.Dispose();
            base.Dispose();
        }

        private GameObject LocalPlayer => Find(Local);

        private RemotePlayer OtherPlayer()
        {
            // Enter blocks until the server confirms the character selection. WaitUntil then waits
            // for the local client to spawn that character.
            _other = new RemotePlayer(Server.Port).Enter("Eva Sol", "Female");
            WaitUntil(() => Find(Other) != null, what: "the other player");
            return _other;
        }

        [Fact]
        public void EnteringBuildsTheLocalCharacterAndShowsTheOthersWhileOnline()
        {
            EnterMap("Ana Luz", "Hero One");
            Assert.Equal("Hero One", Text($"{Local}/Canvas/NameBar/Name"));
            Assert.NotNull(Find($"{Local}/VisionTrigger"));
            Assert.NotNull(Find($"{Local}/Canvas/ManaBar"));
            Assert.Equal("100/100", Text("Canvas/PlayerPanel/HealthText"));
            // The local Character is wired to both the equipment and inventory singletons.
            Assert.Same(LocalPlayer.GetComponent<Character>(), EquipmentManager.Instance.Character);
            Assert.Same(LocalPlayer.GetComponent<Character>(), Inventory.Instance.Character);

            OtherPlayer();
            // Only the local character gets a mana bar.
            Assert.Null(Find($"{Other}/Canvas/ManaBar"));
            // Closing the remote connection removes its object while the local character stays.
            _other.Dispose();
            WaitUntil(() => Find(Other) == null, what: "the other player to leave");
            Assert.NotNull(LocalPlayer);
        }

        [Fact]
        public void MovingSendsPositionRotationAndAnimationToTheOthers()
        {
            EnterMap("Ana Luz", "Hero One");
            OtherPlayer();
            Vector3 start = LocalPlayer.transform.position;

            // Holding the horizontal axis for 1 s and then releasing it for 1 s produces a walk
            // followed by a return to idle.
            Input.SetAxis("Horizontal", 1f);
            Host.Wait(1f);
            Assert.Equal(AnimationType.Walk, LocalPlayer.GetComponent<PlayerAnimator>().CurrentAnimation);
            Input.SetAxis("Horizontal", 0f);
            Host.Wait(1f);

            Vector3 end = LocalPlayer.transform.position;
            Assert.True(end.x > start.x + 1f);
            string id = NetworkClient.Instance.LocalPlayerId;
            // Polls the other peer's inbox until a movement for the local id matches the final x
            // within 0.01.
            _other.Until<Net_OnMovement>(() => _other.Received<Net_OnMovement>().Any(m => m.PlayerId == id && Mathf.Abs(m.Position.X - end.x) < 0.01f));
            // Moving along +x faces the character to about 90 degrees, compared to one decimal
            // place.
            Assert.Equal(90f, _other.Received<Net_OnRotation>().Last(r => r.PlayerId == id).Rotation.Y, 1);
            // The animation packets must be exactly Walk then Idle, with no repeats, so an
            // animation is only sent when it changes.
            _other.Until<Net_OnAnimation>(() => _other.Received<Net_OnAnimation>().Where(a => a.Id == id).Select(a => a.AnimationType).SequenceEqual(new[] { "Walk", "Idle" }));
        }

        [Fact]
        public void TheOthersMovesGlideTurnAndAnimate()
        {
            EnterMap("Ana Luz", "Hero One");
            OtherPlayer();
            GameObject other = Find(Other);
            Vector3 from = other.transform.position;
            var to = new Position(from.x + 1f, from.y, from.z);

            // These requests go to the server as the other player, and the server passes them on
            // to the local client.
            _other.Send(new Net_MovementRequest { Id = _other.CharacterId, EntityType = EntityType.Character, Position = to });
            _other.Send(new Net_RotationRequest { Id = _other.CharacterId, EntityType = EntityType.Character, Rotation = new Rotation { Y = 180f } });
            _other.Send(new Net_AnimationRequest { Id = _other.CharacterId, EntityType = EntityType.Character, AnimationType = "Walk" });
            // Once x has started to move it is still short of the target. It later reaches it
            // exactly, so a one-unit move glides rather than jumps.
            WaitUntil(() => other.transform.position.x > from.x, what: "the glide to start");
            Assert.True(other.transform.position.x < to.X);
            WaitUntil(() => other.transform.position.x == to.X, what: "the glide to end");
            WaitUntil(() => Mathf.Approximately(other.transform.eulerAngles.y, 180f), what: "the turn");
            Assert.Equal(AnimationType.Walk, other.GetComponent<PlayerAnimator>().CurrentAnimation);

            // For the four-unit move only the final position is checked.
            _other.Send(new Net_MovementRequest { Id = _other.CharacterId, EntityType = EntityType.Character, Position = new Position(to.X + 4f, to.Y, to.Z) });
            WaitUntil(() => other.transform.position.x == to.X + 4f, what: "the snap");
        }

        [Fact]
        public void ARefusedStepIsCorrectedAndASilentServerStopsInput()
        {
            EnterMap("Ana Luz", "Hero One");
            Vector3 start = LocalPlayer.transform.position;
            // Moving the local character 20 units by hand is refused by the server, which puts it
            // back exactly at the start.
            LocalPlayer.transform.position = start + new Vector3(20f, 0f, 0f);
            WaitUntil(() => LocalPlayer.transform.position == start, what: "the correction");

            // After 4 s without the server the client counts it as silent. One second of vertical
            // input then leaves the position unchanged, and the reconnect message is shown.
            Server.Stop();
            Host.Wait(4f);
            Input.SetAxis("Vertical", 1f);
            Host.Wait(1f);
            Input.SetAxis("Vertical", 0f);
            Assert.Equal(start, LocalPlayer.transform.position);
            Assert.Equal("Sin conexión con el servidor. Reconectando...", Text("Canvas/Debug/Message"));
        }

        [Fact]
        public void DamageAndManaFromTheServerAndDeathAtZero()
        {
            EnterMap("Ana Luz", "Hero One");
            OtherPlayer();
            string localId = NetworkClient.Instance.LocalPlayerId;

            // 30 damage takes the local health from 100 to 70. Both the panel text and the health
            // bar slider show it.
            _other.Send(new Net_DamageRequest { Id = "creature", CharacterId = localId, DamageAmount = 30, DamageType = DamageType.Normal, EntityType = EntityType.Character });
            WaitUntil(() => Text("Canvas/PlayerPanel/HealthText") == "70/100", what: "the local damage");
            Assert.Equal(70f, Find($"{Local}/Canvas/HealthBar").GetComponent<UnityEngine.UI.Slider>().value);

            // An amount of -30 against 100 mana leaves the other character at 70.
            _other.Send(new Net_CharacterManaRequest { Amount = -30, Mana = new Mana(100, 100) });
            WaitUntil(() => Find(Other).GetComponent<CharacterMana>().CurrentMana == 70, what: "the other's mana");

            // 150 damage is more than the other character's 100 health, so it dies and its health
            // bar is removed.
            _other.Send(new Net_DamageRequest { Id = "creature", CharacterId = _other.CharacterId, DamageAmount = 150, DamageType = DamageType.Normal, EntityType = EntityType.Character });
            WaitUntil(() => Find(Other).GetComponent<CharacterHealth>().Death, what: "the other's death");
            Assert.Null(Find($"{Other}/Canvas/HealthBar"));

            // The local character has 70 left, so 100 damage kills it, and holding the horizontal
            // axis afterwards no longer moves it.
            _other.Send(new Net_DamageRequest { Id = "creature", CharacterId = localId, DamageAmount = 100, DamageType = DamageType.Normal, EntityType = EntityType.Character });
            WaitUntil(() => LocalPlayer.GetComponent<CharacterHealth>().Death, what: "the local death");
            Assert.Null(Find($"{Local}/Canvas/HealthBar"));
            Vector3 deadAt = LocalPlayer.transform.position;
            Run("hold Horizontal 1 1");
            Assert.Equal(deadAt, LocalPlayer.transform.position);
        }

        [Fact]
        public void ExperienceKeysLevelUpAndTheServersAttributeAndSceneAreLogged()
        {
            EnterMap("Ana Luz", "Hero One");
            Run("key E");
            Run("key R");
            // E and R together lead to 5/100 experience, and T then raises the level to 2.
            WaitUntil(() => Text("Canvas/PlayerPanel/ExperienceText") == "5/100", what: "5 experience");
            Run("key T");
            WaitUntil(() => Text("Canvas/PlayerPanel/LevelText") == "Level 2", what: "the level up");
            Run("click Canvas/Experience - Button");
            // Clicking the Experience button logs the walk button handler's message.
            Assert.Contains("Log: OnWalkButtonClick press", Logs);

            // An attribute request with amount 0 makes the server answer with an attribute
            // refresh, which the client logs with the local id. The main scene's name is also
            // logged as a warning.
            NetworkClient.Instance.SendServer(new Net_CharacterAttributeRequest { Attribute = "Experience", Amount = 0 });
            WaitUntil(() => Logs.Exists(log => log.StartsWith("Log: RefreshCharacterAttribute CharacterId: " + NetworkClient.Instance.LocalPlayerId)), what: "the attribute log");
            Assert.Contains("Warning: Scene: 01_Main", Logs);
        }

        [Fact]
        public void LoggingOutReturnsToTheLoginAndTheOthersSeeTheCharacterLeave()
        {
            EnterMap("Ana Luz", "Hero One");
            OtherPlayer();
            string localId = NetworkClient.Instance.LocalPlayerId;
            Run("click Canvas/Logout - Button");
            WaitForScene(Scenes.Login);
            Assert.False(NetworkClient.Instance.IsConnected);
            // The other peer checks the latest server status until the local id is no longer
            // listed as online.
            _other.Until<Net_OnServerStatus>(() => !_other.Received<Net_OnServerStatus>().Last().TopPlayers.Any(p => p.Id == localId && p.IsOnline));
        }

        [Fact]
        public void TheDebugPanelHidesThreeSecondsAfterTheLatestMessage()
        {
            EnterMap("Ana Luz", "Hero One");
            // The hide timer restarts on each message. The second message comes at 2 s and is
            // still shown at 4 s, 2 s after it. At 5.2 s, 3.2 s after it, the panel is gone.
            DebugManager.Instance.ShowMessage("first");
            Host.Wait(2f);
            DebugManager.Instance.ShowMessage("second");
            Host.Wait(2f);
            Assert.Equal("second", Text("Canvas/Debug/Message"));
            Host.Wait(1.2f);
            Assert.Null(Find("Canvas/Debug"));

            // Key D logs a line starting with the local player id.
            Run("key D");
            Assert.Contains(Logs, log => log.StartsWith("Log: Player: " + NetworkClient.Instance.LocalPlayerId));
        }
    }
}
