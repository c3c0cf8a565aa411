using System.Collections.Generic;
using UnityEngine;
using Chronos;

/// <summary>
/// A minigame that ends when its countdown, in Chronos "Global Time", runs out.
/// </summary>
public class TimerGameManager : GameManagerBase {
    public float timer = 30f;
    // Start is called before the first frame update
    public override void Start() {
        base.Start();
    }

    // Update is called once per frame
    public override void Update() {
        base.Update();
        // Uses the Chronos global clock, so pausing or scaling that clock also stretches the
        // timer.
        timer -= Singleton<Timekeeper>.instance.Clock("Global Time").deltaTime;
        if(timer <= 0f) {
            // GameOver is called every frame once the timer is at or below zero; all four entries
            // are 0.
            GameOver(new List<int>() { 0, 0, 0, 0 });
        }
    }
}
