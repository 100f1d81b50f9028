// Stand-in for the casino plug-in (LethalCasino.Custom): its building, and its four machines with
// the members that the tracker reads, holding their players as those machines do. Nothing is
// played here: the host program seats the players and calls each machine's payout RPC.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;

namespace LethalCasino.Custom
{
    public class CasinoBuilding : NetworkBehaviour { }

    /// <summary>On each gambled item: the value it had before it was first gambled.</summary>
    public class CustomScrapController : NetworkBehaviour
    {
        public int originalScrapValue;
    }

    /// <summary>Seats hold a player and the items that player has put on the table.</summary>
    public class Blackjack : NetworkBehaviour
    {
        public List<GrabbableObject>[] gambledScrap = { new List<GrabbableObject>(), new List<GrabbableObject>(), new List<GrabbableObject>(), new List<GrabbableObject>() };
        public PlayerControllerB[] gamblingPlayers = new PlayerControllerB[4];

        // Not inlined, so that no caller goes past the tracker's patch.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateScrapValueClientRpc(NetworkBehaviourReference item, int newValue) { Payout.Apply(item, newValue); }
    }

    public class Roulette : NetworkBehaviour
    {
        public Dictionary<GrabbableObject, PlayerControllerB> gambledScrapOwners = new Dictionary<GrabbableObject, PlayerControllerB>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateScrapValueClientRpc(NetworkBehaviourReference item, int newValue) { Payout.Apply(item, newValue); }
    }

    public class SlotMachine : NetworkBehaviour
    {
        public PlayerControllerB gamblingPlayer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateScrapValueClientRpc(NetworkBehaviourReference item, int newValue) { Payout.Apply(item, newValue); }
    }

    public class TheWheel : NetworkBehaviour
    {
        public PlayerControllerB gamblingPlayer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateScrapValueClientRpc(NetworkBehaviourReference item, int newValue) { Payout.Apply(item, newValue); }
    }

    internal static class Payout
    {
        /// <summary>The item takes the value that the game gave it.</summary>
        internal static void Apply(NetworkBehaviourReference item, int newValue)
        {
            GrabbableObject grab;
            if (item.TryGet(out grab)) { grab.scrapValue = newValue; }
        }
    }
}
