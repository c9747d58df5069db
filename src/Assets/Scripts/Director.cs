/*
 * Drives the scene as a state machine stepped in FixedUpdate; the state setter records the entry
 * time and a first-frame flag, which TimeUp and FirstTime read. The run goes from the wait,
 * through the ceiling debris, the monster waking and running, and the vessel entering, to a chain
 * of dialog overlays and Combat. Combat leads either to the coin, chest, key, bookcase, door and
 * exit, or to a game-over overlay, and both end in EndGame. SetOverlay stores what to show and
 * what comes next, then enters Overlay, which shows the prefab and waits until it is destroyed.
 */
using UnityEngine;

public class Director : MonoBehaviour {

	/// <summary>
	/// Order matters: the Overlay case compares int values against VesselGotoBookcase, so any state
	/// declared earlier counts as before the bookcase.
	/// </summary>
	public enum StateID {
		Void,
		Start,
		CeilingDebrisBeforeVesselEntry,
		MonstyWokenByCeilingDebris,
		VesselEntering,
		MonstyStartRunToPositionOnVesselEntry,
		MonstyRunToPositionOnVesselEntry,
		Overlay,
		AfterOverlay0,
		VesselRunToCurse1Position,
		VesselRunToCurse2Position,
		MonstyFirstReaction,
		Combat,
		VesselWins,
		PauseBeforeCoinGet,
		WaitForVesselToGetCoin,
		VesselGotoChest,
		TheChestOpens,
		PauseOnRevealedKey,
		AfterOverlay1,
		AfterOverlay2,
		AfterOverlay3,
		VesselGotoBookcase,
		BookcaseOverlay,
		VesselToDoor,
		VesselThroughDoor,
		VesselExit,
		WaitDoorOpen,
		EndGame,
		RezUp,
		MonstyWins,
		PauseBeforeCoinGet2,
		Wait
	};

	/// <summary>
	/// Indexed by difficulty, which Start draws from 0 to 3.
	/// </summary>
	public string[] difficultyNames = new string[] {"Easy", "Medium", "Hard", "Insane"};
	
	public StateID startState;
	
	// set from unity game editor
	public Texture	hudCoinTexture;
	public Texture	hudKeyTexture;
	
	public GameObject[] overlays;
	
	public int difficulty;
	
	delegate void SoundEffectOnOverlayDelegate();
		
	/// <summary>
	/// Sound of the pending overlay, played once when the overlay appears; null means no sound.
	/// </summary>
	SoundEffectOnOverlayDelegate
		soundEffectOnOverlay;

		
	/// <summary>
	/// Each value is used as an index into overlays, so that array must follow this order and hold
	/// at least seven entries.
	/// </summary>
	enum OverlayID {
		VesselHitsStraw,
		MonstyHuh,
		VesselCurse1,
		VesselCurse2,
		Book,
		VesselWins,
		GameOver
	};

		
	public Object fireballHitEffect;
		
	public Animator vessel;	// vessel
	public Animator monsty; // monstermunch
	public Animator chest;
	public Animator key;
	
	public GameObject	OTT;
	
	public float Time_BeforeVesselEntry;
	public float Time_MonstyWakeAfterInitialCeilingDebris;
	public float Time_DelayFromMonstyRunToPositionBeforeVesselEntry;
	public float Time_MaxSleep;
	float stateTime;
	bool stateFirst;
	bool skipDialog = false;
	bool qPressed = false;
	
	public bool vesselWins = false;
	public bool monstyWins = false;
	
	GameObject realPropSet;
	
	bool firstAutoWake = true;
	
	// only director is permitted to change state
	StateID _state;
	
	/// <summary>
	/// Parameters that SetOverlay stores for the Overlay state to use.
	/// </summary>
	OverlayID		whichOverlay;
	StateID			afterOverlayState;
	float			overlayDelay;
	GameObject		overlayObject;
	
	public string DifficultyName()
	{
		return difficultyNames[difficulty];
	}

	public StateID state {
		get {
			return _state;
		}
		// Assigning the current state again does nothing, so its timer and first-frame flag are
		// not reset.
		set {
			if (value != _state) {
				Debug.Log("Director state change " + _state + " -> " + value);
				_state = value;
				stateTime = Time.time;
				stateFirst = true;
			}
		}
	}
	
	/// <summary>
	/// Set in Awake so that other scripts can reach the director from their Start.
	/// </summary>
	static public Director inst;
	
	public void EnableControl(bool t) {
		monsty.inputEnabled = t;		
	}
	
	public static float spriteGroundHeight = -29.61923f;
	
	public void WeaponRoundHit(string type, GameObject round, GameObject target) {
		switch (type) {
		case "Fireball":
			{
			  break;
			}
		}
	}
	
	/// <summary>
	/// Shows the ouch overlay after 2 s, then AfterOverlay0 starts the dialog chain.
	/// </summary>
	public void VesselHitsStraw() {
		SetOverlay(OverlayID.VesselHitsStraw, 
			StateID.AfterOverlay0, 2.0f,
			 GameAudio._.VesselOverlayOuch);
		vessel.state = Animator.StateID.eLand;
		
		GameAudio._.VesselFall();
	}
	
	void Awake() {
		inst = this;
	}
	
	void Start () {
		difficulty = Random.Range(0, 4);
		state = StateID.Start;
		// GameObject.Find does not return inactive objects, so RealSet is stored here before it is
		// hidden and shown again in VesselEntering.
		realPropSet = GameObject.Find("RealSet");
		realPropSet.SetActive(false);
		
		// A startState other than Void replaces Start, and the setter restarts the timer.
		if (startState != StateID.Void)
			state = startState;
	}

	/// <summary>
	/// True only on the first call after each state change; a state that reads it late, as Overlay
	/// does after its delay, gets its first-frame work late too.
	/// </summary>
	bool FirstTime() {
		if (stateFirst) {
			stateFirst = false;
			return true;
		}
		return false;
	}
	
	bool TimeUp(float t) {
		return Time.time - stateTime >= t;
	}
	
	void OnGUI() {
		if (Application.isEditor) GUI.Label(new Rect(0, 0, 700, 30), " director state: " + state);

	}
	
	/// <summary>
	/// Reads the Q flag and clears it, so each press counts once.
	/// </summary>
	public bool OnQ() {
		bool r = qPressed;
		qPressed = false;
		return r;
	}
	
	void Update() { 
		// GetKeyDown is polled in Update because a FixedUpdate may not run on the frame of the
		// press.
		if (Input.GetKeyDown(KeyCode.Q))
		{
			qPressed = true;
		}
	}

	// launch an overlay
	void SetOverlay(OverlayID overlay, StateID nextState, float delay, SoundEffectOnOverlayDelegate sfx) {
		whichOverlay = overlay;
		state = StateID.Overlay;
		afterOverlayState = nextState;
		overlayDelay = delay;
		soundEffectOnOverlay = sfx;
	}
	
	// enable/disable shader effects
	void OverlayEffect(bool on) {
		var c = Camera.main;
		c.GetComponent<BlurEffect>().enabled = on;
	    c.GetComponent<Vignetting>().enabled = on;
		c.GetComponent<ContrastEnhance>().enabled = on;
	}
	
	void FixedUpdate() {
		if (OnQ())
		{
			// Q cuts the wait before vessel entry to 1 s, and this only affects the Start case.
			Time_BeforeVesselEntry = 1;
		}
		switch (state) {
			
			case StateID.RezUp:
			
				if (!GameObject.Find("Master").GetComponent<Rezzer>().startRunning) 
				{
					state = StateID.Start;			
				}
			break;
			
			case StateID.Start:
				// Fighting audio stops 5 s before entry and is stopped again on each step after
				// that; after Q, 1-5 gives -4, so it stops at once.
				if (TimeUp(Time_BeforeVesselEntry - 5))
				{
					GameAudio._.BackgroundFightingStop();
				}
				if (TimeUp(Time_BeforeVesselEntry)) {
					// Entry waits until the monster is asleep or in state 0; otherwise Start keeps
					// going.
					if (monsty.state == Animator.StateID.eSleep || monsty.state == 0) {
						GameAudio._.BackgroundFightingStop();
						Debug.Log("!!!!!!!!!!!!!!!!!!!!!");
						state = StateID.CeilingDebrisBeforeVesselEntry;						
					}
				}
				break;
			
			case StateID.CeilingDebrisBeforeVesselEntry:
				// ceiling debris kicks in around upper right corner by ceiling.
				if (FirstTime()) {
					GameObject.Find("CeilingParticlesSmall").GetComponent<ParticleSystem>().Play();
					GameAudio._.CeilingCrumbles();
				}
				// after set time passes, monsty wakes up
				if (TimeUp(Time_MonstyWakeAfterInitialCeilingDebris)) {
					state = StateID.MonstyStartRunToPositionOnVesselEntry;				  
				}
			
				break;	
			case StateID.MonstyStartRunToPositionOnVesselEntry:
						 
				// Takes two steps: a sleeping monster is told to wake, and once its state reads 0
				// it is sent running and the director moves on.
				if (monsty.state == Animator.StateID.eSleep) {
					monsty.state = Animator.StateID.eWake;
				} else if (monsty.state == 0) {
					monsty.state = Animator.StateID.eRunFromStraw;
					state = StateID.MonstyRunToPositionOnVesselEntry;
				}
			break;
			
			case StateID.MonstyRunToPositionOnVesselEntry:
				if (FirstTime()) {	
				}	
				// monsty continues to run ...
				if (TimeUp(Time_DelayFromMonstyRunToPositionBeforeVesselEntry)) {
					state = StateID.VesselEntering;
				}
				break;
				
			case StateID.VesselEntering:
				// Nothing here leaves this state; VesselHitsStraw does so through SetOverlay.
				if (FirstTime()) {
						
					// switch sets
					GameObject.Find("FakeSet").SetActive(false);
					realPropSet.SetActive(true);
				
					vessel.state = Animator.StateID.eFallFromCeiling;
					GameObject.Find("CeilingParticlesSmall").GetComponent<ParticleSystem>().Play();
					GameObject.Find("CeilingParticlesLarge").GetComponent<ParticleSystem>().Play();
					GameAudio._.CeilingBreaks();
				}
				break;

			case StateID.Overlay:
                // skipDialog passes over only the overlays that lead into the dialog chain or
                // Combat; the book, victory and game-over overlays lead to later states and still
                // play.
                if(skipDialog && (int)afterOverlayState < (int)StateID.VesselGotoBookcase)
				{
					state = afterOverlayState;
			    }
				else if (TimeUp(overlayDelay)) {
					if (FirstTime()) {
						OverlayEffect(true);
						// The instance is kept so that the next steps can tell when it has been
						// destroyed.
						overlayObject = Instantiate(overlays[(int)whichOverlay]) as GameObject;
						if (soundEffectOnOverlay != null ) {
							GameAudio._.DelayNext(1.0f);
							soundEffectOnOverlay();
						}
					} else if (!overlayObject) {
						OverlayEffect(false);
						state = afterOverlayState;
					}					
				}
				break;
	
			case StateID.AfterOverlay0:
				// Each AfterOverlay state at once launches the next line of dialog, from Huh to
				// Curse1 to Huh to Curse2 and then Combat.
				SetOverlay(OverlayID.MonstyHuh, StateID.AfterOverlay1, 0, GameAudio._.MonstyHuh1);
				vessel.state = Animator.StateID.eWait;
				break;
			case StateID.AfterOverlay1:
				SetOverlay(OverlayID.VesselCurse1, StateID.AfterOverlay2, 0, GameAudio._.CursePettyLife);
				break;
			case StateID.AfterOverlay2:
				SetOverlay(OverlayID.MonstyHuh, StateID.AfterOverlay3, 0, GameAudio._.MonstyHuh2);
				break;
			case StateID.AfterOverlay3:
				SetOverlay(OverlayID.VesselCurse2, StateID.Combat, 0, GameAudio._.CursePrepareToDie);
				break;
	
			case StateID.Combat:
				if (FirstTime()) {
					GameAudio._.FightMusicStart();
					GameObject.Find("Hud").GetComponent<Hud>().On();
					OverlayEffect(false);
					monsty.state = Animator.StateID.eNormal;
					vessel.state = Animator.StateID.eAICombat;			
				}
				// is monsty dead? vincetta? either way, move towards next state
				if (vessel.state == Animator.StateID.eDie) {
					state = StateID.MonstyWins;
					monstyWins = true;
					GameAudio._.DropSword();
					GameAudio._.VesselDies();
				} else if (monsty.state == Animator.StateID.eDie) {
					state = StateID.VesselWins;
			
					GameAudio._.BackgroundMusicFromFight();
				}
				
				break;
			case StateID.VesselWins:
			
				vesselWins = true;
				// give monstermunch time to get knocked out
				// and vincetta a second to cackle
				if (Time.time - stateTime > 4.0f) {
					// get the coin
					var coin = GameObject.Find("Coin(Clone)");
					if (coin) {
						vessel.runTarget = coin.transform.position;
						vessel.state = Animator.StateID.eWait;
						state = StateID.PauseBeforeCoinGet;
					}
				}
				break;
				
			case StateID.PauseBeforeCoinGet:
				if (Time.time - stateTime > 2.0f ) {
					SetOverlay(OverlayID.VesselWins, 
						StateID.PauseBeforeCoinGet2, 0,  GameAudio._.VesselVictory);
				 
				 }
				break;
				
			case StateID.PauseBeforeCoinGet2:
				// get it!
				vessel.state = Animator.StateID.eGetCoin;
				state = StateID.WaitForVesselToGetCoin;
				break;
				
			case StateID.WaitForVesselToGetCoin:
				// Goes on when the vessel is back in eWait, or after a 6 s timeout.
				if (vessel.state == Animator.StateID.eWait || Time.time - stateTime > 6.0f) {
					GameAudio._.PickupCoin();
					GameObject.Find("Hud/Inventory/1").guiTexture.texture = hudCoinTexture;

					state = StateID.VesselGotoChest;
					vessel.state = Animator.StateID.eGotoChest;
				}
				break;
				
			case StateID.VesselGotoChest:
				if (vessel.state == Animator.StateID.eWait) {
					chest.newAnim = Animator.AnimID.eAnimRun;
					state = StateID.TheChestOpens;
					OTT.SetActive(true);
					GameAudio._.OpenChest();
					GameAudio._.ChestWow();
				}
				break;
				
			case StateID.TheChestOpens:
			{
				var pos = key.gameObject.transform.position;
				// The key rises 0.2 units per fixed step until y passes 35; at a 0.02 s step that
				// is 10 units per second.
				pos.y += 0.2f;
				key.gameObject.transform.position = pos;
				// is the gem above the chest?
				if (pos.y > 35.0f) {
					state = StateID.PauseOnRevealedKey;
				}
				break;
			}
			
			case StateID.PauseOnRevealedKey:
				// The grab is asked for once 1 s has passed; at 2 s the key is hidden, put in
				// inventory slot 2 and the effects are stopped.
				if (vessel.state != Animator.StateID.eGrab && Time.time - stateTime > 1.0f) {
					vessel.state = Animator.StateID.eGrab;
				}
				if (Time.time - stateTime > 2.0f) {
					key.gameObject.SetActive(false);
					GameObject.Find("Hud/Inventory/2").guiTexture.texture = hudKeyTexture;

					vessel.state = Animator.StateID.eGotoBookcase;
					state = StateID.VesselGotoBookcase;
					
					chest.newAnim = Animator.AnimID.eAnimWalk;
					// Stops both kinds of particle emitter, but only on the direct children of
					// OTT.
					for (var i = 0; i < OTT.transform.childCount; i++) {
						var g = OTT.transform.GetChild(i).gameObject;
						if (g.particleSystem != null)
							g.particleSystem.enableEmission = false;
						
						if (g.GetComponent<ParticleEmitter>() != null)
							g.GetComponent<ParticleEmitter>().emit = false;
					}
				}
				break;
			
			case StateID.VesselGotoBookcase:
				if (vessel.state != Animator.StateID.eGrabDone) break;
				
				// Turned off once the grab has finished, before the book overlay.
				vessel.collider.enabled = false;
				state = StateID.BookcaseOverlay;
				break;
				
			case StateID.BookcaseOverlay:
				SetOverlay(OverlayID.Book, StateID.VesselToDoor, 1.0f, GameAudio._.PageTurn);
				break;	
				
			case StateID.VesselToDoor:
				vessel.state = Animator.StateID.eGotoDoor;
				// Door.Open starts the door's rotation along its curve.
				GameObject.Find("door").GetComponent<Door>().Open();
				GameAudio._.DoorOpen();
				state = StateID.WaitDoorOpen;
				break;
				
			case StateID.WaitDoorOpen:
				if (Time.time - stateTime > 2.5f) {
					state = StateID.VesselThroughDoor;
				}
				break;
				
			case StateID.VesselThroughDoor:
				if (vessel.state != Animator.StateID.eWait) break;
				vessel.state = Animator.StateID.eGoThroughDoor;

				state = StateID.VesselExit;
				break;
			case StateID.VesselExit:
				// The 2 s exit check runs only on steps where the vessel reads eWait, because
				// other states stop at the break.
				if (vessel.state != Animator.StateID.eWait) break;
				vessel.state = Animator.StateID.eExit;
				if (Time.time - stateTime > 2) {
					GameObject.Find("Hud").GetComponent<Hud>().Off();
					state = StateID.EndGame;
				}
				break;
			case StateID.EndGame:
				if (FirstTime()) {
					// StartEnd is called once, on the first step of EndGame.
					GameObject.Find("Master").GetComponent<Rezzer>().StartEnd();
				}
				break;
			case StateID.MonstyWins:
				if (Time.time - stateTime > 2) {
					vesselWins = false;
					GameObject.Find("Hud").GetComponent<Hud>().Off();
					GameAudio._.GameOverMusic();
					// SetOverlay leaves MonstyWins, so this runs once: the game-over overlay after
					// 1 s, with no sound.
					SetOverlay(OverlayID.GameOver, StateID.EndGame, 1.0f, null);
				}
				break;
		}
	}
}
