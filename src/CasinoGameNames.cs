/*
 * Translates between three ways of naming a casino game: the enum value, the runtime class name of
 * a base casino machine, and the integer machine id reported by CasinoPlus. The two From methods
 * turn incoming names or ids into a CasinoGameType and fall back to Unknown. Display turns that
 * enum back into the label used in log lines. All three are plain switches with no shared state.
 */
namespace LethalCasinoTracker
{
    // Maps casino machine type names and machine ids to game types and friendly game names.
    public static class CasinoGameNames
    {
        /// <summary>
        /// Unknown, and any enum value without a case here, falls through to the generic label
        /// "Casino", so a new game type shows as "Casino" until it gets its own case.
        /// </summary>
        public static string Display(CasinoGameType t)
        {
            switch (t)
            {
                case CasinoGameType.Blackjack: return "Blackjack";
                case CasinoGameType.Roulette: return "Roulette";
                case CasinoGameType.Slots: return "Slots";
                case CasinoGameType.Wheel: return "The Wheel";
                case CasinoGameType.Mines: return "Mines";
                case CasinoGameType.Crash: return "Crash";
                case CasinoGameType.HiLo: return "Hi-Lo";
                case CasinoGameType.Towers: return "Towers";
                case CasinoGameType.Plinko: return "Plinko";
                case CasinoGameType.Dice: return "Dice";
                case CasinoGameType.CoinFlip: return "Coin Flip";
                case CasinoGameType.FortuneWheel: return "Fortune Wheel";
                case CasinoGameType.KeyMaster: return "Key Master";
                case CasinoGameType.Cyclone: return "Cyclone";
                case CasinoGameType.ClawMachine: return "Claw Machine";
                case CasinoGameType.CoinPusher: return "Coin Pusher";
                case CasinoGameType.Stacker: return "Stacker";
                case CasinoGameType.NeonSteps: return "Neon Steps";
                default: return "Casino";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the short class name from GetType().Name.
        /// The four accepted strings are the ones in CasinoHooks.GameTypeNames, and SlotMachine and
        /// TheWheel map to differently named members (Slots, Wheel).
        /// </summary>
        public static CasinoGameType FromTypeName(string typeName)
        {
            switch (typeName)
            {
                case "Blackjack": return CasinoGameType.Blackjack;
                case "Roulette": return CasinoGameType.Roulette;
                case "SlotMachine": return CasinoGameType.Slots;
                case "TheWheel": return CasinoGameType.Wheel;
                default: return CasinoGameType.Unknown;
            }
        }

        /// <summary>
        /// Ids 0 to 6 and 11 to 17 are mapped; 7 to 10, negatives and anything above 17 give
        /// Unknown. Ids 11 and 15 also appear as the fixed instance ids 90011 and 90015 in
        /// CasinoHooks, so keep them in step.
        /// </summary>
        public static CasinoGameType FromPlusMachine(int machine)
        {
            switch (machine)
            {
                case 0: return CasinoGameType.Mines;
                case 1: return CasinoGameType.Crash;
                case 2: return CasinoGameType.HiLo;
                case 3: return CasinoGameType.Towers;
                case 4: return CasinoGameType.Plinko;
                case 5: return CasinoGameType.Dice;
                case 6: return CasinoGameType.CoinFlip;
                case 11: return CasinoGameType.FortuneWheel;
                case 12: return CasinoGameType.KeyMaster;
                case 13: return CasinoGameType.Cyclone;
                case 14: return CasinoGameType.ClawMachine;
                case 15: return CasinoGameType.CoinPusher;
                case 16: return CasinoGameType.Stacker;
                case 17: return CasinoGameType.NeonSteps;
                default: return CasinoGameType.Unknown;
            }
        }
    }
}
