using UnityEngine;

/// <summary>
/// A Fishy Treasure chest. The server gives it an owner (state.owner, with hasOwner set); from then
/// on every peer keeps it with that seat's swimmer, carried at carryOffset.
/// </summary>
public class UnderwaterTreasureBehaviour : Bolt.EntityBehaviour<INetworkedUnderwaterTreasure>
{
    public Vector3 carryOffset = new Vector3(0f, -0.8f, 0f);

    void Update()
    {
        if (entity == null || !entity.isAttached || !state.hasOwner)
        {
            return;
        }
        GameObject carrier = GameManagerBase.instance.characters[state.owner];
        if (carrier != null)
        {
            transform.position = carrier.transform.position + carryOffset;
        }
    }
}
