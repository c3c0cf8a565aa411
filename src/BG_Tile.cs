/*
 * Represents one space on a networked board. Tiles link through nextTiles and prevTiles, and child
 * walls block each player until collisions with that player are switched off. StartTurnActivation
 * opens this tile's walls and its successors' walls. Activate either finishes at once or shows a
 * dialog, which UpdateTile drives each frame for local human or AI players until SetDone marks the
 * tile done. EndTurn sends score events and fires bomb traps. Traps and tile-type changes are
 * stored in GamesManager dictionaries keyed by tileIndex, and Start reapplies them when the board
 * is rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Stored as an int in TrapData; EndTurn only acts on BOMB.
/// </summary>
public enum TrapType : int
{
    BOMB = 0,
    STOP = 1
} 

public class BG_Tile : MonoBehaviour
{
    public GameObject tilePrefab;
    /// <summary>
    /// Key into the GamesManager trap, tile-change and last-tile records; it stays -1 unless
    /// assigned.
    /// </summary>
    public int tileIndex = -1;
    /// <summary>
    /// Successor tiles whose walls open together with this tile's walls when a turn starts here or
    /// a player arrives.
    /// </summary>
    [SerializeField]
    public List<BG_Tile> nextTiles = new List<BG_Tile>();
    [HideInInspector]
    public List<BG_Tile> prevTiles = new List<BG_Tile>();
    /// <summary>
    /// Set once the tile's action is finished for the current visit; Reset clears it.
    /// </summary>
    public bool done = false; // is true when this tile is done
    public bool useCustomWait = false;
    public static BG_Tile lastSpawned;
    public bool activated = false;
    public TileDialog dialog;
    /// <summary>
    /// Board-score bonus sent by EndTurn. Placing a trap or turning the tile into a battle tile
    /// sets it to 0.
    /// </summary>
    public int scoreModOnDone = 300;
    /// <summary>
    /// Filled in Start from child objects that carry StringID; these colliders are toggled per
    /// player.
    /// </summary>
    public List<Collider> walls = new List<Collider>();
    /// <summary>
    /// Holds the last collision state per online index, so online indices must be 0 to 3.
    /// </summary>
    public List<bool> ignoreCollisions = new List<bool>(){false,false,false,false};
    public float pathfindingWeight = 999999.0f;
    public float pathfindingModifier = 1.0f;
    public List<bool> ignoreCollisionsNext = new List<bool>(){false,false,false,false};
    /// <summary>
    /// Cooldown between accepted stick or button inputs; it is reloaded from inputDelay after each
    /// accepted input.
    /// </summary>
    private float _inputDelay = 0.0f;
    public float inputDelay = 0.15f;
    /// <summary>
    /// Seconds left before a delayed SetDone completes; 0 when no delay is pending.
    /// </summary>
    public float doneTimer = 0.0f;
    /// <summary>
    /// AI players wait this long on a dialog before acting, unless the dialog auto-processes.
    /// </summary>
    public float aiWaitTimer = 1.0f;
    /// <summary>
    /// When true, the dialog only runs if the player stops here with no moves left; passing through
    /// finishes the tile immediately.
    /// </summary>
    public bool hasToLandOnSpace = false;
    public bool canShowDialog = false;
    public bool hasTrap = false;
    public TrapType trapType;
    /// <summary>
    /// Online index of the player who placed the trap; that player is not robbed by it.
    /// </summary>
    public int trapOwner = -1;
    public Texture2D bombIcon;
    public GameObject battleDialogPrefab;
    public Material battleTileMat;
    public bool isFirstTile = false;
    public bool canHaveTrap = true;
    public Renderer tileBase;
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        for (int i = 0; i < this.nextTiles.Count; i++)
        {
            if(this.nextTiles[i] != null)
            {
                Gizmos.DrawSphere(this.nextTiles[i].transform.position, 1.0f);
            }
        }
        Gizmos.color = Color.red;
        for (int i = 0; i < this.prevTiles.Count; i++)
        {
            if (this.prevTiles[i] != null)
            {
                Gizmos.DrawSphere(this.prevTiles[i].transform.position, 1.0f);
            }
        }
    }
    public void OnDrawGizmos()
    {
    }
    void Start()
    {
        // Each StringID child must carry both a Collider and a MeshRenderer. The renderer is
        // hidden, so only the invisible collider remains as a wall.
        List<StringID> sids = gameObject.GetComponentsInChildren<StringID>().ToList();
        walls.Clear();
        foreach(var sid in sids)
        {
            walls.Add(sid.gameObject.GetComponent<Collider>());
            sid.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
        // Starts the cooldown full, so the first dialog input is only accepted after inputDelay
        // has passed.
        this._inputDelay = this.inputDelay;
        // Restores a trap recorded earlier; PlaceTrap skips re-adding the record because the key
        // already exists.
        if(GamesManager.instance.boardGameTrapData.ContainsKey(this.tileIndex))
        {
            TrapData td = GamesManager.instance.boardGameTrapData[this.tileIndex];
            PlaceTrap(td.type,td.owner);
        }
        if(GamesManager.instance.boardGameTileChanges.ContainsKey(this.tileIndex))
        {
            ChangeTileType((TileType)GamesManager.instance.boardGameTileChanges[this.tileIndex]);
        }
    }
    /// <summary>
    /// Editor context-menu helper; if several children are named Tile Base, the last one found
    /// wins.
    /// </summary>
    [ContextMenu("FindTileBases")]
    public void FindTileBases()
    {
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if(renderers[i].gameObject.name == "Tile Base")
            {
                this.tileBase = renderers[i];
            }
        }
    }
    /// <summary>
    /// Lets the player walk off this tile by opening walls on every successor and on this tile,
    /// then tints this tile's border.
    /// </summary>
    public void StartTurnActivation(int onlineIndex)
    {
        DLog.Log("BG_Tile::StartTurnActivation(" + onlineIndex + ")" + gameObject.name + " tileIndex: " + this.tileIndex + " : " + this.activated);
        this.IgnoreCollisionsNext(onlineIndex,true);
        this.IgnoreCollisions(onlineIndex,true,true);
    }
    /// <summary>
    /// Closes the walls again for this player on this tile and its successors. The successor whose
    /// tileIndex equals currentTileIndex is skipped, so the tile the player stands on stays open.
    /// Then it resets state and hides the dialog for any player.
    /// </summary>
    public void Deactivate(int onlineIndex, int currentTileIndex)
    {
        DLog.Log("Deactivating tile: " + this.gameObject.name);
        this.IgnoreCollisions(onlineIndex,false);
        for (int i = 0; i < this.nextTiles.Count; i++)
        {
            if(this.nextTiles[i].tileIndex == currentTileIndex)
            {
                continue;
            }
            this.nextTiles[i].IgnoreCollisions(onlineIndex,false);
        }
        this.Reset(onlineIndex);
        this.canShowDialog = false;
        if(this.dialog != null)
        {
            this.dialog.gameObject.SetActive(false);
        }
    }
    public void Reset(int onlineIndex)
    {
        DLog.Log("Resetting tile: " + this.gameObject.name);
        this.done = false;
        this.activated = false;
        // Restores the full AI delay for the next visit.
        this.aiWaitTimer = 1.0f;
        // Dialog visibility is only reset for local players.
        if(PlayerManager.instance.players[onlineIndex].isLocal == true)
        {
            this.canShowDialog = false;
            if(this.dialog != null)
            {
                this.dialog.gameObject.SetActive(false);
            }
        }else{

        }
    }
    public void Activate(int onlineIndex, int movesLeft)
    {
        DLog.Log("BG_Tile::Activate(" + onlineIndex + ")" + gameObject.name + " tileIndex: " + this.tileIndex + " : " + this.activated);
        // Repeated calls while the tile is still activated do nothing; Reset clears the flag.
        if(this.activated == true)
        {
            return;
        }
        this.activated = true;
        // Only the server increments the lap count, and only when the first tile is activated.
        if(BoltNetwork.isServer == true)
        {
            if(this.isFirstTile == true)
            {
                GamesManager.instance.bgsBoardLaps[onlineIndex]++;
            }
        }
        IgnoreCollisionsNext(onlineIndex,true);
        SetTileBorder(onlineIndex);
        // Records where this player last stood, keyed by online index.
        GamesManager.instance.boardGameLastTileIndex[onlineIndex] = this.tileIndex;
        this.GetComponent<TargetVFX>().Glow();
        // Example: a tile with useCustomWait and hasToLandOnSpace shows its dialog when movesLeft
        // is 0. With movesLeft 2, the check further down marks it done at once and no dialog
        // appears.
        if(this.useCustomWait == true)
        {
            if((hasToLandOnSpace == true && movesLeft == 0) || hasToLandOnSpace == false)
            {
                this.canShowDialog = true;
                if(this.dialog != null)
                {
                    this.dialog.Init(onlineIndex,movesLeft,this.tileIndex);
                    this.dialog.gameObject.SetActive(true);
                }
            }
        }
        // Tiles without a custom wait finish immediately on activation.
        if(this.useCustomWait == false)
        {
            SetDone(onlineIndex);
        }
        if(this.useCustomWait == true && this.hasToLandOnSpace == true && movesLeft != 0)
        {
            DLog.Log("Setting done because we didn't land on the space");
            SetDone(onlineIndex);
        }
        this.aiWaitTimer = 1.0f;
    }
    public void UpdateTile(int onlineIndex, int movesLeft)
    {
        // For remote players, the tile is marked done on the first update without running any
        // dialog locally.
        if(PlayerManager.instance.players[onlineIndex].isLocal == false)
        {
            if(this.done == false)
            {
                this.done = true;
                this.DoneCallback(onlineIndex);
            }
        }else{
            if(this.dialog != null)
            {
                if(this.canShowDialog == true)
                {
                    this.dialog.gameObject.SetActive(true);
                }else{
                    this.dialog.gameObject.SetActive(false);
                }
            }
            if(this.done == false)
            {
                // A pending delayed SetDone blocks further dialog handling until it runs out, so
                // Process is not called again during the delay.
                if(this.doneTimer > 0.0f)
                {
                    this.doneTimer -= Time.deltaTime;
                    if(this.doneTimer <= 0.0f)
                    {
                        this.done = true;
                        this.DoneCallback(onlineIndex);
                    }
                    return;
                }
                if(this.useCustomWait == true)
                {
                    if((this.hasToLandOnSpace == true && movesLeft == 0) || this.hasToLandOnSpace == false)
                    {
                        if(PlayerManager.instance.players[onlineIndex].isLocal == true)
                        {
                            // Requires a dialog to exist whenever useCustomWait is set and this
                            // branch is reached.
                            this.dialog.DoUpdate(onlineIndex);
                            if(PlayerManager.instance.players[onlineIndex].isAI == true)
                            {
                                aiWaitTimer -= Time.deltaTime;
                                // Example: with aiWaitTimer at 1, the AI waits about one second
                                // before choosing, unless the dialog auto-processes.
                                if(this.dialog.autoProcess == false && aiWaitTimer >= 0.0f)
                                {
                                    return;
                                }
                                this.dialog.RunAI(onlineIndex);
                                this.dialog.Process(onlineIndex);
                                // With a nonzero setDoneTime, the tile finishes later through the
                                // countdown branch above.
                                this.SetDone(onlineIndex, this.dialog.setDoneTime);
                            }else{
                                this._inputDelay -= Time.deltaTime;
                                int localIndex = PlayerManager.instance.GetLocalFromOnline(onlineIndex);
                                float axis = ControllerInput.instance.GetAxis("Left Stick X",localIndex);
                                //Horizontal input
                                if(Mathf.Abs(axis) > 0.5f && this._inputDelay <= 0.0f)
                                {
                                    int dir = 1;
                                    if(axis < 0)
                                    {
                                        dir = -1;
                                    }
                                    this.dialog.selectionIndex += dir;
                                    // Wraps the selection: with 3 choices, index 2 plus 1 becomes
                                    // Mathf.Repeat(3, 3) = 0, and 0 minus 1 becomes 2.
                                    this.dialog.selectionIndex = (int)Mathf.Repeat((float)this.dialog.selectionIndex,(float)this.dialog.choices.Count);
                                    this._inputDelay = this.inputDelay;
                                }
                                //Vertical input
                                axis = ControllerInput.instance.GetAxis("Left Stick Y",localIndex);
                                if(Mathf.Abs(axis) > 0.5f && this._inputDelay <= 0.0f)
                                {
                                    int dir = 1;
                                    if(axis < 0)
                                    {
                                        dir = -1;
                                    }
                                    // Vertical input runs opposite to horizontal: a positive Y
                                    // axis moves the selection back by one. Both axes share the
                                    // one cooldown.
                                    this.dialog.selectionIndex -= dir;
                                    this.dialog.selectionIndex = (int)Mathf.Repeat((float)this.dialog.selectionIndex,(float)this.dialog.choices.Count);
                                    this._inputDelay = this.inputDelay;
                                }
                                bool button = ControllerInput.instance.GetButtonDown("A",localIndex);
                                // autoProcess bypasses both the button and the cooldown; either
                                // way, processing only happens while canProcess is true.
                                if((button == true && this._inputDelay <= 0.0f)  || this.dialog.autoProcess == true)
                                {
                                    if(this.dialog.canProcess == true)
                                    {
                                        this._inputDelay = this.inputDelay;
                                        this.dialog.Process(onlineIndex);
                                        
                                        this.SetDone(onlineIndex, this.dialog.setDoneTime);
                                    }
                                }
                            }
                        }else{

                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// A zero delay finishes the tile now; a nonzero delay only starts the countdown that
    /// UpdateTile completes. doneTimer is written in both cases, so a later call replaces a pending
    /// delay.
    /// </summary>
    public void SetDone(int onlineIndex, float doneTimer = 0.0f)
    {
        if(doneTimer == 0.0f)
        {
            this.done = true;
            this.DoneCallback(onlineIndex);
        }
        this.doneTimer = doneTimer;
    }
    /// <summary>
    /// Local players lose dialog visibility once the tile is done; nothing changes for remote
    /// players.
    /// </summary>
    public void DoneCallback(int onlineIndex)
    {
        DLog.Log("BG_Tile::Done callback: " + gameObject.name);
        if(PlayerManager.instance.players[onlineIndex].isLocal == true)
        {
            this.canShowDialog = false;
        }else{

        }
    }
    /// <summary>
    /// Toggles collisions between every wall and every collider on the player and on its ragdoll,
    /// with one Physics.IgnoreCollision call per pair: 4 walls and 10 colliders make 40 calls. The
    /// player must have a NetworkedGooberController with a ragdoll.
    /// </summary>
    public void IgnoreCollisions(int onlineIndex,bool ignore, bool setColor = false)
    {
        GameObject player = PlayerManager.instance.players[onlineIndex].player;
        List<Collider> playerColliders = player.GetComponentsInChildren<Collider>().ToList<Collider>();
        for (int i = 0; i < this.walls.Count; i++)
        {
            for (int j = 0; j < playerColliders.Count; j++)
            {
                Physics.IgnoreCollision(this.walls[i],playerColliders[j],ignore);
            }
        }
        List<Collider> playerRagdollColliders = player.GetComponent<NetworkedGooberController>().ragdoll.gameObject.GetComponentsInChildren<Collider>().ToList<Collider>();      
        for (int i = 0; i < this.walls.Count; i++)
        {
            for (int j = 0; j < playerRagdollColliders.Count; j++)
            {
                Physics.IgnoreCollision(this.walls[i],playerRagdollColliders[j],ignore);
            }
        }
        this.ignoreCollisions[onlineIndex] = ignore;
        
        if(setColor)
        {
            SetTileBorder(onlineIndex);
        }
    }
    public void SetTileBorder(int onlineIndex)
    {
        Renderer r = this.tileBase;
        // Reading Renderer.material gives this renderer its own material instance, so only this
        // tile's border changes.
        r.material.color = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
    }
    public void IgnoreCollisionsNext(int onlineIndex,bool ignore)
    {
        for (int i = 0; i < this.nextTiles.Count; i++)
        {
            this.nextTiles[i].IgnoreCollisions(onlineIndex,ignore);
        }
    }
    public void EndTurn(int onlineIndex)
    {
        // This bonus is sent as board score; the bomb transfers below use isGameScore true.
        if(this.scoreModOnDone != 0)
        {
            BG_ScoreChange ev = BG_ScoreChange.Create();
            ev.onlineIndex = onlineIndex;
            ev.scoreDelta = this.scoreModOnDone;
            ev.isGameScore = false;
            ev.playSFX = true;
            ev.Send();
        }
        if(this.hasTrap == true)
        {
            switch (this.trapType)
            {
                
                case TrapType.BOMB:
                {
                    GameManagerBase.instance.SpawnExplosionVFX(this.transform.position);
                    GameManagerBase.instance.SpawnSmokeVFX(this.transform.position);
                    AudioManager.instance.PlayExplosionSound(this.transform);

                    // An owner stepping on their own bomb still sees the effects but loses
                    // nothing.
                    if(onlineIndex != this.trapOwner)
                    {
                        // Steals at most 500: a victim holding 320 loses 320, and one holding 800
                        // loses 500. The owner gains exactly what the victim loses.
                        int amt = Mathf.Min(500,GameManagerBase.instance.GetPlayerBGScore(onlineIndex));
                        
                        BG_ScoreChange ev = BG_ScoreChange.Create();
                        ev.onlineIndex = this.trapOwner;
                        ev.scoreDelta = amt;
                        ev.isGameScore = true;
                        ev.playSFX = true;
                        ev.Send();

                        BG_ScoreChange ev2 = BG_ScoreChange.Create();
                        ev2.onlineIndex = onlineIndex;
                        ev2.scoreDelta = -amt;
                        ev2.isGameScore = true;
                        ev2.playSFX = true;
                        ev2.Send();

                        // Unlike the two score events, this one is created explicitly for every
                        // peer.
                        BG_StealCoins sc = BG_StealCoins.Create(Bolt.GlobalTargets.Everyone);
                        sc.onlineIndex = this.trapOwner;
                        sc.delta = amt;
                        sc.Send();
                    }
                    break;
                }
            }
        }
    }
    public void PlaceTrap(TrapType type, int owner)
    {
        // Tiles with canHaveTrap false, including battle tiles, refuse traps; a tile already
        // holding a trap keeps the first one.
        if(this.canHaveTrap == false)
        {
            return;
        }
        if(this.hasTrap == false)
        {
            this.hasTrap = true;
            this.trapType = type;
            this.trapOwner = owner;
            // A trapped tile no longer grants its landing bonus.
            this.scoreModOnDone = 0;
            Material m = this.GetComponent<TargetVFX>().r.material;
            m.SetColor("_Color",PlayerManager.instance.colors[PlayerManager.instance.players[owner].PlayerColorIndex].color);
            m.SetTexture("_MainTex",this.bombIcon);
            Color eC = PlayerManager.instance.colors[PlayerManager.instance.players[owner].PlayerColorIndex].color;
            float h = 0;  float s = 0;  float v = 0;
            Color.RGBToHSV(eC,out h,out s,out v);
            // Saturation is forced to a fixed 1.8 regardless of the owner's color, while hue and
            // value are kept.
            s = 1.8f;
            eC = Color.HSVToRGB((float)h,(float)s,(float)v);
            m.SetColor("_EmissionColor",eC);
            // Skips re-adding the record when Start is restoring a trap that is already stored.
            if(GamesManager.instance.boardGameTrapData.ContainsKey(this.tileIndex) == false)
            {
                TrapData td = new TrapData();
                td.owner = owner;
                td.type = type;
                GamesManager.instance.boardGameTrapData.Add(this.tileIndex,td);
            }
        }
    }
    public void ChangeTileType(TileType type)
    {
        // Only the first change for a tile is recorded; later calls still apply the change locally
        // but leave the stored type as it was.
        if(GamesManager.instance.boardGameTileChanges.ContainsKey(this.tileIndex) == false)
        {
            GamesManager.instance.boardGameTileChanges.Add(this.tileIndex,(int)type);
        }
        switch(type)
        {
            case TileType.BATTLE:
            {
                // Battle tiles wait on a dialog, give no bonus, accept no traps and only run when
                // the player lands exactly on them.
                this.useCustomWait = true;
                this.scoreModOnDone = 0;
                this.canHaveTrap = false;
                this.hasToLandOnSpace = true;
                // The dialog is created from battleDialogPrefab as a child of this tile and keeps
                // its world pose on parenting.
                this.dialog = GameObject.Instantiate(this.battleDialogPrefab,this.gameObject.transform,true).gameObject.GetComponent<TileDialog>();
                Vector3 pos = this.dialog.transform.position;
                this.dialog.transform.localPosition = pos;
                Quaternion angle = Quaternion.AngleAxis(36.693f,Vector3.right);
                this.dialog.transform.rotation = angle;
                // Swaps the whole material, replacing any trap coloring set earlier on the same
                // renderer.
                this.GetComponent<TargetVFX>().r.material = this.battleTileMat;
                break;
            }
        }
    }
}
