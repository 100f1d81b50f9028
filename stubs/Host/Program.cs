// Stand-in for the mod loader and the game. It loads every plug-in assembly and adds each plug-in
// class, as BepInEx does, then plays the game's part from commands on standard input, one a line,
// running one frame after each. Arguments: none for single player, `host PORT` or `client PORT`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using BepInEx;
using GameNetcodeStuff;
using LethalCasino.Custom;
using LethalCasinoPlus;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    private static readonly string[] PluginAssemblies = { "LethalCasino", "LethalCasinoPlus", "LethalCasinoTracker" };
    private static readonly ScrapController Scrap = new ScrapController();
    private static readonly FortuneWheelController FortuneWheel = new FortuneWheelController();
    private static readonly CoinPusherController CoinPusher = new CoinPusherController();
    private static readonly Dictionary<string, GrabbableObject> Items = new Dictionary<string, GrabbableObject>();
    private static NetworkManager _network;
    private static Action _start;
    private static int _frameWaitMs;

    public static void Main(string[] args)
    {
        Paths.ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
        Directory.CreateDirectory(Paths.ConfigPath);

        // The game's HUD label lends the plug-in its font and material.
        HUDManager hud = new GameObject("HUDManager").AddComponent<HUDManager>();
        hud.weightCounter = new GameObject("WeightCounter").AddComponent<TextMeshProUGUI>();
        hud.weightCounter.font = new TMP_FontAsset();
        hud.weightCounter.fontSharedMaterial = new Material();
        new GameObject("StartOfRound").AddComponent<StartOfRound>();
        _network = new GameObject("NetworkManager").AddComponent<NetworkManager>();

        // Assemblies are loaded by name through the runtime's normal lookup, where BepInEx scans
        // its plugins folder for DLL files.
        Assembly[] plugins = PluginAssemblies.Select(Assembly.Load).ToArray();
        // Each plug-in class gets its own GameObject, and plug-ins are added in PluginAssemblies
        // order. BepInEx adds every plug-in to one shared manager object, after sorting them so
        // that each comes after the plug-ins its BepInDependency attributes name.
        foreach (Type type in plugins.SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(BepInPlugin), false)))
        {
            new GameObject(type.Name).AddComponent(type);
        }

        string mode = args.Length > 0 ? args[0] : "";
        int port = args.Length > 1 ? int.Parse(args[1]) : 0;
        string address = Environment.GetEnvironmentVariable("LCCT_SERVER_ADDRESS") ?? "localhost";
        if (mode == "host") { _start = () => _network.StartHost(port); }
        else if (mode == "client") { _start = () => _network.StartClient(address, port); }
        else { _start = () => _network.StartHost(); }
        // Over the network, each frame leaves a little time for messages to arrive.
        _frameWaitMs = mode == "" ? 0 : 5;
        _start();
        Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) { continue; }
            try { Run(w); }
            catch (Exception e) { Console.WriteLine("! " + line + ": " + e.Message); }
            Frame();
        }
    }

    private static void Frame()
    {
        World.RunFrame();
        if (_frameWaitMs > 0) { Thread.Sleep(_frameWaitMs); }
    }

    private static void Run(string[] w)
    {
        StartOfRound round = StartOfRound.Instance;
        PlayerControllerB player;
        switch (w[0])
        {
            case "join":
                player = Player(w[1]);
                player.playerUsername = string.Join(" ", w.Skip(2));
                player.isPlayerControlled = true;
                player.isPlayerDead = false;
                break;
            case "client":
                // Another network client in that slot, as when a player joins in the place one left.
                Player(w[1]).actualClientId = ulong.Parse(w[2]);
                break;
            case "die":
                player = Player(w[1]);
                player.isPlayerDead = true;
                player.isPlayerControlled = false;
                break;
            case "land":
                round.currentLevel = new SelectableLevel { PlanetName = string.Join(" ", w.Skip(1)) };
                round.shipHasLanded = true;
                round.shipIsLeaving = false;
                break;
            case "orbit":
                round.shipHasLanded = false;
                break;
            case "casino":
                Component building = Find<CasinoBuilding>() ?? new GameObject("CasinoBuilding").AddComponent<CasinoBuilding>();
                building.transform.position = new Vector3(Number(w[1]), Number(w[2]), Number(w[3]));
                building.transform.rotation = Quaternion.AngleAxis(Number(w[4]), Vector3.up);
                break;
            case "nocasino":
                Object.Destroy(Find<CasinoBuilding>().gameObject);
                break;
            case "frames":
                for (int i = 0; i < int.Parse(w[1]); i++) { Frame(); }
                break;
            case "clients":
                // Bounded: at most about ten seconds over the network.
                int clients = int.Parse(w[1]);
                for (int i = 0; i < 2000 && _network.ConnectedClientsIds.Count <= clients; i++) { Frame(); }
                break;
            case "session":
                _network.Shutdown();
                Frame();
                _start();
                break;
            case "show":
                Show();
                break;
            case "bet":
                Bet(w[1], Player(w[2]), Item(w[3], int.Parse(w[4])));
                break;
            case "pay":
                NetworkBehaviour machine = Machine(w[1]);
                machine.GetType().GetMethod("UpdateScrapValueClientRpc").Invoke(machine, new object[] { new NetworkBehaviourReference(Item(w[2], 0)), int.Parse(w[3]) });
                break;
            case "wager":
                ReserveResult reserved = Scrap.ReserveCore(new WagerRequest { Owner = ulong.Parse(w[1]), Machine = int.Parse(w[2]), Value = int.Parse(w[3]) });
                Scrap.Settle(reserved.Ticket, int.Parse(w[4]));
                break;
            case "arcade":
                ArcadeRules.TryConsume(new ArcadeOutcome { Owner = ulong.Parse(w[1]), Machine = int.Parse(w[2]), PrizeValue = int.Parse(w[3]), Won = w[4] == "won", Refunded = w[4] == "refunded" });
                break;
            case "fortune":
                FortuneWheel.state = new WheelState { Owner = ulong.Parse(w[1]), Prize = int.Parse(w[2]) };
                FortuneWheel.TryPrize();
                break;
            case "spawn":
                CasinoRewards.Spawn(int.Parse(w[1]));
                break;
            case "push":
                player = Player(w[1]);
                player.currentlyHeldObjectServer = Item("held" + w[1], 0);
                player.currentlyHeldObjectServer.scrapValue = int.Parse(w[2]);
                CoinPusher.coinCost = int.Parse(w[3]);
                CoinPusher.Play(player.actualClientId);
                Scrap.CreditPusher(player.actualClientId, int.Parse(w[4]));
                break;
            default:
                Console.WriteLine("! unknown command: " + w[0]);
                break;
        }
    }

    private static T Find<T>() where T : Component { return (T)Object.FindObjectOfType(typeof(T)); }

    private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>The player with that playerClientId and actualClientId, made the first time it is named.</summary>
    private static PlayerControllerB Player(string id)
    {
        StartOfRound round = StartOfRound.Instance;
        ulong clientId = ulong.Parse(id);
        PlayerControllerB player = round.allPlayerScripts.FirstOrDefault(p => p.playerClientId == clientId);
        if (player != null) { return player; }
        player = new GameObject("Player" + id).AddComponent<PlayerControllerB>();
        player.playerClientId = player.actualClientId = clientId;
        round.allPlayerScripts = round.allPlayerScripts.Append(player).ToArray();
        return player;
    }

    /// <summary>The item with that name, made with that scrap value the first time it is named.</summary>
    private static GrabbableObject Item(string name, int value)
    {
        if (Items.TryGetValue(name, out GrabbableObject item)) { return item; }
        item = new GameObject(name).AddComponent<GrabbableObject>();
        item.scrapValue = value;
        Items[name] = item;
        return item;
    }

    private static NetworkBehaviour Machine(string kind)
    {
        Type type = kind == "blackjack" ? typeof(Blackjack) : kind == "roulette" ? typeof(Roulette)
            : kind == "slots" ? typeof(SlotMachine) : kind == "wheel" ? typeof(TheWheel) : throw new ArgumentException("no machine " + kind);
        return (NetworkBehaviour)(Object.FindObjectOfType(type) ?? new GameObject(type.Name).AddComponent(type));
    }

    /// <summary>The player puts the item into the machine, which keeps its players in its own way.</summary>
    private static void Bet(string kind, PlayerControllerB player, GrabbableObject item)
    {
        if (item.GetComponent<CustomScrapController>() == null) { item.gameObject.AddComponent<CustomScrapController>().originalScrapValue = item.scrapValue; }
        NetworkBehaviour machine = Machine(kind);
        if (machine is Blackjack table)
        {
            // The player's seat, or else the first free one.
            int seat = Array.IndexOf(table.gamblingPlayers, player);
            if (seat < 0) { seat = Array.IndexOf(table.gamblingPlayers, null); }
            table.gamblingPlayers[seat] = player;
            table.gambledScrap[seat].Add(item);
        }
        else if (machine is Roulette roulette) { roulette.gambledScrapOwners[item] = player; }
        else if (machine is SlotMachine slots) { slots.gamblingPlayer = player; }
        else if (machine is TheWheel wheel) { wheel.gamblingPlayer = player; }
    }

    /// <summary>Each active canvas, a world-space one with its position and yaw, and its texts as plain lines.</summary>
    private static void Show()
    {
        List<Component> live = World.LiveComponents();
        foreach (Canvas canvas in live.OfType<Canvas>().Where(c => c.gameObject.activeInHierarchy))
        {
            Transform t = canvas.transform;
            double yaw = (Math.Atan2(t.forward.x, t.forward.z) * 180.0 / Math.PI + 360.0) % 360.0;
            Console.WriteLine(canvas.renderMode == RenderMode.WorldSpace
                ? canvas.gameObject.name + " at " + t.position.ToString("F1") + " yaw " + yaw.ToString("F0", CultureInfo.InvariantCulture)
                : canvas.gameObject.name);
            foreach (TextMeshProUGUI text in live.OfType<TextMeshProUGUI>().Where(x => x.gameObject.activeInHierarchy && CanvasOf(x.transform) == canvas))
            {
                string plain = Regex.Replace(Regex.Replace(text.text, "<pos=[^>]*>", "\t"), "<[^>]+>", "");
                foreach (string l in plain.Split('\n')) { Console.WriteLine("  " + l); }
            }
        }
    }

    private static Canvas CanvasOf(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            Canvas c = t.GetComponent<Canvas>();
            if (c != null) { return c; }
        }
        return null;
    }
}
