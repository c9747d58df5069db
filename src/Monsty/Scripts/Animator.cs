/*
 * Drives one sprite character's behaviour, movement and sprite-sheet animation inside a fixed
 * rectangular play area, either from player input or from a simple random AI. Each FixedUpdate
 * runs a state machine over StateID: it steers the rigidbody through RunTo and UpdateMovement,
 * then calls UpdateAnimation. The state setter handles every transition: it runs exit actions for
 * the old state and entry actions for the new one (newAnim, runTarget, air mode, fireballs), and
 * stamps lastStateChangeTime, which the timed states measure against. UpdateAnimation turns
 * newAnim and newFlip into a material, tiling and frame offset on animObject, and can advance the
 * state when an animation ends. A stuck mode, entered through DetectedStuck, takes over
 * FixedUpdate until the character reaches, or is teleported to, an unstick point.
 */
using UnityEngine;

public class Animator : MonoBehaviour
{
	/// <summary>
	/// World X/Z bounds of the play area, used to clamp unstick targets and to pick random AI
	/// destinations.
	/// </summary>
	public const float PlayMinX = -238f;
	public const float PlayMaxX = -8.3f;
	public const float PlayMinZ = -148f;
	public const float PlayMaxZ = -36f;
	
	
	/// <summary>
	/// When set, FixedUpdate pins local Y to heightClamp every tick, except in air mode or eStart;
	/// AirMode(false) also snaps to it.
	/// </summary>
	public bool clampHeight;
	public float heightClamp;
	public bool aiControlled;
	public bool enableAnimScaling;
	public Object meleeRound;
	public Object fireballRound;
	public GameObject[] ignoreColliderList;
	public GameObject animObject;
	public GameObject getUpParticles;
	public float inputMovementScale;
	public float maxVelocity;
	/// <summary>
	/// Indexed by (int)AnimID, so there must be an entry at every index the code assigns to
	/// newAnim.
	/// </summary>
	public Anim[] animations;
	
	public enum AnimID { eVoid = -1, eAnimWalk, eAnimRun, eAttack, eStop, eSleep = 4, eWake, eGoToSleep, eHit, eDie, eCast, eCastPrepare, eGetUp, eLand, eGrab, eAnim0 = 0, eAnim1, eAnim2, eAnim3, eAnim4, eAnim5, eAnim6, eAnim7, eAnim8, eAnim9, eAnim10, eFallFromCeiling = 4 };
	/// <summary>
	/// Starts at eVoid so the first UpdateAnimation sees a change and sets up the material; the
	/// negative value is skipped when hiding the previous particles.
	/// </summary>
	private AnimID currentAnim = AnimID.eVoid;
	public bool currentFlip;
	public bool controller = true;
	public Vector3 runTarget;
	private AnimID _newAnim;
	public bool newFlip;
	/// <summary>
	/// Any non-negative value overrides newAnim on every UpdateAnimation.
	/// </summary>
	public AnimID forceAnim;
	public AnimID newAnim
	{
		get{ return _newAnim; }
		set{ _newAnim = value; }
	}
	/// <summary>
	/// -1 disables; a non-negative value pins cycle to that frame every tick.
	/// </summary>
	public int forceFrame = -1;
	public bool physicsObject;
	
	public float meleeWeaponDelay = 1f;
	public float monstyAttackRepeatTime = 1f;
	
	public Transform target_FromStrawPosition;
	public Transform target_VesselStart;
	public Transform target_StepTowardsStrawPosition;
	
	public Transform target_VesselCursePoint1;
	public Transform target_VesselCursePoint2;
	
	
	
	public Transform target_VesselChestOpen;
	public Transform target_VesselBookcase;
	public Transform target_VesselDoor;
	public Transform target_VesselThroughDoor;
	public Transform target_VesselExit;
	/// <summary>
	/// Fractional frame position; its integer part selects the sprite-sheet cell.
	/// </summary>
	private float cycle;
	
	private bool attackInput;
	
	/// <summary>
	/// Off: Y and rotation are frozen, gravity is off, drag is 3, the body snaps to heightClamp,
	/// and collisions with ignoreColliderList are ignored. On: Y is free with gravity and no drag,
	/// and those collisions are restored.
	/// </summary>
	public void AirMode(bool on){
		airMode = on;
		if(!on){
			rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
			transform.localPosition = new Vector3(transform.localPosition.x, heightClamp, transform.localPosition.z);
			rigidbody.drag = 3f;
			rigidbody.useGravity = false;
			SetColliderIgnores(true);
		} else {
			rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			rigidbody.drag = 0f;
			rigidbody.useGravity = true;
			SetColliderIgnores(false);
		}
	}
	
	private bool noRB;
	private GameObject triggeredObject;
	private float triggeredTime;
	
	
	public enum StateID { eVoid = -1, eNormal, eAttack, eFixed = 4, eContinue_Normal, eSleep, eWake, eGoToSleep, eRunFromStraw, eFallFromCeiling, eStart, eStepTowardsStraw, eToCursePoint1, eToCursePoint2, eWait, eTakeHit, eDie, eAICombat, eAIRunToPosition, eAIRunToOpponent, eRangeAttack, ePrepareRangeAttack, eAILineUpWithOpponent, eCrateBreak, eGetCoin, eGotoChest, eGotoBookcase, eGotoDoor, eGoThroughDoor, eExit, eGetUp, eLand, eGrab, eGrabDone, eStand = eNormal };
	public StateID initState;
	
	private ParticleSystem stopParticles;
	
	private float startAnimTime;
	
	public NTSF stopCurve;
	
	private StateID _state;
	private Director director;
	public Animator opponent;
	public StateID state
	{
		// The timestamp is written before the eDie check, so an assignment made while dead still
		// resets the timer but leaves the state unchanged.
		set{
			lastStateChangeTime = Time.time;
			// Exit actions for the old state; returning on eDie makes death final.
			switch(_state){
			case StateID.eDie:
				return;
			case StateID.eTakeHit:
				AirMode(false);	
				cycle = 0f;
				break;
			case StateID.eFallFromCeiling:
				AirMode(false);
				break;
			case StateID.eSleep:
				Debug.Log("!");
				break;
			}
			// Entry actions for the new state.
			_state = value;
			switch(_state){
			case StateID.eGoToSleep:
				GameAudio._.Snoring(true);
				break;
			case StateID.eWake:
				GameAudio._.Snoring(false);
				break;
			case StateID.eGetUp:
				newAnim = AnimID.eGetUp;
				break;
			case StateID.eStart:
				transform.position = target_VesselStart.position;
				break;
			case StateID.eNormal:
				newAnim = AnimID.eAnimWalk;
				break;
			case StateID.eFallFromCeiling:
				transform.position = target_VesselStart.position;
				AirMode(true);
				newAnim = AnimID.eSleep;
				break;
			case StateID.eTakeHit:
				AirMode(true);
				// Air mode is on with gravity, so this 2000-unit upward force launches the
				// character while the hit animation plays.
				rigidbody.AddForce(new Vector3(0f, 2000f, 0f));
				newAnim = AnimID.eHit;
				break;
			case StateID.eDie:
				newAnim = AnimID.eDie;
				break;
			case StateID.eAICombat:
				newAnim = AnimID.eAnimWalk;
				break;
			case StateID.eAttack:
				newAnim = AnimID.eAttack;
				break;
			case StateID.ePrepareRangeAttack:
				newAnim = AnimID.eCastPrepare;
				break;
			case StateID.eRangeAttack:
				newAnim = AnimID.eCast;
				// The fireball is spawned on entry, so each entry into eRangeAttack fires exactly
				// one.
				FireFireballRound();
				break;
			case StateID.eToCursePoint1:
				newAnim = AnimID.eAnimWalk;
				break;
			case StateID.eToCursePoint2:
				newAnim = AnimID.eAnimWalk;
				break;
			case StateID.eWait:
				newAnim = AnimID.eAnimWalk;
				break;
			case StateID.eCrateBreak:
				newAnim = AnimID.eAnimRun;
				break;
			case StateID.eGetCoin:
				newAnim = AnimID.eAnimWalk;
				break;
			case StateID.eGotoChest:
				newAnim = AnimID.eAnimWalk;
				runTarget = target_VesselChestOpen.position;
				break;
			case StateID.eGotoBookcase:
				newAnim = AnimID.eAnimWalk;
				runTarget = target_VesselBookcase.position;
				break;
			case StateID.eGotoDoor:
				newAnim = AnimID.eAnimWalk;
				runTarget = target_VesselDoor.position;
				break;
			case StateID.eGoThroughDoor:
				newAnim = AnimID.eAnimWalk;
				runTarget = target_VesselThroughDoor.position;
				break;
			case StateID.eExit:
				newAnim = AnimID.eAnimWalk;
				runTarget = target_VesselExit.position;
				break;
			case StateID.eLand:
				newAnim = AnimID.eLand;
				break;
			case StateID.eGrab:
				newAnim = AnimID.eGrab;
				break;
			
			}
		}
		get{ return _state; }
	}
	
	/// <summary>
	/// With 50% chance, aims at the opponent's x instead; because that call sets stuck first, the
	/// block below then does nothing. Otherwise the target keeps the current x shifted 5 units (+x
	/// when currentFlip, -x otherwise), with z fixed at -92 and x clamped to the play area.
	/// Example: x = -236 and not flipped gives -241, clamped to -238.
	/// </summary>
	public void DetectedStuck(){
		if(Random.value < 0.5f)
			DetectedStuckAim();
		if(!stuck){
			stuck = true;
			unstickTimer = Time.time;
			unstickTarget = transform.position;
			unstickTarget.z = -92f;
			if(currentFlip)
				unstickTarget.x += 5f;
			else
				unstickTarget.x -= 5f;
			unstickTarget.x = Mathf.Clamp(unstickTarget.x, PlayMinX, PlayMaxX);
			
		}
		
	}
	
	/// <summary>
	/// Same as DetectedStuck, but the shifted x starts from the opponent's position rather than
	/// this object's.
	/// </summary>
	public void DetectedStuckAim(){
		if(!stuck){
			stuck = true;
			unstickTimer = Time.time;
			unstickTarget = transform.position;
			unstickTarget.z = -92f;
			unstickTarget.x = opponent.transform.position.x;
			if(currentFlip)
				unstickTarget.x += 5f;
			else
				unstickTarget.x -= 5f;
			unstickTarget.x = Mathf.Clamp(unstickTarget.x, PlayMinX, PlayMaxX);
			
		}
	}
	
	void OnCollisionEnter(Collision c)
    {
		// Only an object named "Monsty" reacts: an impact force over 100 plays its BumpParticles
		// child.
		switch(name){
		case "Monsty":
			if(c.impactForceSum.magnitude > 100f){
				transform.FindChild("BumpParticles").GetComponent<ParticleSystem>().Play();
			}
			break;
		}
		
	}
	
	/// <summary>
	/// triggeredObject and triggeredTime record the most recent trigger contact; exit clears the
	/// object.
	/// </summary>
	void OnTriggerEnter(Collider other){
		triggeredObject = other.gameObject;
		triggeredTime = Time.time;
	}
	void OnTriggerStay(Collider other){
		triggeredObject = other.gameObject;
		triggeredTime = Time.time;
		// The chest can open only while the director is in Start or the monsty has won, and only
		// while this character is attacking inside the ChestTop trigger. chestOpenFlag stops a
		// repeat until the trigger is left.
		if(director.state == Director.StateID.Start || Director.inst.monstyWins){
			switch(other.name){
			case "ChestTop":
				if (state == StateID.eAttack && !chestOpenFlag){
					chestOpenFlag = true;
					other.GetComponent<Animator>().newAnim = AnimID.eAnimRun;
					GameAudio._.OpenChest();
				}
				break;
			}
		}
	}
	private bool chestOpenFlag;
	/// <summary>
	/// Leaving ChestTop switches the chest's animator back to eAnimWalk and plays the close sound,
	/// but only if it had been opened.
	/// </summary>
	void OnTriggerExit(Collider other){
		switch(other.name){
		case "ChestTop":
			if(chestOpenFlag){
				chestOpenFlag = false;
				other.GetComponent<Animator>().newAnim = AnimID.eAnimWalk;
				GameAudio._.ChestClose();
			}
			break;
		}
		triggeredObject = null;
		triggeredTime = Time.time;
	}
	
	/// <summary>
	/// Logs a timestamped warning only when this object's name equals s.
	/// </summary>
	void Out(string s, string m){
		
		if(name == s) Debug.LogWarning(Time.time.ToString("   0.00") + " " + m);
	}
	
	/// <summary>
	/// Each listed object must have a collider.
	/// </summary>
	void SetColliderIgnores(bool ignore){
		foreach(GameObject o in ignoreColliderList)
			Physics.IgnoreCollision(collider, o.collider, ignore);
	}
	
	/// <summary>
	/// The director is looked up on the object named "Master". The state setter runs initState's
	/// entry actions here, before the stop-particle child is found and its emission is turned off.
	/// </summary>
	void Start () {
		director = GameObject.Find("Master").GetComponent<Director>();
		SetColliderIgnores(true);
		state = initState;
		if(rigidbody == null)
			noRB = true;
		else
			noRB = false;
		
		Transform t = transform.FindChild("StopParticles");
		if(t != null)
		{
			stopParticles = t.particleSystem;
			stopParticles.enableEmission = false;
		}
		
	}
	
	private float lastStateChangeTime;
	
	public bool airMode;
	public bool inputEnabled;
	
	/// <summary>
	/// Keeps the stop particles at height 2, trailing one tenth of the velocity behind: a velocity
	/// of (50,0,0) puts them 5 units back in x.
	/// </summary>
	void Update () {
		if(!noRB && stopParticles){
			stopParticles.transform.position = new Vector3(transform.position.x, 2f, transform.position.z) - rigidbody.velocity/10;
		}
	}
	
	/// <summary>
	/// Spawns a round 20 units up, with z clamped to [-138,-48], moving at 120 along
	/// -transform.right and ignoring its owner's collider. It lives 0.12 s, so it reaches about
	/// 14.4 units.
	/// </summary>
	private void FireMeleeRound(){
		
		GameObject r = (GameObject)Instantiate(meleeRound);
		Vector3 rPos = transform.position + (new Vector3(0f, 20f, 0f));
		rPos.z = Mathf.Clamp(rPos.z, -138f, -48);
		r.transform.position = rPos;
		r.rigidbody.velocity = -transform.right * 120f;
		Physics.IgnoreCollision(r.collider, collider);
		r.GetComponent<WeaponRound>().SetOwner(gameObject, "Melee");
		
		Destroy(r, 0.12f);
	}
	
	/// <summary>
	/// Like the melee round but 30 units up, z in [-143,-43], speed 200 and 3 s of life, so it can
	/// travel up to 600 units.
	/// </summary>
	private void FireFireballRound(){
		GameObject r = (GameObject)Instantiate(fireballRound);
		Vector3 rPos = transform.position + (new Vector3(0f, 30f, 0f));
		GameAudio._.FireBall();
		rPos.z = Mathf.Clamp(rPos.z, -143f, -43);
		r.transform.position = rPos;
		r.rigidbody.velocity = -transform.right * 200f;
		Physics.IgnoreCollision(r.collider, collider);
		r.GetComponent<WeaponRound>().SetOwner(gameObject, "Fireball");
		
		Destroy(r, 3f);
	}
	
	public void StartState_GoToSleep(){
		state = StateID.eGoToSleep;
	}
	
	/// <summary>
	/// Adds scaled input to the velocity, then clamps its magnitude to maxVelocity.
	/// </summary>
	void UpdateMovement(Vector3 movement){
		rigidbody.velocity += movement * inputMovementScale;
		rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, maxVelocity);
		if(movement.magnitude > 0.1f){
			// The AI changes facing only when x velocity is beyond ±1, so near-zero x speed leaves
			// facing unchanged. The player faces -x whenever input points left.
			if(aiControlled){
				
				if(rigidbody.velocity.x < -1 && !currentFlip)
					newFlip = true;
				if(rigidbody.velocity.x > 1 && currentFlip)
					newFlip = false;
				
			} else{
				newFlip = movement.x < 0f;
			}
		}
		
		// Movement-driven transitions. Stop goes to walk once velocity no longer opposes input and
		// the body is either slower than 10 or has input. Walk goes to run above the walk
		// animation's speed. Run goes to stop when there is no input and speed is over 7, and back
		// to walk below walk speed.
		switch(currentAnim){
		case AnimID.eStop:
			if(Vector3.Dot(movement, rigidbody.velocity) >= 0f){
				if(rigidbody.velocity.magnitude < 10f || movement.magnitude > 0.1f){
						newAnim = AnimID.eAnimWalk;
				}
			} 
			break;
		case AnimID.eAnimWalk:
			if(stopParticles) stopParticles.enableEmission = false;
			if(rigidbody.velocity.magnitude > animations[(int)AnimID.eAnimWalk].speed){
					newAnim = AnimID.eAnimRun;
			} 
			if(rigidbody.velocity.magnitude < 0.1f){
				// Resting in walk resets cycle to 0 rather than loopStart.
				cycle = 0;
			}
			break;
		case AnimID.eAnimRun:
			
			if(movement.magnitude < .1f && rigidbody.velocity.magnitude > 7){
				newAnim = AnimID.eStop;
				if(stopParticles) stopParticles.enableEmission = true;
			}else
			
			if(rigidbody.velocity.magnitude < animations[(int)AnimID.eAnimWalk].speed)
				newAnim = AnimID.eAnimWalk;
			
			break;
		}
		
	}
	
	
	/// <summary>
	/// A 30-unit margin gives x in [-208, -38.3] and z in [-118, -66]; y is 0.
	/// </summary>
	Vector3 GetRandomPointInPlayfield(){
		float mb = 30f;
		Vector3 r = new Vector3(Random.Range(PlayMinX + mb, PlayMaxX - mb), 0f, Random.Range(PlayMinZ + mb, PlayMaxZ - mb));
		return r;
	}
	
	void UpdateAnimation(){
		if((int)forceAnim >= 0) newAnim = forceAnim;
		if(currentAnim != newAnim || newFlip != currentFlip){
			if(currentAnim != newAnim){
				// Hides the particle instance of the animation being left.
				if((int)currentAnim >= 0 && animations[(int)currentAnim].particles != null && animations[(int)currentAnim].particlesInstance)
					animations[(int)currentAnim].particlesInstance.SetActive(false);
				startAnimTime = Time.time;
				currentAnim = newAnim;
				Debug.Log("Switch Anim --> " + currentAnim);
				if(animations[(int)currentAnim].particles != null){
					GameObject o = animations[(int)currentAnim].particlesInstance = (GameObject)Instantiate(animations[(int)currentAnim].particles);
					o.transform.position = transform.position + animations[(int)currentAnim].particlesOffset;
				}
				
				// Defaults are written back into the array, so they persist: a single-row strip of
				// numFrames columns, looping over all frames.
				if(animations[(int)currentAnim].columns == 0)
					animations[(int)currentAnim].columns = animations[(int)currentAnim].numFrames;
				if(animations[(int)currentAnim].rows == 0)
					animations[(int)currentAnim].rows = 1;
				if(animations[(int)currentAnim].loopFrames == 0)
					animations[(int)currentAnim].loopFrames = animations[(int)currentAnim].numFrames;
					
				cycle = animations[(int)currentAnim].loopStart;
				
			}
			currentFlip = newFlip;
			animObject.renderer.material = animations[(int)currentAnim].mat;
			// Tiling is 1/columns by 1/rows so one cell fills the quad: 8 columns and 2 rows give
			// 0.125 by 0.5.
			animObject.renderer.material.mainTextureScale = new Vector2(1f/(animations[(int)currentAnim].columns), 1f/(animations[(int)currentAnim].rows));
			// Facing is a Y rotation: 0° when flipped, 180° otherwise. Rounds fire along
			// -transform.right, so this also sets their direction.
			if(currentFlip) {
				transform.rotation = Quaternion.AngleAxis(0f, new Vector3(0, 1, 0));
			}
			else {
				transform.rotation = Quaternion.AngleAxis(180f, new Vector3(0, 1, 0));
			}
			
		}
		
		Anim a = animations[(int)currentAnim];
		
		// Synced animations advance by speed times feetSync, so the feet match the ground speed;
		// they wrap to loopStart.
		if(animations[(int)currentAnim].syncMotion){
			cycle += a.feetSync * rigidbody.velocity.magnitude;
			if(cycle >= (a.loopStart + a.loopFrames))
				cycle = a.loopStart;
		} else {
			// Otherwise cycle advances by rate, which may be negative. One-shots hold their last
			// frame (or 0 when reversing) and switch to endSwitchState. Loops wrap to loopStart
			// and switch only after maxTime. Example: loopStart 2, loopFrames 4, rate 0.5: 5.5
			// becomes 6, which wraps to 2, or holds at 5 for a one-shot.
			cycle += a.rate;
			if(cycle >= (a.loopStart + a.loopFrames) || cycle < 0){
				if(animations[(int)currentAnim].oneShot){
					if(a.rate > 0f)
						cycle = a.loopStart + a.loopFrames - 1;
					else
						cycle = 0f;
					if((int)animations[(int)currentAnim].endSwitchState >= 0)
						state = animations[(int)currentAnim].endSwitchState;
				} else {
					cycle = a.loopStart;
					if((int)animations[(int)currentAnim].endSwitchState >= 0 && animations[(int)currentAnim].maxTime > 0f)
					if(Time.time - startAnimTime > animations[(int)currentAnim].maxTime)
						state = animations[(int)currentAnim].endSwitchState;
				}
			}
		}
		
		int columns = animations[(int)currentAnim].columns;
		int rows = animations[(int)currentAnim].rows;
		if(forceFrame >= 0) cycle = forceFrame;
		// Frame to cell: with cycle 5.7 and 4 columns, frame 5 gives _x 1 and _y 1.
		int _x = (int)cycle % columns;
		int _y = (int)cycle / columns;
		
		if(currentFlip){
			// Offset is (-(columns-_x)/columns, (rows-_y)/rows); with 4 columns, 2 rows and cell
			// (1,1) that is (-0.75, 0.5).
			animObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(-((float)(columns-_x))/(1f*columns), ((float)(rows-_y))/(1f*rows)));
		} else {
			animObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(-((float)(columns-_x))/(1f*columns), ((float)(rows-_y))/(1f*rows)));
		}
		
		// The sprite follows the body, shifted by the animation's own offset.
		animObject.transform.position = transform.position + a.offset;
		
		if(enableAnimScaling)
			animObject.transform.localScale = ((new Vector3(1f, 1f, 1f)) * a.scale);
	}
	
	private Vector3 unstickTarget;
	private bool stuck;
	private float unstickTimer;
	
	/// <summary>
	/// Stuck mode replaces the state machine. It runs to unstickTarget within 10 units, facing
	/// runTarget, and after 6 s teleports there. It still animates, then returns early.
	/// </summary>
	void FixedUpdate() {
		if(stuck && state != StateID.eDie){
			Debug.DrawLine(transform.position, unstickTarget);
			if(RunTo(unstickTarget, runTarget, 10f)){
				stuck = false;
			}
			else if(Time.time-unstickTimer > 6)
			{
				transform.position = unstickTarget;
				stuck = false;
			}
			UpdateAnimation();
		return;
		}
		
		
		if(!airMode && clampHeight && state != StateID.eStart)
			transform.localPosition = new Vector3(transform.localPosition.x, heightClamp, transform.localPosition.z);
		// The state, animation and frame text is only written in the editor, and only when a
		// DebugStateText child exists.
		if(transform.FindChild("DebugStateText") != null)
		if(Application.isEditor)
			transform.FindChild("DebugStateText").GetComponent<TextMesh>().text = state.ToString() + " " + currentAnim.ToString() + " " + (int)cycle;
		switch(state){
		case StateID.eWait:
			break;
		case StateID.eWake:
			if(currentAnim != AnimID.eWake){
				newAnim = AnimID.eWake;
			}
			break;
		case StateID.eGoToSleep: 
			if(currentAnim != AnimID.eGoToSleep){
				newAnim = AnimID.eGoToSleep;
				newFlip = false;
			}
			break;
		case StateID.eSleep: 
			if(currentAnim != AnimID.eSleep){
				newAnim = AnimID.eSleep;
			}
			break;
		case StateID.eFixed:
			break;
		// The AI switches to eAICombat, but the rest of this case still runs on this tick.
		case StateID.eNormal:
			if(aiControlled)
				state = StateID.eAICombat;
			if(controller && inputEnabled){
				float x = Input.GetAxis("Horizontal");
				float y = Input.GetAxis("Vertical");
				// An attack needs Space held and monstyAttackRepeatTime passed since the last
				// state change. attackInput latches, so holding Space attacks once until it is
				// released; the goto runs the attack case on this same tick.
				if(Input.GetKey(KeyCode.Space) && Time.time - lastStateChangeTime > monstyAttackRepeatTime){
					if(!attackInput){
						attackInput = true;
						state = StateID.eAttack;
						GameAudio._.MonstyAttack();
						goto case StateID.eAttack;
						
					}
				} else {
					attackInput = false;
				}
				Vector3 input = new Vector3(x, 0, y);
				UpdateMovement(input);
			} else {
				// With no control, zero input still drives friction-free animation transitions
				// through UpdateMovement.
				if(rigidbody){
					Vector3 input = new Vector3(0f, 0f, 0f);
					UpdateMovement(input);
				}
			}
			break;
		case StateID.eAttack:
			if(aiControlled){
				newFlip = opponent.transform.position.x < transform.position.x;
			}
			// Velocity decays by 5% each fixed step while attacking.
			rigidbody.velocity = rigidbody.velocity*0.95f;
			// lastStateChangeTime is zeroed after firing, so one melee round is spawned per
			// attack, meleeWeaponDelay after entering the state.
			if(lastStateChangeTime != 0f)
			if(Time.time - lastStateChangeTime > meleeWeaponDelay){
				lastStateChangeTime = 0f;
				FireMeleeRound();
			}
			
			break;
		case StateID.eRangeAttack:
			rigidbody.velocity = rigidbody.velocity*0.95f;
			break;
		case StateID.eRunFromStraw:
			RunTo(target_FromStrawPosition, 10f);
			break;
		case StateID.eStart:
			break;
		case StateID.eFallFromCeiling:
			rigidbody.velocity += new Vector3(0f, -5f, 0f);
			break;
		case StateID.eTakeHit:
			// Hit recovery takes 1 s; the setter's exit action for eTakeHit turns air mode off.
			if(Time.time - lastStateChangeTime > 1f){
				if(aiControlled)
					state = StateID.eAICombat;
				else
					state = StateID.eNormal;
			}
			break;
		case StateID.eDie:
			// A dead character's local x is held within ±85.
			Vector3 p = transform.localPosition;
			Debug.Log(p);
			p.x = Mathf.Clamp(p.x, -85f, 85f);
			transform.localPosition = p;
			break;
		case StateID.eAICombat:
			// Each tick there is a 2% chance to prepare a range attack when more than 40 away,
			// within 15 in z, and facing the opponent (currentFlip means facing -x). Failing that,
			// chained independent 2% rolls pick a random run, a line-up, or a charge; being closer
			// than 30 forces the charge.
			Vector3 v = (opponent.transform.position - transform.position);
			
			float distance = v.magnitude;
			if(Random.value < 0.02f && distance > 40f)
			if(Mathf.Abs(opponent.transform.position.z - transform.position.z) < 15f)
			if(((opponent.transform.position.x - transform.position.x < 0f) == currentFlip)){
				state = StateID.ePrepareRangeAttack;
				break;
			}
			if(Random.value < 0.02f){
				runTarget = GetRandomPointInPlayfield();
				state = StateID.eAIRunToPosition;
			} else if(Random.value < 0.02f) {
				state = StateID.eAILineUpWithOpponent;
			} else if(Random.value < 0.02f || distance < 30f){
				state = StateID.eAIRunToOpponent;
			}
			break;
		
		case StateID.eAIRunToPosition:
			// Picks a new random destination every 4 s by resetting the timer; arriving returns to
			// combat.
			if(Time.time - lastStateChangeTime > 4f){
				runTarget = GetRandomPointInPlayfield();
				lastStateChangeTime = Time.time;
			}
			if(RunTo(runTarget, opponent.transform.position, 20f)){
				state = StateID.eAICombat;
			}
			break;
			
		case StateID.eAIRunToOpponent:
			// The charge gives up after 3 s; arriving within 20 in x and 10 in z starts a melee
			// attack.
			if(Time.time - lastStateChangeTime > 3f){
				state = StateID.eAICombat;
			}
			
			if(RunTo(opponent.transform.position, opponent.transform.position, 20f, 10f)){
				state = StateID.eAttack;
			}
			break;
		case StateID.ePrepareRangeAttack:
			
			// A 0.3 s wind-up before eRangeAttack's entry spawns the fireball.
			if(Time.time - lastStateChangeTime > 0.3f){
				state = StateID.eRangeAttack;
			}
			break;
		case StateID.eAILineUpWithOpponent:
			// Aborts after 3 s or when closer than 30. Otherwise it moves to the opponent's z
			// while keeping its own x, and fires once within 5 of that point if still more than 30
			// away.
			if(Time.time - lastStateChangeTime > 3f){
				state = StateID.eAICombat;
			}
			
			Vector3 r = (opponent.transform.position - transform.position);
			if(r.magnitude < 30f){
				state = StateID.eAICombat;
				break;
			}
			Vector3 n = (opponent.transform.position - transform.position);
			
			float lineup = n.magnitude;
			Vector3 lineupTarget = transform.position;
			lineupTarget.z = opponent.transform.position.z;
			if(RunTo(lineupTarget, opponent.transform.position, 5f)){
				if(lineup > 30f)
					state = StateID.ePrepareRangeAttack;
			}
			
			break;
		case StateID.eGetCoin:
			if(RunTo(runTarget, runTarget, 20f)){
				
				// Arrival destroys the object named "Coin(Clone)".
				Destroy(GameObject.Find("Coin(Clone)"));
				state = StateID.eWait;
			}
			break;
		case StateID.eGotoBookcase:
			if(RunTo(runTarget, opponent.transform.position, 20f)){
				state = StateID.eGrab;
			}
			break;
		case StateID.eGotoChest:
		case StateID.eGotoDoor:
		case StateID.eGoThroughDoor:
		case StateID.eExit:
			if(RunTo(runTarget, opponent.transform.position, 20f)){
				state = StateID.eWait;
			}
			break;
		case StateID.eGetUp:
			
			break;
		case StateID.eGrab:
			break;
		}

		UpdateAnimation();
	}
	
	
	
	/// <summary>
	/// Horizontal-only steering. Speed is stopCurve applied to the remaining distance, along the
	/// direction to the target. On arrival within the per-axis tolerances it applies zero input and
	/// faces lookAt, flipping when lookAt has a lower x.
	/// </summary>
	bool RunTo(Vector3 t, Vector3 lookAt, float accuracyX, float accuracyZ){
		Vector3 d = t - transform.position;
		d.y = 0f;
		float camt = stopCurve.f(d.magnitude);
		if(Mathf.Abs(d.x) < accuracyX && Mathf.Abs(d.z) < accuracyZ){
			UpdateMovement(Vector3.zero);
			newFlip = transform.position.x > lookAt.x;
			return true;
		}
		else UpdateMovement(d.normalized * camt);
		
		return false;
	}
	
	/// <summary>
	/// Same as above, but arrival uses a single radius on the XZ distance.
	/// </summary>
	bool RunTo(Vector3 t, Vector3 lookAt, float accuracy){
		Vector3 d = t - transform.position;
		d.y = 0f;
		float camt = stopCurve.f(d.magnitude);
		if(d.magnitude < accuracy){
			UpdateMovement(Vector3.zero);
			newFlip = transform.position.x > lookAt.x;
			return true;
		}
		else UpdateMovement(d.normalized * camt);
		
		return false;
	}
	
	/// <summary>
	/// Logs every call. On arrival it faces where the target's right axis points, flipping when
	/// right.x is negative.
	/// </summary>
	bool RunTo(Transform t, float accuracy){
		Debug.Log("     " + name + " " + t.position + " " + transform.position);
		Vector3 d = t.position - transform.position;
		d.y = 0f;
		float camt = stopCurve.f(d.magnitude);
		if(d.magnitude < accuracy){
			UpdateMovement(Vector3.zero);
			newFlip = t.right.x < 0f;
			return true;
		}
		else UpdateMovement(d.normalized * camt);
		
		return false;
	}
}
