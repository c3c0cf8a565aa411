/*
 * Starts scene changes behind a transition. LoadLevel loads the transition scene additively, finds
 * its tagged TransitionController and hands it the target scene, which the controller then loads
 * itself. isLoadingLevel blocks a second transition until the controller clears it at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionManager : MonoBehaviour {
    public static TransitionManager instance;

    public bool isLoadingLevel;
    public TransitionController transitionController;

    public bool logSceneName;
    /// <summary>
    /// Set only by the overload with the instant flag; the overload taking a transition name reads
    /// whatever was last stored.
    /// </summary>
    private bool forceInstant; 
    private void Awake() {
        instance = this;
    }
    public void Update() {
        if(logSceneName) {
            Debug.Log("Current loaded level: " + Application.loadedLevelName);
        }
    }

    public void LoadLevel(string transition, string levelName, bool online) {
        ProgressionManager.instance.HideText();
        DLog.Log(string.Format("Trying To load scene {0}", levelName));
        StartCoroutine(LoadLevelCoroutine(transition, levelName, online));
    }

    public void LoadSceneRequest(string levelName) {
        if(BoltNetwork.isServer) {
            DLog.Log("LoadSceneRequest server " + levelName);
            // Sent only from the server, addressed to the server.
            var m = StartLoadScene.Create(Bolt.GlobalTargets.OnlyServer);
            m.scene = levelName;
            m.Send();
        }
    }

    public void LoadLevel(string levelName, bool instant = false, bool online = false) {
        forceInstant = instant;
        LoadLevel("FadeTransition", levelName, online);
    }

    /// <summary>
    /// Does nothing while a transition is running, so overlapping requests are dropped.
    /// </summary>
    IEnumerator LoadLevelCoroutine(string transition, string levelName, bool online) {
        if(!isLoadingLevel) {
            isLoadingLevel = true;
            DLog.Log("Loading Transition");
            AsyncOperation lla = SceneManager.LoadSceneAsync(transition, LoadSceneMode.Additive);

            // Waits for the additive load so the tagged object exists before the search.
            yield return lla;
            DLog.Log("Transition loaded");

            GameObject transitionGameObject = GameObject.FindGameObjectWithTag("Transition");
            if(transitionGameObject == null) {
                Debug.LogError("Transition Error.. couldn't find the transition object we just added");
            }
            transitionController = transitionGameObject.GetComponent<TransitionController>();
            if(transitionController == null) {
                Debug.LogError("Transition Error.. couldn't find the transitionController object");
            }
            transitionController.sceneToLoad = levelName;
            transitionController.online = online;

            if(forceInstant) {
                // Starting at 1 skips the fade-in, so the controller begins loading on its first
                // Update.
                transitionController.time = 1f;
            }
        }        
    }
}
