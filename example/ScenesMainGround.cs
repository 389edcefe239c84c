using UnityEngine;

namespace Renredor.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The 30 by 30 ground and the spell button. Blocks carry no colliders: the engine
        /// stand-in checks trigger pairs every frame, and a thousand blocks would slow each frame.
        /// TerrainManager with GroundGenerator and MountainGenerator is left out: it would lay a
        /// second ground over the same cells.
        /// </summary>
        private static void BuildGround(Transform canvas, GameObject managers)
        {
            var terrain = new GameObject("Terrain").AddComponent<ProceduralTerrainGenerator>();
            terrain.groundTypes = new[] { EngineHost.NewPrefab("Ground") };
            terrain.mountainType = EngineHost.NewPrefab("Mountain");
            terrain.grassType = EngineHost.NewPrefab("Grass");
            terrain.obstacleTypes = new[] { EngineHost.NewPrefab("Obstacle"), EngineHost.NewPrefab("TallObstacle") };
            terrain.pathBlock = EngineHost.NewPrefab("PathBlock");

            var spellManager = managers.AddComponent<SpellManager>();
            spellManager.prefab = EngineHost.NewPrefab("Spell");
            Ui.Button(canvas, "Spell - Button", "Spell", spellManager.InstanciarPrefabEnPosicion);
        }
    }
}
