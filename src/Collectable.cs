using Bolt;

/// <summary>
/// A head or item the server drops (Goober Grab's and Jumpman's collectables, Spleef's falling heads, Boulder Dash's
/// rocks): it takes the size its HeadRockToken or ObjectScaleToken carries, and a head takes the token's seat as its
/// player (SetHeadColor).
/// </summary>
public class Collectable : EntityBehaviour
{
    public override void Attached()
    {
        HeadRockToken token = entity.attachToken as HeadRockToken;
        if (token != null)
        {
            transform.localScale = token.scale;
            SetHeadColor head = GetComponentInChildren<SetHeadColor>();
            if (head != null)
            {
                head.player = token.onlineIndex;
            }
        }
        ObjectScaleToken scaled = entity.attachToken as ObjectScaleToken;
        if (scaled != null)
        {
            transform.localScale = scaled.scale;
        }
    }
}
