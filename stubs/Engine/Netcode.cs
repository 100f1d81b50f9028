// Stand-in for Unity Netcode for GameObjects (Unity.Netcode) and Unity.Collections: a NetworkManager
// that is a host, alone or listening on the loopback address, or a client of one over TCP, with
// named messages handled during the frame. It syncs no objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Unity.Collections;
using UnityEngine;

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp }
}

namespace Unity.Netcode
{
    public enum NetworkDelivery { Reliable }

    /// <summary>
    /// Empty here: there are no IsServer, IsOwner or NetworkObject members, which the Netcode class
    /// has.
    /// </summary>
    public class NetworkBehaviour : MonoBehaviour { }

    public struct NetworkBehaviourReference
    {
        private readonly NetworkBehaviour _behaviour;
        public NetworkBehaviourReference(NetworkBehaviour networkBehaviour) { _behaviour = networkBehaviour; }

        public bool TryGet<T>(out T networkBehaviour, NetworkManager networkManager = null) where T : NetworkBehaviour
        {
            networkBehaviour = _behaviour == null ? null : _behaviour as T;
            return (object)networkBehaviour != null;
        }

        public static implicit operator NetworkBehaviourReference(NetworkBehaviour networkBehaviour) { return new NetworkBehaviourReference(networkBehaviour); }
    }

    public class FastBufferWriter : IDisposable
    {
        private readonly MemoryStream _data;
        private readonly int _maxSize;

        public FastBufferWriter(int size, Allocator allocator, int maxSize = -1)
        {
            _data = new MemoryStream(size);
            _maxSize = Math.Max(size, maxSize);
        }

        /// <summary>A length, then the UTF-8 bytes. Throws when the buffer would pass its maximum size.</summary>
        public void WriteValueSafe(string s, bool oneByteChars = false)
        {
            // oneByteChars is ignored, and every string goes as a 4-byte length followed by UTF-8
            // bytes. Netcode writes one byte per character only when oneByteChars is set, and two
            // bytes otherwise.
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            if (_data.Length + 4 + bytes.Length > _maxSize) { throw new OverflowException("Writing past the end of the buffer (" + _maxSize + " bytes)"); }
            _data.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            _data.Write(bytes, 0, bytes.Length);
        }

        public byte[] ToArray() { return _data.ToArray(); }
        /// <summary>
        /// Frees nothing, and the writer stays usable afterwards; Netcode's writer owns native
        /// memory that Dispose releases.
        /// </summary>
        public void Dispose() { }
    }

    public class FastBufferReader
    {
        private readonly byte[] _data;
        private int _position;
        public FastBufferReader(byte[] data) { _data = data; }

        public void ReadValueSafe(out string s, bool oneByteChars = false)
        {
            int length = BitConverter.ToInt32(_data, _position);
            s = Encoding.UTF8.GetString(_data, _position + 4, length);
            _position += 4 + length;
        }
    }

    public class CustomMessagingManager
    {
        public delegate void HandleNamedMessageDelegate(ulong senderClientId, FastBufferReader messagePayload);
        private readonly Dictionary<string, HandleNamedMessageDelegate> _handlers = new Dictionary<string, HandleNamedMessageDelegate>();
        private readonly NetworkManager _manager;
        internal CustomMessagingManager(NetworkManager manager) { _manager = manager; }

        public void RegisterNamedMessageHandler(string name, HandleNamedMessageDelegate callback) { _handlers[name] = callback; }

        public void SendNamedMessage(string messageName, ulong clientId, FastBufferWriter messageStream, NetworkDelivery networkDelivery = NetworkDelivery.Reliable)
        {
            _manager.Send(clientId, messageName, messageStream.ToArray());
        }

        internal void Receive(ulong sender, string name, byte[] payload)
        {
            if (_handlers.TryGetValue(name, out HandleNamedMessageDelegate handler)) { handler(sender, new FastBufferReader(payload)); }
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        // The server's first message on a connection: the client's id. No named message has this name.
        private const string ConnectMessage = "";
        private readonly Dictionary<ulong, Peer> _peers = new Dictionary<ulong, Peer>();
        private readonly List<ulong> _clientIds = new List<ulong>();
        private TcpListener _listener;
        private ulong _lastClientId;

        public static NetworkManager Singleton { get; private set; }
        public bool IsListening { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsConnectedClient { get; private set; }
        public ulong LocalClientId { get; private set; }
        public IReadOnlyList<ulong> ConnectedClientsIds { get { return _clientIds; } }
        public CustomMessagingManager CustomMessagingManager { get; private set; }

        private void Awake() { Singleton = this; }

        /// <summary>A host that no client can reach: single player.</summary>
        public bool StartHost()
        {
            Begin(true);
            _clientIds.Add(ServerClientId);
            IsConnectedClient = true;
            return true;
        }

        /// <summary>A host that clients join on the loopback address.</summary>
        public bool StartHost(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            return StartHost();
        }

        public bool StartClient(string address, int port)
        {
            // Like the transport, a client tries to connect for a while before it gives up.
            for (int attempt = 1; ; attempt++)
            {
                try { _peers[ServerClientId] = new Peer(new TcpClient(address, port)); break; }
                catch (SocketException) when (attempt < 50) { System.Threading.Thread.Sleep(100); }
            }
            Begin(false);
            return true;
        }

        private void Begin(bool server)
        {
            IsListening = true;
            IsServer = server;
            CustomMessagingManager = new CustomMessagingManager(this);
        }

        public void Shutdown()
        {
            if (_listener != null) { _listener.Stop(); _listener = null; }
            foreach (Peer peer in _peers.Values) { peer.Client.Close(); }
            _peers.Clear();
            _clientIds.Clear();
            IsListening = IsServer = IsConnectedClient = false;
            CustomMessagingManager = null;
        }

        internal void Send(ulong clientId, string name, byte[] payload)
        {
            if (_peers.TryGetValue(clientId, out Peer peer)) { peer.Write(name, payload); }
        }

        /// <summary>Accepts new clients, then hands every message that has arrived to its handler.</summary>
        private void Update()
        {
            while (_listener != null && _listener.Pending())
            {
                Peer peer = new Peer(_listener.AcceptTcpClient());
                _lastClientId++;
                _peers[_lastClientId] = peer;
                _clientIds.Add(_lastClientId);
                peer.Write(ConnectMessage, BitConverter.GetBytes(_lastClientId));
            }
            foreach (KeyValuePair<ulong, Peer> entry in _peers.ToArray())
            {
                while (IsListening && entry.Value.Client.Available > 0)
                {
                    entry.Value.Read(out string name, out byte[] payload);
                    if (name == ConnectMessage) { LocalClientId = BitConverter.ToUInt64(payload, 0); IsConnectedClient = true; }
                    else if (CustomMessagingManager != null) { CustomMessagingManager.Receive(entry.Key, name, payload); }
                }
            }
        }

        private sealed class Peer
        {
            public readonly TcpClient Client;
            private readonly BinaryReader _reader;
            private readonly BinaryWriter _writer;

            public Peer(TcpClient client)
            {
                Client = client;
                client.NoDelay = true;
                _reader = new BinaryReader(client.GetStream());
                _writer = new BinaryWriter(client.GetStream());
            }

            public void Write(string name, byte[] payload)
            {
                _writer.Write(name);
                _writer.Write(payload.Length);
                _writer.Write(payload);
                _writer.Flush();
            }

            public void Read(out string name, out byte[] payload)
            {
                name = _reader.ReadString();
                payload = _reader.ReadBytes(_reader.ReadInt32());
            }
        }
    }
}
