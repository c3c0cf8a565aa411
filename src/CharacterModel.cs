using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The look of one goober: body colour, up to three worn costumes from PlayerManager.costumes,
/// face expressions, the dissolve of a dead body, and its bones by name.
/// </summary>
public class CharacterModel : MonoBehaviour
{
    /// <summary>
    /// A costume slot and the object currently worn in it (null when empty).
    /// </summary>
    public class CostumeSlot
    {
        public GameObject costume;
    }

    public Color characterColor = Color.white;
    public List<int> costumeToLoad = new List<int>() { 0, 0, 0 };
    public List<CostumeSlot> currentCostume = new List<CostumeSlot>() { new CostumeSlot(), new CostumeSlot(), new CostumeSlot() };
    public List<int> currentCostumeIndex = new List<int>() { -1, -1, -1 };

    public Transform headBone;
    public Transform rootBone;
    public Transform weaponAttachPosition;
    public Dictionary<string, Transform> bones = new Dictionary<string, Transform>();

    /// <summary>
    /// Renderers that take the body colour and dissolve; when empty, every renderer under the model
    /// that is not part of a costume is used.
    /// </summary>
    public List<Renderer> bodyRenderers = new List<Renderer>();
    public Animator faceAnimator;

    public bool doRandomExpressions = true;
    /// <summary>
    /// Raised when a random expression is due; the owner then picks one and calls
    /// ChangeExpression, which lowers it.
    /// </summary>
    public bool changeExpression;
    public Vector2 expressionInterval = new Vector2(1f, 6f);
    public int expression;
    /// <summary>
    /// Playback speed of the face; 0 freezes it (dead goobers).
    /// </summary>
    public float speed = 1f;

    private float expressionTimer;
    private Color appliedColor;
    private bool colorApplied;

    void Awake()
    {
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            if (!bones.ContainsKey(t.name))
            {
                bones.Add(t.name, t);
            }
        }
        if (rootBone == null)
        {
            rootBone = transform;
        }
        if (headBone == null)
        {
            headBone = rootBone;
        }
        if (weaponAttachPosition == null)
        {
            weaponAttachPosition = headBone;
        }
        if (faceAnimator == null)
        {
            Head head = GetComponentInChildren<Head>(true);
            if (head != null)
            {
                faceAnimator = head.headAnimator;
            }
        }
        expressionTimer = Random.Range(expressionInterval.x, expressionInterval.y);
    }

    /// <summary>
    /// Dresses a player's goober from costumeToLoad and characterColor.
    /// </summary>
    public void Initialize(int onlineIndex)
    {
        for (int i = 0; i < costumeToLoad.Count && i < currentCostume.Count; i++)
        {
            ChangeCostume(onlineIndex, costumeToLoad[i], false, i);
        }
        SetColor(characterColor);
        SetDissolve(0f);
    }

    /// <summary>
    /// Dresses a non-player goober: only the first costume slot is used.
    /// </summary>
    public void InitializeNPC()
    {
        ChangeCostume(-1, costumeToLoad[0], true, 0);
        SetColor(characterColor);
        SetDissolve(0f);
    }

    /// <summary>
    /// Replaces what is worn in the slot with PlayerManager.costumes[costumeIndex]: a rigged costume
    /// (with PoseMatchers) follows this model's bones, any other is put on the head. An index outside
    /// the list leaves the slot empty. player and isNPC say who wears it; they do not change what is
    /// worn.
    /// </summary>
    public void ChangeCostume(int player, int costumeIndex, bool isNPC, int slot)
    {
        if (slot < 0 || slot >= currentCostume.Count)
        {
            return;
        }

        CostumeSlot worn = currentCostume[slot];
        if (worn.costume != null)
        {
            Destroy(worn.costume);
            worn.costume = null;
        }
        currentCostumeIndex[slot] = costumeIndex;
        costumeToLoad[slot] = costumeIndex;

        List<Costume> costumes = PlayerManager.instance.costumes;
        if (costumeIndex < 0 || costumeIndex >= costumes.Count)
        {
            return;
        }

        Costume costume = costumes[costumeIndex];
        GameObject obj = costume.prefab != null ? Instantiate(costume.prefab) : new GameObject(costume.name);
        obj.name = costume.name;
        PoseMatcher[] matchers = obj.GetComponentsInChildren<PoseMatcher>(true);
        if (matchers.Length > 0)
        {
            // A rigged costume stays a separate object whose bones copy this model's bones.
            foreach (PoseMatcher matcher in matchers)
            {
                matcher.model = this;
            }
        }
        else
        {
            obj.transform.SetParent(headBone, false);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
        }
        worn.costume = obj;
    }

    public void SetColor(Color color)
    {
        characterColor = color;
        foreach (Renderer r in BodyRenderers())
        {
            r.material.color = color;
        }
        appliedColor = color;
        colorApplied = true;
    }

    public void ChangeExpression(int face)
    {
        expression = face;
        changeExpression = false;
        if (faceAnimator != null)
        {
            faceAnimator.SetInteger("Anim", face);
            faceAnimator.SetTrigger("ChangeAnim");
        }
    }

    /// <summary>
    /// Holds one face animation; callers turn doRandomExpressions off first so it stays.
    /// </summary>
    public void SetFaceAnimation(int face)
    {
        ChangeExpression(face);
    }

    /// <summary>
    /// 0 is the whole body, 1 fully dissolved; costumes dissolve with it.
    /// </summary>
    public void SetDissolve(float amount)
    {
        List<Renderer> renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
        foreach (CostumeSlot slot in currentCostume)
        {
            if (slot.costume != null)
            {
                renderers.AddRange(slot.costume.GetComponentsInChildren<Renderer>());
            }
        }
        foreach (Renderer r in renderers)
        {
            r.material.SetFloat("_Dissolve", amount);
        }
    }

    void Update()
    {
        // A colour assigned to characterColor directly shows from the next frame.
        if (!colorApplied || characterColor != appliedColor)
        {
            SetColor(characterColor);
        }

        if (faceAnimator != null)
        {
            faceAnimator.speed = speed;
        }

        if (doRandomExpressions && speed > 0f)
        {
            expressionTimer -= Time.deltaTime;
            if (expressionTimer <= 0f)
            {
                expressionTimer = Random.Range(expressionInterval.x, expressionInterval.y);
                changeExpression = true;
            }
        }
    }

    private List<Renderer> BodyRenderers()
    {
        if (bodyRenderers.Count > 0)
        {
            return bodyRenderers;
        }

        List<Renderer> found = new List<Renderer>();
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            bool inCostume = false;
            foreach (CostumeSlot slot in currentCostume)
            {
                for (Transform t = r.transform; t != null && slot.costume != null; t = t.parent)
                {
                    if (t == slot.costume.transform)
                    {
                        inCostume = true;
                    }
                }
            }
            if (!inCostume)
            {
                found.Add(r);
            }
        }
        return found;
    }
}
