/*
 * Turns scrap-value changes made by casino machines into per-player win and loss amounts on the
 * server. For the base casinos, a prefix snapshots an item's scrapValue. The postfix compares the
 * new value with the last one seen for that item, finds the gambler through reflected fields, and
 * passes on the difference. The CasinoPlus hooks work in pairs instead: ReserveCore stores a
 * ticket-to-machine id, Settle reads a wager before and its settled value after, and TryPrize
 * brackets Spawn so a wheel prize can be credited to its owner. Every result ends in
 * RecordForPlayer or RecordForActualClientId, which hand it to TrackerManager and NetworkSync.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GameNetcodeStuff;
using HarmonyLib;
using Unity.Netcode;

namespace LethalCasinoTracker
{
    // Patches the scrap-value RPC on all four casinos, plus the optional CasinoPlus hooks, and records
    // each gambling result for the player who made it. Patch state is carried in Harmony's __state.
    public static class CasinoHooks
    {
        /// <summary>
        /// Short class names of the four base casino machines. ApplyPatches prefixes each with
        /// LethalCasino.Custom. to find the type, and the same strings drive FromTypeName and the
        /// cases in ResolveOwner.
        /// </summary>
        public static readonly string[] GameTypeNames = new[] { "Blackjack", "Roulette", "SlotMachine", "TheWheel" };
        /// <summary>
        /// Keyed by the declaring type's full name plus the field name. Null is also stored for
        /// fields that were not found, so a failed lookup is never repeated.
        /// </summary>
        private static readonly Dictionary<string, FieldInfo> _fieldCache = new Dictionary<string, FieldInfo>();
        /// <summary>
        /// Last scrapValue recorded per item, used as the baseline for that item's next change.
        /// Once an item has been seen, this takes priority over the prefix snapshot.
        /// </summary>
        private static readonly Dictionary<GrabbableObject, int> _lastValue = new Dictionary<GrabbableObject, int>();
        /// <summary>
        /// CasinoPlus ticket number to machine id. PlusReservePostfix writes entries and
        /// PlusSettlePrefix removes them when the ticket settles.
        /// </summary>
        private static readonly Dictionary<long, int> _ticketMachines = new Dictionary<long, int>();
        /// <summary>
        /// True only between the TryPrize prefix and postfix. While it is set,
        /// _activeWheelPrizeOwner holds the wheel owner's actual client id for
        /// PlusRewardSpawnPostfix; the owner value itself is never cleared, only this flag.
        /// </summary>
        private static bool _hasActiveWheelPrizeOwner;
        private static ulong _activeWheelPrizeOwner;

        /// <summary>
        /// After this, the first change seen on any item is measured from the value its prefix
        /// captured rather than a stored baseline. Tickets reserved earlier can no longer be
        /// matched to a machine when they settle.
        /// </summary>
        public static void ResetValueTracking()
        {
            _lastValue.Clear();
            _ticketMachines.Clear();
            _hasActiveWheelPrizeOwner = false;
        }

        /// <summary>
        /// Passed from ScrapPrefix to ScrapPostfix through Harmony's __state. The default value,
        /// with valid false, makes the postfix do nothing.
        /// </summary>
        public struct ScrapCapture
        {
            public bool valid;
            public GrabbableObject grab;
            public int before;
        }

        /// <summary>
        /// Carries a wager's owner, stake and machine from PlusSettlePrefix to PlusSettlePostfix.
        /// valid stays false when the ticket was not found or reading it failed.
        /// </summary>
        public struct PlusSettleState
        {
            public bool valid;
            public ulong owner;
            public int originalValue;
            public CasinoGameType game;
            public int machineId;
        }

        /// <summary>
        /// item binds by name to the patched RPC's parameter. Any failure to resolve the reference
        /// leaves __state at its default, which the postfix treats as nothing to record.
        /// </summary>
        public static void ScrapPrefix(NetworkBehaviourReference item, out ScrapCapture __state)
        {
            __state = default;
            try
            {
                if (item.TryGet(out GrabbableObject g) && g != null)
                {
                    __state.valid = true;
                    __state.grab = g;
                    __state.before = g.scrapValue;
                }
            }
            catch { }
        }

        public static void ScrapPostfix(object __instance, int newValue, ScrapCapture __state)
        {
            // Only the server records anything; newValue is used just for the log line.
            if (!__state.valid || __state.grab == null || !TrackerManager.IsServer()) return;
            try
            {
                GrabbableObject grab = __state.grab;
                int after = grab.scrapValue;
                int last;
                // Example: an item seen for the first time with before=100 and after=150 gives
                // delta +50 and stores 150. If the next call leaves it at 80, delta is 80-150 =
                // -70, measured from the stored value rather than from that call's before.
                if (!_lastValue.TryGetValue(grab, out last)) last = __state.before;
                int delta = after - last;
                // The baseline is updated before the zero-delta and owner checks, so a change with
                // no resolvable owner is still absorbed and not counted again later.
                _lastValue[grab] = after;

                // The runtime type of the patched instance, e.g. "SlotMachine", selects both the
                // game type and how the owner is found.
                string typeName = __instance.GetType().Name;
                if (Plugin.VerboseLogging)
                    Plugin.Log.LogInfo("[bet] " + typeName + " baseline=" + last + " after=" + after + " newArg=" + newValue + " orig=" + ReadOriginal(grab) + " delta=" + delta);

                if (delta == 0) return;

                CasinoGameType game = CasinoGameNames.FromTypeName(typeName);
                PlayerControllerB owner = ResolveOwner(__instance, typeName, grab);
                if (owner == null)
                {
                    if (Plugin.VerboseLogging) Plugin.Log.LogWarning("Could not resolve owner for a " + typeName + " payout of " + delta);
                    return;
                }

                // The Unity instance id of the machine object, or 0 if the instance is not a Unity
                // object. CasinoPlus results use ids of 90000 plus the machine id instead.
                int instanceId = 0;
                var unityObj = __instance as UnityEngine.Object;
                if (unityObj != null) instanceId = unityObj.GetInstanceID();
                RecordForPlayer(owner, delta, game, instanceId);
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("Casino capture error: " + e.Message);
            }
        }

        /// <summary>
        /// Each casino stores its gamblers differently. Blackjack keeps parallel per-seat arrays of
        /// scrap lists and players, Roulette maps each item to its owner, and the slot machine and
        /// wheel hold a single current player. Returns null when the item is not found or the type
        /// is not one of the four.
        /// </summary>
        private static PlayerControllerB ResolveOwner(object inst, string typeName, GrabbableObject grab)
        {
            var t = inst.GetType();
            switch (typeName)
            {
                case "Blackjack":
                    {
                        var scrap = GetField(t, "gambledScrap").GetValue(inst) as List<GrabbableObject>[];
                        var players = GetField(t, "gamblingPlayers").GetValue(inst) as PlayerControllerB[];
                        if (scrap == null || players == null) return null;
                        // Only indexes present in both arrays are checked, so arrays of unequal
                        // length cannot be read past either end. The first seat whose list holds
                        // the item wins.
                        int count = Math.Min(scrap.Length, players.Length);
                        for (int i = 0; i < count; i++)
                            if (scrap[i] != null && scrap[i].Contains(grab)) return players[i];
                        break;
                    }
                case "Roulette":
                    {
                        var owners = GetField(t, "gambledScrapOwners").GetValue(inst) as Dictionary<GrabbableObject, PlayerControllerB>;
                        PlayerControllerB p; if (owners != null && owners.TryGetValue(grab, out p)) return p;
                        break;
                    }
                case "SlotMachine":
                case "TheWheel":
                    {
                        var f = GetField(t, "gamblingPlayer");
                        if (f != null && f.GetValue(inst) is PlayerControllerB p) return p;
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// Returns -1 when the CustomScrapController type, its component or the originalScrapValue
        /// field is missing, when the field is not an int, or when anything throws. The result is
        /// only written to the verbose log.
        /// </summary>
        private static int ReadOriginal(GrabbableObject grab)
        {
            try
            {
                var scType = AccessTools.TypeByName("LethalCasino.Custom.CustomScrapController");
                if (scType == null) return -1;
                var sc = grab.GetComponent(scType);
                if (sc == null) return -1;
                var f = GetField(scType, "originalScrapValue");
                if (f == null) return -1;
                return f.GetValue(sc) is int v ? v : -1;
            }
            catch { return -1; }
        }

        /// <summary>
        /// Runs after ReserveCore returns and reads Ticket from the result and Machine from the
        /// request by reflection. Missing fields default to 0 and -1, which fail the check below,
        /// so only a positive ticket with a non-negative machine is stored. A repeated ticket
        /// overwrites the earlier machine.
        /// </summary>
        public static void PlusReservePostfix(object request, object __result)
        {
            if (!TrackerManager.IsServer() || request == null || __result == null) return;
            try
            {
                long ticket = Convert.ToInt64(GetField(__result.GetType(), "Ticket")?.GetValue(__result) ?? 0L);
                int machine = Convert.ToInt32(GetField(request.GetType(), "Machine")?.GetValue(request) ?? -1);
                if (ticket > 0 && machine >= 0) _ticketMachines[ticket] = machine;
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("CasinoPlus Reserve capture error: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the wager from the ledger's tickets dictionary before Settle runs, capturing its
        /// Owner and OriginalValue for the postfix.
        /// </summary>
        public static void PlusSettlePrefix(object __instance, long ticket, out PlusSettleState __state)
        {
            __state = default;
            if (!TrackerManager.IsServer() || __instance == null) return;
            try
            {
                var ledger = GetField(__instance.GetType(), "ledger")?.GetValue(__instance);
                if (ledger == null) return;
                var tickets = GetField(ledger.GetType(), "tickets")?.GetValue(ledger) as System.Collections.IDictionary;
                if (tickets != null && tickets.Contains(ticket))
                {
                    object wager = tickets[ticket];
                    if (wager != null)
                    {
                        Type wt = wager.GetType();
                        __state.valid = true;
                        __state.owner = Convert.ToUInt64(GetField(wt, "Owner")?.GetValue(wager) ?? 0UL);
                        __state.originalValue = Convert.ToInt32(GetField(wt, "OriginalValue")?.GetValue(wager) ?? 0);
                        int machine;
                        if (_ticketMachines.TryGetValue(ticket, out machine))
                        {
                            __state.machineId = machine;
                            __state.game = CasinoGameNames.FromPlusMachine(machine);
                        }
                        else
                        {
                            // A ticket with no recorded reservation still counts as a result under
                            // Unknown. Machine id 99 gives the instance id 90099 in the postfix.
                            __state.machineId = 99;
                            __state.game = CasinoGameType.Unknown;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("CasinoPlus Settle prefix error: " + e.Message);
            }
            finally
            {
                // Runs on every path once past the server check, including when the ticket is
                // absent or reading fails, so each reserved ticket is used for at most one settle.
                _ticketMachines.Remove(ticket);
            }
        }

        public static void PlusSettlePostfix(object __result, PlusSettleState __state)
        {
            if (!__state.valid || __result == null || !TrackerManager.IsServer()) return;
            try
            {
                object wager = GetField(__result.GetType(), "Wager")?.GetValue(__result);
                if (wager == null) return;
                int settled = Convert.ToInt32(GetField(wager.GetType(), "SettledValue")?.GetValue(wager) ?? 0);
                // Positive for a win and negative for a loss: an OriginalValue of 200 settled at 0
                // gives -200, and settled at 500 gives +300. Zero is skipped.
                int delta = settled - __state.originalValue;
                if (Plugin.VerboseLogging)
                    Plugin.Log.LogInfo("[CasinoPlus] Settle " + CasinoGameNames.Display(__state.game) +
                        " owner=" + __state.owner + " orig=" + __state.originalValue + " settled=" + settled + " delta=" + delta);
                if (delta != 0)
                    RecordForActualClientId(__state.owner, delta, __state.game, 90000 + __state.machineId);
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("CasinoPlus Settle postfix error: " + e.Message);
            }
        }

        /// <summary>
        /// outcome binds to the patched TryConsume parameter and __result is its return value. A
        /// result is recorded only when TryConsume returns true with Won set, Refunded clear and a
        /// positive PrizeValue, and then as a gain equal to the prize. No losses are recorded here.
        /// </summary>
        public static void PlusArcadeOutcomePostfix(object outcome, bool __result)
        {
            if (!__result || outcome == null || !TrackerManager.IsServer()) return;
            try
            {
                Type ot = outcome.GetType();
                bool won = Convert.ToBoolean(GetField(ot, "Won")?.GetValue(outcome) ?? false);
                bool refunded = Convert.ToBoolean(GetField(ot, "Refunded")?.GetValue(outcome) ?? false);
                int prize = Convert.ToInt32(GetField(ot, "PrizeValue")?.GetValue(outcome) ?? 0);
                if (!won || refunded || prize <= 0) return;
                // A missing Machine field defaults to -1, which maps to Unknown and to instance id
                // 89999.
                int machine = Convert.ToInt32(GetField(ot, "Machine")?.GetValue(outcome) ?? -1);
                ulong owner = Convert.ToUInt64(GetField(ot, "Owner")?.GetValue(outcome) ?? 0UL);
                CasinoGameType game = CasinoGameNames.FromPlusMachine(machine);
                if (Plugin.VerboseLogging)
                    Plugin.Log.LogInfo("[CasinoPlus] Arcade prize " + CasinoGameNames.Display(game) + " owner=" + owner + " prizeValue=" + prize);
                RecordForActualClientId(owner, prize, game, 90000 + machine);
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("CasinoPlus Arcade prize error: " + e.Message);
            }
        }

        /// <summary>
        /// Opens the window in which Spawn calls are credited to the wheel owner; the postfix
        /// closes it. If reading the state throws, the flag is cleared so an owner from an earlier
        /// spin is not reused.
        /// </summary>
        public static void PlusWheelTryPrizePrefix(object __instance)
        {
            if (!TrackerManager.IsServer() || __instance == null) return;
            try
            {
                object state = GetField(__instance.GetType(), "state")?.GetValue(__instance);
                if (state != null)
                {
                    _activeWheelPrizeOwner = Convert.ToUInt64(GetField(state.GetType(), "Owner")?.GetValue(state) ?? 0UL);
                    _hasActiveWheelPrizeOwner = true;
                }
            }
            catch { _hasActiveWheelPrizeOwner = false; }
        }

        /// <summary>
        /// Clears the flag without any server check, so a Spawn call outside a TryPrize is never
        /// credited to the wheel.
        /// </summary>
        public static void PlusWheelTryPrizePostfix()
        {
            _hasActiveWheelPrizeOwner = false;
        }

        /// <summary>
        /// value and __result bind to Spawn's parameter and return value. Only spawns made while
        /// the flag is set are counted, always as a Fortune Wheel gain under instance id 90011,
        /// which is 90000 plus machine id 11.
        /// </summary>
        public static void PlusRewardSpawnPostfix(int value, bool __result)
        {
            if (__result && _hasActiveWheelPrizeOwner && value > 0 && TrackerManager.IsServer())
            {
                if (Plugin.VerboseLogging)
                    Plugin.Log.LogInfo("[CasinoPlus] Fortune Wheel spawned prize value=" + value + " owner=" + _activeWheelPrizeOwner);
                RecordForActualClientId(_activeWheelPrizeOwner, value, CasinoGameType.FortuneWheel, 90011);
            }
        }

        /// <summary>
        /// Records a successful positive credit as a Coin Pusher gain under 90015, the same id used
        /// for the losses from PlusCoinPlayPostfix.
        /// </summary>
        public static void PlusCreditPusherPostfix(ulong owner, int amount, bool __result)
        {
            if (__result && amount > 0 && TrackerManager.IsServer())
            {
                if (Plugin.VerboseLogging)
                    Plugin.Log.LogInfo("[CasinoPlus] Coin Pusher payout amount=" + amount + " owner=" + owner);
                RecordForActualClientId(owner, amount, CasinoGameType.CoinPusher, 90015);
            }
        }

        /// <summary>
        /// Snapshots the scrapValue of whatever the sender holds before Play runs. A value of -1
        /// means no snapshot was taken (not the server, or no matching player or item), and the
        /// postfix skips it.
        /// </summary>
        public static void PlusCoinPlayPrefix(ulong sender, out int __state)
        {
            __state = -1;
            if (!TrackerManager.IsServer()) return;
            try
            {
                var player = FindPlayerByActualClientId(sender);
                if (player != null && player.currentlyHeldObjectServer != null)
                    __state = player.currentlyHeldObjectServer.scrapValue;
            }
            catch { }
        }

        public static void PlusCoinPlayPostfix(ulong sender, int __state)
        {
            if (__state < 0 || !TrackerManager.IsServer()) return;
            try
            {
                var player = FindPlayerByActualClientId(sender);
                if (player != null && player.currentlyHeldObjectServer != null)
                {
                    int delta = player.currentlyHeldObjectServer.scrapValue - __state;
                    // Only decreases are recorded here; gains for this machine come through
                    // PlusCreditPusherPostfix. Example: a held value of 60 before and 45 after
                    // gives -15.
                    if (delta < 0) RecordForPlayer(player, delta, CasinoGameType.CoinPusher, 90015);
                }
            }
            catch { }
        }

        /// <summary>
        /// A linear scan that matches actualClientId, not playerClientId. Returns null if the round
        /// or its player list is absent or no script matches.
        /// </summary>
        private static PlayerControllerB FindPlayerByActualClientId(ulong actualClientId)
        {
            if (StartOfRound.Instance == null || StartOfRound.Instance.allPlayerScripts == null) return null;
            foreach (var p in StartOfRound.Instance.allPlayerScripts)
                if (p != null && p.actualClientId == actualClientId) return p;
            return null;
        }

        /// <summary>
        /// When no player script matches, the result is still kept with the name "Player &lt;id&gt;",
        /// under ulong.MaxValue less the id, since a raw client id can be another player's slot id.
        /// </summary>
        private static void RecordForActualClientId(ulong actualClientId, int delta, CasinoGameType game, int gameInstanceId)
        {
            if (delta == 0) return;
            var player = FindPlayerByActualClientId(actualClientId);
            if (player != null)
            {
                RecordForPlayer(player, delta, game, gameInstanceId);
            }
            else if (TrackerManager.Instance != null)
            {
                string name = "Player " + actualClientId;
                // Example: actual client id 3 becomes 18446744073709551612, which sits at the top
                // of the ulong range.
                ulong key = ulong.MaxValue - actualClientId;
                TrackerManager.Instance.RecordResolution(key, name, delta, game, gameInstanceId);
                // Unlike the path through RecordForPlayer, this branch broadcasts only when a
                // TrackerManager exists.
                NetworkSync.BroadcastDelta(key, name, delta, game, gameInstanceId);
            }
        }
        private static void RecordForPlayer(PlayerControllerB player, int delta, CasinoGameType game, int gameInstanceId)
        {
            if (delta == 0 || player == null) return;
            // The slot-based playerClientId is the record key, so every result for a matched
            // player shares one key, whichever hook found it.
            ulong id = player.playerClientId;
            string name = player.playerUsername;
            if (TrackerManager.Instance != null) TrackerManager.Instance.RecordResolution(id, name, delta, game, gameInstanceId);
            // The broadcast happens even when there is no local TrackerManager instance.
            NetworkSync.BroadcastDelta(id, name, delta, game, gameInstanceId);
        }

        /// <summary>
        /// AccessTools.Field also finds non-public fields, which is what lets the hooks read the
        /// casinos' private state.
        /// </summary>
        private static FieldInfo GetField(Type t, string name)
        {
            string key = t.FullName + "." + name;
            FieldInfo f;
            if (!_fieldCache.TryGetValue(key, out f))
            {
                f = AccessTools.Field(t, name);
                _fieldCache[key] = f;
            }
            return f;
        }

        public static void ApplyPatches(Harmony h)
        {
            var prefix = AccessTools.Method(typeof(CasinoHooks), "ScrapPrefix");
            var postfix = AccessTools.Method(typeof(CasinoHooks), "ScrapPostfix");
            // Each machine type is looked up and patched on its own. A missing type, a missing RPC
            // or a failed patch skips only that machine, and the rest still get the same prefix
            // and postfix.
            for (int i = 0; i < GameTypeNames.Length; i++)
            {
                string name = GameTypeNames[i];
                string full = "LethalCasino.Custom." + name;
                Type t = AccessTools.TypeByName(full);
                if (t == null) { Plugin.Log.LogWarning("Casino type not found: " + full); continue; }
                var m = AccessTools.Method(t, "UpdateScrapValueClientRpc");
                if (m == null) { Plugin.Log.LogWarning("UpdateScrapValueClientRpc not found on " + full); continue; }
                try { h.Patch(m, prefix: new HarmonyMethod(prefix), postfix: new HarmonyMethod(postfix)); Plugin.Log.LogInfo("Patched " + name + ".UpdateScrapValueClientRpc"); }
                catch (Exception e) { Plugin.Log.LogError("Failed to patch " + full + ": " + e.Message); }
            }

            // The base casino patches are applied first; the CasinoPlus step runs whether or not
            // any of them succeeded.
            ApplyCasinoPlusPatches(h);
        }

        private static void ApplyCasinoPlusPatches(Harmony h)
        {
            // The presence of ScrapController decides whether CasinoPlus is treated as loaded.
            // Without it, no CasinoPlus hook is installed.
            Type scType = AccessTools.TypeByName("LethalCasinoPlus.ScrapController");
            if (scType == null) { Plugin.Log.LogInfo("LethalCasinoPlus not detected; skipping CasinoPlus hooks."); return; }
            // Each target is patched only if it is found, but all of them share this one try, so
            // an exception while patching one method skips every later one in this block.
            try
            {
                MethodInfo reserve = AccessTools.Method(scType, "ReserveCore");
                if (reserve != null) h.Patch(reserve, postfix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusReservePostfix")));

                MethodInfo settle = AccessTools.Method(scType, "Settle");
                if (settle != null) h.Patch(settle, prefix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusSettlePrefix")),
                    postfix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusSettlePostfix")));

                MethodInfo creditPusher = AccessTools.Method(scType, "CreditPusher");
                if (creditPusher != null) h.Patch(creditPusher, postfix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusCreditPusherPostfix")));

                Type rules = AccessTools.TypeByName("LethalCasinoPlus.ArcadeRules");
                MethodInfo tryConsume = rules == null ? null : AccessTools.Method(rules, "TryConsume");
                if (tryConsume != null) h.Patch(tryConsume, postfix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusArcadeOutcomePostfix")));

                Type wheel = AccessTools.TypeByName("LethalCasinoPlus.FortuneWheelController");
                MethodInfo tryPrize = wheel == null ? null : AccessTools.Method(wheel, "TryPrize");
                if (tryPrize != null) h.Patch(tryPrize,
                    prefix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusWheelTryPrizePrefix")),
                    postfix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusWheelTryPrizePostfix")));

                Type rewards = AccessTools.TypeByName("LethalCasinoPlus.CasinoRewards");
                MethodInfo spawn = rewards == null ? null : AccessTools.Method(rewards, "Spawn");
                if (spawn != null) h.Patch(spawn, postfix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusRewardSpawnPostfix")));

                Type coinPusher = AccessTools.TypeByName("LethalCasinoPlus.CoinPusherController");
                MethodInfo play = coinPusher == null ? null : AccessTools.Method(coinPusher, "Play");
                if (play != null) h.Patch(play,
                    prefix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusCoinPlayPrefix")),
                    postfix: new HarmonyMethod(AccessTools.Method(typeof(CasinoHooks), "PlusCoinPlayPostfix")));

                // Logged after the block even when some of the listed methods were not found and
                // were left unpatched.
                Plugin.Log.LogInfo("Patched LethalCasinoPlus ScrapController, ArcadeRules, FortuneWheelController, and CoinPusherController.");
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("Failed to patch LethalCasinoPlus: " + e.Message);
            }
        }
    }
}
