/*
 * Checks the pieces the jobs are built on, each in a level whose intro has been skipped with Q.
 * Each test acts on one object directly, by calling its method, placing it or instantiating it. It
 * then adds frames with Run and reads volumes, positions, materials or the printout. Timings are
 * checked against the number of seconds run, usually with a range or a few decimals.
 */
using UnityEngine;
using Xunit;
using static Game;

// The parts the jobs rest on: audio, sprite animation, the props.
public class PartTests
{
    /// <summary>
    /// Reads one of the audio singleton's private GameObject fields by reflection and returns that
    /// object's AudioSource.
    /// </summary>
    static AudioSource Source(string field) => Field<GameObject>(GameAudio._, field).audio;

    [Fact]
    public void MusicStatesSetTheVolumesTheyComputeAndDuckingLowersTheMusic()
    {
        Play(1, SkipIntro, 1.2f); // the intro's end starts the music and the fighting outside
        var audio = GameAudio._;
        Run(5);
        // Five seconds on, the background music sits at 0.4 and the fighting outside at full
        // volume.
        Assert.Equal(0.4f, Source("backgroundMusicObject").volume, 2);
        Assert.Equal(1f, Source("backgroundFightingObject").volume, 2);

        // Tada ducks the music: one second later it is between 0.12 and 0.3, and four seconds
        // after that it is back near 0.4.
        audio.Tada();
        Run(1);
        Assert.InRange(Source("backgroundMusicObject").volume, 0.12f, 0.3f);
        Run(4);
        Assert.InRange(Source("backgroundMusicObject").volume, 0.38f, 0.4f);

        // Within about two seconds the background falls to 0 and the fight music rises to 0.8.
        audio.FightMusicStart();
        Run(2.1f);
        Assert.Equal(0f, Source("backgroundMusicObject").volume, 3);
        Assert.Equal(0.8f, Source("fightMusicObject").volume, 3);

        // Coming back from the fight reverses that crossfade.
        audio.BackgroundMusicFromFight();
        Run(2.1f);
        Assert.InRange(Source("backgroundMusicObject").volume, 0.38f, 0.4f);
        Assert.Equal(0f, Source("fightMusicObject").volume, 3);

        audio.GameOverMusic();
        Run(2.1f);
        Assert.Equal(1f, Source("gameOverMusicObject").volume, 3);

        // Fade-out and stop both reach 0 within about five seconds.
        audio.BackgroundMusicFadeOut();
        audio.BackgroundFightingStop();
        Run(5.1f);
        Assert.Equal(0f, Source("backgroundMusicObject").volume, 3);
        Assert.Equal(0f, Source("backgroundFightingObject").volume, 3);
    }

    [Fact]
    public void SpriteFramesAdvanceAndEntriesSwitchToTheirEndState()
    {
        Play(1, SkipIntro, 1.2f);
        var material = Monsty.gameObject.renderer.material;
        // Monsty starts on the sleep sheet. Half a second later its frame offset has moved, with
        // each frame a quarter of the sheet wide.
        Assert.Equal("MonstySleep", material.name);
        var frame = material.mainTextureOffset;
        Run(0.5f);
        Assert.NotEqual(frame.x, material.mainTextureOffset.x);
        Assert.Equal(0.25f, material.mainTextureScale.x);

        // A looping entry with an end state switches to it once its maxTime has passed.
        var sleep = Monsty.animations[(int)Animator.AnimID.eSleep];
        sleep.endSwitchState = Animator.StateID.eWake;
        sleep.maxTime = 2;
        float asleep = Time.time;
        Run(5, () => Monsty.state != Animator.StateID.eSleep);
        Assert.Equal(Animator.StateID.eWake, Monsty.state);
        Assert.True(Time.time - asleep > 2);

        // A one-shot entry switches when it has played once: waking, to eNormal.
        float woken = Time.time;
        // Waking plays once and returns to eNormal in about 0.6 seconds, checked to one decimal.
        // One frame later the walk sheet is shown.
        Run(2, () => Monsty.state == Animator.StateID.eNormal);
        Assert.Equal(Animator.StateID.eNormal, Monsty.state);
        Assert.Equal(0.6f, Time.time - woken, 1);
        Run(0.04f);
        Assert.Equal("MonstyWalk", Monsty.gameObject.renderer.material.name);
    }

    [Fact]
    public void TheDoorTurnsAlongItsCurveToItsAngle()
    {
        Play(1, SkipIntro, 1.2f);
        var door = GameObject.Find("door").GetComponent<Door>();
        // Open turns the door: after one second it is partway, between 10 and 80 degrees, and by
        // 2.1 seconds it rests at targetAngle.
        door.Open();
        Run(1);
        Assert.InRange(door.transform.rotation.eulerAngles.y, 10, 80);
        Run(1.1f);
        Assert.Equal(door.targetAngle, door.transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void TheFakeCrateJumpsOnceAtAnyTouchTheRealOneBreaksOnlyUnderAWeapon()
    {
        var log = Play(1, SkipIntro, 1.2f);
        // Monsty standing on the fake crate counts as a touch: it switches off the LargeCollider,
        // gives the crate the Slippery material and sends it upward.
        Assert.Contains("sound: bump", log); // it landed on the floor
        var fake = GameObject.Find("FakeSet/Crate");
        Monsty.transform.position = fake.transform.position;
        Run(0.1f);
        Assert.False(fake.transform.FindChild("LargeCollider").gameObject.collider.enabled);
        Assert.Equal("Slippery", fake.collider.material.name);
        Assert.True(fake.rigidbody.velocity.y > 0);

        GameObject.Find("FakeSet").SetActive(false);
        // The real set is switched in through the Director's private field. Monsty one unit away
        // leaves its collider on, while a melee round breaks the crate.
        Field<GameObject>(Director.inst, "realPropSet").SetActive(true);
        var real = GameObject.Find("RealSet/Crate");
        Monsty.transform.position = real.transform.position + new Vector3(1, 0, 0);
        Run(0.1f);
        Assert.True(real.transform.FindChild("LargeCollider").gameObject.collider.enabled);
        Round(Vessel.meleeRound, Vessel, real);
        Run(0.1f);
        Assert.Equal(Animator.StateID.eCrateBreak, real.GetComponent<Animator>().state);
        Assert.False(real.transform.FindChild("LargeCollider").gameObject.collider.enabled);
        Assert.Equal("CrateBreak", real.renderer.material.name);
    }

    [Fact]
    public void TheCoinStaysInTheRoom()
    {
        Play(1, SkipIntro, 1.2f);
        // A coin placed at (50, 500, 50) is back inside after one short run, at (-13.3, 60, -41).
        var coin = (GameObject)Object.Instantiate(Monsty.GetComponent<MonstyEvents>().coinPrefab, new Vector3(50, 500, 50), Quaternion.identity);
        Run(0.02f);
        var p = coin.transform.position;
        Assert.Equal((-8.3f - 5, 60f, -36f - 5), (p.x, p.y, p.z));
    }

    [Fact]
    public void TheBookcaseSlidesBackIntoPlace()
    {
        Play(1, SkipIntro, 1.2f);
        var bookcase = GameObject.Find("Bookcase");
        var start = bookcase.transform.position;
        // Pushed 30 along x and 10 along z, the bookcase slides back to within 0.5 of its start in
        // three seconds, and its sound plays.
        bookcase.transform.position = start + new Vector3(30, 0, 10);
        var log = Run(3);
        Assert.Contains("sound: bookcaseMove", log);
        Assert.True((bookcase.transform.position - start).magnitude < 0.5f);
    }

    [Fact]
    public void TheHudSlidesOnAndOff()
    {
        Play(1, SkipIntro, 1.2f);
        var hud = GameObject.Find("Hud").GetComponent<Hud>();
        // The Hud starts off, at 84 / Screen.height. On brings it to 0 in about a second, and Off
        // returns it: partway at 0.5 seconds and fully by 1.1.
        Assert.Equal(84f / Screen.height, hud.transform.position.y, 4);
        hud.On();
        Run(1.1f);
        Assert.Equal(0, hud.transform.position.y, 4);
        hud.Off();
        Run(0.5f);
        Assert.InRange(hud.transform.position.y, 0.01f, 84f / Screen.height - 0.01f);
        Run(0.6f);
        Assert.Equal(84f / Screen.height, hud.transform.position.y, 4);
    }

    [Fact]
    public void AnOverlayEasesInThenOutAndDestroysItself()
    {
        Play(1, SkipIntro, 1.2f);
        // The overlay's first child starts at -0.5, is at 0.5 after a second, has begun going down
        // by 2.8 seconds and is destroyed by 3.1. A destroyed object tests false.
        var overlay = (GameObject)Object.Instantiate(Director.inst.overlays[0]);
        var panel = overlay.transform.GetChild(0);
        Run(0.02f);
        Assert.Equal(-0.5f, panel.position.y, 3);
        Run(1);
        Assert.Equal(0.5f, panel.position.y, 3);
        Run(1.8f);
        Assert.True(panel.position.y < 0.4f);
        Run(0.3f);
        Assert.False(overlay);
    }

    [Fact]
    public void AnEffectStopsEmittingThenDestroysItself()
    {
        Play(1, SkipIntro, 1.2f);
        // The fireball's hit effect emits for about two seconds, stops, and destroys itself about
        // a second later.
        var effect = (GameObject)Object.Instantiate(((GameObject)Vessel.fireballRound).GetComponent<WeaponRound>().hitParticles);
        var flames = effect.transform.GetChild(0).gameObject.particleEmitter;
        Run(1.9f);
        Assert.True(flames.emit);
        Run(0.2f);
        Assert.False(flames.emit);
        Assert.True(effect);
        Run(1);
        Assert.False(effect);
    }
}
