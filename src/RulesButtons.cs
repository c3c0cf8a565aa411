/// <summary>
/// Buttons whose prompt (sprite or key name) rules and menu texts can show.
/// </summary>
public enum RulesButtons
{
    A,
    B,
    X,
    Y,
    LStick
}
