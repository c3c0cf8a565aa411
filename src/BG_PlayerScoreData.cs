/// <summary>
/// Holds an online index together with its score and trophies.
/// </summary>
public class BG_PlayerScoreData {
    public int onlineIndex;
    public int score;
    public int trophies;
}
