// Stand-in for the game server: the LiteNetLib side. It listens on one loopback address, polls on
// its own thread (so every change to the world happens there), reads each request's type byte,
// builds that request and answers it from the in-memory World.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using Networkshared.Packets.ClientServer;
using NetworkShared;

namespace Renredor.GameServer
{
    public class Session
    {
        public NetPeer Peer;
        public string AccountId;
        public CharacterState Character;
    }

    public partial class Server : INetEventListener
    {
        public const string ConnectionKey = "Renredor";

        /// <summary>
        /// The longest move a character may make from its last known position in one request.
        /// </summary>
        public const float MaxStep = 5f;

        private readonly Dictionary<NetPeer, Session> _sessions = new Dictionary<NetPeer, Session>();
        private readonly NetDataWriter _writer = new NetDataWriter();
        private readonly Stopwatch _clock = new Stopwatch();
        private World _world;
        private NetManager _net;
        private Thread _thread;
        private volatile bool _running;

        public int Port { get; private set; }

        /// <summary>
        /// Seconds a killed creature stays dead before a new one takes its place.
        /// </summary>
        public float CreatureRespawnSeconds { get; set; } = 60f;

        public void Start(string address, int port)
        {
            if (_running)
            {
                throw new InvalidOperationException("The server is already running.");
            }
            IPAddress ip = ParseLoopback(address);

            _world = new World();
            _net = new NetManager(this) { IPv6Enabled = false };
            if (!_net.Start(ip, IPAddress.IPv6Loopback, port))
            {
                throw new InvalidOperationException($"Could not listen on {address}:{port}.");
            }
            Port = _net.LocalPort;
            _clock.Restart();
            _running = true;
            _thread = new Thread(Run) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (!_running)
            {
                return;
            }
            _running = false;
            if (Thread.CurrentThread != _thread)
            {
                _thread.Join();
            }
            _net.Stop();
            _sessions.Clear();
        }

        private static IPAddress ParseLoopback(string address)
        {
            IPAddress ip = address == "localhost" ? IPAddress.Loopback : null;
            if (ip == null && !IPAddress.TryParse(address ?? "", out ip))
            {
                throw new ArgumentException($"'{address}' is not an IP address.");
            }
            // LiteNetLib always opens its IPv4 socket, so an IPv6 address could not be the only one.
            if (ip.AddressFamily != AddressFamily.InterNetwork || !IPAddress.IsLoopback(ip))
            {
                throw new ArgumentException($"{address} is not an IPv4 loopback address; the stand-in only listens on one, e.g. 127.0.0.1.");
            }
            return ip;
        }

        private void Run()
        {
            while (_running)
            {
                _net.PollEvents();
                RespawnCreatures();
                WalkAround();
                Thread.Sleep(5);
            }
        }

        private static void Log(string message)
        {
            Console.WriteLine("[GameServer] " + message);
        }

        public void OnConnectionRequest(ConnectionRequest request)
        {
            request.AcceptIfKey(ConnectionKey);
        }

        public void OnPeerConnected(NetPeer peer)
        {
            _sessions[peer] = new Session { Peer = peer };
            Log($"Peer {peer.Address}:{peer.Port} connected.");
        }

        public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            if (_sessions.TryGetValue(peer, out Session session))
            {
                _sessions.Remove(peer);
                LeaveGame(session);
            }
            Log($"Peer {peer.Address}:{peer.Port} disconnected: {disconnectInfo.Reason}.");
        }

        public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
        {
            try
            {
                if (_sessions.TryGetValue(peer, out Session session) && reader.AvailableBytes > 0)
                {
                    Dispatch(session, (PacketType)reader.GetByte(), reader);
                }
            }
            catch (Exception e)
            {
                Log($"Bad request from {peer.Address}:{peer.Port}: {e.GetType().Name}: {e.Message}");
            }
            finally
            {
                reader.Recycle();
            }
        }

        private void Dispatch(Session s, PacketType type, NetDataReader r)
        {
            switch (type)
            {
                case PacketType.CreateAccountRequest: CreateAccount(s, Read<Net_CreateAccountRequest>(r)); break;
                case PacketType.AuthRequest: Authenticate(s, Read<Net_AuthRequest>(r)); break;
                case PacketType.CharacterListRequest: ListCharacters(s, Read<Net_CharacterListRequest>(r)); break;
                case PacketType.CreateCharacterRequest: CreateCharacter(s, Read<Net_CreateCharacterRequest>(r)); break;
                case PacketType.CharacterSelectionRequest: SelectCharacter(s, Read<Net_CharacterSelectionRequest>(r)); break;
                case PacketType.ServerStatusRequest: SendServerStatus(s); break;
                case PacketType.EquipmentStatusRequest: SendEquipmentStatus(s); break;
                case PacketType.SceneCreatureStatusRequest: SendCreatureStatus(s); break;
                case PacketType.SceneNpcStatusRequest: SendNpcStatus(s); break;
                case PacketType.SceneItemStatusRequest: Send(s.Peer, SceneItemStatus()); break;
                case PacketType.ItemStatusRequest: Send(s.Peer, WorldItemStatus()); break;
                case PacketType.MovementRequest: Move(s, Read<Net_MovementRequest>(r)); break;
                case PacketType.RotationRequest: Rotate(s, Read<Net_RotationRequest>(r)); break;
                case PacketType.AnimationRequest: Animate(s, Read<Net_AnimationRequest>(r)); break;
                case PacketType.DamageRequest: Damage(s, Read<Net_DamageRequest>(r)); break;
                case PacketType.ExperienceRequest: GainExperience(s, Read<Net_ExperienceRequest>(r)); break;
                case PacketType.ManaRequest: ChangeMana(s, Read<Net_CharacterManaRequest>(r)); break;
                case PacketType.HealthRequest: SetHealth(s, Read<Net_CharacterHealthRequest>(r)); break;
                case PacketType.CharacterAttributeRequest: ChangeAttribute(s, Read<Net_CharacterAttributeRequest>(r)); break;
                case PacketType.ItemPickUpRequest: HandleItem(s, Read<Net_ItemPickUpRequest>(r)); break;
                default: Log($"No request is handled for packet type {type}."); break;
            }
        }

        private static T Read<T>(NetDataReader reader) where T : struct, INetSerializable
        {
            var packet = new T();
            packet.Deserialize(reader);
            return packet;
        }

        private void Send<T>(NetPeer peer, T packet) where T : INetSerializable
        {
            _writer.Reset();
            packet.Serialize(_writer);
            peer.Send(_writer, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Sends to every peer whose character is in the game, except the one given.
        /// </summary>
        private void SendToPlayers<T>(T packet, Session except = null) where T : INetSerializable
        {
            _writer.Reset();
            packet.Serialize(_writer);
            foreach (Session session in _sessions.Values.Where(x => x.Character != null && x != except))
            {
                session.Peer.Send(_writer, DeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// The character that a game request acts on; null (and a log line) when the peer has none.
        /// </summary>
        private static CharacterState InGame(Session s, string request)
        {
            if (s.Character == null)
            {
                Log($"{request} ignored: {s.Peer.Address}:{s.Peer.Port} has no character in the game.");
            }
            return s.Character;
        }

        public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
        {
            Log($"Network error {socketError} with {endPoint}.");
        }

        public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
        {
        }

        public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
        {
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
}
