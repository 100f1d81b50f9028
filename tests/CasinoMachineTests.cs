/*
 * Drives the host program through the four casino machines' payouts and checks whom each change in
 * an item's value is credited to, using both the printed board and the saved records file. Each
 * test runs in a fresh folder, so no records carry over between tests.
 */
using System.IO;
using Xunit;
using static LethalCasinoTracker.Tests.HostProgram;

namespace LethalCasinoTracker.Tests
{
    /// <summary>The four casino machines' payout RPC, as patched by CasinoHooks.</summary>
    public class CasinoMachineTests
    {
        [Fact]
        public void EachMachineRecordsForThePlayerItKeeps()
        {
            // Worked: seat 1's item b goes from 50 to 70 for +20, item c held by player 2 falls
            // from 30 to 0 for -30, item e goes from 10 to 60 for +50, and item f goes from 40 to
            // 100 for +60. The crew therefore sums to +100 over four payouts.
            string output = Run(NewFolder(), "join 0 Alice", "join 1 Bob", "join 2 Cat", "join 3 Dan", "land 71 Gordion",
                // Blackjack by seat, Roulette by item, Slots and the Wheel by their one player.
                "bet blackjack 0 a 50", "bet blackjack 1 b 50", "pay blackjack b 70",
                "bet roulette 2 c 30", "bet roulette 0 d 30", "pay roulette c 0",
                "bet slots 3 e 10", "pay slots e 60",
                "bet wheel 0 f 40", "pay wheel f 100",
                "casino 0 0 0 0", "frames 90", "show");
            Assert.Contains("Alice\t+60\n  Bob\t+20\n  Cat\t-30\n  Dan\t+50\n", output);
            Assert.Contains("CREW\t+100", output);
            Assert.Contains("BIGGEST WIN\tAlice\t+60", output);
            Assert.Contains("BIGGEST LOSS\tCat\t-30", output);
            Assert.Contains("TOTAL GAMES\t4", output);
        }

        [Fact]
        public void EachPayoutCountsTheChangeSinceTheItemsLastValue()
        {
            string folder = NewFolder();
            // The second payout is measured from 80, not from the 50 bet, so the item records +30
            // and then -20.
            Run(folder, "join 0 Alice", "bet blackjack 0 gold 50", "pay blackjack gold 80", "pay blackjack gold 60");
            Assert.Contains("\"totalWon\":30,\"totalLost\":20,\"biggestSingleWin\":30,\"biggestSingleLoss\":20", File.ReadAllText(RecordsFile(folder)));
        }

        [Fact]
        public void UnchangedValuesUnheldItemsAndClientsRecordNothing()
        {
            string folder = NewFolder("[Debug]\nVerboseLogging = true\n");
            // The unchanged cup records nothing, and the ghost item was never bet, so its payout
            // has no owner and is only logged.
            string output = Run(folder, "join 0 Alice", "land 71 Gordion", "bet roulette 0 cup 40", "pay roulette cup 40", "pay roulette ghost 30", "show");
            Assert.Contains("Could not resolve owner for a Roulette payout of 30", output);
            Assert.Contains("CREW\t0", output);
            Assert.False(File.Exists(RecordsFile(folder)));

            int port = FreePort();
            var host = Start(NewFolder(), "host " + port);
            host.StandardInput.WriteLine("clients 1");
            // The client's own payout of +40 must leave the client's board at zero. The host stays
            // running while the client plays and is ended by Finish afterwards.
            output = Finish(Start(NewFolder(), "client " + port), "join 0 Alice", "land 71 Gordion", "bet slots 0 coin 10", "pay slots coin 50", "frames 20", "show");
            Finish(host);
            Assert.Contains("Alice\n", output);
            Assert.Contains("CREW\t0", output);
        }
    }
}
