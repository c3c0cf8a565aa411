using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a board scene's cutscenes one after another from a queue of element indices. An element
/// shows its text (revealed by its TextReveal) and points the board camera at its cameraTarget.
/// It is done after duration seconds, or, when it waits for the game (waitForGame), once the
/// board sets isDone; a done element moves on after its duration, or at once when the board also
/// sets forceNext. cutscenesDone turns true when the queue runs out.
/// </summary>
public class BG_CutsceneManager : MonoBehaviour
{
    [System.Serializable]
    public class CutsceneElement
    {
        public string id;
        public float duration = 2f;
        public bool waitForGame;
        public GameObject textObject;
        public Transform cameraTarget;
        public bool isDone;
        public bool forceNext;
        public float time;
    }

    public static BG_CutsceneManager instance;

    public List<CutsceneElement> elements = new List<CutsceneElement>();
    public CutsceneElement activeElement;
    public bool cutscenesDone;

    private readonly Queue<int> queue = new Queue<int>();

    private void Awake()
    {
        instance = this;
        foreach (CutsceneElement e in elements)
        {
            if (e.textObject != null)
            {
                e.textObject.SetActive(false);
            }
        }
    }

    public void AddCutscene(int index)
    {
        queue.Enqueue(index);
    }

    /// <summary>
    /// Advances the cutscenes by one frame; the board calls it from its Update.
    /// </summary>
    public void DoUpdate()
    {
        if (activeElement == null)
        {
            if (queue.Count == 0)
            {
                cutscenesDone = true;
                return;
            }
            Begin(elements[queue.Dequeue()]);
        }

        CutsceneElement e = activeElement;
        e.time += Time.deltaTime;
        if (!e.waitForGame && e.time >= e.duration && TextRevealed(e))
        {
            e.isDone = true;
        }
        if (e.isDone && (e.forceNext || e.time >= e.duration))
        {
            End(e);
            activeElement = null;
            if (queue.Count == 0)
            {
                cutscenesDone = true;
            }
            else
            {
                Begin(elements[queue.Dequeue()]);
            }
        }
    }

    private void Begin(CutsceneElement e)
    {
        e.time = 0f;
        e.isDone = false;
        e.forceNext = false;
        activeElement = e;
        cutscenesDone = false;
        if (e.textObject != null)
        {
            e.textObject.SetActive(true);
            TextReveal reveal = e.textObject.GetComponent<TextReveal>();
            if (reveal != null)
            {
                reveal.Reset();
                reveal.StartRevealCoroutine();
            }
        }
    }

    private void End(CutsceneElement e)
    {
        if (e.textObject != null)
        {
            e.textObject.SetActive(false);
        }
    }

    private static bool TextRevealed(CutsceneElement e)
    {
        if (e.textObject == null)
        {
            return true;
        }
        TextReveal reveal = e.textObject.GetComponent<TextReveal>();
        return reveal == null || reveal.revealDone;
    }
}
