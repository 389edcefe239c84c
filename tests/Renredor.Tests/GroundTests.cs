/*
 * Drives the main scene through the test host and checks the generated 30 by 30 terrain and its
 * path, where the spell button places its prefab, and that a character's bar canvas faces the
 * camera. Each test loads or enters a scene, steps frames, then reads transforms found by their
 * hierarchy path.
 */
using System.Collections.Generic;
using System.Linq;
using Renredor.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Renredor.Tests
{
    public class GroundTests : HostFixture
    {
        /// <summary>
        /// WaitForScene runs frames until the active scene's name matches, and fails after its
        /// timeout.
        /// </summary>
        private void LoadMain()
        {
            SceneManager.LoadScene(Scenes.Main);
            WaitForScene(Scenes.Main);
        }

        [Fact]
        public void TheGroundCoversThirtyByThirtyCellsAndItsBlocksStayWithinTheirBounds()
        {
            LoadMain();
            // The scene is built but not started yet: with every step laying a block, the whole
            // path can be followed.
            Find("Terrain").GetComponent<ProceduralTerrainGenerator>().pathDensity = 1f;
            // The first step starts the scene, so the generator runs with the density set above.
            Host.Step();

            Transform terrain = Find("Terrain").transform;
            List<Transform> blocks = Enumerable.Range(0, terrain.childCount).Select(terrain.GetChild).ToList();
            // 900 distinct positions is one ground block for each of the 30 × 30 cells; two blocks
            // on the same cell would count once.
            Assert.Equal(900, blocks.Where(b => b.name == "Ground(Clone)").Select(b => b.position).Distinct().Count());
            foreach (Transform block in blocks)
            {
                Assert.InRange(block.position.x, 0f, 29f);
                Assert.InRange(block.position.z, 0f, 29f);
                // Height comes from the y scale, truncated to an int.
                int height = (int)block.localScale.y;
                if (block.name == "Mountain(Clone)")
                {
                    // A mountain of height h has its centre at y h / 2.
                    Assert.InRange(height, 1, 3);
                    Assert.Equal(height / 2f, block.position.y);
                }
                else
                {
                    // Ground lies at y 0 and every other non-mountain block at y 1; a tall
                    // obstacle is two units high and the rest one, so a TallObstacle has y 1 and
                    // height 2.
                    Assert.Equal(block.name == "Ground(Clone)" ? 0f : 1f, block.position.y);
                    Assert.Equal(block.name == "TallObstacle(Clone)" ? 2 : 1, height);
                }
            }
            Assert.Contains(blocks, b => b.name == "Mountain(Clone)");
            Assert.Contains(blocks, b => b.name == "Grass(Clone)");

            // Path blocks are scene roots rather than children of the terrain, so they are
            // collected from the root list.
            List<Vector3> path = EngineHost.SceneRoots.Where(r => r.name == "PathBlock(Clone)").Select(r => r.transform.position).ToList();
            Assert.Equal(10, path.Count);
            for (int i = 0; i < path.Count; i++)
            {
                Assert.Equal(1f, path[i].y);
                Assert.InRange(path[i].x, 0f, 29f);
                Assert.InRange(path[i].z, 0f, 29f);
                // Both coordinates may change by one, so a diagonal step passes; the first block
                // has no predecessor to compare with.
                Assert.True(i == 0 || Mathf.Abs(path[i].x - path[i - 1].x) <= 1f && Mathf.Abs(path[i].z - path[i - 1].z) <= 1f, "the path moves one cell a step");
            }
        }

        [Fact]
        public void TheSpellButtonPutsItsPrefabAboveTheOrigin()
        {
            LoadMain();
            Run("click Canvas/Spell - Button");
            Assert.Equal(new Vector3(0f, 2f, 0f), Find("Spell(Clone)").transform.position);
        }

        [Fact]
        public void TheCharactersBarsFaceTheCamera()
        {
            EnterMap("Ana Luz", "Hero One");
            Host.Step();
            Vector3 bars = Find("Players/MalePlayer(Clone)/Canvas").transform.forward;
            // Forward vectors are compared within 1e-4, and the message shows the bars' direction
            // on failure.
            Assert.True(Vector3.Distance(Camera.main.transform.forward, bars) < 1e-4f, $"bars face {bars}");
        }
    }
}
