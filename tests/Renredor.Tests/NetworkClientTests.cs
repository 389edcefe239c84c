/*
 * Runs the client's packet dispatch against a bare LiteNetLib server on loopback that only accepts
 * NetworkClient.ConnectionKey and records the connecting peer in _client. The test builds a Host
 * aimed at that server and checks the client's state before connecting. It then pumps both sides
 * until they see each other, and writes raw packets to the client. Every Debug.Logged message is
 * collected as "Type: message", the form the assertions match on. Dispose resets the engine host,
 * stops the server and unhooks the log handler.
 */
using System.Collections.Generic;
using System.Linq;
using LiteNetLib;
using LiteNetLib.Utils;
using NetworkShared;
using Networkshared.Packets.ClientServer;
using Renredor.Example;
using UnityEngine;
using Xunit;

namespace Renredor.Tests
{
    /// <summary>
    /// The client's dispatch against a bare LiteNetLib peer that sends what the server never
    /// would.
    /// </summary>
    public class NetworkClientTests : System.IDisposable
    {
        private readonly EventBasedNetListener _listener = new EventBasedNetListener();
        private readonly NetManager _server;
        private readonly List<string> _logs = new List<string>();
        private NetPeer _client;

        public NetworkClientTests()
        {
            _listener.ConnectionRequestEvent += request => request.AcceptIfKey(NetworkClient.ConnectionKey);
            _listener.PeerConnectedEvent += peer => _client = peer;
            _server = new NetManager(_listener);
            // IPv6None leaves IPv6 unbound, and port 0 lets the system pick a port, which is later
            // read from LocalPort.
            _server.Start(System.Net.IPAddress.Loopback, System.Net.IPAddress.IPv6None, 0);
            Debug.Logged += OnLogged;
        }

        public void Dispose()
        {
            EngineHost.Reset();
            _server.Stop();
            Debug.Logged -= OnLogged;
        }

        private void OnLogged(LogType type, string message) => _logs.Add($"{type}: {message}");

        [Fact]
        public void UnknownTypeBytesAndPacketsWithoutHandlerAreLoggedAndSkipped()
        {
            var host = new Host("127.0.0.1", _server.LocalPort, frameMilliseconds: 1);
            // Before Connect the client counts as silent and warns instead of sending.
            Assert.True(NetworkClient.Instance.IsServerSilent);
            NetworkClient.Instance.SendServer(new Net_ServerStatusRequest());
            Assert.Contains(_logs, log => log.StartsWith("Warning: Not connected"));

            NetworkClient.Instance.Connect();
            // Both conditions are needed: the server has to poll its events before _client is set,
            // and the host has to step before the client reports that it is connected. The loop is
            // capped at 300 iterations.
            for (int i = 0; i < 300 && (_client == null || !NetworkClient.Instance.IsConnected); i++)
            {
                _server.PollEvents();
                host.Step();
            }
            Assert.True(NetworkClient.Instance.IsConnected);

            var writer = new NetDataWriter();
            // A lone byte 250 is read as a packet type that has no registered packet.
            writer.Put((byte)250);
            _client.Send(writer, DeliveryMethod.ReliableOrdered);
            writer.Reset();
            // The client knows AuthRequest as a packet but has no handler for it.
            new Net_AuthRequest { Username = "a", Password = "b" }.Serialize(writer);
            _client.Send(writer, DeliveryMethod.ReliableOrdered);

            // Steps until two log lines mention "registered", one for each bad packet.
            for (int i = 0; i < 300 && _logs.Count(log => log.Contains("registered")) < 2; i++)
            {
                host.Step();
            }
            Assert.Contains(_logs, log => log.StartsWith("Error: No packet is registered for type 250"));
            Assert.Contains(_logs, log => log.StartsWith($"Warning: No handler is registered for {PacketType.AuthRequest}"));
            // Neither bad packet drops the connection; the client only logs each one and skips it.
            Assert.True(NetworkClient.Instance.IsConnected);
        }
    }
}
