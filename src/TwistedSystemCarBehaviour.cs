using UnityEngine;

/// <summary>
/// A Twisted System car, the avatar of one seat. It takes its seat from the attach token
/// (CharacterCustomization), registers as that seat's goober, and its owner drives it with the left
/// stick of the local player; pressing A sounds the horn for everyone (Game_TriggerAction).
/// </summary>
public class TwistedSystemCarBehaviour : Bolt.EntityBehaviour
{
    public int onlineIndex = -1;
    public float acceleration = 20f;

    private int localIndex = -1;

    public override void Attached()
    {
        base.Attached();
        CharacterCustomization token = entity.attachToken as CharacterCustomization;
        if (token != null)
        {
            onlineIndex = token.onlineIndex;
        }
        if (onlineIndex >= 0)
        {
            GameManagerBase.instance.characters[onlineIndex] = gameObject;
        }
    }

    void Start()
    {
        if (onlineIndex < 0)
        {
            return;
        }
        localIndex = entity != null && entity.isOwner ? PlayerManager.instance.GetLocalFromOnline(onlineIndex) : -1;
        PlayerManager.instance.players[onlineIndex].player = gameObject;
        GameManagerBase.instance.SetupPlayer(onlineIndex);
    }

    void Update()
    {
        if (localIndex != -1 && ControllerInput.instance.GetButtonDown("A", localIndex))
        {
            Game_TriggerAction horn = Game_TriggerAction.Create();
            horn.onlineIndex = onlineIndex;
            horn.Send();
        }
    }

    void FixedUpdate()
    {
        if (localIndex == -1)
        {
            return;
        }
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            Vector3 input = new Vector3(ControllerInput.instance.GetAxis("Left Stick X", localIndex), 0f, ControllerInput.instance.GetAxis("Left Stick Y", localIndex));
            body.AddForce(input * acceleration, ForceMode.Acceleration);
        }
    }
}
