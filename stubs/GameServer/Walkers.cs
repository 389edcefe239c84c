// Stand-in for the game server: its AI, kept to one walk. Every four seconds the bear (while it
// lives) and the NPC Elena walk between their home and a point two units east of it, there or back
// in turn: each is turned to face the way (OnRotation), starts Walk (OnAnimation), moves there in
// four steps a quarter second apart (OnMovement) and ends with Idle, sent to every player in the
// game and kept in the world, so that a player who enters later sees them where they are.
using Networkshared.Packets.ServerClient;
using NetworkShared.Packets.ServerClient;
using Renredor.Client.Data;

namespace Renredor.GameServer
{
    public partial class Server
    {
        private const double WalkEverySeconds = 4, StepSeconds = 0.25;
        private const int WalkSteps = 4;
        private const float WalkLength = 2f;
        private double _walkStartedAt = double.NegativeInfinity;
        private int _stepsWalked = WalkSteps;
        private bool _walkingEast;

        private void WalkAround()
        {
            double now = _clock.Elapsed.TotalSeconds;
            bool starting = _stepsWalked == WalkSteps;
            if (starting ? now - _walkStartedAt < WalkEverySeconds : now - _walkStartedAt < (_stepsWalked + 1) * StepSeconds)
            {
                return;
            }
            if (starting)
            {
                _walkStartedAt = now;
                _stepsWalked = 0;
                _walkingEast = !_walkingEast;
            }
            else
            {
                _stepsWalked++;
            }
            SceneCreatureState bear = _world.Creatures.Find(c => c.Creature.Id == "bear" && c.Health.CurrentHealth > 0);
            if (bear != null)
            {
                Walk(bear.Id, EntityType.Creature, bear.Home, bear.Position, bear.Rotation, ref bear.AnimationType, starting);
            }
            SceneNpcState elena = _world.Npcs.Find(n => n.Npc.Id == "elena");
            Walk(elena.Id, EntityType.Npc, elena.Home, elena.Position, elena.Rotation, ref elena.AnimationType, starting);
        }

        private void Walk(string id, EntityType entityType, Position home, Position position, Rotation rotation, ref AnimationType animation, bool starting)
        {
            if (starting)
            {
                rotation.Y = _walkingEast ? 90f : 270f;
                SendToPlayers(new Net_OnRotation { PlayerId = id, EntityType = entityType, Rotation = World.Copy(rotation) });
                animation = AnimationType.Walk;
                SendToPlayers(new Net_OnAnimation { Id = id, EntityType = entityType, AnimationType = animation.ToString() });
                return;
            }
            float east = (float)_stepsWalked / WalkSteps;
            position.X = home.X + WalkLength * (_walkingEast ? east : 1f - east);
            SendToPlayers(new Net_OnMovement { PlayerId = id, EntityType = entityType, Position = World.Copy(position) });
            if (_stepsWalked == WalkSteps)
            {
                animation = AnimationType.Idle;
                SendToPlayers(new Net_OnAnimation { Id = id, EntityType = entityType, AnimationType = animation.ToString() });
            }
        }
    }
}
