/// <summary>
/// The kind of a holdable adventure weapon; it sets the swing animation speed.
/// </summary>
public enum WeaponType
{
    HAMMER,
    MASTER_SWORD,
    WOODEN_SWORD
}
