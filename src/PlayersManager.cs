/*
 * Keeps a dictionary from player id to spawned character objects in step with server packets,
 * through handlers it subscribes to static packet events in Start and removes in OnDestroy. Start
 * also sends a status request and an equipment request. Each status reply creates characters for
 * online players not yet in the dictionary, updates the ones already there, and destroys and drops
 * any entry the reply does not list as online. The movement, rotation, animation, health, mana,
 * damage and experience handlers look a character up by id and push the packet's values into its
 * components, each with its own rule for the local player. An equipment reply is split by item
 * type and handed to the equipment and container managers.
 */
using System.Collections.Generic;
using System.Linq;
using Renredor.Client.PacketHandlers;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using NetworkShared.Packets.ServerClient;
using UnityEngine;

/// <summary>
/// Scene singleton; the packet handlers act only on characters already registered in
/// _playerInstances.
/// </summary>
public class PlayersManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject.
    /// </summary>
    private static PlayersManager _instance;


    /// <summary>
    /// Parent for every created character. Start stops early if this is unassigned, so no event is
    /// subscribed and no request is sent.
    /// </summary>
    [SerializeField] private GameObject _topPlayersContainer;
    /// <summary>
    /// Must be assigned for Start to proceed, but CreatePlayerInstance overwrites it with the first
    /// male or female prefab. For a gender string matching neither branch, whatever the field holds
    /// at that moment is instantiated, which may be a prefab left by an earlier call.
    /// </summary>
    [SerializeField] private GameObject _playerRowPrefab;
    /// <summary>
    /// Keyed by player id. Unity's serializer does not handle Dictionary, so the map starts empty
    /// each run. Entries are added only at the end of a successful CreatePlayerInstance and removed
    /// only in RemovePlayerInstancesNotInMessage. A value can be a destroyed object while its key
    /// remains, which is why the handlers null-check it.
    /// </summary>
    [SerializeField]
    private Dictionary<string, PlayerId> _playerInstances = new Dictionary<string, PlayerId>();
    /// <summary>
    /// Only element 0 is used; an empty array throws IndexOutOfRangeException when a male player is
    /// created.
    /// </summary>
    [SerializeField]
    private GameObject[] malePlayerPrefabs;
    /// <summary>
    /// Only element 0 is used, the same as the male array.
    /// </summary>
    [SerializeField]
    private GameObject[] femalePlayerPrefabs;


    /// <summary>
    /// Logs an error but still returns null when no PlayersManager has run Awake.
    /// </summary>
    public static PlayersManager Instance
    {
        get
        {
            if (_instance == null)
            {
                Debug.LogError("PlayersManager instance is null.");
            }
            return _instance;
        }
    }
    
    // Additional event to notify when the local player is fully ready
    public static event System.Action<Transform> OnLocalPlayerReady;


    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Validation runs first, so a missing reference leaves the manager deaf to every packet. The
    /// status and experience handlers are attached before RequestServerStatus sends, so a reply
    /// raised through these events has a subscriber.
    /// </summary>
    private void Start()
    {
        if (_topPlayersContainer == null)
        {
            Debug.LogError("No se ha recibido _topPlayersContainer como parametro");
            return;
        }

        if (_playerRowPrefab == null)
        {
            Debug.LogError("No se ha recibido _playerRowPrefab como parametro");
            return;
        }
        
        OnServerStatusRequestHandler.OnServerStatus += RefreshUI;
        OnExperienceHandler.OnExperience += RefreshExperience;
        RequestServerStatus();
        
        OnMovementHandler.OnMovement += RefreshMovement;
        OnRotationHandler.OnRotation += RefreshRotation;
        OnAnimationHandler.OnCharacterAnimation += RefreshCharacterAnimation;
        OnSceneChangeHandler.OnSceneChange += RefreshScene;
        OnCharacterHealthHandler.OnHealth += RefreshCharacterHealth;
        OnCharacterManaHandler.OnCharacterMana += RefreshCharacterMana;
        OnCharacterAttributeHandler.OnCharacterAttribute += RefreshCharacterAttribute;
        OnDamageHandler.OnDamage += RefreshHealth;
        OnEquipmentStatusHandler.OnEquipmentStatus += RefreshEquipmentStatus;
    }
    
    /// <summary>
    /// Only logs the scene name; the characters are left untouched.
    /// </summary>
    void RefreshScene(Networkshared.Packets.ServerClient.Net_OnSceneChange sceneChangeMessage)
    {
        Debug.LogWarning("Scene: " + sceneChangeMessage.SceneName)  ;
    }

    /// <summary>
    /// Stores the authenticated id as LocalPlayerId, the value that IsLocalPlayer and the
    /// local-player branches of CreatePlayerInstance and UpdatePlayerInstance compare against.
    /// </summary>
    void HandleAuthentication(Networkshared.Packets.ServerClient.Net_OnAuth authMessage)
    {
        Debug.Log("Autenticación exitosa para el usuario: " + authMessage.PlayerId);
        NetworkClient.Instance.LocalPlayerId = authMessage.PlayerId;
    }

    
    /// <summary>
    /// Pressing D dumps every id and character in the dictionary to the log.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            DebugDictionary();
        }
    }

    private void DebugDictionary()
    {
        foreach (var KeyValuePair in _playerInstances)
        {
            Debug.Log($"Player: {KeyValuePair.Key}, UI: {KeyValuePair.Value}");
        }
    }

    /// <summary>
    /// Removes exactly the handlers added in Start. The static events would otherwise keep calling
    /// into this destroyed manager. Removing a delegate that was never added, as after an early
    /// return in Start, does nothing.
    /// </summary>
    void OnDestroy()
    {
        OnServerStatusRequestHandler.OnServerStatus -= RefreshUI;
        OnExperienceHandler.OnExperience -= RefreshExperience;
        OnMovementHandler.OnMovement -= RefreshMovement;
        OnRotationHandler.OnRotation -= RefreshRotation;
        OnAnimationHandler.OnCharacterAnimation -= RefreshCharacterAnimation;
        OnSceneChangeHandler.OnSceneChange -= RefreshScene;
        OnCharacterHealthHandler.OnHealth -= RefreshCharacterHealth;
        OnCharacterManaHandler.OnCharacterMana -= RefreshCharacterMana;
        OnCharacterAttributeHandler.OnCharacterAttribute -= RefreshCharacterAttribute;
        OnDamageHandler.OnDamage -= RefreshHealth;
        OnEquipmentStatusHandler.OnEquipmentStatus -= RefreshEquipmentStatus;
    }

    /// <summary>
    /// The replies come back through OnServerStatus, handled by RefreshUI, and OnEquipmentStatus,
    /// handled by RefreshEquipmentStatus.
    /// </summary>
    void RequestServerStatus()
    {
        NetworkClient.Instance.SendServer(new Net_ServerStatusRequest());
        NetworkClient.Instance.SendServer(new Net_EquipmentStatusRequest());
    }
    
    /// <summary>
    /// Moves remote characters only. It ignores non-character entities, the local player, unknown
    /// ids and destroyed objects.
    /// </summary>
    void RefreshMovement(Net_OnMovement message)
    {
        if (message.EntityType != EntityType.Character)
        {
            return;
        }
        if (IsLocalPlayer(message.PlayerId))
        {
            return;
        }

        if (!HasPlayerInstance(message.PlayerId))
        {
            return;
        }

        var playerInstance = _playerInstances[message.PlayerId];
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this
        // catches characters destroyed while their key is still in the dictionary.
        if (playerInstance == null)
        {
            return;
        }

        // The DTO position maps straight across; for example X=10, Y=0, Z=-5 gives (10, 0, -5).
        // PlayerMovement receives it as a network target, and a character without that component
        // is snapped to it.
        Vector3 position = new Vector3(message.Position.X, message.Position.Y, message.Position.Z);
        var playerMovement = playerInstance.GetComponent<PlayerMovement>();
        if (playerMovement != null)
        {
            playerMovement.SetNetworkPosition(position);
        }
        else
        {
            playerInstance.transform.position = position;
        }
    }
    
    /// <summary>
    /// Same filters as RefreshMovement. Quaternion.Euler reads the three values as degrees, and the
    /// result replaces the rotation at once, without smoothing.
    /// </summary>
    void RefreshRotation(Net_OnRotation message)
    {
        if (message.EntityType != EntityType.Character)
        {
            return;
        }
        if (IsLocalPlayer(message.PlayerId))
        {
            return;
        }

        if (!HasPlayerInstance(message.PlayerId))
        {
            return;
        }

        var playerInstance = _playerInstances[message.PlayerId];
        if (playerInstance == null)
        {
            return;
        }

        Quaternion newRotation = Quaternion.Euler(message.Rotation.X, message.Rotation.Y, message.Rotation.Z);
        playerInstance.transform.rotation = newRotation;
    }

    /// <summary>
    /// Compares against NetworkClient.LocalPlayerId, so until authentication stores that id, every
    /// character counts as remote.
    /// </summary>
    private bool IsLocalPlayer(string playerId)
    {
        return playerId == NetworkClient.Instance.LocalPlayerId;
    }

    private bool HasPlayerInstance(string playerId)
    {
        return _playerInstances.ContainsKey(playerId);
    }
    
    /// <summary>
    /// Reads the id from message.Id, where the other handlers use PlayerId; the filters are the
    /// same as for movement.
    /// </summary>
    void RefreshCharacterAnimation( Net_OnAnimation message)
    {
        if (message.EntityType != EntityType.Character)
        {
            return;
        }
        if (IsLocalPlayer(message.Id))
        {
            return;
        }

        if (!HasPlayerInstance(message.Id))
        {
            return;
        }

        var playerInstance = _playerInstances[message.Id];
        if (playerInstance == null)
        {
            return;
        }

        var animator = playerInstance?.GetComponent<PlayerAnimator>();
        if (animator == null)
        {
            return;
        }

        
        // The string must match an AnimationType member name with the same casing. Enum.TryParse
        // also accepts a numeric string, even one with no named member. Anything else is only
        // logged.
        if (System.Enum.TryParse(message.AnimationType, out AnimationType parsedAnimationType))
        {
            animator.SetAnimation(parsedAnimationType);
        }
        else
        {
            Debug.LogWarning("Unknown animation type: " + message.AnimationType);
        }
    }
    
    /// <summary>
    /// Remote players only; the local player's health from this packet is logged and skipped.
    /// </summary>
    void RefreshCharacterHealth( Net_OnCharacterHealth message)
    {
        if (IsLocalPlayer(message.PlayerId))
        {
            Debug.Log($"No se ha actualizado la salud porque es el jugador local.");
            return;
        }
        
        if (!HasPlayerInstance(message.PlayerId))
        {
            Debug.LogWarning($"No se encontró la instancia del jugador con ID: {message.PlayerId}");
            return;
        }

        var playerInstance = _playerInstances[message.PlayerId];
        if (playerInstance == null)
        {
            Debug.LogWarning($"El objeto PlayerRowUI para el jugador con ID: {message.PlayerId} ha sido destruido.");
            return;
        }

        var healthComponent = playerInstance?.GetComponent<CharacterHealth>();
        if (healthComponent == null)
        {
            Debug.LogWarning($"No se encontró el componente PlayerHealth para el jugador con ID: {message.PlayerId}");
            return;
        }

        Debug.LogWarning($"PlayerNetDto Se ha actualizado la sangre para el jugador: {message.PlayerId}, before: {healthComponent.CurrentHealth}");
        healthComponent.SetHealth(message.Health.CurrentHealth, message.Health.MaxHealth);
        Debug.Log($"Se actualiza la salud del jugador {message.PlayerId}, current: {message.Health.CurrentHealth}, max:{message.Health.MaxHealth}");

      
        // Zero or negative health, such as current 0 with max 100, hides the bars after
        // SetHealth(0, 100). The character stays registered.
        if (message.Health.CurrentHealth <= 0)
            playerInstance?.GetComponent<Character>().HideBars();
    }
    /// <summary>
    /// Unlike health, there is no local-player or entity-type filter, so the local character's mana
    /// is updated too.
    /// </summary>
    void RefreshCharacterMana( Net_OnCharacterMana message)
    {
        Debug.Log($"CharacterId: {message.CharacterId}, CurrentMana: {message.Mana.CurrentMana}, MaxMana: {message.Mana.MaxMana}. " );
        if (!HasPlayerInstance(message.CharacterId))
        {
            Debug.LogWarning($"No se encontró la instancia del jugador con ID: {message.CharacterId}");
            return;
        }

        var playerInstance = _playerInstances[message.CharacterId];
        if (playerInstance == null)
        {
            Debug.LogWarning($"El objeto PlayerRowUI para el jugador con ID: {message.CharacterId} ha sido destruido.");
            return;
        }

        var characterMana = playerInstance?.GetComponent<CharacterMana>();
        if (characterMana == null)
        {
            Debug.LogWarning($"No se encontró el componente CharacterMana para el jugador con ID: {message.CharacterId}");
            return;
        }

        Debug.LogWarning($"PlayerNetDto Se ha actualizado la Mana para el jugador: {message.CharacterId}, before: {characterMana.CurrentMana}");
        characterMana.SetMana(message.Mana.CurrentMana, message.Mana.MaxMana);
        Debug.Log($"Se actualiza la salud del jugador {message.CharacterId}, current: {message.Mana.CurrentMana}, max:{message.Mana.MaxMana}");
    }
    
    /// <summary>
    /// Only logs the attribute and experience values; no component is changed.
    /// </summary>
    void RefreshCharacterAttribute( Net_OnCharacterAttribute message)
    {
        Debug.Log($"RefreshCharacterAttribute CharacterId: {message.CharacterId}, Attribute: {message.Attribute}, " +
                  $"CurrentExperience: {message.Experience.CurrentExperience}, " +
                  $"TotalExperience:{message.Experience.TotalExperience}, " +
                  $"ExperienceRequiredForNextLevel:{message.Experience.ExperienceRequiredForNextLevel}, " +
                  $"Level:{message.Experience.Level}.");
    }

    
    /// <summary>
    /// Damage takes two paths. The local character applies DamageAmount through TakeDamage1. A
    /// remote character is set to the absolute health carried in the packet, and its bars are
    /// hidden at zero or below.
    /// </summary>
    void RefreshHealth(Net_OnDamage message)
    {
        if (message.EntityType != EntityType.Character)
        {
            Debug.LogWarning($"No continuamos porque Estamos en character y el mensaje es: {message.EntityType}");
            return;
        }

        if (IsLocalPlayer(message.PlayerId))
        {
            Debug.Log($"IF" );
            if (!HasPlayerInstance(message.PlayerId))
            {
                return;
            }
            // The local character is not null-checked here the way the other handlers check it.
            _playerInstances[message.PlayerId].GetComponent<CharacterHealth>().TakeDamage1( message.DamageAmount);
        }
        else
        {
            Debug.Log($"ELSE");
            if (!HasPlayerInstance(message.PlayerId))
            {
                Debug.LogWarning($"No se encontró la instancia del jugador con ID: {message.PlayerId}");
                return;
            }

            var playerInstance = _playerInstances[message.PlayerId];
            // The packet's current and max health overwrite the remote character's health instead
            // of subtracting DamageAmount.
            playerInstance?.GetComponent<CharacterHealth>().SetHealth(message.Health.CurrentHealth, message.Health.MaxHealth);
            if (message.Health.CurrentHealth <= 0)
                playerInstance?.GetComponent<Character>().HideBars();
        }
    }

    /// <summary>
    /// Local player only; experience packets for other players are ignored.
    /// </summary>
    void RefreshExperience(Net_OnExperience message)
    {
        if (!IsLocalPlayer(message.PlayerId))
        {
            return;
        }
        
        if (!HasPlayerInstance(message.PlayerId))
        {
            return;
        }

        var playerInstance = _playerInstances[message.PlayerId];
        if (playerInstance == null)
        {
            return;
        }
        
        var experienceComponent = playerInstance?.GetComponent<CharacterExperience>();
        if (experienceComponent == null)
        {
            Debug.LogError("No se pudo encontrar el componente CharacterExperience en la instancia del jugador.");
            return;
        }
        
        experienceComponent.SetExperience(message.Experience);
    }
    
    /// <summary>
    /// For example, with A and B registered and a message listing A online, B offline and C online:
    /// A is updated, C is created, and B is destroyed and removed. Offline entries never create
    /// anything.
    /// </summary>
    void RefreshUI(Net_OnServerStatus message)
    {
        Debug.Log("Length: " + message.TopPlayers.Length);
        foreach (var player in message.TopPlayers)
        {
            
            if (player.IsOnline)
            {
                // A character whose creation failed was never added, so it reaches
                // CreatePlayerInstance again on the next status message.
                if (_playerInstances.ContainsKey(player.Id))
                {
                    UpdatePlayerInstance(player);
                }
                else
                {
                    CreatePlayerInstance(player);
                }
            }
        }
       
        // Runs after the loop, so characters created above survive, since the message lists them
        // as online.
        RemovePlayerInstancesNotInMessage(message);
    }

    /// <summary>
    /// Applies health and position to remote players only; the local character is not changed from
    /// status messages, and rotation is not applied here.
    /// </summary>
    void UpdatePlayerInstance(PlayerNetDto player)
    {
        if (player.Id != NetworkClient.Instance.LocalPlayerId)
        {
            var playerInstance = _playerInstances[player.Id];
            if (playerInstance == null)
            {
                return;
            }
            playerInstance?.GetComponent<CharacterHealth>().SetHealth(player.Health.CurrentHealth, player.Health.MaxHealth);
            Vector3 position = new Vector3(player.Position.X, player.Position.Y, player.Position.Z);
            var playerMovement = playerInstance.GetComponent<PlayerMovement>();
            if (playerMovement != null)
            {
                playerMovement.SetNetworkPosition(position);
            }
            else
            {
                playerInstance.transform.position   =  position;
            }
        }
    }

    void CharacterOutfit()
    {
        
    }
    void GetCharacterPosition()
    {
        
    }

    
    /// <summary>
    /// Builds a character from a status entry and registers it only at the end; a missing component
    /// logs an error and destroys the instantiated object, so the next status message builds it
    /// again.
    /// </summary>
    void CreatePlayerInstance(PlayerNetDto player)
    {
        CharacterOutfit();
        GetCharacterPosition();
        
        Vector3 position = new Vector3(player.Position.X, player.Position.Y, player.Position.Z);
        // Only the yaw is taken from the DTO, with pitch and roll set to zero; Y=90 turns the
        // character's forward from +Z to +X.
        Quaternion rotation = Quaternion.Euler(0, player.Rotation.Y, 0);
        
        // Only the exact strings "male"/"Male" and "female"/"Female" choose a prefab.
        if (player.Gender == "male" || player.Gender == "Male")
        {
            _playerRowPrefab = malePlayerPrefabs[0];
        }
        else if(player.Gender == "female" || player.Gender == "Female")
        {
            _playerRowPrefab = femalePlayerPrefabs[0];
        }
        
        // The object is instantiated before any component check. A null result means the prefab
        // root has no PlayerId component.
        var playerRowPrefab = Instantiate(_playerRowPrefab, position, rotation)?.GetComponent<PlayerId>();

        if (playerRowPrefab == null)
        {
            Debug.LogError("No se pudo instanciar el prefab del jugador.");
            return;
        }

        var playerId = playerRowPrefab?.GetComponent<PlayerId>();
        if (playerId == null)
        {
            Debug.LogError("No se pudo encontrar el componente PlayerId en la instancia del jugador.");
            return;
        }
        // The id is set before the remaining checks, any of which can still destroy this object.
        playerId.SetPlayerId(player.Id);

        // From here on, each missing required component destroys the new object and returns,
        // leaving the dictionary unchanged.
        var healthComponent = playerRowPrefab?.GetComponent<CharacterHealth>();
        if (healthComponent == null)
        {
            Debug.LogError("No se pudo encontrar el componente PlayerHealth en la instancia del jugador.");
            Destroy(playerRowPrefab.gameObject);
            return;
        }

        healthComponent.SetHealth(player.Health.CurrentHealth, player.Health.MaxHealth);
        var animator = playerRowPrefab?.GetComponent<PlayerAnimator>();
        if (animator == null)
        {
            Debug.LogError("No se pudo encontrar el componente PlayerAnimator en la instancia del jugador.");
            Destroy(playerRowPrefab.gameObject);
            return;
        }

        // A player already dead when created gets hidden bars and the dead animation instead of
        // the animation from the DTO.
        if (player.Health.CurrentHealth <= 0)
        {
            playerRowPrefab?.GetComponent<Character>().HideBars();
            animator.SetAnimationDead();
        }
        else
        {
            animator.SetAnimation(player.AnimationType);
        }
        
        var manaComponent = playerRowPrefab?.GetComponent<CharacterMana>();
        if (manaComponent == null)
        {
            Debug.LogError("No se pudo encontrar el componente CharacterMana en la instancia del jugador.");
            Destroy(playerRowPrefab.gameObject);
            return;
        }
        manaComponent.SetMana(player.Mana.CurrentMana, player.Mana.MaxMana);
        // Every character's mana bar starts hidden; the local-player branch below shows it again.
        manaComponent.manaBar.HideManaBar();
        
        var playerName = playerRowPrefab?.GetComponent<CharacterName>();
        if (playerName == null)
        {
            Debug.LogError("No se pudo encontrar el componente CharacterName en la instancia del jugador.");
            Destroy(playerRowPrefab.gameObject);
            return;
        }
        playerName.SetName(player.Name);
        
        var experienceComponent = playerRowPrefab?.GetComponent<CharacterExperience>();
        if (experienceComponent == null)
        {
            Debug.LogError("No se pudo encontrar el componente CharacterExperience en la instancia del jugador.");
            Destroy(playerRowPrefab.gameObject);
            return;
        }
        experienceComponent.SetExperience(player.Experience);

        
        
         // PlayerMovement is optional; a character without it is still registered, just with no
         // speed set.
         var speedComponent = playerRowPrefab?.GetComponent<PlayerMovement>();
        
        if (speedComponent != null)
            speedComponent.SetSpeed((float)player.Speed.CurrentSpeed);

        // Parenting under the container runs after all the components are configured.
        playerRowPrefab.transform.parent = _topPlayersContainer.transform;
        // RefreshUI calls this only for ids not yet present, so this indexer adds a new entry.
        _playerInstances[player.Id] = playerRowPrefab;

        // Runs only for the local player, after registration, so the handlers can already find it.
        if (player.Id == NetworkClient.Instance.LocalPlayerId)
        {
            // Raised before the Character check, so listeners receive the transform even if the
            // rest of this block is skipped.
            OnLocalPlayerReady?.Invoke(playerRowPrefab.transform);
            manaComponent.manaBar.ShowManaBar();
            var character = playerRowPrefab?.GetComponent<Character>();
            if (character == null) return;

            // The inventory, container, equipment and target managers all receive the same
            // Character.
            Inventory.Instance.SetPlayer(character);
            ContainerManager.Instance.SetPlayer(character);
            EquipmentManager.Instance.SetPlayer(character);
            Singleton<TargetManager>.Instance.SetPlayerReference(character.CharacterHealth);
            // With an unscaled parent, the box's local centre (0, 3, 0) on a child placed at (0,
            // 1.5, 0) sits 4.5 units above the character's origin. It spans 2.5 to 6.5 units up
            // and 5 units to each side horizontally.
            GameObject visionTrigger = new GameObject("VisionTrigger");
            BoxCollider boxCollider = visionTrigger.AddComponent<BoxCollider>();
            boxCollider.isTrigger = true;
            boxCollider.center = new Vector3(0, 3, 0);
            boxCollider.size = new Vector3(10, 4, 10);
            visionTrigger.transform.SetParent(playerRowPrefab.transform);
            visionTrigger.transform.localPosition = new Vector3(0, 1.5f, 0);
            visionTrigger.AddComponent<VisionTriggerHandler>();
        }
    }

    /// <summary>
    /// Keys are collected first and removed afterwards, because removing from a Dictionary while
    /// enumerating its Keys throws InvalidOperationException.
    /// </summary>
    void RemovePlayerInstancesNotInMessage(Net_OnServerStatus message)
    {
        var keysToRemove = new List<string>();

        foreach (var username in _playerInstances.Keys)
        {
            
            
            // A listed player marked offline is removed as well. Each key rescans TopPlayers, so
            // the cost grows with registered players times listed players.
            if (!message.TopPlayers.Any(p => p.Id == username && p.IsOnline))
            {
                Debug.Log("***Destroying player instance for username: " + username);

                // A key whose object is already destroyed is only dropped from the dictionary.
                if (_playerInstances[username] != null)
                    Destroy(_playerInstances[username].gameObject);
                keysToRemove.Add(username);
            }
        }

        foreach (var key in keysToRemove)
        {
            Debug.Log("***Removing player instance for username: " + key);
            _playerInstances.Remove(key);
        }
    }

    /// <summary>
    /// After logging every item, each slot goes to the first type test it matches, in order:
    /// weapon, boots, container, then generic equipment.
    /// </summary>
    void RefreshEquipmentStatus(Net_OnEquipmentStatus  message)
    {
        Debug.LogWarning("");
        Debug.Log($"RefreshEquipmentStatus Items.Length Length: {message.Items.Length}, Id: {message.Id}, CharacterId: {message.CharacterId}, Quantity: {message.Quantity}.");
        for (int i = 0; i < message.Items.Length; i++)
        {
            Debug.Log($"Item Position [{i}], ItemID: {message.Items[i].ID}, Name: {message.Items[i].Name}, ItemCode: {message.Items[i].ItemCode}, Quantity: {message.Items[i].Quantity}.");    
        }
        
        for (int i = 0; i < message.Items.Length; i++)
        {
            // A slot with a null or empty ID is only logged.
            if (message.Items[i].ID == null || message.Items[i].ID == "" )
            {
                Debug.Log($"RefreshEquipmentStatus Nada: " + message.Items[i].ID + ".");
            }
            else if((object)message.Items[i] as WeaponItem) 
            {
                
                Debug.LogError($"message.Items[i]:{i} as WeaponItem: " + message.Items[i].Name  + "." );
                EquipmentManager.Instance.EquipWeapon((WeaponItem)(object)message.Items[i]);
            }
            else if((object)message.Items[i] as BootsItem) 
            {
                Debug.LogError($"message.Items[i]:{i} as BootsItem: " + message.Items[i].Name  + "." );
                EquipmentManager.Instance.EquipBoots((BootsItem)(object)message.Items[i]);
            }
            else if((object)message.Items[i] as ContainerItem)
            {
                Debug.LogError($"message.Items[i]:{i} Length: {message.Items.Length} as ContainerItem: " + message.Items[i].Name + "." );
                // A container item is both equipped and given a container.
                EquipmentManager.Instance.EquipResponse((ContainerItem)(object)message.Items[i]);
                ContainerManager.Instance.CreateContainerForItem((ContainerItem)(object)message.Items[i]);
            } 
            else if ((object)message.Items[i] as EquipmentItem)
            {
                Debug.LogError($"message.Items[{i}] as EquipmentItem: " + message.Items[i].Name  + "." );
                EquipmentManager.Instance.EquipResponse((EquipmentItem)(object)message.Items[i]);
            }
        }
    }
}
