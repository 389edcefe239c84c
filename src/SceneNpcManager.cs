/*
 * Mirrors the server's scene NPCs on the client, keeping one spawned object per NPC id in
 * _sceneNpcInstances. On Start it subscribes to the packet handlers' static events and asks the
 * server for the full NPC list, and OnDestroy removes the same subscriptions. A status message
 * creates or moves each listed NPC and destroys every tracked NPC it leaves out, while a create
 * message affects only one NPC. Movement, rotation and animation packets for NPC entities go to
 * the matching tracked object.
 */
using Renredor.Client.PacketHandlers;
using Networkshared.Packets.ClientServer;
using System.Collections.Generic;
using Networkshared.Packets.ServerClient;
using UnityEngine;
using LiteNetLib;

public class SceneNpcManager: MonoBehaviour
{
    
    /// <summary>
    /// Keyed by the scene NPC id from the server. A key is added only at the end of
    /// CreateNpcInstance and removed only by RemoveNpcInstancesNotInMessage.
    /// </summary>
    [SerializeField]
    Dictionary<string, NpcId> _sceneNpcInstances = new();
    [SerializeField]
    GameObject _sceneNpcsContainer;
    [SerializeField]
    GameObject _sceneNpcPrefab;
    /// <summary>
    /// CreateNpcInstance always takes index 1 from these arrays, so each one needs at least two
    /// entries.
    /// </summary>
    [SerializeField] GameObject[] maleNpcPrefabs;
    [SerializeField] GameObject[] femaleNpcPrefabs;



    // Start is called before the first frame update
    void Start()
    {
        // The status handler is attached before the request is sent, so any reply processed
        // afterwards reaches RefreshNpc.
        OnSceneNpcStatusRequestHandler.OnSceneNpcStatus += RefreshNpc;
        RequestNpcStatus();
        OnMovementHandler.OnMovement += RefreshMovement;
        OnRotationHandler.OnRotation+= RefreshRotation;
        OnAnimationHandler.OnCharacterAnimation+= RefreshAnimation;
        OnCreateSceneNpcHandler.OnCreateSceneNpc+=RefreshSceneNpc;
    }

    void RequestNpcStatus(){
        NetworkClient.Instance.SendServer(new Net_SceneNpcStatusRequest(), DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Removes every handler that Start attached; because the events are static, they would
    /// otherwise keep referencing this destroyed manager.
    /// </summary>
    void OnDestroy()
    {
        OnSceneNpcStatusRequestHandler.OnSceneNpcStatus -= RefreshNpc;
        OnMovementHandler.OnMovement -= RefreshMovement;
        OnRotationHandler.OnRotation-= RefreshRotation;
        OnAnimationHandler.OnCharacterAnimation-= RefreshAnimation;
        OnCreateSceneNpcHandler.OnCreateSceneNpc-=RefreshSceneNpc;
    }
    /// <summary>
    /// Handles one NPC created on the server: it moves the NPC if the id is already tracked and
    /// spawns it otherwise, and it never removes other NPCs.
    /// </summary>
    private void RefreshSceneNpc(Net_OnCreateSceneNpc message){
        
        Debug.LogWarning("Net_OnCreateSceneNpc: "+message.SceneNpc.ToString());
        Debug.LogWarning($"npc: {message.SceneNpc.Id}, NpcId: {message.SceneNpc.NpcId}, npc.Name: {message.SceneNpc.Npc.Name}, "+
        $"Health: {message.SceneNpc.Npc.Health.CurrentHealth} / {message.SceneNpc.Npc.Health.MaxHealth} "+
        $"x: {message.SceneNpc.Position.X}, y: {message.SceneNpc.Position.Y}, z: {message.SceneNpc.Position.Z}, "+
        $"Rx: {message.SceneNpc.Rotation.X}, Ry: {message.SceneNpc.Rotation.Y}, Rz: {message.SceneNpc.Rotation.Z}");


        if (_sceneNpcInstances.ContainsKey(message.SceneNpc.Id) ) {
            UpdateNpcInstance(message.SceneNpc);
        } else {
            CreateNpcInstance(message.SceneNpc);
        }
    }
    /// <summary>
    /// Treats the message as the complete NPC list for the scene: each listed NPC is updated or
    /// created, then tracked NPCs missing from the list are destroyed, so an empty list clears them
    /// all.
    /// </summary>
    private void RefreshNpc (Net_OnSceneNpcStatus message) {

        Debug.Log("SceneNpcStatus Length: "+message.SceneNpcList.Length);
        
        
        
        
        foreach (SceneNpcNetDto npc in message.SceneNpcList)
        {
            
            if (_sceneNpcInstances.ContainsKey(npc.Id) ) {
                UpdateNpcInstance(npc);
            } else {
                CreateNpcInstance(npc);
            }
        }

        
        RemoveNpcInstancesNotInMessage(message);
    }

    /// <summary>
    /// Only the position changes here; rotation, name, health and model stay as they were set at
    /// creation.
    /// </summary>
    private void UpdateNpcInstance(SceneNpcNetDto npc)
    {
        Debug.Log("npc new Position: "+npc.Position.X.ToString()+npc.Position.Y.ToString()+npc.Position.Z.ToString());
        // The npc instance exists, update its position
        _sceneNpcInstances[npc.Id].transform.position = new Vector3(npc.Position.X, npc.Position.Y, npc.Position.Z);
    }

    private void CreateNpcInstance(SceneNpcNetDto npc)
    {
        // The npc instance does not exist, create it
        Vector3 position = new Vector3(npc.Position.X, npc.Position.Y, npc.Position.Z);
        // Only the yaw is taken from the server rotation, so the NPC spawns upright.
        Quaternion rotation = Quaternion.Euler(0, npc.Rotation.Y, 0);
        NpcId newNpcInstance = Instantiate(_sceneNpcPrefab, position, rotation)?.GetComponent<NpcId>();
        newNpcInstance.transform.parent = _sceneNpcsContainer.transform;
        if (newNpcInstance == null)
        {
            Debug.LogError("No se pudo instanciar el prefab del Npc.");
            return;
        }

        GameObject modelContainer = newNpcInstance?.transform.Find("ModelContainer").gameObject;
        // Only "male"/"Male" and "female"/"Female" match; any other gender adds no model under
        // ModelContainer, and the remaining setup still runs.
        if (npc.Npc.Gender == "male" || npc.Npc.Gender == "Male")
        {
            Instantiate(maleNpcPrefabs[1], modelContainer.transform);
        }
        else if (npc.Npc.Gender == "female" || npc.Npc.Gender == "Female")
        {
            Instantiate(femaleNpcPrefabs[1], modelContainer.transform);
        }

        //Set id
        NpcId _npcId = newNpcInstance?.GetComponent<NpcId>();
        // Any early return from here on skips the insert at the end, so the object stays in the
        // scene untracked and a later message with this id creates another one.
        if (_npcId == null)
        {
            Debug.LogError("No se pudo encontrar el componente NpcId en la instancia del npc.");
            return;
        }

        _npcId.SetNpcId(npc.Id);


        //Set name
        NpcName _npcName = newNpcInstance?.GetComponent<NpcName>();
        if (_npcName == null)
        {
            Debug.LogError("No se pudo encontrar el componente NpcName en la instancia del Npc.");
            return;
        }

        _npcName.SetName(npc.Npc.Name);

        //Set health
        NpcHealth _health = newNpcInstance?.GetComponent<NpcHealth>();
        if (_health == null)
        {
            Debug.LogError("No se pudo encontrar el componente Health en la instancia del Npc");
            return;
        }

        _health.SetHealth(npc.Npc.Health.CurrentHealth, npc.Npc.Health.MaxHealth);


        //set animation
        NpcAnimator npcAnimator = newNpcInstance?.GetComponent<NpcAnimator>();
        if (npcAnimator == null)
        {
            Debug.LogWarning("Unknown animation type: " + npc.AnimationType);
            return;
        }
        npcAnimator.SetAnimation(npc.AnimationType);

        // Indexer assignment overwrites an existing key instead of throwing as Add would.
        _sceneNpcInstances[npc.Id] = newNpcInstance;
    }


    /// <summary>
    /// Objects are destroyed during the loop, but keys are removed afterwards, because removing
    /// from a Dictionary while enumerating its Keys throws InvalidOperationException. Each check
    /// scans the whole list.
    /// </summary>
    private void RemoveNpcInstancesNotInMessage(Net_OnSceneNpcStatus message)
    {
        // Obtenemos una lista de los npcss que no están en el mensaje.
        List<string> npcNamesNotInMessage = new List<string>();
        foreach (string npcname in _sceneNpcInstances.Keys)
        {
            if (!System.Array.Exists(message.SceneNpcList, n => n.Id == npcname))
            {
                Debug.Log("***Destroying npc instance for name: "+npcname);
                Destroy(_sceneNpcInstances[npcname].gameObject);
                npcNamesNotInMessage.Add(npcname);
            }
        }

        // Desreferenciamos los npcss que no están en el mensaje.
        foreach (string name in npcNamesNotInMessage)
        {
            Debug.Log("***Removing player instance for username: "+name);
            _sceneNpcInstances.Remove(name);
        }
    }

    /// <summary>
    /// Other entity types share this event and are skipped, and the NPC id arrives in PlayerId.
    /// Unknown ids are dropped silently here, while rotation and animation log a warning.
    /// </summary>
    private void RefreshMovement(Net_OnMovement message)
    {
        if(message.EntityType!=EntityType.Npc){
            return;
        }
        _sceneNpcInstances.TryGetValue(message.PlayerId, out NpcId _sceneNpc);
        if(_sceneNpc == null)
        {
            return;
        }
        
        _sceneNpc.transform.position = new Vector3(message.Position.X, message.Position.Y, message.Position.Z);
    }

    private void RefreshRotation(Net_OnRotation message)
    {
        if(message.EntityType!=EntityType.Npc){
            return;
        }

        _sceneNpcInstances.TryGetValue(message.PlayerId, out NpcId _sceneNpc);
        if(_sceneNpc == null)
        {
            Debug.LogWarning("El SceneNpcManager para el Npc con ID: " + message.PlayerId + " ha sido destruido o aun no creado.");
            return;
        }
        // Applies all three Euler angles, whereas creation keeps only the yaw.
        _sceneNpc.transform.rotation = Quaternion.Euler(message.Rotation.X, message.Rotation.Y, message.Rotation.Z);
    }

    /// <summary>
    /// Handler for Net_OnAnimation packet.
    /// Calls SetAnimation for npc with Id.
    /// </summary>
    private void RefreshAnimation(Net_OnAnimation message)
    {
        
        if(message.EntityType!=EntityType.Npc){
            return;
        }
        _sceneNpcInstances.TryGetValue(message.Id, out NpcId _sceneNpc);
        if(_sceneNpc == null)
        {
            Debug.LogWarning("El SceneNpcManager para el Npc con ID: " + message.Id + " ha sido destruido o aun no creado.");
            return;
        }

        NpcAnimator npcAnimator = _sceneNpc?.GetComponent<NpcAnimator>();
        if (npcAnimator == null) {
            return;
        }

        // The string must parse as an AnimationType name or number with this case-sensitive
        // overload; anything else only logs a warning.
        if (System.Enum.TryParse(message.AnimationType, out AnimationType animationState))
        {
            npcAnimator.SetAnimation(animationState);
        }
        else
        {
            Debug.LogWarning("Unknown animation type: " + message.AnimationType);
        }
    }
}
