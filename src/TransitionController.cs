/*
 * Drives one screen transition over three seconds of the global clock: fade in from 0 to 1, load
 * the target scene at 1, hold while covered, then fade out from 2 to 3 and destroy itself.
 * DontDestroyOnLoad keeps it alive through the scene change it triggers. Offline it loads the
 * scene directly; online the server asks Bolt to load it and BoltLoad marks it loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Chronos;

public class TransitionController : MonoBehaviour {
    public Image transitionImage;
    public bool loaded = false;
    public float time = 0;
    public string sceneToLoad;

    public bool online;
    public Color color = new Color(1, 1, 1, 1);
    public float transitionSpeed = 1f;
    public float loadingWait = 1f;

    private GlobalClock c;
    public bool waitingForBoltLoad;
    public float transTime;
    public bool calledLoadScene;

    public void Awake() {
        DontDestroyOnLoad(this.gameObject);
        c = Chronos.Singleton<Timekeeper>.instance.Clock("Global Time");
    }

    public void BoltLoad() { 
        if(waitingForBoltLoad) {
            loaded = true; waitingForBoltLoad = false;
        }
    }
    public void Update() {
        float dt = c.deltaTime;
        time += dt;
        time = Mathf.Clamp(time, 0f, 3f);

        // Until loaded, time cannot pass 1, so the screen stays covered however long the load
        // takes.
        if(!loaded) time = Mathf.Clamp01(time);

        if(time <= 1f) {
            transTime = time;
        }else if(time > 1f && time < 2f) {
            transTime = 1f;
        } else {
            // e.g. time 2.5 gives 0.5, fading back out.
            transTime = (1f - (time - 2f));
        }


        if(online) {
            waitingForBoltLoad = true;
        }

        if(time >= 1f && !loaded) {
            if(!online) {
                DLog.Log("Loading scene: SceneManager.LoadScene");
                SceneManager.LoadScene(sceneToLoad);
                loaded = true;
            } else {
                waitingForBoltLoad = true;
                if(BoltNetwork.isServer && !calledLoadScene) {
                    // Guards so the server asks Bolt to load only once.
                    calledLoadScene = true;
                    DLog.Log("Loading scene: BoltNetwork.LoadScene");
                    BoltNetwork.LoadScene(sceneToLoad);
                }
            }
        }

        transitionImage.material.SetColor("_Color", color);
        transitionImage.material.SetFloat("_Transition", Mathf.Clamp01(transTime));

        if(time >= 3f && loaded){
            // Clearing the flag lets the manager start the next transition.
            TransitionManager.instance.isLoadingLevel = false;
            DestroyImmediate(this.gameObject);
        }
    }
}
