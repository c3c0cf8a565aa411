using Bolt;

/// <summary>
/// A collectable the server drops in Goober Grab and Jumpman: it takes the size its HeadRockToken carries.
/// </summary>
public class Collectable : EntityBehaviour
{
    public override void Attached()
    {
        HeadRockToken token = entity.attachToken as HeadRockToken;
        if (token != null)
        {
            transform.localScale = token.scale;
        }
    }
}
