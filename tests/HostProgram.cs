/*
 * Launches the host program in a throwaway folder, feeds it commands on standard input and returns
 * everything it printed. It also gives the config and records paths the program uses. Run is Start
 * followed by Finish; tests that must keep a process alive across another step call the two
 * separately.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace LethalCasinoTracker.Tests
{
    /// <summary>Starts the host program as the README does, in a folder of its own, and reads what it prints.</summary>
    internal static class HostProgram
    {
        public static string NewFolder(string cfg = null)
        {
            // A new GUID-named folder for each call keeps every run's config and saved records
            // apart.
            string folder = Path.Combine(Path.GetTempPath(), "lcct-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
            if (cfg != null) { File.WriteAllText(ConfigFile(folder), cfg); }
            return folder;
        }

        public static string ConfigFile(string folder) { return Path.Combine(folder, "BepInEx", "config", "LethalCasinoTracker.cfg"); }
        public static string RecordsFile(string folder) { return Path.Combine(folder, "BepInEx", "config", "LethalCasinoTracker.records.json"); }

        public static string Run(string folder, params string[] commands) { return Finish(Start(folder, ""), commands); }

        public static Process Start(string folder, string args)
        {
            // The folder becomes the working directory, so the config and records paths above are
            // read and written inside it.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" " + args)
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            return Process.Start(info);
        }

        /// <summary>Sends the rest of the commands, closes the input and waits for the program to end.</summary>
        public static string Finish(Process p, params string[] commands)
        {
            foreach (string c in commands) { p.StandardInput.WriteLine(c); }
            p.StandardInput.Close();
            // Output is read to the end before waiting, so the program cannot stall on a full
            // output pipe while the test waits for it to exit.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.Replace("\r", "");
        }

        /// <summary>
        /// Splitting on the text yields one more piece than there are non-overlapping matches.
        /// </summary>
        public static int Count(string output, string text) { return output.Split(text).Length - 1; }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, which is released again so the
            // host or a test listener can bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
