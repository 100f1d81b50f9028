/*
 * Feeds the second casino plug-in's wagers, arcade outcomes, Fortune Wheel rewards and coin-pusher
 * plays through the host program. It checks the per-player totals it prints and the game name
 * saved with each player's biggest win and biggest loss.
 */
using System.IO;
using Xunit;
using static LethalCasinoTracker.Tests.HostProgram;

namespace LethalCasinoTracker.Tests
{
    /// <summary>The second casino plug-in's wagers, arcade prizes, Fortune Wheel and coin pusher, as patched by CasinoHooks.</summary>
    public class CasinoPlusTests
    {
        [Fact]
        public void EachKindRecordsForThePlayerUnderItsMachinesGame()
        {
            string folder = NewFolder();
            // Player 0 gains 60 on the wager (100 settled less 40 staked) and loses 30 on the
            // pusher, netting +30. That gives Mines as its biggest win and Coin Pusher as its
            // biggest loss.
            string output = Run(folder, "join 0 Alice", "join 1 Bob", "join 2 Cat", "land 71 Gordion",
                "wager 0 0 40 100", "arcade 1 12 70 won", "fortune 2 200", "push 0 100 30 0", "show");
            Assert.Contains("Alice\t+30\n  Bob\t+70\n  Cat\t+200\n", output);
            string saved = File.ReadAllText(RecordsFile(folder));
            Assert.Contains("\"biggestWinGame\":\"Mines\",\"biggestLossGame\":\"Coin Pusher\"", saved);
            Assert.Contains("\"biggestWinGame\":\"Key Master\"", saved);
            Assert.Contains("\"biggestWinGame\":\"Fortune Wheel\"", saved);
        }

        [Fact]
        public void WagersRecordTheSettledValueLessTheStakeAndAnUnseenTicketAsUnknown()
        {
            string folder = NewFolder();
            // Machine -1 is never kept at reserve, so its ticket is unseen when it settles.
            Run(folder, "join 0 Alice", "wager 0 1 50 0", "wager 0 -1 10 30");
            string saved = File.ReadAllText(RecordsFile(folder));
            // A settled value of 0 on a 50 stake is a 50 loss under Crash, while 30 on a 10 stake
            // is a 20 win filed under Casino because its ticket was unseen.
            Assert.Contains("\"totalWon\":20,\"totalLost\":50,\"biggestSingleWin\":20,\"biggestSingleLoss\":50,\"biggestWinGame\":\"Casino\",\"biggestLossGame\":\"Crash\"", saved);
        }

        [Fact]
        public void AWagerSettledAfterItsOwnerLeftIsNotCountedForTheNewPlayerInThatSlot()
        {
            // Client 1 wagered and left; Bob now holds slot 1 as client 2.
            string output = Run(NewFolder(), "join 0 Host", "join 1 Bob", "client 1 2", "land 71 Gordion", "wager 1 0 40 100", "show");
            // The +60 still reaches the crew total, but neither player row shows it.
            Assert.Contains("Host\n  Bob\n  ------------------------\n  CREW\t+60\n", output);
        }

        [Fact]
        public void OutcomesWithoutAPrizeAndRewardsOutsideTheWheelRecordNothing()
        {
            string folder = NewFolder();
            // A lost, refunded or zero-prize arcade outcome and a spawn outside the wheel must
            // leave no records file at all.
            Run(folder, "join 0 Alice", "arcade 0 3 50 lost", "arcade 0 3 50 refunded", "arcade 0 3 0 won", "spawn 99");
            Assert.False(File.Exists(RecordsFile(folder)));
        }

        [Fact]
        public void PusherPlaysRecordOnlyTheDropAndPayoutsOnlyTheGain()
        {
            string folder = NewFolder();
            Run(folder, "join 0 Alice", "push 0 100 10 0", "push 0 90 10 25");
            // Each play records its 10-coin drop as a loss, and the 25 payout records separately
            // as a win. That makes three games, with losses of 10 plus 10 and a win of 25.
            Assert.Contains("\"totalWon\":25,\"totalLost\":20,\"biggestSingleWin\":25,\"biggestSingleLoss\":10,\"biggestWinGame\":\"Coin Pusher\",\"biggestLossGame\":\"Coin Pusher\",\"gamesPlayed\":3", File.ReadAllText(RecordsFile(folder)));
        }
    }
}
