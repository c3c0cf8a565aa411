/// <summary>
/// Whether a hosted room is listed for everyone or joined by invitation only.
/// </summary>
public enum Matchmaking
{
    PUBLIC,
    PRIVATE
}
