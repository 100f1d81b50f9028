namespace LethalCasinoTracker
{
    /// <summary>
    /// The game a result came from. It travels as an int in DeltaMsg.game, so values are only ever
    /// added at the end.
    /// </summary>
    public enum CasinoGameType
    {
        Unknown,
        Blackjack,
        Roulette,
        Slots,
        Wheel,
        Mines,
        Crash,
        HiLo,
        Towers,
        Plinko,
        Dice,
        CoinFlip,
        FortuneWheel,
        KeyMaster,
        Cyclone,
        ClawMachine,
        CoinPusher,
        Stacker,
        NeonSteps
    }
}
