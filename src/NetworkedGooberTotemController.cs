/*
 * Sets up a networked totem character the same way as a swimming character: the attach token gives
 * the online index, the owner takes control and announces the player, and Start dresses the model
 * and gives the character its own controller copy. On each owner tick, if jump is pressed, the
 * character sends a Game_EatingInput event with input 0 for its online index. It has no movement,
 * physics or position sync, and Immobilized always returns false, so input is read on every tick
 * once the controller exists.
 */
using UnityEngine;
using Rewired;
using Chronos;

using Bolt;

public class NetworkedGooberTotemController : Bolt.EntityBehaviour<INetworkedGooberTotemController>
{
    /// <summary>
    /// Stays -1 unless Start finds this online index in localToOnline on the owning peer.
    /// </summary>
    public int localIndex = -1;

    [Header("----- Refs -----")]
    public CharacterModel model;
    public ControllerLogicBase controller;

    public int onlineIndex;

    public float footstepsVolume = 1f;

    public override void Attached()
    {
        base.Attached();

        if (state.onlineIndex == -1)
        {
            Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + name);
        }
        // The attach token must be a CharacterCustomization; only the owner writes its index into
        // the replicated state.
        CharacterCustomization cc = (CharacterCustomization)entity.attachToken;
        this.onlineIndex = cc.onlineIndex;
        DLog.Log("Token: " + cc.onlineIndex);
        if (entity.isOwner)
        {
            state.onlineIndex = cc.onlineIndex;
            // we want to gain control over our own entity, we will do this by calling TakeControl()
            // the other option is to request control over the entity, this is done by calling entity.AssignControl(someConnection) on the server

            // We own this entity
            entity.TakeControl();
        }

        DLog.Log("NGC Totem::Attached() state.onlineIndex: " + state.onlineIndex);
        // Registers under the replicated index, so proxies rely on the owner's value.
        GameManagerBase.instance.characters[state.onlineIndex] = this.gameObject;

        // Binds the Animator to the entity state so its parameters replicate.
        state.SetAnimator(GetComponent<Animator>());

        if (entity.isOwner)
        {
            InitializePlayerDataUnready initEvnt = InitializePlayerDataUnready.Create();
            initEvnt.onlineIndex = onlineIndex;
            initEvnt.Send();
        }
    }

    public void Start()
    {
        // If several local slots match, the last one wins.
        for (int i = 0; i < PlayerManager.instance.localToOnline.Count; ++i)
        {
            if (PlayerManager.instance.localToOnline[i] == onlineIndex)
            {
                localIndex = i;
            }
        }

        model = GetComponentInChildren<CharacterModel>();
        // Colour comes through the player's colour index, and the three costume slots are set
        // before Initialize.
        model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
        model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
        model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
        model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        model.Initialize(onlineIndex);

        SetColorFromCharacter[] setColorCharacters = this.GetComponentsInChildren<SetColorFromCharacter>();
        for (int i = 0; i < setColorCharacters.Length; ++i)
        {
            setColorCharacters[i].playerNum = onlineIndex;
            // Called directly so each child takes the new playerNum at once.
            setColorCharacters[i].Start();
        }

        if (!entity.isOwner)
        {
            localIndex = -1;
        }
        // Each character gets its own instance of the template controller's type, with the
        // template's settings copied in.
        controller = this.gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase;
        controller.Copy(GameManagerBase.instance.playerController);

        if (entity.isOwner)
        {
            // The owner reads input from its local slot; proxies get -1.
            controller.Setup(localIndex);       // Local index
        }
        else
        {
            controller.Setup(-1);               // Masked as a proxy
        }


        // this is because of a temp hack. (isProxy)
        if (localIndex == -1)
        {
            // Also covers an owned entity whose online index has no local slot.
            controller.isProxy = true;
        }

        PlayerManager.instance.players[onlineIndex].player = this.gameObject;

        // Runs after the player object is stored.
        GameManagerBase.instance.SetupPlayer(onlineIndex);
    }

    public override void SimulateOwner()
    {
        base.SimulateOwner();

        // SimulateOwner can run before Start has created the controller, so the tick is skipped
        // until then.
        if (controller == null)
        {
            return;
        }

        if (Immobilized())
        {
            return;
        }

        bool ai = false;
        // AI players run RunAI first, so GetJump reports the AI's choice.
        if (PlayerManager.instance.players[onlineIndex].isAI)
        {
            ai = true;
            GameManagerBase.instance.RunAI(this.gameObject);
        }

        
        if (controller.GetJump(ai))
        {
            // Each jump press sends one eating-input event with input 0.
            Game_EatingInput ev = Game_EatingInput.Create();
            ev.onlineIndex = onlineIndex;
            ev.input = 0;
            ev.Send();
        }
    }

    public bool Immobilized()
    {
        return false;
    }

    public void Update()
    {
    }

    public void FixedUpdate()
    {
        float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").fixedDeltaTime;

        // AI fixed-step logic runs only on the owner, and only for enabled AI players.
        if (entity.isOwner && PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled == true)
        {
            GameManagerBase.instance.RunFixedUpdateAI(this.gameObject);
        }
    }

    public void LateUpdate()
    {
    }

    public void Event_SFX_Footsteps()
    {
    }
}
