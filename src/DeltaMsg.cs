/*
 * JSON payload for one resolved game, unpacked by NetworkSync.OnDelta.
 */
using System;

namespace LethalCasinoTracker
{
    [Serializable]
    public class DeltaMsg
    {
        public long id;
        public string name = "";
        public int delta;
        public int game;
        public int inst;
    }
}
