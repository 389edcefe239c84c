/*
 * Moves the local player from keyboard input and reports position and rotation to the server.
 * Position reports are throttled, and the resting position is resent a couple of times after the
 * player stops. Players owned by other clients glide toward positions delivered through
 * SetNetworkPosition. Server corrections arrive through a static event and overwrite the local
 * position.
 */
using Renredor.Client.Data;
using Renredor.Client.PacketHandlers;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    private Rigidbody _rigidbody;
    private PlayerId _playerId;
    private CharacterHealth _playerHealth;

    [SerializeField] private float moveSpeed = 2f;
    [SerializeField] private float turnSpeed = 20f;
    private Vector3 lastSentPosition;
    private Quaternion lastSentRotation;
    /// <summary>
    /// Serves three purposes: a distance of 0.05 units before a position send, an angle of 0.05
    /// degrees before a rotation send, and the grid that sent positions are rounded to.
    /// </summary>
    private float updateInterval = 0.05f;

    /// <summary>
    /// Minimum number of seconds between position sends. A remote copy also takes this long to
    /// glide to a new target.
    /// </summary>
    private const float positionSendInterval = 0.1f;
    private float lastPositionSentTime;
    private bool hasMoveInput;
    /// <summary>
    /// Number of resends of the resting position still to come. Each movement send sets it to 2,
    /// and a server correction clears it.
    /// </summary>
    private int finalPositionRepeatsLeft;
    private float nextFinalPositionRepeatTime;
    private float nextReconnectMessageTime;

    /// <summary>
    /// A remote update farther than this many units from the current position makes the copy jump
    /// there instead of gliding.
    /// </summary>
    private const float networkSnapDistance = 3f;
    private Vector3 networkTargetPosition;
    private bool hasNetworkTarget;
    private float networkMoveSpeed;

    private PlayerAnimator _playerAnimator;
    private void Start()
    {
        _rigidbody = GetComponent<Rigidbody>();
        lastSentPosition = transform.position; // Inicializar la última posición enviada
        lastSentRotation = transform.rotation; // Inicializar la última rotación enviada
        _playerAnimator = GetComponent<PlayerAnimator>();
        _playerId = GetComponent<PlayerId>();
        _playerHealth = GetComponent<CharacterHealth>();
        // This is a static event, so OnDestroy unsubscribes to keep corrections from reaching a
        // destroyed player.
        OnPositionCorrectionHandler.OnPositionCorrection += ApplyServerCorrection;
    }

    private void Update()
    {
        if (IsLocalPlayer())
        {
            HandleInput();
        }
        else
        {
            MoveTowardsNetworkPosition();
        }

        // Verificar si la posición ha cambiado significativamente antes de enviar
        if (IsLocalPlayer() && Vector3.Distance(transform.position, lastSentPosition) >= updateInterval)
        {
            // Walking is switched on here only while input is held. HandleInput switches it off
            // when input stops.
            if (hasMoveInput)
            {
                _playerAnimator.SetWalking(true);
            }
            // With 0.1 s, continuous movement sends at most ten positions a second, even though
            // the distance check passes every frame.
            if (Time.time - lastPositionSentTime >= positionSendInterval)
            {
                // Rounds to multiples of 0.05: x 1.237 becomes round(24.74) = 25, then × 0.05 =
                // 1.25. Storing the rounded value makes the next distance check compare against
                // what the server received.
                lastSentPosition = RoundVector(transform.position, updateInterval);
                SendMovementToServer(lastSentPosition);
                // Each send arms two resends, the first 0.3 s later. While sends continue, the
                // else branch below does not run.
                finalPositionRepeatsLeft = 2;
                nextFinalPositionRepeatTime = Time.time + 0.3f;
            }
        }
        else if (IsLocalPlayer() && finalPositionRepeatsLeft > 0 && Time.time >= nextFinalPositionRepeatTime)
        {
            // Reenviar la posición final para asegurar que el servidor la reciba
            lastSentPosition = RoundVector(transform.position, updateInterval);
            // Reached only once the player is within 0.05 of the last sent position. The two
            // resends fall at +0.3 s and then 1 s after that.
            SendMovementToServer(lastSentPosition);
            finalPositionRepeatsLeft--;
            nextFinalPositionRepeatTime = Time.time + 1f;
        }

        // Verificar si la rotación ha cambiado significativamente antes de enviar
        if (IsLocalPlayer() && Quaternion.Angle(transform.rotation, lastSentRotation) >= updateInterval)
        {
            // This check has no time throttle, so any turn of 0.05 degrees or more sends a
            // rotation.
            lastSentRotation = transform.rotation;
            SendRotationToServer(lastSentRotation.eulerAngles);
        }
    }
    private void OnDestroy()
    {
        OnPositionCorrectionHandler.OnPositionCorrection -= ApplyServerCorrection;
    }
    private void RefreshMovement(Networkshared.Packets.ServerClient.Net_OnMovement message)
    {
        _ = message.PlayerId == _playerId.GetPlayerId();
    }
    public void UpdateMovement(Vector3 newPosition)
    {
        // Aplica la nueva posición al personaje
        transform.position = newPosition;
    }
    private bool IsLocalPlayer()
    {
        return _playerId.GetPlayerId() == NetworkClient.Instance.LocalPlayerId;
    }

    private void HandleInput()
    {
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        bool isMoving = horizontal != 0f || vertical != 0f;
        // Computed before the death return so that a dead player never counts as having move
        // input.
        hasMoveInput = isMoving && !_playerHealth.Death;

        if (_playerHealth.Death)
            return;

        // While the server is silent, movement and walking are stopped. If keys are held, the
        // reconnect message is shown at most once per second.
        if (NetworkClient.Instance.IsServerSilent)
        {
            hasMoveInput = false;
            _playerAnimator.SetWalking(false);
            if (isMoving && Time.time >= nextReconnectMessageTime)
            {
                Singleton<DebugManager>.Instance.ShowMessage("Sin conexión con el servidor. Reconectando...");
                nextReconnectMessageTime = Time.time + 1f;
            }
            return;
        }

        if (isMoving)
        {
            // Faces the input direction on the ground plane and keeps only the yaw. For example,
            // horizontal 1 and vertical 0 give a yaw of 90 degrees.
            Quaternion targetRotation = Quaternion.LookRotation(new Vector3(horizontal, 0f, vertical).normalized, Vector3.up);
            transform.rotation = Quaternion.Euler(0f, targetRotation.eulerAngles.y, 0f);

            // Utiliza Rigidbody.MovePosition para mover el personaje
            _rigidbody.MovePosition(_rigidbody.position + transform.forward * moveSpeed * Time.deltaTime);

            _playerAnimator._isIdleSent = !isMoving;
        }
        else
        {
            _playerAnimator.SetWalking(isMoving);
        }
    }

    private void SendMovementToServer(Vector3 position)
    {
        // Enviar la información de movimiento al servidor
        Networkshared.Packets.ClientServer.Net_MovementRequest message = new()
        {
            Id = _playerId.GetPlayerId(),
            EntityType = EntityType.Character,
            Position = new NetworkShared.Packets.ServerClient.Position(position.x, position.y, position.z)
        };
        // LiteNetLib's Sequenced delivery can drop stale packets, which is why Update resends the
        // resting position.
        NetworkClient.Instance.SendServer(message, LiteNetLib.DeliveryMethod.Sequenced);
        lastPositionSentTime = Time.time;
    }

    public void SetNetworkPosition(Vector3 newPosition)
    {
        // The glide speed lets the copy reach the target in one send interval: 1.2 units away
        // gives 1.2 / 0.1 = 12 units per second. Beyond 3 units the copy snaps and any glide in
        // progress is cancelled.
        float distance = Vector3.Distance(transform.position, newPosition);
        if (distance > networkSnapDistance)
        {
            transform.position = newPosition;
            hasNetworkTarget = false;
            return;
        }
        networkTargetPosition = newPosition;
        networkMoveSpeed = distance / positionSendInterval;
        hasNetworkTarget = true;
    }

    private void MoveTowardsNetworkPosition()
    {
        if (!hasNetworkTarget)
            return;

        transform.position = Vector3.MoveTowards(transform.position, networkTargetPosition, networkMoveSpeed * Time.deltaTime);
        // The exact comparison works because MoveTowards returns the target itself once it is
        // within reach.
        if (transform.position == networkTargetPosition)
        {
            hasNetworkTarget = false;
        }
    }

    private void ApplyServerCorrection(Networkshared.Packets.ServerClient.Net_OnPositionCorrection message)
    {
        // Every PlayerMovement receives this static event. Only the local player's instance
        // applies it.
        if (IsLocalPlayer())
        {
            // Actualiza la posición del personaje local con la posición corregida por el servidor
            Vector3 serverPosition = new Vector3(message.Position.X, message.Position.Y, message.Position.Z);
            Debug.LogWarning($"El servidor ha corregido la posición del jugador: {serverPosition}.");
            // The rigidbody and the transform are both set so that physics and rendering agree at
            // once. Updating lastSentPosition and zeroing the resends keep the client from
            // resending the corrected-away position.
            _rigidbody.position = serverPosition;
            transform.position = serverPosition;
            lastSentPosition = serverPosition;
            finalPositionRepeatsLeft = 0;
        }
    }

    private void SendRotationToServer(Vector3 rotation)
    {
        // Enviar la información de rotación al servidor
        Networkshared.Packets.ClientServer.Net_RotationRequest message = new()
        {
            Id = _playerId.GetPlayerId(),
            EntityType = EntityType.Character,
            Rotation = new Rotation() { X = rotation.x, Y = rotation.y, Z = rotation.z }
        };
        // Rotation is sent reliable and ordered, unlike position.
        NetworkClient.Instance.SendServer(message, LiteNetLib.DeliveryMethod.ReliableOrdered);
    }

    // Función para redondear un vector a múltiplos de un valor de intervalo
    private Vector3 RoundVector(Vector3 vector, float interval)
    {
        // Each axis is snapped to the nearest multiple of interval. Mathf.Round rounds exact
        // halves to even.
        float x = Mathf.Round(vector.x / interval) * interval;
        float y = Mathf.Round(vector.y / interval) * interval;
        float z = Mathf.Round(vector.z / interval) * interval;
        return new Vector3(x, y, z);
    }

    public void UpdatePanelPlayerSpeed(float moveSpeed)
    {
        // Only the local player's speed is shown on the UI panel. A missing PlayerId is logged and
        // nothing else happens.
        PlayerId playerId = GetComponent<PlayerId>();
        if (playerId == null)
        {
            Debug.Log("No se alcanzo a asignar el Id al player");
            return;
        }
        if (playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
            return;
        Singleton<UIManager>.Instance.UpdatePlayerSpeed(moveSpeed);
    }
    public void SetSpeed(float moveSpeed, float? turnSpeed = null)
    {
        this.moveSpeed = moveSpeed;
        // A null turnSpeed keeps the current value.
        this.turnSpeed = turnSpeed ?? this.turnSpeed;
        UpdatePanelPlayerSpeed(moveSpeed);
    }
    public void IncreaseSpeed(float moveSpeed)
    {
        Debug.LogError($"this.moveSpeed: {this.moveSpeed}, moveSpeed: {moveSpeed}.");
        // Adds the argument to the current speed. DecreaseSpeed subtracts it the same way, and
        // both then show the new total on the panel.
        this.moveSpeed += moveSpeed;
        UpdatePanelPlayerSpeed(this.moveSpeed);
    }

    public void DecreaseSpeed(float moveSpeed)
    {
        this.moveSpeed -= moveSpeed;
        UpdatePanelPlayerSpeed(this.moveSpeed);
    }
}
