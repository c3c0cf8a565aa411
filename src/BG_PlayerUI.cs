/*
 * Drives one player's board-game HUD panel. Setup binds it to an online player index and fills in
 * the name, score, trophies and a half-transparent background in the player's color. Each frame,
 * Update refreshes trophies and the held-item icon from shared game state, eases the shown score
 * toward the real score, and animates any active points and trophy popups. DoPointsPopup and
 * DoTrophyPopup restart a popup by resetting its opacity, its one-second timer and its start
 * height, and Update then drifts and fades it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class BG_PlayerUI : MonoBehaviour
{
    public Image backgroundPanel;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI playerPoints;
    public TextMeshProUGUI playerTrophies;
    public RenderTexture playerRT;
    int displayedPoints = 0;
    bool setup = false;
    /// <summary>
    /// Stays -1 until Setup runs, and Update does nothing while it is -1.
    /// </summary>
    int onlineIndex = -1;
    public float lerpSpeed = 1.0f;
    float lerpTime = 0.0f;
    bool lerping = false;
    /// <summary>
    /// Score shown when the current easing began; the ease runs from this value to the newest
    /// score.
    /// </summary>
    int lastDisplayedPoints = 0;
    public TextMeshProUGUI pointsPopup;
    public RawImage pointsPopupImg;
    /// <summary>
    /// Counts down in seconds while the popup fades. With the default of 1, the popup fades once
    /// right after the panel starts updating.
    /// </summary>
    public float pointsPopupTimer = 1.0f;
    /// <summary>
    /// Only the sign is used: a positive value makes the popup rise, and zero or a negative value
    /// makes it sink.
    /// </summary>
    public int lastPoints = 1;
    public float popupLerpSpeed = 1.0f;
    public TextMeshProUGUI trophyPopup;
    public RawImage trophyPopupImg;
    public float trophyPopupTimer = 1.0f;
    public int lastTrophy = 1;
    public RawImage itemIcon;
    public void Setup(int onlineIndex)
    {
        this.setup = true;
        this.onlineIndex = onlineIndex;
        this.displayedPoints = GameManagerBase.instance.GetPlayerBGScore(onlineIndex);
        playerName.text = PlayerManager.instance.players[onlineIndex].playerName;
        playerPoints.text = displayedPoints.ToString();
        playerTrophies.text = PlayerManager.instance.networkData.state.boardPlayerTrophies[onlineIndex].ToString();
        Color c = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
        // Half alpha keeps the panel see-through while it is tinted in the player's color.
        c.a = 0.5f;
        backgroundPanel.color = c;
        itemIcon.gameObject.SetActive(false);
    }
    public void Update()
    {
        if(this.onlineIndex == -1)
        {
            return;
        }
        if(setup == false)
        {
            return;
        }
        // Frames are skipped until the networked state entity is attached, because the trophy
        // array below is read from its state.
        if(PlayerManager.instance.networkData.entity.isAttached == false)
        {
            return;
        }
        playerTrophies.text = PlayerManager.instance.networkData.state.boardPlayerTrophies[onlineIndex].ToString();
        // -1 means the player holds no item; any other value indexes the item database for its
        // icon.
        int itemIdx = GamesManager.instance.boardGameHasItem[onlineIndex];
        if(itemIdx == -1)
        {
            this.itemIcon.gameObject.SetActive(false);
        }else{
            itemIcon.gameObject.SetActive(true);
            itemIcon.texture = GameManagerBase.instance.itemDatabase[itemIdx].icon;
        }
        int newScore = GameManagerBase.instance.GetPlayerBGScore(onlineIndex);
        if(newScore != displayedPoints)
        {
            // Only the first frame of a change captures the start value. A score that changes
            // again mid-ease keeps the same start and just retargets.
            if(lerping == false)
            {
                lastDisplayedPoints = displayedPoints;
            }
            lerping = true;
            lerpTime += Time.deltaTime * lerpSpeed;
            lerpTime = Mathf.Clamp01(lerpTime);
            // Example: going from 100 to 300 with lerpSpeed 1 and a 0.02 s frame, lerpTime is 0.02
            // and the shown value is (int)(100 + 200 × 0.02) = 104. After about one second
            // lerpTime clamps to 1 and the exact target shows.
            displayedPoints = (int)Mathf.Lerp((float)lastDisplayedPoints,(float)newScore,lerpTime);
            if(lerpTime >= 1.0f)
            {
                lerping = false;
                lerpTime = 0.0f;
            }
            playerPoints.text = displayedPoints.ToString();
        }
        // A missing points popup image also ends the frame here, so the trophy popup below is not
        // animated in that case.
        if(pointsPopupImg == null)
        {
            return;
        }
        // Runs until the timer drops below zero. The alpha below equals the remaining time, so the
        // popup fades linearly from opaque to clear over one second.
        if(pointsPopupTimer >= 0.0f)
        {
            pointsPopupTimer -= Time.deltaTime;
            Vector3 p = pointsPopupImg.transform.localPosition;
            float m = 0.0f;
            if(lastPoints > 0.0f)
            {
                m = 1.0f;
            }else{
                m = -1.0f;
            }
            p.y += Time.deltaTime * popupLerpSpeed * m;
            pointsPopupImg.transform.localPosition = p;
            float l = pointsPopupTimer;
            Color c = pointsPopup.color;
            c.a = l;
            pointsPopup.color = c;
            pointsPopupImg.color = c;
        }
        if(trophyPopupImg == null)
        {
            return;
        }
        if(trophyPopupTimer >= 0.0f)
        {
            trophyPopupTimer -= Time.deltaTime;
            Vector3 p = trophyPopupImg.transform.localPosition;
            float m = 0.0f;
            if(lastTrophy > 0.0f)
            {
                m = 1.0f;
            }else{
                m = -1.0f;
            }
            p.y += Time.deltaTime * popupLerpSpeed * m;
            trophyPopupImg.transform.localPosition = p;
            float l = trophyPopupTimer;
            Color c = trophyPopup.color;
            c.a = l;
            trophyPopup.color = c;
            trophyPopupImg.color = c;
        }
    }
    public void DoPointsPopup(int score)
    {
        if(pointsPopupImg == null)
        {
            return;
        }
        this.lastPoints = score;
        this.pointsPopupImg.gameObject.SetActive(true);
        pointsPopup.text = score.ToString();
        Color c = pointsPopup.color;
        c.a = 1.0f;
        pointsPopup.color = c;
        pointsPopupImg.color = c;
        // Matches the alpha reset above, so Update fades the popup from 1 to 0 over one second.
        this.pointsPopupTimer = 1.0f;
        Vector3 p = pointsPopupImg.transform.localPosition;
        // Gains start lower, at -150 local units, and rise; losses start at -75 and sink.
        if(lastPoints > 0)
        {
            p.y = -150.0f;
        }else{
            p.y = -75.0f;
        }
        pointsPopupImg.transform.localPosition = p;
    }
    public void DoTrophyPopup(int delta)
    {
        if(trophyPopupImg == null)
        {
            return;
        }  
        // Uses the same start heights and timing as the points popup. Only color, position and
        // timer are reset here, not the text.
        this.lastTrophy = delta;
        this.trophyPopupImg.gameObject.SetActive(true);
        Color c = trophyPopup.color;
        c.a = 1.0f;
        trophyPopup.color = c;
        trophyPopupImg.color = c;
        this.trophyPopupTimer = 1.0f;
        Vector3 p = trophyPopupImg.transform.localPosition;
        if(lastTrophy > 0)
        {
            p.y = -150.0f;
        }else{
            p.y = -75.0f;
        }
        trophyPopupImg.transform.localPosition = p;
    }

}
