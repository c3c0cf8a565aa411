namespace Host
{
    /// <summary>
    /// "TimerGame", the generic countdown minigame no menu loads (started with --scene TimerGame): Goober Grab's walled
    /// floor, camera rig and round of goobers, with TimerGameManager, which ends the round with zeros once its 30 s timer
    /// has run out. Its RunAI does nothing, so the bots stand where they spawn.
    /// </summary>
    public static class TimerGameScene
    {
        public static void Build()
        {
            GooberGrabScene.Round<TimerGameManager>();
        }
    }
}
