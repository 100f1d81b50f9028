using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using Unity.Netcode;
using UnityEngine;

namespace LethalCasinoTracker
{
    /// <summary>
    /// Full state as the host sends it to a client: the all-time records and this session's results,
    /// the latter as client ids with the result at the same index. The records file uses it too.
    /// </summary>
    [Serializable]
    public class SyncBlob
    {
        public List<PlayerRunRecord> records = new List<PlayerRunRecord>();
        public List<long> sessionIds = new List<long>();
        public List<int> sessionDeltas = new List<int>();
    }

    /// <summary>
    /// Keeps each player's all-time record (saved by the host) and this session's result per client
    /// id, ticks NetworkSync, and starts a new session whenever the network starts listening.
    /// </summary>
    public class TrackerManager : MonoBehaviour
    {
        private const string RecordsFileName = "LethalCasinoTracker.records.json";

        public static TrackerManager Instance { get; private set; }

        /// <summary>Set on every change; the chalkboard clears it when it repaints.</summary>
        public bool RecordsDirty;

        private readonly List<PlayerRunRecord> _records = new List<PlayerRunRecord>();
        private readonly Dictionary<ulong, int> _session = new Dictionary<ulong, int>();
        private bool _wasListening;

        public static bool IsServer()
        {
            NetworkManager nm = NetworkManager.Singleton;
            return nm != null && nm.IsServer;
        }

        private void Awake() { Instance = this; }

        private void Update()
        {
            NetworkManager nm = NetworkManager.Singleton;
            bool listening = nm != null && nm.IsListening;
            // Before the tick, so that a client's first request is also its only one.
            if (listening && !_wasListening) { BeginSession(); }
            _wasListening = listening;
            NetworkSync.Tick();
        }

        private void BeginSession()
        {
            _session.Clear();
            CasinoHooks.ResetValueTracking();
            NetworkSync.RequestResync();
            if (IsServer()) { Load(); }
            RecordsDirty = true;
        }

        /// <summary>
        /// Adds one result to the client's session result and to the player's all-time record. The
        /// record is found by username, since client ids are handed out again each session.
        /// </summary>
        public void RecordResolution(ulong id, string name, int delta, CasinoGameType game, int instId)
        {
            name = name ?? "";
            int sessionDelta;
            _session.TryGetValue(id, out sessionDelta);
            _session[id] = sessionDelta + delta;

            PlayerRunRecord rec = _records.Find(r => r.username == name);
            if (rec == null) { rec = new PlayerRunRecord { username = name }; _records.Add(rec); }
            rec.clientId = (long)id;
            if (delta > 0)
            {
                rec.totalWon += delta;
                if (delta > rec.biggestSingleWin) { rec.biggestSingleWin = delta; rec.biggestWinGame = CasinoGameNames.Display(game); }
            }
            else
            {
                // Losses are kept as positive amounts.
                rec.totalLost -= delta;
                if (-delta > rec.biggestSingleLoss) { rec.biggestSingleLoss = -delta; rec.biggestLossGame = CasinoGameNames.Display(game); }
            }
            rec.gamesPlayed++;
            RecordsDirty = true;
            if (IsServer()) { Save(); }
        }

        /// <summary>Best net first; players with the same net keep the order they were first seen in.</summary>
        public List<PlayerRunRecord> GetRecordsSorted() { return _records.OrderByDescending(r => r.Net).ToList(); }

        public int TotalGames() { return _records.Sum(r => r.gamesPlayed); }

        public bool TryGetSessionDelta(ulong id, out int delta) { return _session.TryGetValue(id, out delta); }

        public int CrewNet() { return _session.Values.Sum(); }

        public SyncBlob BuildSyncBlob()
        {
            return new SyncBlob
            {
                records = new List<PlayerRunRecord>(_records),
                sessionIds = _session.Keys.Select(id => (long)id).ToList(),
                sessionDeltas = _session.Values.ToList()
            };
        }

        /// <summary>Replaces the records and session results with the host's.</summary>
        public void ApplySyncBlob(SyncBlob blob)
        {
            if (blob == null) { return; }
            _records.Clear();
            if (blob.records != null) { _records.AddRange(blob.records); }
            _session.Clear();
            if (blob.sessionIds != null && blob.sessionDeltas != null)
            {
                for (int i = 0; i < blob.sessionIds.Count && i < blob.sessionDeltas.Count; i++) { _session[(ulong)blob.sessionIds[i]] = blob.sessionDeltas[i]; }
            }
            RecordsDirty = true;
        }

        private static string RecordsPath() { return Path.Combine(Paths.ConfigPath, RecordsFileName); }

        private void Load()
        {
            _records.Clear();
            try
            {
                if (!File.Exists(RecordsPath())) { return; }
                SyncBlob saved = JsonUtility.FromJson<SyncBlob>(File.ReadAllText(RecordsPath()));
                if (saved != null && saved.records != null) { _records.AddRange(saved.records); }
            }
            catch (Exception e) { Plugin.Log.LogWarning("Could not read the records file: " + e.Message); }
        }

        private void Save()
        {
            try { File.WriteAllText(RecordsPath(), JsonUtility.ToJson(new SyncBlob { records = _records })); }
            catch (Exception e) { Plugin.Log.LogWarning("Could not save the records file: " + e.Message); }
        }
    }
}
