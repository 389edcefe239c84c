/*
 * Builds the map scene: a tagged main camera looking down at 45 degrees, a canvas, a Managers
 * object that carries most manager components, and a Players container. The player panel's sliders
 * and texts, the debug panel, the buttons and the camera are wired into their managers by field
 * name, and PlayersManager gets one male and one female player prefab. PlayerPrefab assembles each
 * player from a collider, a kinematic body, the overhead canvas from OverheadCanvas and the
 * character scripts, and Bar builds the slider bars on that canvas. Items, creatures and ground
 * are added last by the other builders.
 */
using Renredor.Main;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Renredor.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The map: camera, managers, the player panel and the player prefabs; items, creatures and
        /// the ground are laid out by the other parts of this class.
        /// </summary>
        private static void BuildMain()
        {
            BuildCommon();
            var camera = new GameObject("Main Camera", typeof(Camera));
            // The MainCamera tag is what Camera.main finds, which Host.Show uses for screen
            // points.
            camera.tag = "MainCamera";
            // From (0, 12, -12), tilted down 45 degrees, the view runs 12 down for each 12
            // forward, so it centres on the origin.
            camera.transform.position = new Vector3(0f, 12f, -12f);
            camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);

            Transform canvas = Canvas();
            var managers = new GameObject("Managers");
            var players = new GameObject("Players");

            var playerPanel = managers.AddComponent<UIManager>();
            Transform panel = Ui.Panel(canvas, "PlayerPanel").transform;
            Ui.Set(playerPanel, "healthSlider", Ui.Node(panel, "Health", typeof(Slider)).GetComponent<Slider>());
            Ui.Set(playerPanel, "healthText", Ui.Text(panel, "HealthText"));
            Ui.Set(playerPanel, "manaSlider", Ui.Node(panel, "Mana", typeof(Slider)).GetComponent<Slider>());
            Ui.Set(playerPanel, "manaText", Ui.Text(panel, "ManaText"));
            Ui.Set(playerPanel, "experienceSlider", Ui.Node(panel, "Experience", typeof(Slider)).GetComponent<Slider>());
            Ui.Set(playerPanel, "experienceText", Ui.Text(panel, "ExperienceText"));
            Ui.Set(playerPanel, "levelText", Ui.Text(panel, "LevelText"));
            Ui.Set(playerPanel, "speedText", Ui.Text(panel, "SpeedText"));

            var debug = managers.AddComponent<DebugManager>();
            GameObject debugPanel = Ui.Panel(canvas, "Debug", false);
            Ui.Set(debug, "debugPanel", debugPanel);
            Ui.Set(debug, "messageText", Ui.Text(debugPanel.transform, "Message"));

            var mainUI = managers.AddComponent<MainUI>();
            // The same Players object is also given to PlayersManager below.
            Ui.Set(mainUI, "_topPlayersContainer", players);
            Ui.Set(mainUI, "_logoutButton", Ui.Button(canvas, "Logout - Button", "Log out"));
            Ui.Set(mainUI, "_ExperienceButton", Ui.Button(canvas, "Experience - Button", "Experience"));
            var level = managers.AddComponent<LevelManager>();
            // Leave and Reset call LevelManager directly; Logout and Experience go to MainUI with
            // no handler here.
            Ui.Button(canvas, "Leave - Button", "Leave", level.OnLogoutButtonClick);
            Ui.Button(canvas, "Reset - Button", "Reset", level.ResetGame);

            managers.AddComponent<Inventory>();
            managers.AddComponent<EquipmentManager>();
            managers.AddComponent<ContainerManager>();
            var targets = managers.AddComponent<TargetManager>();
            Ui.Set(targets, "mainCamera", camera.GetComponent<Camera>());

            var playersManager = managers.AddComponent<PlayersManager>();
            Ui.Set(playersManager, "_topPlayersContainer", players);
            // The male prefab is used both as the row prefab and as the only male player prefab.
            GameObject male = PlayerPrefab("MalePlayer");
            Ui.Set(playersManager, "_playerRowPrefab", male);
            Ui.Set(playersManager, "malePlayerPrefabs", new[] { male });
            Ui.Set(playersManager, "femalePlayerPrefabs", new[] { PlayerPrefab("FemalePlayer") });

            // These add their managers to the same Managers object and their buttons to the same
            // canvas.
            BuildItems(canvas, managers);
            BuildCreatures(canvas, managers);
            BuildGround(canvas, managers);
        }

        private static GameObject PlayerPrefab(string name)
        {
            GameObject player = EngineHost.NewPrefab(name);
            player.tag = "Character";
            var collider = player.AddComponent<BoxCollider>();
            // A center of 1 and a height of 2 make the box span from the feet up to 2 above the
            // pivot.
            collider.center = new Vector3(0f, 1f, 0f);
            collider.size = new Vector3(1f, 2f, 1f);
            player.AddComponent<Rigidbody>().isKinematic = true;
            EngineHost.NewPrefab("Model", player);

            TextMeshProUGUI username = OverheadCanvas(player, 2.5f, out HealthBar healthBar);
            // The mana bar sits beside the health bar on the overhead canvas; Bar wires only a
            // HealthBar's fields, so the ManaBar's are assigned here.
            ManaBar manaBar = Bar<ManaBar>(healthBar.transform.parent, "ManaBar");
            manaBar.slider = manaBar.GetComponent<Slider>();
            manaBar.gradient = new Gradient();
            manaBar.fill = manaBar.transform.Find("Fill").GetComponent<Image>();

            // The player id starts empty.
            Ui.Set(player.AddComponent<PlayerId>(), "playerId", "");
            Ui.Set(player.AddComponent<CharacterName>(), "_username", username);
            player.AddComponent<CharacterHealth>().healthBar = healthBar;
            player.AddComponent<PlayerAnimator>();
            player.AddComponent<CharacterMana>().manaBar = manaBar;
            player.AddComponent<CharacterExperience>();
            player.AddComponent<PlayerMovement>();
            var attack = player.AddComponent<CharacterAttack>();
            Ui.Set(attack, "objectPooler", player.AddComponent<ObjectPooler>());
            // A single spawn point, a child of the player.
            Ui.Set(attack, "projectileSpawnPositions", new[] { EngineHost.NewPrefab("ProjectileSpawn", player).transform });
            player.AddComponent<Character>();
            return player;
        }

        /// <summary>
        /// A world-space canvas over its owner, facing the camera, with the health bar and the
        /// name; returns the name's text.
        /// </summary>
        private static TextMeshProUGUI OverheadCanvas(GameObject owner, float height, out HealthBar healthBar)
        {
            // Named "Canvas" under its owner, so name texts resolve at paths ending in
            // "Canvas/NameBar/Name".
            GameObject bars = EngineHost.NewPrefab("Canvas", owner);
            bars.AddComponent<RectTransform>();
            bars.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            bars.AddComponent<LookAtPlayerCamera>();
            // Height above the owner's pivot: 2.5 for players, 3.5 for creatures and NPCs.
            bars.transform.localPosition = new Vector3(0f, height, 0f);
            healthBar = Bar<HealthBar>(bars.transform, "HealthBar");
            return Ui.Text(Ui.Node(bars.transform, "NameBar", typeof(NameBar)).transform, "Name");
        }

        /// <summary>
        /// A slider bar with its fill, for HealthBar and ManaBar.
        /// </summary>
        private static T Bar<T>(Transform parent, string name) where T : Component
        {
            // The bar is a Slider node with a Fill image child.
            GameObject bar = Ui.Node(parent, name, typeof(Slider));
            var fill = Ui.Node(bar.transform, "Fill", typeof(Image)).GetComponent<Image>();
            var component = bar.AddComponent<T>();
            // Only a HealthBar gets its slider, gradient and fill here; for any other T the caller
            // wires them, as PlayerPrefab does for ManaBar.
            if (component is HealthBar)
            {
                Ui.Set(component, "slider", bar.GetComponent<Slider>());
                Ui.Set(component, "gradient", new Gradient());
                Ui.Set(component, "fill", fill);
            }
            return component;
        }
    }
}
