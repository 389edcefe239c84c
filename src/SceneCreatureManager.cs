/*
 * Keeps the client's GameObjects for server-side scene creatures in step with network messages. On
 * Start it subscribes to static handler events and asks the server for a full status; that reply
 * creates missing instances, moves known ones and destroys any the server no longer lists.
 * Separate create, movement, rotation, animation, damage and delete messages then act on one entry
 * each, looked up by server id in the shared dictionary. An id is added to the dictionary only
 * after its instance has been fully set up. OnDestroy removes the same subscriptions.
 */
using UnityEngine;
using Networkshared.Packets.ServerClient;
using System.Collections.Generic;
using System;
using System.Linq;
using Networkshared.Packets.ClientServer;
using Renredor.Client.PacketHandlers;
using Networkshared.Packets;
using LiteNetLib;

public class SceneCreatureManager : MonoBehaviour
{
    /// <summary>
    /// Parent transform under which every spawned creature root is placed.
    /// </summary>
    [SerializeField] GameObject _sceneCreaturesContainer;
    [SerializeField] GameObject _sceneCreaturePrefab;
    /// <summary>
    /// Model prefabs are matched by GameObject name against the creature name; the fire list is
    /// searched only when the name is exactly "Fire", and the default list is searched otherwise.
    /// </summary>
    [SerializeField] private List<GameObject> _sceneCreatureDefaultPrefabs;
    [SerializeField] private List<GameObject> _sceneCreatureFirePrefabs;
    /// <summary>
    /// Maps each server creature id to the CreatureId component on its spawned root. Entries are
    /// added by CreateCreatureInstance and removed by a full status or a delete message.
    /// </summary>
    [SerializeField] private Dictionary<string, CreatureId> _sceneCreatureInstances = new Dictionary<string, CreatureId>();

    private void Start()
    {
        // The status handler is attached before the request goes out, so the reply has a listener
        // when it arrives.
        OnSceneCreatureStatusHandler.OnSceneCreatureStatus += RefreshSceneCreatureStatus;
        RequestSceneCreatureStatus();
        OnMovementHandler.OnMovement += RefreshMovement;
        OnRotationHandler.OnRotation += RefreshRotation;
        OnAnimationHandler.OnCharacterAnimation += RefreshAnimation;
        OnCreateSceneCreatureHandler.OnCreateSceneCreature += RefreshSceneCreature;
        OnDamageHandler.OnDamage += RefreshHealth;
        OnDeleteSceneEntityHandler.OnDeleteSceneEntity += RefreshDeleteSceneCreature;
    }

    private void RequestSceneCreatureStatus()
    {
        NetworkClient.Instance.SendServer(new Net_SceneCreatureStatusRequest(), DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// The events are static, so each subscription made in Start is undone here; otherwise they
    /// would keep calling into this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        OnSceneCreatureStatusHandler.OnSceneCreatureStatus -= RefreshSceneCreatureStatus;
        OnMovementHandler.OnMovement -= RefreshMovement;
        OnRotationHandler.OnRotation -= RefreshRotation;
        OnAnimationHandler.OnCharacterAnimation -= RefreshAnimation;
        OnCreateSceneCreatureHandler.OnCreateSceneCreature -= RefreshSceneCreature;
        OnDamageHandler.OnDamage -= RefreshHealth;
        OnDeleteSceneEntityHandler.OnDeleteSceneEntity -= RefreshDeleteSceneCreature;
    }

    /// <summary>
    /// Reconciles against a full snapshot. Example: tracked {a, b} and message [b, c]: b is
    /// repositioned, c is created and a is destroyed and removed.
    /// </summary>
    private void RefreshSceneCreatureStatus(Net_OnSceneCreatureStatus message)
    {
        Debug.Log("SceneCreatureStatus Length: " + message.SceneCreatureList.Length);
        foreach (SceneCreatureNetDto creature in message.SceneCreatureList)
        {
            // For an id that is already tracked, only the position is refreshed; rotation, health
            // and animation keep their current values.
            if (_sceneCreatureInstances.ContainsKey(creature.Id))
            {
                UpdateCreatureInstance(creature);
                Debug.Log("SceneCreatureStatus  UPDATE");
                continue;
            }
            // If creation returns early, the id is not added to the dictionary, so the next status
            // message tries again.
            CreateCreatureInstance(creature);
        }
        RemoveCreatureInstancesNotInMessage(message);
    }

    /// <summary>
    /// Requires creature.Id to be in the dictionary, because the indexer throws
    /// KeyNotFoundException for a missing key.
    /// </summary>
    void UpdateCreatureInstance(SceneCreatureNetDto creature)
    {
        Debug.Log("creature new Position: " + creature.Position.X + creature.Position.Y + creature.Position.Z);
        _sceneCreatureInstances[creature.Id].transform.position =
            new Vector3(
                creature.Position.X,
                creature.Position.Y,
                creature.Position.Z
            );
    }

    /// <summary>
    /// Builds a fresh Creature ScriptableObject that holds copies of the id, name and description;
    /// the caller reads only its Name.
    /// </summary>
    Creature CreateItemData(SceneCreatureNetDto creature)
    {
        Creature creatureData = ScriptableObject.CreateInstance<Creature>();
        creatureData.Id = creature.Creature.Id;
        creatureData.Name = creature.Creature.Name;
        creatureData.Description = creature.Creature.Description;

        return creatureData;
    }

    /// <summary>
    /// Linear search that returns the first prefab whose name equals creatureName exactly, with
    /// case counting. Returns null when nothing matches or the list is empty.
    /// </summary>
    private GameObject FindPrefabInList(List<GameObject> prefabList, string creatureName)
    {
        foreach (GameObject prefab in prefabList)
        {
            string prefabName = prefab.name;
            if (prefabName == null || prefabName != creatureName)
                continue;

            return prefab;
        }
        return null;
    }

    /// <summary>
    /// Instantiates the shared shell prefab at the server pose and parents it. It then places the
    /// chosen model inside the shell's "ModelContainer" child and configures the damage, name,
    /// health and animator components in that order. Each missing component logs an error and
    /// returns before the dictionary entry is written.
    /// </summary>
    void CreateCreatureInstance(SceneCreatureNetDto creature)
    {
        Creature creaturedata = CreateItemData(creature);
        GameObject creaturePrefab = null;

        if (creaturedata.Name == "Fire")
        {
            CreatureFire fire = ScriptableObject.CreateInstance<CreatureFire>();
            fire.Id = creature.Creature.Id;
            fire.Name = creature.Creature.Name;
            fire.Description = creature.Creature.Description;
            fire.DamageAmount = (creature.Creature as CreatureFire)?.DamageAmount ?? -1;
            creaturePrefab = FindPrefabInList(_sceneCreatureFirePrefabs, creature.Creature.Name);
            Debug.Log("---Fire creature.Creature.Name: " + creature.Creature.Name);
        }
        else
        {
            creaturePrefab = FindPrefabInList(_sceneCreatureDefaultPrefabs, creature.Creature.Name);
        }

        // Without a matching model, nothing is instantiated and the creature stays untracked.
        if (creaturePrefab == null)
        {
            Debug.LogError("No se encontró el modelo del creature: " + creature.Creature.Name);
            return;
        }

        Vector3 position = new Vector3(creature.Position.X, creature.Position.Y, creature.Position.Z);
        // Rotation values are Euler angles in degrees.
        Quaternion rotation = Quaternion.Euler(creature.Rotation.X, creature.Rotation.Y, creature.Rotation.Z);
        CreatureId creatureInstance = Instantiate(_sceneCreaturePrefab, position, rotation)?.GetComponent<CreatureId>();
        if (creatureInstance == null)
        {
            Debug.LogError("No se pudo instanciar el prefab del creature.");
            return;
        }
        // Assigning transform.parent keeps the world position and rotation set by Instantiate.
        creatureInstance.transform.parent = _sceneCreaturesContainer.transform;
        GameObject container = creatureInstance?.transform.Find("ModelContainer").gameObject;
        Instantiate(creaturePrefab, container.transform);
        creatureInstance.SetCreatureId(creature.Id);

        
        ObjetoDeDanio objetoDanio = creatureInstance.GetComponent<ObjetoDeDanio>();
        if (objetoDanio == null)
        {
            Debug.LogError("Component ObjetoDeDanio is missing.");
            return;
        }
        // The damage amount comes from the payload only when it is a CreatureFire; otherwise it is
        // 0. The repeat interval is fixed at 5, in whatever unit ObjetoDeDanio uses.
        objetoDanio.cantidadDeDanio = (creature.Creature as CreatureFire)?.DamageAmount ?? 0;
        objetoDanio.tiempoParaDanioRepetido = 5;

        CreatureName creatureName = creatureInstance.GetComponent<CreatureName>();
        if (creatureName == null)
        {
            Debug.LogError("No se pudo encontrar el componente CreatureName en la instancia del Creature.");
            return;
        }
        creatureName.SetName(creature.Creature.Name);

        CreatureHealth creatureHealth = creatureInstance.GetComponent<CreatureHealth>();
        if (creatureHealth == null)
        {
            Debug.LogError("No se pudo encontrar el componente CreatureHealth en la instancia del Creature.");
            return;
        }
        creatureHealth.SetHealth(creature.Health.CurrentHealth, creature.Health.MaxHealth);

        var canvas = creatureInstance.GetComponentInChildren<Canvas>();

        // A creature that arrives with zero or negative health has its health canvas hidden and
        // its CreatureHealth component disabled.
        if(creatureHealth.CurrentHealth <= 0)
        {
            canvas.enabled = false;
            creatureHealth.enabled = false;
        }

        CreatureAnimator creatureAnimator = creatureInstance?.GetComponent<CreatureAnimator>();
        if (creatureAnimator == null)
        {
            Debug.LogError("No se pudo encontrar el componente CreatureAnimator en la instancia del Creature.");
            return;
        }
        creatureAnimator.SetAnimation(creature.AnimationType);

        // Registration comes last, so only fully configured instances receive later messages; the
        // indexer overwrites any existing entry.
        _sceneCreatureInstances[creature.Id] = creatureInstance;
    }

    /// <summary>
    /// Ids are gathered first and removed afterwards, because removing from a Dictionary while
    /// enumerating its Keys throws InvalidOperationException. Each tracked id scans the whole
    /// message list.
    /// </summary>
    private void RemoveCreatureInstancesNotInMessage(Net_OnSceneCreatureStatus message)
    {
        List<string> _creaturesToRemove = new List<string>();
        foreach (string creaturename in _sceneCreatureInstances.Keys)
        {
            if (!message.SceneCreatureList.Any(c => c.Id == creaturename))
            {
                Debug.Log("***Destroying Creature instance for name: " + creaturename);
                Destroy(_sceneCreatureInstances[creaturename].gameObject);
                _creaturesToRemove.Add(creaturename);
            }
        }
        foreach (string username in _creaturesToRemove)
        {
            Debug.Log("***Removing player instance for username: " + username);
            _sceneCreatureInstances.Remove(username);
        }
    }

    /// <summary>
    /// Handles one creature announced on its own. An id that is already tracked is only
    /// repositioned, in the same way as in the full status.
    /// </summary>
    private void RefreshSceneCreature(Net_OnCreateSceneCreature message)
    {
        Debug.LogWarning($"creature: {message.SceneCreature.Id}, " +
            $"CreatureId: {message.SceneCreature.CreatureId}, " +
            $"Creature.Name: {message.SceneCreature.Creature.Name}, " +
            $"Health: ACA NO " +
            $"x: {message.SceneCreature.Position.X}, " +
            $"y: {message.SceneCreature.Position.Y}, " +
            $"z: {message.SceneCreature.Position.Z}, " +
            $"Rx: {message.SceneCreature.Rotation.X}, " +
            $"Ry: {message.SceneCreature.Rotation.Y}, " +
            $"Rz: {message.SceneCreature.Rotation.Z}"
        );
        if (_sceneCreatureInstances.ContainsKey(message.SceneCreature.Id))
        {
            UpdateCreatureInstance(message.SceneCreature);
        }
        else
        {
            CreateCreatureInstance(message.SceneCreature);
        }
    }
    /// <summary>
    /// Movement packets are shared with players; EntityType filters them, and the PlayerId field
    /// carries the creature id.
    /// </summary>
    private void RefreshMovement(Net_OnMovement message)
    {
        if (message.EntityType != EntityType.Creature)
        {
            return;
        }

        Debug.LogWarning(
            $"RefreshMovement" +
            $" Id: {message.PlayerId}," +
            $" EntityTpe: {message.EntityType}," +
            $" Position X: {message.Position.X}," +
            $" Y: {message.Position.Y}," +
            $" Z:{message.Position.Z}"
        );
        // TryGetValue leaves creature null for an unknown id. Unity's == also treats a destroyed
        // object as null, so both cases land in the warning branch.
        _sceneCreatureInstances.TryGetValue(message.PlayerId, out CreatureId creature);
        if (creature == null)
        {
            Debug.LogWarning("El SceneCreatureManager para el jugador con ID: " + message.PlayerId + " ha sido destruido o aun no creado.");
            return;
        }
        creature.transform.position = new Vector3(message.Position.X, message.Position.Y, message.Position.Z);
    }

    private void RefreshRotation(Net_OnRotation message)
    {
        if (message.EntityType != EntityType.Creature)
        {
            return;
        }
        _sceneCreatureInstances.TryGetValue(message.PlayerId, out CreatureId creature);
        if (creature == null)
        {
            Debug.LogWarning("El SceneCreatureManager para el Creature con ID: " + message.PlayerId + " ha sido destruido o aun no creado.");
            return;
        }
        // The rotation is replaced absolutely from Euler degrees, not added to the current one.
        creature.transform.rotation = Quaternion.Euler(message.Rotation.X, message.Rotation.Y, message.Rotation.Z);
    }

    private void RefreshAnimation(Net_OnAnimation message)
    {
        if (message.EntityType != EntityType.Creature)
        {
            return;
        }

        _sceneCreatureInstances.TryGetValue(message.Id, out CreatureId creature);
        if (creature == null)
        {
            Debug.LogWarning("El SceneCreatureManager para el Creature con ID: " + message.Id + " ha sido destruido o aun no creado.");
            return;
        }
        CreatureAnimator creatureAnimator = creature?.GetComponent<CreatureAnimator>();
        if (creatureAnimator == null)
        {
            return;
        }

        // The animation name is parsed into AnimationType with Enum.TryParse, which is
        // case-sensitive and also accepts numeric strings.
        if (Enum.TryParse(message.AnimationType, out AnimationType animationType))
        {
            creatureAnimator.SetAnimation(animationType);
        }
        else
        {
            Debug.LogWarning("Unknown animation type: " + message.AnimationType);
        }
    }

    private void RefreshHealth(Net_OnDamage message)
    {
        Debug.Log(
            $"message PlayerId: {message.PlayerId}," +
            $" DamageAmount: {message.DamageAmount}," +
            $" EntityType: {message.EntityType}," +
            $" Health: {message.Health.CurrentHealth}/{message.Health.MaxHealth}."
        );
        if (message.EntityType != EntityType.Creature)
        {
            Debug.LogWarning($"No continuamos porque Estamos en Creature y el mensaje es: {message.EntityType}");
            return;
        }
        // An id that is not tracked is ignored; the damage is always attributed to a player source.
        _sceneCreatureInstances.TryGetValue(message.PlayerId, out CreatureId creature);
        if (creature == null)
        {
            return;
        }
        // Damage is applied through TakeDamage. The health values in the message are only logged,
        // not copied onto the component.
        creature.GetComponent<CreatureHealth>().TakeDamage(message.DamageAmount, DamageSource.Player);
        Debug.LogWarning("SE HA ACTUALIZADO LA SANGRE DE CREATURE");
    }

    /// <summary>
    /// True when the id equals the local client's player id.
    /// </summary>
    private bool IsLocalPlayer(string playerId)
    {
        return playerId == NetworkClient.Instance.LocalPlayerId;
    }

    /// <summary>
    /// True when the id is a key in the creature dictionary.
    /// </summary>
    private bool HasPlayerInstance(string playerId)
    {
        return _sceneCreatureInstances.ContainsKey(playerId);
    }

    private void RefreshDeleteSceneCreature(Net_OnDeleteSceneEntity message)
    {
        if (message.EntityType != EntityType.Creature)
        {
            return;
        }
        
        // The `!creature` test uses Unity's bool conversion, which is false for a destroyed
        // object. Such an entry returns here without being removed.
        if (!_sceneCreatureInstances.TryGetValue(message.EntityId, out CreatureId creature) || !creature)
        {
            return;
        }
            
        // Destroys the whole spawned root, including its model child, and then drops the id so
        // later messages for it are ignored.
        Destroy(_sceneCreatureInstances[message.EntityId].gameObject);
        _sceneCreatureInstances.Remove(message.EntityId);
        
    }

}
