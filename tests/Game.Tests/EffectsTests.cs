using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests
{
    private static Color TimeLeft(float fill)
    {
        return Color.Lerp(Color.red, Color.green, fill);
    }

    // From the start: Boulder Dash from the lobby, as its README command plays it. Each rock that lands on the ramp or
    // the floor shakes the camera (intensity 0.2 for 2 s, shrinking with the time left) from its rest at the rig; the clock
    // and its time take the colour of the time left; the camera's colour flash blits through its material every frame;
    // the head rock a downed seat steers wears that seat's colour and one face at a time.
    [Fact]
    public void BoulderDashShakesTheScreenAndColoursItsClockFromTheLobby()
    {
        using (var run = HostRun.Game("boulderdash.txt"))
        {
            Assert.True(run.Until(() => HostRun.InScene("BoulderDash"), 60f));
            var game = (GameManager_BoulderDash)GameManagerBase.instance;
            Transform camera = ScreenShake.instance.camera.transform;
            float shaken = 0f;
            bool headSeen = false;
            Assert.True(run.Until(() =>
            {
                Vector3 offset = camera.localPosition;
                Assert.True(offset.x >= 0f && offset.y >= 0f && offset.z >= 0f && offset.magnitude <= 1.7321f * 0.2f * 2f * 0.25f, offset.ToString());
                shaken = Mathf.Max(shaken, offset.magnitude);
                if (game.gameStarted)
                {
                    Assert.Equal(TimeLeft(game.gameTimerClock.fillAmount), game.gameTimerClock.color);
                    Assert.Equal(TimeLeft(game.gameTimerClock.fillAmount), game.gameTimer.color);
                }
                Assert.Contains(Graphics.blits, m => m.name == "Color Flash");
                foreach (GameObject head in game.headRocks.Where(h => h != null))
                {
                    int seat = head.GetComponent<SetHeadColor>().player;
                    Assert.Equal(PlayerManager.instance.players[seat].playerColor, head.GetComponent<Head>().head.GetComponent<Renderer>().material.color);
                    Assert.Single(head.GetComponent<SetSingleChildVisible>().children, f => f.activeSelf);
                    headSeen = true;
                }
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f));
            Assert.True(shaken > 0f);
            Assert.True(headSeen);
            Assert.True(game.gameTimerClock.fillAmount < 1f);
            run.AssertNoExceptions();
        }
    }

    // ScreenShake: a shake lasts twice its duration, each axis a random 0..intensity x 0.25 (times the time left when it
    // scales), and the camera is back at its rest when it ends; with the option off no shake moves the camera.
    // ScreenShaker shakes at its intensity for 1 (2 s), scaled.
    [Theory]
    [InlineData(false, true)]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void AShakeJittersTheCameraForTwiceItsDuration(bool fromShaker, bool option)
    {
        using (var run = new HostRun(""))
        {
            AvalancheTests.StartRound<GameManager_GooberGrab>(run, 0, "GooberGrab", false);
            OptionsManager.instance.useScreenshake = option;
            Transform camera = ScreenShake.instance.camera.transform;
            if (fromShaker) new GameObject("Burst").AddComponent<ScreenShaker>().intensity = 4f;
            else ScreenShake.instance.Shake(4f, 1f);
            float start = GameHost.Now, most = 0f;
            run.Until(() =>
            {
                float left = 2f - (GameHost.Now - start);
                float bound = 4f * 0.25f * (fromShaker ? Mathf.Max(left, 0f) + 0.05f : 1f);
                Assert.True(new[] { camera.localPosition.x, camera.localPosition.y, camera.localPosition.z }.All(v => v >= 0f && v <= bound));
                most = Mathf.Max(most, camera.localPosition.magnitude);
                return false;
            }, 1.9f);
            Assert.Equal(option, most > 0f);
            run.Until(() => false, 0.2f);
            Assert.Equal(Vector3.zero, camera.localPosition);
            run.AssertNoExceptions();
        }
    }

    // The motion: a score popup drifts up 1 a second, its text pinned a unit above it; the countdown shrinks along its
    // curve from twice its size; the winner's sparkle bobs 0.2 about where it came and looks at the camera. A goober wearing the rigged helmet has it apart, its "Head" on the head bone and on the layer nothing
    // hits; the helmet goes with the goober.
    [Fact]
    public void TheCosmeticsMoveAsTheirRulesSay()
    {
        using (var run = new HostRun(""))
        {
            var game = AvalancheTests.StartRound<GameManager_BoulderDash>(run, 23, "BoulderDash", false);
            game._spawnTimer = game.spawnTimer = 1000f;
            game.scoresText.CreatePopup("+200", new Vector3(0f, 2f, 0f), game.canvas.transform, Color.white, false);
            GameObject popup = game.scoresText.popups.Last().transform.parent.gameObject;
            GameObject countdown = Object.Instantiate(game.countdownPrefab);
            GameObject sparkle = Object.Instantiate(game.winnerVFXPrefab, new Vector3(1f, 3f, 0f), Quaternion.identity);
            float wave = sparkle.GetComponent<ConstantWave>().deg;
            CharacterModel model = game.controllers[0].model;
            model.ChangeCostume(0, PlayerManager.instance.costumes.Count - 1, false, 0);
            GameObject helmet = model.currentCostume[0].costume;
            popup.transform.GetChild(0).localPosition = Vector3.zero;

            float start = GameHost.Now;
            run.Until(() => GameHost.Now - start >= 0.25f, 1f);
            float t = GameHost.Now - start;
            Assert.InRange(popup.transform.position.y, 2f + t - 0.06f, 2f + t);
            Assert.Equal(new Vector3(0f, 1f, 0f), popup.transform.GetChild(0).localPosition);
            Assert.InRange(countdown.transform.localScale.x, 2f - 2f * t - 0.11f, 2f - 2f * t + 0.01f);
            float deg = sparkle.GetComponent<ConstantWave>().deg;
            Assert.NotEqual(wave, deg);
            Assert.Equal(3f + 0.2f * Mathf.Cos(deg * Mathf.Deg2Rad), sparkle.transform.position.y, 4);
            Vector3 toCamera = (Camera.main.transform.position - sparkle.transform.position).normalized;
            Assert.True(Vector3.Dot(sparkle.transform.forward, toCamera) > 0.999f);

            Assert.Null(helmet.transform.parent);
            Transform bone = model.bones["Head"];
            Assert.Equal(bone.position, helmet.transform.GetChild(0).position);
            Assert.Equal(LayerMask.NameToLayer("IgnoreEverything"), helmet.transform.GetChild(0).gameObject.layer);
            Object.Destroy(model.gameObject);
            run.Until(() => false, 0.2f);
            Assert.True(helmet == null);
            run.AssertNoExceptions();
        }
    }

    // The colours: "the winner is" through the hues at 0.8 turns a second; the winner's name between sizes 60 and 72 on
    // the sine of its phase; a head rock dealt to a seat in
    // that seat's colour from the start, not the palette's colour of that number; a head's face animation shows that face
    // alone, and a face it does not have hides them all and throws.
    [Fact]
    public void TheCosmeticsColourAsTheirRulesSay()
    {
        using (var run = new HostRun(""))
        {
            var game = AvalancheTests.StartRound<GameManager_BoulderDash>(run, 23, "BoulderDash", false, true);
            game._spawnTimer = game.spawnTimer = 1000f;
            GameObject banner = Object.Instantiate(game.winnerTextPrefab);
            WinnerCanvas words = banner.GetComponent<WinnerCanvas>();
            float start = GameHost.Now;
            run.Until(() => false, 0.5f);
            float t = GameHost.Now - start;
            Color.RGBToHSV(words.theWinnerIs.color, out float hue, out _, out _);
            Assert.InRange(hue, (0.8f * t - 0.05f) % 1f, (0.8f * t) % 1f + 0.001f);
            float deg = words.winnerName.GetComponent<FontSizeWave>().deg;
            Assert.Equal(60f + (Mathf.Sin(deg * Mathf.Deg2Rad) + 1f) / 2f * 12f, words.winnerName.fontSize, 3);

            Assert.NotEqual(PlayerManager.instance.colors[1].color, PlayerManager.instance.players[1].playerColor);
            GameObject head = game.SpawnHead(1);
            Assert.Equal(PlayerManager.instance.players[1].playerColor, head.GetComponent<Head>().head.GetComponent<Renderer>().material.color);
            Animator faces = head.GetComponent<Head>().headAnimator;
            faces.SetInteger("Anim", 4);
            faces.SetTrigger("ChangeAnim");
            run.Until(() => false, 0.05f);
            var children = head.GetComponent<SetSingleChildVisible>().children;
            Assert.Equal(new[] { 4 }, Enumerable.Range(0, children.Count).Where(i => children[i].activeSelf));
            Assert.ThrowsAny<System.ArgumentOutOfRangeException>(() => head.GetComponent<SetSingleChildVisible>().SetVisible(children.Count));
            Assert.DoesNotContain(children, f => f.activeSelf);
            run.AssertNoExceptions();
        }
    }

    // The mass is the density times the colliders' volume at the object's scale: a radius scales with the scale's
    // largest axis (a sphere of 0.5 at scale 2 is one of 1, 4/3 pi), a capsule's height with its own axis, and a mesh
    // is its world bounding box, which holds the scale already (a unit mesh at scale 2 is 8).
    [Theory]
    [InlineData("sphere", 4f / 3f * Mathf.PI)]
    [InlineData("capsule", 4f / 3f * Mathf.PI + 2f * Mathf.PI)]
    [InlineData("mesh", 8f)]
    public void TheMassIsTheDensityTimesTheScaledVolume(string shape, float volume)
    {
        using (new HostRun(""))
        {
            var go = new GameObject("Weight");
            go.SetActive(false);
            go.transform.localScale = new Vector3(2f, 2f, 2f);
            go.AddComponent<Rigidbody>();
            if (shape == "sphere") go.AddComponent<SphereCollider>().radius = 0.5f;
            else if (shape == "mesh") go.AddComponent<MeshCollider>();
            else
            {
                CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
                capsule.radius = 0.5f;
                capsule.height = 2f;
                capsule.direction = 1;
            }
            go.AddComponent<RigidbodyMassCalculator>().density = 3f;
            go.SetActive(true);
            Assert.Equal(3f * volume, go.GetComponent<Rigidbody>().mass, 3);
        }
    }
}
