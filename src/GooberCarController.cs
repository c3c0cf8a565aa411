using UnityEngine;

/// <summary>
/// An adventure car a goober can drive. A goober asks the server to get in (Game_CarRequest); the
/// server gives the free car to the first asker (Game_GetInCar to everyone), and getting out is
/// announced the same way (Game_GetOutCar). The driver's machine steers the car toward the stick
/// direction and sends its body state (Game_CarState) to the other peers; an empty car is sent by
/// its owner. driver is the seat at the wheel, -1 when empty.
/// </summary>
public class GooberCarController : Bolt.EntityBehaviour
{
    public int driver = -1;
    public float acceleration = 25f;
    public float maxSpeed = 15f;
    public float turnSpeed = 4f;
    /// <summary>
    /// Where a goober stands after getting out, relative to the car.
    /// </summary>
    public Vector3 exitOffset = new Vector3(-2.5f, 1f, 0f);
    public float stateSendInterval = 0.1f;

    private AudioManagerClip engineSound;
    private float impactSoundTimer;
    private float stateSendTimer;

    /// <summary>
    /// The local goober of that seat wants to drive this car.
    /// </summary>
    public void GetInRequest(int onlineIndex)
    {
        if (driver != -1)
        {
            return;
        }
        Game_CarRequest request = Game_CarRequest.Create(Bolt.GlobalTargets.OnlyServer);
        request.entity = entity;
        request.onlineIndex = onlineIndex;
        request.Send();
    }

    public void RecieveGetInRequestServer(Game_CarRequest evnt)
    {
        if (driver != -1)
        {
            return;
        }
        // Taken at once here so a second request in the same frame finds the car in use.
        driver = evnt.onlineIndex;
        Game_GetInCar getIn = Game_GetInCar.Create();
        getIn.entity = entity;
        getIn.onlineIndex = evnt.onlineIndex;
        getIn.Send();
    }

    public void DoGetInCar(int onlineIndex)
    {
        driver = onlineIndex;
        NetworkedGooberAdventureController goober = Goober(onlineIndex);
        if (goober != null)
        {
            goober.driving = gameObject;
        }
        if (engineSound == null)
        {
            engineSound = AudioManager.instance.PlayEngineSFX(transform);
        }
    }

    /// <summary>
    /// The local driver of that seat leaves the car.
    /// </summary>
    public void GetOut(int onlineIndex)
    {
        Game_GetOutCar getOut = Game_GetOutCar.Create();
        getOut.entity = entity;
        getOut.onlineIndex = onlineIndex;
        getOut.Send();
    }

    public void DoGetOut(int onlineIndex)
    {
        if (driver != onlineIndex)
        {
            return;
        }
        driver = -1;

        NetworkedGooberAdventureController goober = Goober(onlineIndex);
        if (goober != null)
        {
            goober.driving = null;
            goober.transform.position = transform.position + transform.rotation * exitOffset;
            Rigidbody body = goober.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.velocity = Vector3.zero;
            }
        }
        if (engineSound != null)
        {
            Object.Destroy(engineSound.gameObject);
            engineSound = null;
        }
    }

    /// <summary>
    /// Takes the car out of the game (it fell somewhere unreachable); its driver is put out first.
    /// </summary>
    public void Destroy()
    {
        if (driver != -1)
        {
            DoGetOut(driver);
        }
        if (entity.isOwner)
        {
            BoltNetwork.Destroy(gameObject);
        }
        else
        {
            NetworkCallbacks.SendDestroyEvent(entity);
        }
    }

    /// <summary>
    /// A state from the machine that steers the car; ignored by that machine itself.
    /// </summary>
    public void ApplyState(Game_CarState evnt)
    {
        if (IsAuthority())
        {
            return;
        }
        transform.position = evnt.position;
        transform.rotation = evnt.rotation;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            body.velocity = evnt.velocity;
        }
    }

    public void PlayImpactSFX()
    {
        if (impactSoundTimer > 0f)
        {
            return;
        }
        impactSoundTimer = 0.5f;
        AudioManager.instance.PlayMetalImpact(transform);
    }

    void Update()
    {
        impactSoundTimer -= Time.deltaTime;
    }

    void FixedUpdate()
    {
        if (entity == null || !entity.isAttached || !IsAuthority())
        {
            return;
        }

        Rigidbody body = GetComponent<Rigidbody>();
        NetworkedGooberAdventureController goober = driver != -1 ? Goober(driver) : null;
        if (body != null && goober != null && goober.controller != null)
        {
            Vector3 input = goober.controller.GetMovement(PlayerManager.instance.players[driver].isAI);
            input.y = 0f;
            if (input.magnitude > 0.1f)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(input.normalized), turnSpeed * Time.fixedDeltaTime);
                body.AddForce(transform.forward * acceleration * Mathf.Min(1f, input.magnitude), ForceMode.Acceleration);
            }

            Vector3 flat = new Vector3(body.velocity.x, 0f, body.velocity.z);
            if (flat.magnitude > maxSpeed)
            {
                flat = flat.normalized * maxSpeed;
                body.velocity = new Vector3(flat.x, body.velocity.y, flat.z);
            }
        }

        stateSendTimer -= Time.fixedDeltaTime;
        if (stateSendTimer <= 0f)
        {
            stateSendTimer = stateSendInterval;
            Game_CarState carState = Game_CarState.Create();
            carState.entity = entity;
            carState.position = transform.position;
            carState.rotation = transform.rotation;
            carState.velocity = body != null ? body.velocity : Vector3.zero;
            carState.Send();
        }
    }

    void OnDestroy()
    {
        if (engineSound != null)
        {
            Object.Destroy(engineSound.gameObject);
        }
    }

    /// <summary>
    /// The driver's machine steers a driven car; the entity's owner keeps an empty one.
    /// </summary>
    private bool IsAuthority()
    {
        if (driver != -1)
        {
            return PlayerManager.instance.players[driver].isLocal;
        }
        return entity.isOwner;
    }

    private NetworkedGooberAdventureController Goober(int onlineIndex)
    {
        GameObject character = GameManagerBase.instance.characters[onlineIndex];
        return character != null ? character.GetComponent<NetworkedGooberAdventureController>() : null;
    }
}
