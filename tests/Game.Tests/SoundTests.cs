using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests
{
    // The README's sound run (Jumpman from the start): the lobby's music plays at its volume times the options' music
    // volume; the round's music at the options' volume, its speed rising by the games' rule, 1 + 0.5 x gameTime / limit;
    // seat 0's jumps sound on its goober, positional, at sfx x jump volume x 0.8 (held at 1). The asset is ticked each frame.
    [Fact]
    public void TheGameSetsEachSoundsClipVolumeAndPitchAndTheMusicFollowsTheOptionsAndTheTempo()
    {
        var played = new List<(AudioSource source, AudioClip clip, float volume, Transform follows)>();
        System.Action<AudioSource, AudioClip, float> onPlayed = (s, c, v) => played.Add((s, c, v, s.GetComponent<AudioManagerClip>()?.trans));
        AudioSource.Played += onPlayed;
        try
        {
            using (var run = HostRun.Game("jumpman.txt"))
            {
                Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f));
                AudioManager audio = AudioManager.instance;
                run.Until(() => false, 1f);
                AudioSource menu = played.Single(p => p.clip == audio.menuMusic).source;
                Assert.Equal(audio.menuMusicVolume * audio.gameMusicVolume, menu.volume, 3);
                Assert.True(menu.loop && menu.spatialBlend == 0f);
                audio.globalVolumeScale = 0.5f;
                run.Until(() => false, 0.05f);
                Assert.Equal(0.5f, AudioListener.volume);

                var game = run.Started<GameManager_Jumpman>();
                Assert.True(run.Until(() => game.gameTime > game.timeLimit / 2f, 40f));
                AudioSource music = game.musicClip.source;
                Assert.Equal(audio.defaultGameMusic, music.clip);
                Assert.Equal(audio.gameMusicVolume, music.volume, 3);
                Assert.InRange(music.pitch - (1f + game.gameTime / game.timeLimit * 0.5f), -0.01f, 0.01f);

                Transform seat0 = PlayerManager.instance.players[0].player.transform;
                Assert.Contains(played, p => p.clip == audio.jumpSFX && p.source.spatialBlend == 1f
                    && p.volume == Mathf.Min(1f, audio.sfxVolume * audio.jumpVolume * 0.8f)
                    && p.source.pitch == 1f && p.follows != null && p.follows.root == seat0.root);
                run.UntilConfirmed("Jumpman");
                run.AssertNoExceptions();
            }
        }
        finally
        {
            AudioSource.Played -= onPlayed;
        }
    }

    // Where and how loud a sound plays by its mode: positional (full 3D, its volume and pitch), flat (2D, times the
    // split-screen multiplier 0.1), and fake 3D, flat at (1 - d / 5) x volume by the distance d to the nearest player,
    // silent beyond 5.
    [Theory]
    [InlineData("3D", 0f, 0.5f, 1f)]
    [InlineData("flat", 0f, 0.1f, 0f)]
    [InlineData("fake 3D", 3f, 0.4f, 0f)]
    [InlineData("fake 3D", 6f, 0f, 0f)]
    public void ASoundPlaysWhereAndHowLoudItsModeSays(string mode, float distance, float volume, float blend)
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f));
            AudioManager audio = AudioManager.instance;
            var near = new GameObject("Player").transform;
            var far = new GameObject("Other Player").transform;
            far.position = new Vector3(0f, 0f, 50f);
            audio.players = new List<Transform> { far, near, null, null };
            var at = new GameObject("Source").transform;
            at.position = new Vector3(distance, 0f, 0f);
            GameObject sound = mode == "3D" ? audio.CreateSoundAtPosition(audio.jumpSFX, at, 0.5f, false, 1.2f)
                : mode == "flat" ? audio.CreateSoundAtPosition2D(audio.jumpSFX, at, 1f)
                : audio.CreateSoundAtPositionFake3D(audio.jumpSFX, at, 1f);
            AudioSource source = sound.GetComponent<AudioSource>();
            run.Until(() => false, 0.1f);
            Assert.Equal(volume, source.volume, 3);
            Assert.Equal(blend, source.spatialBlend);
            Assert.Equal(mode == "3D" ? 1.2f : 1f, source.pitch);
            Assert.Equal(mode == "fake 3D" && distance < 5f ? 1 : -1, sound.GetComponent<Fake3DVolumeControl>().enabled ? sound.GetComponent<Fake3DVolumeControl>().playerNum : -1);
            run.AssertNoExceptions();
        }
    }

    // The asset's tick counts the UI delay down a frame at a time: a click within five frames of the last is dropped,
    // and one after plays.
    [Fact]
    public void AUiClickIsDroppedWithinFiveFramesOfTheLast()
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f));
            AudioManager audio = AudioManager.instance;
            run.Until(() => false, 0.5f);
            int before = audio.numUISounds;
            audio.PlayUIClick(Camera.main.transform);
            run.Until(() => false, 0.2f);
            audio.PlayUIClick(Camera.main.transform);
            Assert.Equal(before + 1, audio.numUISounds);
            run.Until(() => false, 0.1f);
            audio.PlayUIClick(Camera.main.transform);
            Assert.Equal(before + 2, audio.numUISounds);
            run.AssertNoExceptions();
        }
    }

    // The options' audio setting (0-100) sets the music and sfx volumes, which the lobby's music follows at once.
    [Fact]
    public void TheLobbyMusicFollowsTheOptionsMusicVolume()
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f));
            run.Until(() => false, 0.5f);
            OptionsManager.instance.ApplyAudio(50, 25);
            run.Until(() => false, 0.1f);
            CharacterSetupGame lobby = (CharacterSetupGame)GameManagerBase.instance;
            Assert.Equal(0.15f, lobby.menuMusic.volume, 3);
            Assert.Equal(0.5f, AudioManager.instance.sfxVolume, 3);
            Assert.Equal(0.15f, PlayerPrefs.GetFloat("Music"), 3);
            run.AssertNoExceptions();
        }
    }
}
