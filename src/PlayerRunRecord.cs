/*
 * Lifetime casino tallies for one player, serialized as JSON within SyncBlob.
 */
using System;

namespace LethalCasinoTracker
{
    [Serializable]
    public class PlayerRunRecord
    {
        public long clientId;
        public string username = "";
        public int totalWon;
        public int totalLost;
        public int biggestSingleWin;
        public int biggestSingleLoss;
        public string biggestWinGame = "";
        public string biggestLossGame = "";
        public int gamesPlayed;

        /// <summary>
        /// Derived, not stored. For example, won 500 and lost 800 gives -300.
        /// </summary>
        public int Net => totalWon - totalLost;
    }
}
