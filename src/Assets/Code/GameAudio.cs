/*
 * A single component plays every game sound. Each public method calls PlayClip, which creates a
 * temporary GameObject with an AudioSource, applies any pending delay, and can set a ducking
 * deadline. Looping tracks (background music, fight music and fighting ambience) are kept in
 * fields. Update sets their volumes every frame from two integer state machines, using the time
 * elapsed since each state was entered. BackgroundMusicStart must run before FightMusicStart,
 * BackgroundMusicFromFight or BackgroundMusicFadeOut, because Update reads backgroundMusicObject
 * in states 2, 3 and 5.
 */
using UnityEngine;

public class GameAudio : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake and used by other code to reach the sounds; if several instances exist,
    /// the last one to wake is the one stored.
    /// </summary>
    public static GameAudio _;

    public AudioClip vesselGenericOuch;
    public AudioClip doorOpen;
    public AudioClip snoring;
    public AudioClip pageTurn;
    public AudioClip openChest;
    public AudioClip[] bookcaseMove;
    public AudioClip vesselFall;
    public AudioClip textBlip;
    public AudioClip rezBlip;
    public AudioClip deRezBlip;
    public AudioClip gameOverMusic;
    public AudioClip consoleStart;
    public AudioClip bump;
    public AudioClip backgroundMusic;
    public AudioClip fightMusic;
    public AudioClip backgroundFighting;
    public AudioClip ceilingCrumbles;
    public AudioClip ceilingBreaks;
    public AudioClip monstyAttack;
    public AudioClip monstyHurt;
    public AudioClip dropSword;
    public AudioClip chestClose;
    public AudioClip chestWow;
    public AudioClip monstyAttackHit;
    public AudioClip vesselAttackHit;
    public AudioClip monstyHuh1;
    public AudioClip monstyHuh2;
    public AudioClip tada;
    public AudioClip monstyDies;
    public AudioClip coinBounce;
    public AudioClip cursePettyLife;
    public AudioClip cursePrepareToDie;
    public AudioClip fireBall;
    public AudioClip burining;
    public AudioClip vesselFallYell;
    public AudioClip vesselHurt;
    public AudioClip vesselVictory;
    public AudioClip vesselDies;
    public AudioClip pickupCoin;

    /// <summary>
    /// These handles are kept for sounds that must not overlap or whose volume is changed later. A
    /// destroyed Unity object tests false, so each `!obj` guard allows a replay once the earlier
    /// one-shot has finished.
    /// </summary>
    GameObject snoringObject;
    GameObject bookcaseObject;
    GameObject backgroundMusicObject;
    GameObject fightMusicObject;
    GameObject gameOverMusicObject;
    GameObject backgroundFightingObject;

    public NTSF backgroundMusicFadeIn;
    public NTSF backgroundMusicFadeOut;
    public NTSF backgroundMusicFadeOutEnding;
    public NTSF backgroundToFightCrossFade;
    public NTSF backgroundFightFadeIn;
    public NTSF backgroundFightingFadeOutEnding;

    /// <summary>
    /// Music states: 0 idle, 1 fade in, 2 crossfade to fight, 3 crossfade back, 4 game over, 5
    /// final fade out. Fighting states: 0 idle, 1 fade in, 2 fade out, 3 ending fade.
    /// </summary>
    private int backgroundMusicState = 0;
    private int backgroundFightingState = 0;
    /// <summary>
    /// Base background volume, multiplied in Update by duckLevel and by a fade factor.
    /// </summary>
    float backgroundMusicLevel = 0.4f;
    /// <summary>
    /// Elapsed time in state 1 is divided by this before being passed to f. With a value of 4, f
    /// receives 0.5 two seconds after the start.
    /// </summary>
    public float backgroundMusicFadeInTime;

    float backgroundMusicStateTime;
    float backgroundFightingStateTime;

    /// <summary>
    /// Consumed by the next PlayClip only, which then resets it to 0.
    /// </summary>
    float delay = 0;

    public void FireBall() {
        PlayClip(fireBall);
    }

    public void Burining() {
        PlayClip(burining);
    }

    public void CoinBounce() {
        PlayClip(coinBounce);
    }

    public void CursePrepareToDie() {
        // Passing duck true makes Update lower the background music in states 1 and 3 until this
        // clip ends.
        PlayClip(cursePrepareToDie, false, 1, 1, true);
    }

    public void CursePettyLife() {
        PlayClip(cursePettyLife, false, 1, 1, true);
    }

    public void Tada() {
        PlayClip(tada, false, 0.7f, 1, true);
    }

    public void VesselVictory() {
        PlayClip(vesselVictory, false, 1, 1, true);
    }

    public void MonstyHuh1() {
        PlayClip(monstyHuh1, false, 0.5f, 1, true);
    }

    public void MonstyHuh2() {
        PlayClip(monstyHuh2, false, 0.5f, 1, true);
    }

    public void VesselOverlayOuch() {
        PlayClip(vesselGenericOuch, false, 0.5f, 1, true);
    }

    public void MonstyDies() {
        PlayClip(monstyDies, false, 0.5f);
    }

    public void ChestClose() {
        PlayClip(chestClose, false, 1, 1, false);
    }

    public void ChestWow() {
        PlayClip(chestWow, false, 0.5f, 1, true);
    }

    public void DropSword() {
        PlayClip(dropSword, false, 1, 1, false);
    }

    public void MonstyAttackHit() {
        PlayClip(monstyAttackHit, false, 1, 1, false);
    }

    public void VesselAttackHit() {
        PlayClip(vesselAttackHit, false, 1, 1, false);
    }

    public void VesselHurt() {
        // Pitch is picked between 1.1 and 1.3, slightly higher than MonstyHurt's range of 0.9 to
        // 1.1.
        PlayClip(vesselHurt, false, 1, Random.Range(0.9f, 1.1f) + 0.2f, false);
    }

    public void VesselDies() {
        PlayClip(vesselDies, false, 1, 1, false);
    }

    public void PickupCoin() {
        PlayClip(pickupCoin, false, 1, 1, false);
    }

    public void DelayNext(float d){
        delay = d;
    }

    /// <summary>
    /// Time until which the music stays ducked. Each ducking clip overwrites it with its own end
    /// time, so a shorter clip played later ends the duck sooner.
    /// </summary>
    float duckMusicTimer;
    /// <summary>
    /// Music multiplier that Update eases toward 0.3 or 1. It starts at 0, so the music also rises
    /// from silence through this value.
    /// </summary>
    float duckLevel;

    /// <summary>
    /// Callers that need later volume control or cleanup keep the returned object. Looping clips
    /// are never destroyed here.
    /// </summary>
    GameObject PlayClip(AudioClip c,bool loop = false,  float volume = 1, float pitch = 1,  bool duck = false) {
        GameObject soundObject = new GameObject("sfx");
        AudioSource soundAudio = soundObject.AddComponent<AudioSource>();

        soundAudio.clip = c;
        soundAudio.loop = loop;
        soundAudio.volume = volume;
        soundAudio.pitch = pitch;

        soundAudio.PlayDelayed(delay);

        // For example, a 1.5 s clip with a delay of 2 is destroyed at 3.5 s, just after it ends.
        if (!loop)
            Destroy(soundObject, c.length+delay);

        // The duck lasts until the clip finishes, counting its delay.
        if (duck)
            duckMusicTimer = Time.time + c.length+delay;

        delay = 0;

        return soundObject;
    }

    public void BackgroundFightingStart() {
        if (!backgroundFightingObject) {
            // Starts at volume 0 so the fade in state 1 raises it. The guard stops a second
            // looping layer from starting.
            backgroundFightingObject = PlayClip(backgroundFighting, true, 0);
            backgroundFightingState = 1;
            backgroundFightingStateTime = Time.time;
        }
    }

    public void BackgroundFightingStop() {
        // The guard keeps repeated calls from restarting the fade timer.
        if (backgroundFightingState != 2) {
            backgroundFightingState = 2;
            backgroundFightingStateTime = Time.time;
        }
    }

    public void BackgroundFightingStartEnding() {
        if (backgroundFightingState != 3) {
            backgroundFightingState = 3;
            backgroundFightingStateTime = Time.time;
        }
    }

    public void BookcaseMove() {
        if (!bookcaseObject) {
            // The integer Random.Range excludes its maximum, so any index from 0 to Length-1 can
            // be chosen.
            int i = Random.Range(0, bookcaseMove.Length);
            bookcaseObject = PlayClip(bookcaseMove[i], false, 0.3f);
        }
    }

    public void ConsoleStart() {
        PlayClip(consoleStart, false, 0.2f);
    }

    public void BackgroundMusicStart() {
        if (!backgroundMusicObject) {
            backgroundMusicObject = PlayClip(backgroundMusic, true, 0f);
            backgroundMusicState = 1;
            backgroundMusicStateTime = Time.time;
        }
    }

    public void FightMusicStart() {
        // Fight music starts silent, and state 2 fades it in against the background track.
        fightMusicObject = PlayClip(fightMusic, true, 0f);
        backgroundMusicState = 2;
        backgroundMusicStateTime = Time.time;
    }

    public void BackgroundMusicFromFight() {
        backgroundMusicState = 3;
        backgroundMusicStateTime = Time.time;
    }

    public void GameOverMusic() {
        backgroundMusicState = 4;
        backgroundMusicStateTime = Time.time;
        // This clip does not loop, so it destroys itself after its length. State 4 in Update
        // checks that it still exists.
        gameOverMusicObject = PlayClip(gameOverMusic, false, 0f);
    }

    public void BackgroundMusicFadeOut() {
        backgroundMusicState = 5;
        backgroundMusicStateTime = Time.time;
    }

    public void MonstyHurt() {
        PlayClip(monstyHurt, false, 0.6f, Random.Range(0.9f, 1.1f), false);
    }

    public void MonstyAttack() {
        PlayClip(monstyAttack, false, 1f, 1f, false);
    }

    public void CeilingBreaks() {
        PlayClip(ceilingBreaks, false, 1, 1, false);
    }

    public void CeilingCrumbles() {
        // The delay applies only to the yell. PlayClip resets delay, so the crumble sound plays at
        // once.
        DelayNext(2);
        PlayClip(vesselFallYell, false, 1, 1, false);
        PlayClip(ceilingCrumbles, false, 1, 1, false);
    }

    public void Bump() {
        PlayClip(bump, false, 0.3f, Random.Range(0.9f, 1.1f), false);
    }

    public void DeRezBlip() {
        PlayClip(deRezBlip, false, 0.05f);
    }

    public void RezBlip() {
        PlayClip(rezBlip, false, 0.2f);
    }

    public void TextBlip() {
        PlayClip(textBlip, false, 1f,1,false);
    }

    public void VesselFall() {
        PlayClip(vesselFall, false, 0.7f);
    }

    public void PageTurn() {
        PlayClip(pageTurn, false, 0.3f, 1f, false);
    }

    public void VesselGenericOuch() {
        PlayClip(vesselGenericOuch, false, 0.4f);
    }

    public void DoorOpen() {
        PlayClip(doorOpen);
    }

    public void OpenChest() {
        PlayClip(openChest);
    }

    public void Snoring(bool t) {
        if (t) {
            if (!snoringObject) {
                snoringObject = PlayClip(snoring, false, 0.3f);
            }
        } else {
            if (snoringObject) {
                // Silences the sound immediately, then removes the object 0.1 s later.
                snoringObject.audio.volume = 0;
                Destroy(snoringObject, 0.1f);
            }
        }
    }

    void Awake () {
        _ = this;
	}

    void Start() {

    }
    // Update is called once per frame
    void Update () {
        // Fighting ambience volume is set to f evaluated at the seconds since its state was
        // entered.
        switch (backgroundFightingState) {
            case 1:
                backgroundFightingObject.audio.volume = backgroundFightFadeIn.f(Time.time - backgroundFightingStateTime);
                break;
            case 2:
                backgroundFightingObject.audio.volume = backgroundMusicFadeOut.f(Time.time - backgroundFightingStateTime);
                break;
            case 3:
                backgroundFightingObject.audio.volume = backgroundFightingFadeOutEnding.f(Time.time - backgroundFightingStateTime);
                break;
        }

        switch (backgroundMusicState) {
            case 1: //music starts
            case 3: //music resumes
                // Each frame duckLevel moves 2% of the remaining gap toward 0.3 while ducked,
                // otherwise toward 1. From 1, one ducked frame gives 1 - 0.7*0.02 = 0.986. Other
                // states leave duckLevel unchanged.
                if (Time.time < duckMusicTimer) {
                    duckLevel -= (duckLevel - 0.3f) * 0.02f;
                } else {
                    duckLevel -= (duckLevel - 1) * 0.02f;
                }
                break;
        }

        switch (backgroundMusicState) {
            case 1: //music starts
                // With duckLevel 1, level 0.4 and f returning 0.5, the volume is 0.2.
                backgroundMusicObject.audio.volume = duckLevel * backgroundMusicLevel *  backgroundMusicFadeIn.f((Time.time - backgroundMusicStateTime) / backgroundMusicFadeInTime);
                break;
            case 2: //game fight crossfade
                // Background and fight music use the same f value in opposite directions, so as
                // one rises the other falls. Fight music peaks at 0.8.
                backgroundMusicObject.audio.volume = backgroundMusicLevel * (1 - backgroundToFightCrossFade.f(Time.time - backgroundMusicStateTime));
                fightMusicObject.audio.volume = 0.8f * (backgroundToFightCrossFade.f(Time.time - backgroundMusicStateTime));
                break;
            case 3: //fight to background crossfade
                // Reverse crossfade: the background returns with ducking applied, and fight music
                // falls from a 0.5 scale.
                backgroundMusicObject.audio.volume = duckLevel * backgroundMusicLevel * (backgroundToFightCrossFade.f(Time.time - backgroundMusicStateTime));
                fightMusicObject.audio.volume = 0.5f * (1-backgroundToFightCrossFade.f(Time.time - backgroundMusicStateTime));
                break;
            case 4: //game over crossfade
                // Both objects can be gone: game-over music destroys itself after its length, and
                // the fight music handle may never have been set.
                if (gameOverMusicObject && fightMusicObject) {
                    gameOverMusicObject.audio.volume = 1 * (backgroundToFightCrossFade.f(Time.time - backgroundMusicStateTime));
                    fightMusicObject.audio.volume = 0.5f * (1-backgroundToFightCrossFade.f(Time.time - backgroundMusicStateTime));
                }
                break;
            case 5: //game fade out end
                // The final fade is scaled by 0.5 instead of backgroundMusicLevel and ignores
                // ducking.
                backgroundMusicObject.audio.volume = 0.5f*(backgroundMusicFadeOutEnding.f(Time.time - backgroundMusicStateTime));
                break;
        }
	}
}
