/*
 * Runs a host and clients as separate processes on a loopback port, or pairs one side with a raw
 * socket that speaks the same framing. The tests check that records and session totals reach a
 * client, and that messages a client sends cannot change the host. A client asks for state once
 * per connection; the host answers with full state and then sends each later result as a delta.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using static LethalCasinoTracker.Tests.HostProgram;

namespace LethalCasinoTracker.Tests
{
    /// <summary>A host and its clients kept in step by NetworkSync over the Netcode stand-in.</summary>
    public class NetworkSyncTests
    {
        [Fact]
        public void AClientGetsTheStateMadeBeforeItJoinedAndEachResultAfter()
        {
            int port = FreePort();
            // The host holds player 0's +30 before the client connects, while the -50 on the
            // roulette cup comes after. The client must therefore receive the first as state and
            // the second as a result.
            var host = StartWithAResult(port, "join 1 Bob\nclients 1\nframes 20\nbet roulette 1 cup 50\npay roulette cup 0\nframes 20");
            string output = Finish(Start(NewFolder(), "client " + port), "join 0 Alice", "join 1 Bob", "land 71 Gordion", "casino 0 0 0 0", "frames 300", "show");
            Finish(host);
            Assert.Contains("Alice\t+30\n  Bob\t-50\n", output);
            Assert.Contains("BIGGEST WIN\tAlice\t+30", output);
            Assert.Contains("BIGGEST LOSS\tBob\t-50", output);
        }

        [Fact]
        public void TheHostAnswersRequestsAndIgnoresStateAndResultsSentToIt()
        {
            int port = FreePort();
            // The host's later slots payout raises the coin from 40 to 45, which produces the +5
            // delta read below.
            var host = StartWithAResult(port, "clients 1\nframes 100\npay slots coin 45\nland 71 Gordion\nshow");
            using (TcpClient client = Connect(port))
            {
                Wire wire = new Wire(client);
                // The first message is the client id, which carries no text.
                wire.Receive();
                // These forged messages (500 and 999) must be ignored: both the state answered and
                // the host's final +35 reflect only real payouts.
                wire.Send("LCCT_Delta", "{\"id\":0,\"name\":\"Alice\",\"delta\":500,\"game\":3,\"inst\":0}");
                wire.Send("LCCT_State", "{\"records\":[],\"sessionIds\":[0],\"sessionDeltas\":[999]}");
                wire.Send("LCCT_Req", "1");
                Assert.Equal("LCCT_State", wire.Receive(out string state));
                Assert.Contains("\"username\":\"Alice\",\"totalWon\":30", state);
                Assert.Contains("\"sessionIds\":[0],\"sessionDeltas\":[30]", state);
                Assert.Equal("LCCT_Delta", wire.Receive(out string delta));
                Assert.Contains("\"delta\":5", delta);
            }
            string output = Finish(host);
            Assert.Contains("Alice\t+35", output);
        }

        [Fact]
        public void AClientAsksOncePerConnectionAndAgainInANewSession()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            // A bare listener plays the host here, so every message the client sends can be
            // counted.
            var client = Start(NewFolder(), "client " + ((IPEndPoint)server.LocalEndpoint).Port);
            client.StandardInput.WriteLine("frames 40\nsession\nframes 40");
            client.StandardInput.Close();
            for (int connection = 0; connection < 2; connection++)
            {
                using (TcpClient c = server.AcceptTcpClient())
                {
                    c.ReceiveTimeout = 10000;
                    Wire wire = new Wire(c);
                    wire.SendId(1);
                    int requests = 0;
                    // Reading stops on the 10-second timeout or when the client closes the socket;
                    // both surface as IOException.
                    try { while (true) { if (wire.Receive(out _) == "LCCT_Req") { requests++; } } }
                    catch (IOException) { }
                    Assert.Equal(1, requests);
                }
            }
            Finish(client);
            server.Stop();
        }

        /// <summary>A host on that port that has recorded Alice's +30, so that whoever joins after gets it as state.</summary>
        private static Process StartWithAResult(int port, string then)
        {
            string folder = NewFolder();
            Process host = Start(folder, "host " + port);
            host.StandardInput.WriteLine("join 0 Alice\nbet slots 0 coin 10\npay slots coin 40\n" + then);
            // Waits up to about ten seconds, in 100 ms steps, for the records file, which exists
            // only once the +30 payout has been recorded.
            for (int i = 0; i < 100 && !File.Exists(RecordsFile(folder)); i++) { Thread.Sleep(100); }
            return host;
        }

        private static TcpClient Connect(int port)
        {
            for (int attempt = 1; ; attempt++)
            {
                // Retries every 100 ms while the host starts up; on the hundredth failure the
                // filter no longer matches and the SocketException escapes.
                try { return new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 }; }
                catch (SocketException) when (attempt < 100) { Thread.Sleep(100); }
            }
        }

        /// <summary>The Netcode stand-in's wire: a message name, then the payload as FastBufferWriter lays out a string.</summary>
        private sealed class Wire
        {
            private readonly BinaryReader _in;
            private readonly BinaryWriter _out;

            public Wire(TcpClient c)
            {
                _in = new BinaryReader(c.GetStream());
                _out = new BinaryWriter(c.GetStream());
            }

            public void Send(string name, string text)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                _out.Write(name);
                // The frame length also counts the 4-byte text length written before the UTF-8
                // bytes.
                _out.Write(bytes.Length + 4);
                _out.Write(bytes.Length);
                _out.Write(bytes);
                _out.Flush();
            }

            /// <summary>The server's first message: the client's id.</summary>
            public void SendId(ulong id)
            {
                // An empty name marks the id message, whose 8-byte payload is the ulong id alone.
                _out.Write("");
                _out.Write(8);
                _out.Write(id);
                _out.Flush();
            }

            public string Receive() { return Receive(out _); }

            public string Receive(out string text)
            {
                string name = _in.ReadString();
                byte[] payload = _in.ReadBytes(_in.ReadInt32());
                // A named payload begins with its 4-byte text length, which is skipped here.
                text = name == "" ? "" : Encoding.UTF8.GetString(payload, 4, payload.Length - 4);
                return name;
            }
        }
    }
}
