/*
 * Tick is polled repeatedly. It registers the three named-message handlers on the current
 * NetworkManager, and registers again when that instance changes. All flags reset when networking
 * stops listening. A connected non-server sends one state request per session (or again after
 * RequestResync). The server answers that sender with a JSON SyncBlob and pushes a JSON DeltaMsg
 * to every non-server client on each game resolution. Handlers check the role first: clients
 * ignore requests, and the server ignores deltas and state.
 */
using System;
using System.Text;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace LethalCasinoTracker
{
    /// <summary>
    /// Keeps every client's records coherent with the host's over named custom messages:
    ///   server -> all clients : a per-game resolution delta (game type plus the game instance id)
    ///   client  -> server     : a request for a full state blob (sent once after connecting)
    ///   server -> one client  : the full state blob (player records + session deltas)
    /// </summary>
    public static class NetworkSync
    {
        private const string MsgDelta = "LCCT_Delta";
        private const string MsgRequest = "LCCT_Req";
        private const string MsgState = "LCCT_State";

        private static bool _registered;
        private static NetworkManager _registeredOn;
        /// <summary>
        /// Ensures the state request goes out once per connection. It is cleared when listening
        /// stops or by RequestResync.
        /// </summary>
        private static bool _requested;

        public static void Tick()
        {
            try
            {
                NetworkManager nm = NetworkManager.Singleton;
                // Clearing everything here makes the next session register again and request fresh
                // state.
                if (nm == null || !nm.IsListening)
                {
                    _registered = false;
                    _registeredOn = null;
                    _requested = false;
                    return;
                }
                if (!_registered || _registeredOn != nm) { Register(nm); }

                if (!nm.IsServer && nm.IsConnectedClient && !_requested)
                {
                    // OnRequest never reads the body; only the message name matters.
                    Send(MsgRequest, NetworkManager.ServerClientId, "1");
                    _requested = true;
                }
            }
            catch (Exception e) { Plugin.Log.LogWarning("NetworkSync.Tick: " + e.Message); }
        }

        /// <summary>Makes the next tick ask the server for the full state again.</summary>
        public static void RequestResync() { _requested = false; }

        private static void Register(NetworkManager nm)
        {
            CustomMessagingManager cm = nm.CustomMessagingManager;
            // If the messaging manager is missing, _registered stays false and the next Tick
            // retries.
            if (cm == null) { return; }
            cm.RegisterNamedMessageHandler(MsgDelta, OnDelta);
            cm.RegisterNamedMessageHandler(MsgRequest, OnRequest);
            cm.RegisterNamedMessageHandler(MsgState, OnState);
            _registered = true;
            _registeredOn = nm;
            Plugin.Log.LogInfo("NetworkSync handlers registered (server=" + nm.IsServer + ").");
        }

        public static void BroadcastDelta(ulong id, string username, int delta, CasinoGameType game, int instId)
        {
            try
            {
                NetworkManager nm = NetworkManager.Singleton;
                if (nm == null || !nm.IsServer || nm.CustomMessagingManager == null) { return; }
                // The ulong id is cast to long for the payload and cast back in OnDelta. A null
                // username becomes "".
                string json = JsonUtility.ToJson(new DeltaMsg { id = (long)id, delta = delta, game = (int)game, inst = instId, name = username ?? "" });
                foreach (ulong cid in nm.ConnectedClientsIds)
                {
                    // The server's own client id is skipped. OnDelta would ignore the message on
                    // the server anyway.
                    if (cid == NetworkManager.ServerClientId) { continue; }
                    Send(MsgDelta, cid, json);
                }
            }
            catch (Exception e) { Plugin.Log.LogWarning("BroadcastDelta: " + e.Message); }
        }

        private static void Send(string msg, ulong clientId, string payload)
        {
            // Initial size is the UTF-8 byte count plus 64 bytes of headroom for the length
            // prefix, growing up to 512 KB. The Temp buffer is disposed in finally even if sending
            // throws.
            FastBufferWriter writer = new FastBufferWriter(Encoding.UTF8.GetByteCount(payload) + 64, Allocator.Temp, 512 * 1024);
            try
            {
                writer.WriteValueSafe(payload);
                NetworkManager.Singleton.CustomMessagingManager.SendNamedMessage(msg, clientId, writer, NetworkDelivery.Reliable);
            }
            finally { writer.Dispose(); }
        }

        private static void OnDelta(ulong sender, FastBufferReader reader)
        {
            try
            {
                if (TrackerManager.IsServer()) { return; }
                reader.ReadValueSafe(out string payload);
                DeltaMsg msg = JsonUtility.FromJson<DeltaMsg>(payload);
                if (msg == null || TrackerManager.Instance == null) { return; }
                // The id and game type are cast back from the long and int written by
                // BroadcastDelta.
                TrackerManager.Instance.RecordResolution((ulong)msg.id, msg.name, msg.delta, (CasinoGameType)msg.game, msg.inst);
            }
            catch (Exception e) { Plugin.Log.LogWarning("OnDelta: " + e.Message); }
        }

        private static void OnRequest(ulong sender, FastBufferReader reader)
        {
            try
            {
                if (!TrackerManager.IsServer() || TrackerManager.Instance == null) { return; }
                SyncBlob blob = TrackerManager.Instance.BuildSyncBlob();
                // The state reply goes only to the client that asked.
                Send(MsgState, sender, JsonUtility.ToJson(blob));
            }
            catch (Exception e) { Plugin.Log.LogWarning("OnRequest: " + e.Message); }
        }

        private static void OnState(ulong sender, FastBufferReader reader)
        {
            try
            {
                if (TrackerManager.IsServer()) { return; }
                reader.ReadValueSafe(out string payload);
                SyncBlob blob = JsonUtility.FromJson<SyncBlob>(payload);
                if (TrackerManager.Instance != null) { TrackerManager.Instance.ApplySyncBlob(blob); }
            }
            catch (Exception e) { Plugin.Log.LogWarning("OnState: " + e.Message); }
        }
    }
}
