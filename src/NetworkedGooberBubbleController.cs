/*
 * Drives a networked, physics-moved player character over Bolt. On attach, the owner copies the
 * online index from the attach token, takes control, registers the object with the game manager
 * and sends a readiness event. Start then looks up the local slot, dresses the model and adds a
 * copy of the game manager's controller, which is marked as a proxy when no local player maps to
 * it. On the owner, SimulateOwner reads movement (running AI first for AI players), and
 * FixedUpdate turns it into force and publishes velocity and position. Non-owners lerp toward
 * those replicated values, and several input overloads push force from input received elsewhere.
 */
using Bolt;
using Bolt.AdvancedTutorial;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine;
using Chronos;

public class NetworkedGooberBubbleController : Bolt.EntityBehaviour<INetworkedGooberBubbleController> {
    [Header("----- Refs -----")]
    public CharacterModel model;
    public ControllerLogicBase controller;
    public int onlineIndex;
    public Rigidbody rb;
    public Vector3 targetPosition;

    [Header("----- Movement -----")]
    public Vector3 movement;

    /// <summary>
    /// -1 means no local player maps to this character; Start also forces it to -1 on non-owners,
    /// which makes the controller a proxy.
    /// </summary>
    public int localIndex = -1;

    public float forceScale = 80;
    public float maxSpeed = 100;
    public float deceleration = 10;

    /// <summary>
    /// Keyed by frame number; ApplyInput(int) reads it and does nothing for frames with no entry.
    /// </summary>
    public Dictionary<int, InputState> inputs = new Dictionary<int, InputState>();

    public override void Attached() {
        base.Attached();
        // This check runs before the owner assigns the index from the token below, so on the owner
        // it sees the value from before that assignment.
        if (state.onlineIndex == -1) {
            Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + name);
        }
        if (entity.isOwner) {
            var at = (CharacterCustomization)entity.attachToken;
            state.onlineIndex = at.onlineIndex;
            BoltConsole.Write("Token: " + at.onlineIndex);
            entity.TakeControl();
        }

        BoltConsole.Write("NPCC::Attached() state.onlineIndex: "+ state.onlineIndex);
        GameManagerBase.instance.characters[state.onlineIndex] = gameObject;
        rb = GetComponent<Rigidbody>();

        // Registered on every peer, but each handler returns early on the owner, so only replicas
        // follow the replicated values.
        state.AddCallback("position", PositionChanged);
        state.AddCallback("velocity", VelocityChanged);
        state.AddCallback("rotation", RotationChanged);

        if (entity.isOwner) {
            var evnt = InitializePlayerDataUnready.Create();
            evnt.onlineIndex = state.onlineIndex;
            evnt.Send();
        }
    }

    /// <summary>
    /// Fraction of the gap closed per call: a replica at x=0 with state x=4 moves to 3, then to
    /// 3.75 on the next call.
    /// </summary>
    public float latencyInterp = 0.75f;
    public void VelocityChanged() {
        if (entity.isOwner)
            return;

        rb.velocity = Vector3.Lerp(rb.velocity, state.velocity, latencyInterp);
    }
    public void PositionChanged() {
        if (entity.isOwner)
            return;
        transform.position = Vector3.Lerp(transform.position, state.position, latencyInterp);
    }

    public void RotationChanged() {
    }




    public void Start() {
        onlineIndex = state.onlineIndex;
        // The loop has no break, so if the online index appears more than once, the last matching
        // local slot wins.
        for(int i = 0; i < PlayerManager.instance.localToOnline.Count; i++) {
            if (PlayerManager.instance.localToOnline[i] == onlineIndex) {
                localIndex = i;
            }
        }
        model = GetComponentInChildren<CharacterModel>();
        model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
        model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
        model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
        model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        model.Initialize(onlineIndex);
        var updaters = GetComponentsInChildren<SetColorFromCharacter>();
        foreach(var u in updaters) {
            u.playerNum = onlineIndex;
            u.Start();
        }

        if (!entity.isOwner) {
            localIndex = -1;
        }
        // Adds a component of the template's runtime type; Copy then fills it from the game
        // manager's template controller.
        controller = gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase;
        controller.Copy(GameManagerBase.instance.playerController);
        if (entity.isOwner) {
            controller.Setup(localIndex);
        } else {
            controller.Setup(-1);
        }
        if(localIndex == -1) {
            controller.isProxy = true;
        }
        
        PlayerManager.instance.players[onlineIndex].player = gameObject;
        GameManagerBase.instance.SetupPlayer(onlineIndex); // only network so im calling this
    }

    public override void SimulateOwner() {
        base.SimulateOwner();
        // The controller is created in Start, so until then no movement is read.
        if (controller == null) return;

        if (Immobilized()) return;

        var isAI = false;
        if (PlayerManager.instance.players[onlineIndex].isAI) {
            isAI = true;

            GameManagerBase.instance.RunAI(gameObject);
        }
            
        
        // Consumed in FixedUpdate, where x and z become force and y is dropped.
        movement = controller.GetMovement(isAI);
    }

    public bool Immobilized() {
        return false;
    }
    public void Update() {
        // Runs every frame, so replicas keep closing on the last replicated position even when no
        // new state change arrives.
        PositionChanged();
    }

    public void FixedUpdate() {
        var deltaTimeFixed = Timekeeper.instance.Clock("Global Time").fixedDeltaTime;
        if(entity.isOwner && PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled) {
            GameManagerBase.instance.RunFixedUpdateAI(gameObject);
        }
        if (entity.isOwner) {
            // Default force per fixed step is 80 times movement with y zeroed: movement (1,0,0.5)
            // gives (80,0,40).
            Vector3 force3 = new Vector3(movement.x, 0, movement.z);
            rb.AddForce(forceScale * force3);
            state.velocity = rb.velocity;
            state.position = transform.position;
        } 
        // Runs on every peer; above maxSpeed, a force of magnitude deceleration (10 by default) is
        // applied against the direction of travel.
        if(rb.velocity.magnitude > maxSpeed) {
            rb.AddForce(-1 * rb.velocity.normalized * deceleration);
        }
    }

    public InputState last;
    public int emptyInputs = 0;
    public int nonEmptyInputs = 0;

    public void ReceiveInputEvent(NInputStateEmpty e) {
        // An empty input replays the last received movement; before any NInputState has arrived,
        // it does nothing.
        if(last != null) {
            emptyInputs++;
            Debug.Log("Received empty input");
            // Input movement is 2D, so its y maps onto world z.
            Vector3 force3 = new Vector3(last.movement.x, 0, last.movement.y);
            rb.AddForce(forceScale * force3);
        }
    }

    public void ReceiveInputEvent(NInputState e) {
        Debug.Log("Received input");
        nonEmptyInputs++;
        Vector3 force3 = new Vector3(e.movement.x, 0, e.movement.y);
        rb.AddForce(forceScale * force3);
        // Stored so later empty inputs can reapply this movement.
        var s = new InputState { movement = e.movement };
        last = s;
    }

    public List<Vector2> queue = new List<Vector2>();

    public void ReceiveInputEvent(Vector2 mov) {
        Vector3 force3 = new Vector3(mov.x, 0, mov.y);
        // Pushes at 0.75 of the force used by the other input paths.
        rb.AddForce(forceScale * force3 * 0.75f);
    }

    public void LateUpdate() {

    }

    public void ApplyInput(int frame) {
        if (inputs.ContainsKey(frame)) {
            ApplyInput(inputs[frame]);
        }
    }
    public void ApplyInput(InputState s) {
        Vector3 force3 = new Vector3(s.movement.x, 0, s.movement.y);
        rb.AddForce(forceScale * force3);
    }
}
