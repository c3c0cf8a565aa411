/// <summary>
/// How a physical goober died, which decides the launch force of its ragdoll.
/// </summary>
public enum DeathType
{
    NONE,
    FIRE,
    PUNCH,
    PROJECTILE_IMPACT,
    MAINTAIN_VELOCITY
}
