using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Renredor.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Creatures and NPCs (SceneCreatureManager, SceneNpcManager), the mage weapons' projectile
        /// and the shared pool of damage texts (PoolerManager).
        /// </summary>
        private static void BuildCreatures(Transform canvas, GameObject managers)
        {
            var creatures = managers.AddComponent<SceneCreatureManager>();
            Ui.Set(creatures, "_sceneCreaturesContainer", new GameObject("SceneCreatures"));
            Ui.Set(creatures, "_sceneCreaturePrefab", CreaturePrefab());
            // SceneCreatureManager picks the model whose name is the creature's name.
            Ui.Set(creatures, "_sceneCreatureDefaultPrefabs", Models("Wolf", "Bear"));
            Ui.Set(creatures, "_sceneCreatureFirePrefabs", new List<GameObject> { FireModel() });

            var npcs = managers.AddComponent<SceneNpcManager>();
            Ui.Set(npcs, "_sceneNpcsContainer", new GameObject("SceneNpcs"));
            Ui.Set(npcs, "_sceneNpcPrefab", NpcPrefab());
            Ui.Set(npcs, "maleNpcPrefabs", Models("MaleNpc0", "MaleNpc1").ToArray());
            Ui.Set(npcs, "femaleNpcPrefabs", Models("FemaleNpc0", "FemaleNpc1").ToArray());

            // WeaponItem loads its projectile by name: Resources.Load<Projectile>("Projectile").
            GameObject projectile = EngineHost.NewPrefab("Projectile");
            projectile.AddComponent<Projectile>();
            EngineHost.RegisterResource("Projectile", projectile);

            var pooler = managers.AddComponent<PoolerManager>();
            Ui.Set(pooler, "sharedObjectPooler", managers.AddComponent<ObjectPooler>());
            GameObject damageText = EngineHost.NewPrefab("CanvasDamageText");
            damageText.AddComponent<RectTransform>();
            damageText.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            damageText.AddComponent<LookAtPlayerCamera>();
            Ui.Text(damageText.transform, "Text");
            Ui.Set(pooler, "canvasDamageTextPrefab", damageText);
        }

        /// <summary>
        /// The shared creature: the scripts SceneCreatureManager looks up, the marker, the slot for
        /// its model, the overhead canvas and a collider on the Creature layer for the mouse. The
        /// kinematic body makes a model's trigger report to ObjetoDeDanio on the root.
        /// </summary>
        private static GameObject CreaturePrefab()
        {
            GameObject creature = EngineHost.NewPrefab("Creature");
            creature.layer = LayerMask.NameToLayer("Creature");
            var collider = creature.AddComponent<BoxCollider>();
            collider.center = new Vector3(0f, 1.5f, 0f);
            collider.size = new Vector3(1f, 3f, 1f);
            creature.AddComponent<Rigidbody>().isKinematic = true;
            EngineHost.NewPrefab("ModelContainer", creature);
            GameObject targetFX = EngineHost.NewPrefab("TargetFX", creature);
            targetFX.SetActive(false);
            TextMeshProUGUI name = OverheadCanvas(creature, 3.5f, out _);

            creature.AddComponent<CreatureId>();
            Ui.Set(creature.AddComponent<CreatureName>(), "_name", name);
            creature.AddComponent<CreatureHealth>();
            creature.AddComponent<CreatureAnimator>();
            Ui.Set(creature.AddComponent<CreatureInteraction>(), "targetFX", targetFX);
            creature.AddComponent<CreatureController>();
            creature.AddComponent<ObjetoDeDanio>();
            creature.AddComponent<CreatureMovement>();
            return creature;
        }

        /// <summary>
        /// The fire's model carries the burning area, a trigger around it.
        /// </summary>
        private static GameObject FireModel()
        {
            GameObject fire = EngineHost.NewPrefab("Fire");
            var area = fire.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.center = new Vector3(0f, 0.5f, 0f);
            area.size = new Vector3(2f, 1f, 2f);
            return fire;
        }

        private static GameObject NpcPrefab()
        {
            GameObject npc = EngineHost.NewPrefab("Npc");
            var collider = npc.AddComponent<BoxCollider>();
            collider.center = new Vector3(0f, 1.5f, 0f);
            collider.size = new Vector3(1f, 3f, 1f);
            EngineHost.NewPrefab("ModelContainer", npc);
            TextMeshProUGUI name = OverheadCanvas(npc, 3.5f, out _);

            npc.AddComponent<NpcId>();
            Ui.Set(npc.AddComponent<NpcName>(), "_username", name);
            npc.AddComponent<NpcHealth>();
            npc.AddComponent<NpcAnimator>();
            npc.AddComponent<NpcMovement>();
            return npc;
        }
    }
}
