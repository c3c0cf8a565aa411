/// <summary>
/// What a board tile's dialog does. PIZZA is the same value as BUY_PIZZA: the board keeps its
/// pizza stock on the tiles whose dialog sells pizza (WillysPizzaParty.Awake, TileDialog.Validate).
/// </summary>
public enum DialogType
{
    BUY_TROPHY,
    BUY_PIZZA,
    PIZZA = BUY_PIZZA,
    WILLY_PIZZA,
    BATTLE_GAME,
    SHOP
}
