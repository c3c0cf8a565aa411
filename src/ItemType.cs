/// <summary>
/// What the use-item button does for a physical goober.
/// </summary>
public enum ItemType
{
    PROJECTILE,
    BOMB,
    FIRE,
    HAMMER
}
