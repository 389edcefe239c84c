/*
 * Acts as a second player over its own LiteNetLib connection. It signs in, picks a character and
 * sends packets straight to the server. UnsyncedEvents makes receive events fire on the library's
 * own thread, so incoming packets are decoded there and appended to _received under a lock.
 * Received takes snapshots of that list under the same lock. The constructor blocks until the
 * connection is made, and Enter chains each request after the previous reply. Until polls for up
 * to about 5 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using NetworkShared;
using NetworkShared.Registries;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;

namespace Renredor.Tests
{
    /// <summary>
    /// Another player: a bare LiteNetLib peer that signs in, picks a character and sends the
    /// project's packets, keeping every packet the server sends it.
    /// </summary>
    public sealed class RemotePlayer : IDisposable
    {
        /// <summary>
        /// Maps each packet type byte to its packet class; Activator needs a parameterless
        /// constructor on each class.
        /// </summary>
        private static readonly PacketRegistry Registry = new PacketRegistry();
        private readonly EventBasedNetListener _listener = new EventBasedNetListener();
        private readonly NetManager _client;
        private readonly List<INetPacket> _received = new List<INetPacket>();
        private readonly NetPeer _server;

        public string CharacterId { get; private set; }

        public RemotePlayer(int port)
        {
            _listener.NetworkReceiveEvent += (peer, reader, channel, method) =>
            {
                // The first byte selects the packet class, and the rest of the reader fills it in.
                var packet = (INetPacket)Activator.CreateInstance(Registry.PacketTypes[(PacketType)reader.GetByte()]);
                packet.Deserialize(reader);
                lock (_received)
                {
                    _received.Add(packet);
                }
            };
            // With unsynced events no PollEvents loop is needed; handlers run as data arrives.
            _client = new NetManager(_listener) { UnsyncedEvents = true };
            _client.Start();
            _server = _client.Connect("127.0.0.1", port, NetworkClient.ConnectionKey);
            // The condition only checks the connection state, so this returns once connected,
            // whether or not a Net_OnAuth has arrived.
            Until<Net_OnAuth>(() => _server.ConnectionState == ConnectionState.Connected);
        }

        /// <summary>
        /// Creates an account and a character and enters the map with it.
        /// </summary>
        public RemotePlayer Enter(string name, string gender = "Male")
        {
            Send(new Net_CreateAccountRequest { Name = name, Email = name.Replace(" ", "") + "@example.com", Password = "secret123" });
            string accountId = Until<Net_OnCreateAccount>().PlayerId;
            Send(new Net_CreateCharacterRequest { Username = name, Gender = gender });
            Until<Net_OnCreateCharacter>();
            Send(new Net_CharacterListRequest { AccountId = accountId });
            // Single throws unless the new account has exactly one character.
            CharacterId = Until<Net_OnCharacterList>().CharacterList.Single().Id;
            Send(new Net_CharacterSelectionRequest { CharacterId = CharacterId });
            Until<Net_OnCharacterSelection>();
            return this;
        }

        public void Send<T>(T packet) where T : INetSerializable
        {
            var writer = new NetDataWriter();
            packet.Serialize(writer);
            _server.Send(writer, DeliveryMethod.ReliableOrdered);
        }

        public List<T> Received<T>() where T : INetPacket
        {
            lock (_received)
            {
                // ToList copies the matches so callers can enumerate them outside the lock.
                return _received.OfType<T>().ToList();
            }
        }

        /// <summary>
        /// The last packet of that type once one has come (and the condition holds).
        /// </summary>
        public T Until<T>(Func<bool> condition = null) where T : INetPacket
        {
            // 500 tries at 10 ms each is about 5 s before the TimeoutException. With a condition,
            // the result can be null when no packet of that type has come.
            for (int i = 0; i < 500; i++)
            {
                List<T> received = Received<T>();
                if (condition != null ? condition() : received.Count > 0)
                {
                    return received.LastOrDefault();
                }
                Thread.Sleep(10);
            }
            throw new TimeoutException("no " + typeof(T).Name);
        }

        public void Dispose()
        {
            // Stopping the manager closes the connection, and the server treats this player as
            // gone.
            _client.Stop();
        }
    }
}
