// Stand-in for the game's own types: the fields that the plug-in and the host program use, which the
// host program sets as the game would.
using TMPro;
using Unity.Netcode;

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public ulong playerClientId;
        public ulong actualClientId;
        public string playerUsername = "Player";
        public bool isPlayerControlled;
        public bool isPlayerDead;
        public GrabbableObject currentlyHeldObjectServer;
    }
}

public class GrabbableObject : NetworkBehaviour
{
    public int scrapValue;
}

public class SelectableLevel
{
    public string PlanetName = "";
}

public class StartOfRound : NetworkBehaviour
{
    public static StartOfRound Instance { get; private set; }
    public GameNetcodeStuff.PlayerControllerB[] allPlayerScripts = new GameNetcodeStuff.PlayerControllerB[0];
    public bool shipHasLanded;
    public bool shipIsLeaving;
    public SelectableLevel currentLevel;

    private void Awake() { Instance = this; }
}

public class HUDManager : NetworkBehaviour
{
    public static HUDManager Instance { get; private set; }
    public TextMeshProUGUI weightCounter;
    public TextMeshProUGUI[] controlTipLines;
    public TextMeshProUGUI clockNumber;

    private void Awake() { Instance = this; }
}
