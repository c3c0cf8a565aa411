using UnityEngine;

/// <summary>
/// A Twisted System car, the avatar of one seat. It takes its seat from the attach token
/// (CharacterCustomization), registers as that seat's goober, and gets its own controller, a copy
/// of the game manager's template, whose input the round's start enables. Its owner drives it with
/// the local player's left stick and sounds the horn for everyone with jump (A) (Game_TriggerAction);
/// a bot's car has no pad and stands.
/// </summary>
public class TwistedSystemCarBehaviour : Bolt.EntityBehaviour
{
    public int onlineIndex = -1;
    public float acceleration = 20f;
    public ControllerLogicBase controller;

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
        localIndex = entity != null && entity.isOwner && !PlayerManager.instance.players[onlineIndex].isAI ? PlayerManager.instance.GetLocalFromOnline(onlineIndex) : -1;
        controller = gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase;
        controller.Copy(GameManagerBase.instance.playerController);
        controller.Setup(localIndex);
        PlayerManager.instance.players[onlineIndex].player = gameObject;
        GameManagerBase.instance.SetupPlayer(onlineIndex);
    }

    void Update()
    {
        if (localIndex != -1 && controller.GetJump(false))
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
            body.AddForce(controller.GetMovement(false) * acceleration, ForceMode.Acceleration);
        }
    }
}
