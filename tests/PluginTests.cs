/*
 * Starts the plug-in as its loader would and checks the startup log and how settings switch the
 * HUD, the chalkboard and verbose logging. It also checks that records persist in the folder
 * across runs while session results reset, and when the HUD and board appear. The HUD prints under
 * the LCCT_HUD marker and the board as LCCasinoChalkboard with its position, so tests count those
 * markers.
 */
using System.IO;
using Xunit;
using static LethalCasinoTracker.Tests.HostProgram;

namespace LethalCasinoTracker.Tests
{
    /// <summary>The plug-in as the loader starts it: settings, records, the HUD and the board.</summary>
    public class PluginTests
    {
        [Fact]
        public void StartPatchesTheMachinesAndCreatesTheParts()
        {
            string output = Run(NewFolder(), "land 71 Gordion", "casino 0 0 0 0", "frames 90", "show");
            foreach (string machine in new[] { "Blackjack", "Roulette", "SlotMachine", "TheWheel" })
            {
                Assert.Contains("Patched " + machine + ".UpdateScrapValueClientRpc", output);
            }
            Assert.Contains("Patched LethalCasinoPlus ScrapController, ArcadeRules, FortuneWheelController, and CoinPusherController.", output);
            Assert.Contains("Lethal Casino Tracker loaded.", output);
            Assert.Contains("LCCT_HUD", output);
            Assert.Contains("LCCasinoChalkboard", output);
        }

        [Fact]
        public void SettingsTurnThePartsOffAndPlaceTheBoard()
        {
            // The building stands at the origin with no turn, so the chalkboard offsets show up
            // unchanged as the board's position.
            string cfg = "[HUD]\nEnabled = false\n\n[Chalkboard]\nOffsetX = 2\nOffsetY = 7\nOffsetZ = 0\nYaw = 90\n\n[Debug]\nVerboseLogging = true\n";
            string[] input = { "land 71 Gordion", "casino 0 0 0 0", "frames 90", "bet slots 0 coin 10", "pay slots coin 20", "show" };
            string output = Run(NewFolder(cfg), input);
            Assert.DoesNotContain("LCCT_HUD", output);
            Assert.Contains("LCCasinoChalkboard at (2.0, 7.0, 0.0) yaw 90", output);
            // Verbose logging prints the slots item's value before the payout and after it.
            Assert.Contains("[bet] SlotMachine baseline=10 after=20", output);

            output = Run(NewFolder("[Chalkboard]\nEnabled = false\n"), input);
            Assert.DoesNotContain("LCCasinoChalkboard", output);
            Assert.Contains("LCCT_HUD", output);
            // With verbose logging left out of the config, no bet line is printed.
            Assert.DoesNotContain("[bet]", output);
        }

        [Fact]
        public void RecordsLastAcrossSessionsAndSessionResultsDoNot()
        {
            string folder = NewFolder();
            string output = Run(folder, "join 0 Alice", "join 1 Bob", "land 71 Gordion",
                "bet blackjack 0 gold 50", "pay blackjack gold 80", "bet roulette 1 cup 40", "pay roulette cup 0", "show",
                "session", "show");
            // Splitting on the HUD marker puts the text before the first show in shows[0], so
            // shows[1] and shows[2] are the views before and after the new session.
            string[] shows = output.Split("LCCT_HUD");
            Assert.Contains("Alice\t+30", shows[1]);
            Assert.Contains("Bob\t-40", shows[1]);
            Assert.Contains("CREW\t-10", shows[1]);
            Assert.Contains("Alice\n", shows[2]);
            Assert.Contains("CREW\t0", shows[2]);
            string saved = File.ReadAllText(RecordsFile(folder));
            Assert.Contains("\"username\":\"Alice\",\"totalWon\":30,\"totalLost\":0,\"biggestSingleWin\":30", saved);
            Assert.Contains("\"biggestLossGame\":\"Roulette\",\"gamesPlayed\":1", saved);

            // A new run in the same folder loads them, and adds to them.
            output = Run(folder, "join 0 Alice", "bet slots 0 ring 10", "pay slots ring 5", "casino 0 0 0 0", "frames 90", "show");
            Assert.Contains("BIGGEST WIN\tAlice\t+30", output);
            Assert.Contains("BIGGEST LOSS\tBob\t-40", output);
            Assert.Contains("TOTAL GAMES\t3", output);
        }

        [Fact]
        public void HudShowsTheCrewOnlyWhileLandedAtGordion()
        {
            string output = Run(NewFolder(), "join 0 Alice", "join 1 Bob", "bet slots 0 coin 10", "pay slots coin 25", "show",
                "land 8 Titan", "show", "land 71 Gordion", "die 1", "show", "orbit", "show");
            Assert.Equal(1, Count(output, "LCCT_HUD"));
            Assert.Contains("Alice\t+15\n  Bob\n", output);
            Assert.Contains("CREW\t+15", output);
        }

        [Fact]
        public void BoardFollowsTheBuildingAndGoesWithIt()
        {
            // Each position is the building's plus 3 up and 4 turned by its yaw: (10,0,5) at yaw
            // 90 gives (14,3,5), and (-4,0,2) at yaw 180 gives (-4,3,-2). After nocasino no board
            // is drawn.
            string output = Run(NewFolder(), "casino 10 0 5 90", "frames 90", "show", "casino -4 0 2 180", "show", "nocasino", "show");
            Assert.Equal(2, Count(output, "LCCasinoChalkboard at"));
            Assert.Contains("LCCasinoChalkboard at (14.0, 3.0, 5.0) yaw 90", output);
            Assert.Contains("LCCasinoChalkboard at (-4.0, 3.0, -2.0) yaw 180", output);
            Assert.Contains("ALL-TIME CASINO RECORDS", output);
        }
    }
}
