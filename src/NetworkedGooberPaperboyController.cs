/*
 * Drives one networked player in the paperboy minigame. Setup follows the shared character
 * pattern, and Start also stamps the online index on every Owner component under the character.
 * Each owner tick, SimulateOwner turns a punch or kick press into a Game_PaperboyThrow event whose
 * direction is true for punch. The Event_Throw animation event then spawns a networked package at
 * the hand chosen by the animator's Left flag. The package is given a constant velocity from the
 * game manager's speeds.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;
using Bolt;
using System;
using Random = UnityEngine.Random;

public class NetworkedGooberPaperboyController : EntityBehaviour<INetworkedGooberPaperboyController> {
    public int localIndex = -1;
    
    [Header("----- Refs -----")]
    public CharacterModel model;

    public ControllerLogicBase controller;

    public int onlineIndex;
	
	public Transform leftHand, rightHand;

    public float footstepsVolume = 1f;
    
    public override void Attached() {
        base.Attached();
        
        if (state.onlineIndex == -1)
        {
            Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + name);
        }

        var token = (CharacterCustomization) entity.attachToken;
        onlineIndex = token.onlineIndex;
        
        DLog.Log("Token: " + token.onlineIndex);

        if (entity.isOwner)
        {
            state.onlineIndex = token.onlineIndex;
            entity.TakeControl();
        }


        Debug.Log("NPCC::Attached() state.onlineIndex: " + state.onlineIndex);

        GameManagerBase.instance.characters[state.onlineIndex] = (gameObject);

        if (entity.isOwner)
        {
            InitializePlayerDataUnready pdu = InitializePlayerDataUnready.Create();
            pdu.onlineIndex = onlineIndex;
            pdu.Send();
        }
    }

    public void Start()
    {
        // Takes the replicated state value rather than the token value stored in Attached. On
        // every peer, Start therefore uses what the owner wrote.
        onlineIndex = state.onlineIndex;
        for (int i = 0; i < PlayerManager.instance.localToOnline.Count; i++)
        {
            if (PlayerManager.instance.localToOnline[i] == onlineIndex)
            {
                localIndex = i;
            }
        }
        
        model = GetComponentInChildren<CharacterModel>();

        model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
        model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
        model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
        model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        
        model.Initialize(onlineIndex);

        var col = GetComponentsInChildren<SetColorFromCharacter>();
        
        foreach (var i in col)
        {
            i.playerNum = onlineIndex;
            i.Start();
        }

        // Marks each child Owner with this player's index. Spawned packages receive the same value
        // in Event_Throw.
        foreach (var target in GetComponentsInChildren<Owner>())
        {
            target.index = onlineIndex;
        }
        
        if (!entity.isOwner)
        {
            localIndex = -1;
        }
        
        controller = (gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase);
        controller.Copy(GameManagerBase.instance.playerController);

        // Only the owner binds its local slot. Other peers always use -1 and become proxies below.
        if (entity.isOwner)
        {
            controller.Setup(localIndex);
        }
        else
        {
            controller.Setup(-1);
        }

        if (localIndex == -1)
        {
            controller.isProxy = true;
        }

        PlayerManager.instance.players[onlineIndex].player = gameObject;

        GameManagerBase.instance.SetupPlayer(onlineIndex);
    }
    
    public override void SimulateOwner()
    {
        base.SimulateOwner();

        if (controller == null)
        {
            return;
        }

        if (Immobilized())
        {
            return;
        }

        bool ai = false;
        if (PlayerManager.instance.players[onlineIndex].isAI)
        {
            ai = true;
            GameManagerBase.instance.RunAI(gameObject);
        }

        bool punch = controller.GetPunch(ai);
        bool kick = controller.GetKick(ai);
        // One event is sent when either button is pressed. If both are pressed, direction is true
        // because punch takes priority.
        if(punch || kick){
            var imp = Game_PaperboyThrow.Create();
            imp.onlineIndex = onlineIndex;
            imp.direction = punch;
            imp.Send();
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
        float fixedDeltaTime = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").fixedDeltaTime;

        if (entity.isOwner && PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled)
        {
            GameManagerBase.instance.RunFixedUpdateAI(gameObject);
        }
    }

    public void LateUpdate()
    {
    }
    
    public void Event_SFX_Footsteps()
    {
    }
    
    public void Event_Throw() {
        // Runs only on the owner, so each throw spawns one networked package rather than one per
        // peer.
        if (!entity.isOwner) {
            return;
        }
        bool hand = false;
        Vector3 pos = new Vector3();
        // The animator's Left flag picks both the spawn hand and the throw direction: left hand
        // throws along -x, right hand along +x.
        if (GetComponent<Animator>().GetBool("Left"))
        {
            pos = leftHand.position;
            hand = true;
        }
        else
        {
            pos = rightHand.position;
        }
        Vector4Token t = new Vector4Token();
        
        // The token carries one random value from 2 to 4 in x, y and z, and the online index in w.
        // A roll of 3 for player 1 gives (3, 3, 3, 1).
        float f = Random.Range(2f, 4f);
        t.v = new Vector4(f, f, f, onlineIndex);
        // Spawns one unit above the hand, with a random rotation.
        BoltEntity pack = BoltNetwork.Instantiate(BoltPrefabs.Paperboy_Package, t, pos + Vector3.up * 1, Random.rotation);
        pack.gameObject.GetComponent<Owner>().index = onlineIndex;
        // The package is switched to non-kinematic here, on the spawning side, so physics drives
        // it.
        pack.gameObject.GetComponent<Rigidbody>().isKinematic = false;
        ConstantVelocity v = pack.gameObject.GetComponent<ConstantVelocity>();
        if (hand)
        {
            v.velocity = Vector3.left * ((GameManagerBase.instance as GameManager_Paperboy).throwSpeed);
        }
        else
        {
            v.velocity = Vector3.right * ((GameManagerBase.instance as GameManager_Paperboy).throwSpeed);
        }

        // Set after the x direction is assigned, so z is always backSpeed. With throwSpeed 10 and
        // backSpeed 5, a left throw gets velocity (-10, 0, 5).
        v.velocity.z = ((GameManagerBase.instance as GameManager_Paperboy).backSpeed);
    }
}
