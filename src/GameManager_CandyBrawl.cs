/// <summary>
/// Candy Brawl's manager, as far as the shared network code reaches it: a candy a goober collects
/// (BubbleBumper_Pickup, sent by the server) scores for that seat.
/// </summary>
public class GameManager_CandyBrawl : GameManagerBase
{
    public int pointsPerPickup = 50;

    public void PickupCollectableCallback(int playerNum)
    {
        AddScore(playerNum, pointsPerPickup);
        if (scoresText != null)
        {
            scoresText.CreatePopupEvent(pointsPerPickup, playerNum);
        }
    }
}
