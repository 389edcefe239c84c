/*
 * Owns the client's single LiteNetLib connection. Awake keeps the first instance across scenes and
 * starts the manager, and Update polls its events so every callback runs on the main thread.
 * OnNetworkReceive reads the first byte to pick a packet class from PacketRegistry, lets that
 * class read the rest, and hands the result to a new handler found in HandlerRegistry. Outgoing
 * packets reuse one writer. The server peer is cleared on disconnect, so IsConnected becomes
 * false.
 */
using System;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Utils;
using NetworkShared;
using NetworkShared.Registries;
using UnityEngine;

/// <summary>
/// The one connection to the game server, kept across scenes. Packets are polled in Update, so
/// every handler runs on the main thread.
/// </summary>
public class NetworkClient : Singleton<NetworkClient>, INetEventListener
{
    public const string ConnectionKey = "Renredor";

    [Header("Server")]
    [SerializeField] private string host;
    [SerializeField] private int port;
    [SerializeField] private float silentAfterSeconds = 3f;

    private NetManager _netManager;
    private NetPeer _server;
    private readonly NetDataWriter _writer = new NetDataWriter();
    private readonly PacketRegistry _packetRegistry = new PacketRegistry();
    private readonly HandlerRegistry _handlerRegistry = new HandlerRegistry();

    public string LocalPlayerId { get; set; }
    public bool IsConnected => _server != null && _server.ConnectionState == ConnectionState.Connected;
    /// <summary>
    /// TimeSinceLastPacket is compared in milliseconds, hence the factor. With the default of 3
    /// seconds, more than 3000 ms without a packet counts as silent, and so does having no
    /// connection at all.
    /// </summary>
    public bool IsServerSilent => !IsConnected || _server.TimeSinceLastPacket > silentAfterSeconds * 1000f;

    private void Awake()
    {
        // Any object other than Instance destroys itself and returns before creating a NetManager,
        // so only the kept instance opens a socket.
        if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        // DisconnectTimeout is in milliseconds. A value of 10000 lets the server go ten seconds
        // without a packet before LiteNetLib drops the connection.
        _netManager = new NetManager(this) { DisconnectTimeout = 10000 };
        _netManager.Start();
    }

    private void Update()
    {
        _netManager?.PollEvents();
    }

    private void OnDestroy()
    {
        // A destroyed duplicate never created a manager, so only the kept instance stops one.
        if (Instance == this)
        {
            _netManager?.Stop();
        }
    }

    public void Connect()
    {
        // Connect does nothing in any state other than Disconnected, so repeated calls, such as
        // repeated login clicks, do not stack peers.
        if (_server != null && _server.ConnectionState != ConnectionState.Disconnected)
        {
            return;
        }

        Debug.Log($"Connecting to {host}:{port}");
        _server = _netManager.Connect(host, port, ConnectionKey);
    }

    public void Disconnect()
    {
        _netManager.DisconnectAll();
        // Clearing the peer here makes IsConnected false at once, before OnPeerDisconnected is
        // polled.
        _server = null;
    }

    public void SendServer<T>(T packet, DeliveryMethod deliveryMethod = DeliveryMethod.ReliableOrdered) where T : INetSerializable
    {
        if (!IsConnected)
        {
            Debug.LogWarning($"Not connected to the server: {packet.GetType().Name} was not sent.");
            return;
        }

        // The writer is shared between sends, so it is reset first. Otherwise the previous
        // packet's bytes would be sent in front of this one.
        _writer.Reset();
        packet.Serialize(_writer);
        _server.Send(_writer, deliveryMethod);
    }

    public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
    {
        // Each packet's Serialize puts its PacketType byte first. That byte chooses the class
        // here, and the class's Deserialize starts reading right after it.
        var packetType = (PacketType)reader.GetByte();
        if (!_packetRegistry.PacketTypes.TryGetValue(packetType, out Type type))
        {
            Debug.LogError($"No packet is registered for type {packetType}.");
            reader.Recycle();
            return;
        }

        var packet = (INetPacket)Activator.CreateInstance(type);
        packet.Deserialize(reader);
        // The reader is recycled as soon as the packet is read, before the handler runs, so
        // handlers only ever see the deserialized packet.
        reader.Recycle();

        if (!_handlerRegistry.Handlers.TryGetValue(packetType, out Type handlerType))
        {
            Debug.LogWarning($"No handler is registered for {packetType}.");
            return;
        }

        // A new handler object is created for each packet. Handlers therefore keep nothing between
        // packets except in static members, such as their events.
        var handler = (IPacketHandler)Activator.CreateInstance(handlerType);
        handler.Handle(packet, peer.Id);
    }

    public void OnPeerConnected(NetPeer peer)
    {
        Debug.Log($"Connected to the server {peer}");
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        Debug.Log($"Disconnected from the server: {disconnectInfo.Reason}");
        // Only the tracked peer clears _server. A late disconnect of an older peer after a
        // reconnect leaves the new connection in place.
        if (peer == _server)
        {
            _server = null;
        }
    }

    public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    {
        Debug.LogError($"Network error {socketError} with {endPoint}");
    }

    public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }

    public void OnConnectionRequest(ConnectionRequest request)
    {
        // The client only connects out, so every incoming connection request is refused.
        request.Reject();
    }

    public void OnMessageDelivered(NetPeer peer, object userData)
    {
    }

    public void OnNtpResponse(NtpPacket packet)
    {
    }

    public void OnPeerAddressChanged(NetPeer peer, IPEndPoint previousAddress)
    {
    }
}
