// Stand-in for the second casino plug-in (LethalCasinoPlus): the wager ledger, arcade outcomes, the
// Fortune Wheel with its rewards and the coin pusher, with the members that the tracker reads and
// binds. The host program plays them. Patched methods are not inlined, so that no caller goes past
// the tracker's patches.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;

namespace LethalCasinoPlus
{
    public class Wager
    {
        public ulong Owner;
        public int OriginalValue;
        public int SettledValue;
    }

    public class Ledger
    {
        public Dictionary<long, Wager> tickets = new Dictionary<long, Wager>();
    }

    public class WagerRequest
    {
        public ulong Owner;
        public int Machine;
        public int Value;
    }

    public class ReserveResult
    {
        public long Ticket;
    }

    public class SettleResult
    {
        public Wager Wager;
    }

    public class ScrapController
    {
        public Ledger ledger = new Ledger();
        private long _lastTicket;

        /// <summary>Puts the stake on the ledger under a new ticket.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReserveResult ReserveCore(WagerRequest request)
        {
            _lastTicket++;
            ledger.tickets[_lastTicket] = new Wager { Owner = request.Owner, OriginalValue = request.Value };
            return new ReserveResult { Ticket = _lastTicket };
        }

        /// <summary>Takes the wager off the ledger at the value it settled at.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettleResult Settle(long ticket, int settledValue)
        {
            Wager wager;
            if (!ledger.tickets.TryGetValue(ticket, out wager)) { return null; }
            ledger.tickets.Remove(ticket);
            wager.SettledValue = settledValue;
            return new SettleResult { Wager = wager };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreditPusher(ulong owner, int amount) { return amount > 0; }
    }

    public class ArcadeOutcome
    {
        public bool Won;
        public bool Refunded;
        public int PrizeValue;
        public int Machine;
        public ulong Owner;
    }

    public static class ArcadeRules
    {
        private static readonly HashSet<ArcadeOutcome> Consumed = new HashSet<ArcadeOutcome>();

        /// <summary>True only the first time an outcome is consumed.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryConsume(ArcadeOutcome outcome) { return Consumed.Add(outcome); }
    }

    public class WheelState
    {
        public ulong Owner;
        public int Prize;
    }

    public class FortuneWheelController
    {
        public WheelState state = new WheelState();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryPrize() { return CasinoRewards.Spawn(state.Prize); }
    }

    public static class CasinoRewards
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Spawn(int value) { return value > 0; }
    }

    public class CoinPusherController
    {
        public int coinCost = 10;

        /// <summary>The coins come out of the item that the player with that actualClientId holds.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play(ulong sender)
        {
            PlayerControllerB player = StartOfRound.Instance.allPlayerScripts.FirstOrDefault(p => p.actualClientId == sender);
            if (player != null && player.currentlyHeldObjectServer != null) { player.currentlyHeldObjectServer.scrapValue -= coinCost; }
        }
    }
}
