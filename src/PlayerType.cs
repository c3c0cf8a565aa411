/// <summary>
/// The goober avatar a minigame spawns for each seat; PlayerManager.GetCharacterPrefabIDFromEnum
/// maps each value to its Bolt prefab.
/// </summary>
public enum PlayerType
{
    GooberController,
    GooberBubble,
    GooberBubbleFace,
    GooberBumpercar,
    GooberEating,
    GooberPaperboy,
    GooberCustomGravity,
    GooberTotem,
    GooberFingerguns,
    GooberThinking,
    GooberAdventure,
    GooberTwistedSystemCar,
    GooberSwimming
}
