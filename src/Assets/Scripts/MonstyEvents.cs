/*
 * Handles the monster's contact and combat events. Lying still on the straw outside combat puts it
 * to sleep, and movement input or Space wakes it. Weapon hits drain an energy value between 0 and
 * 1, scaled by difficulty. Each frame the shared health bar follows the monster during combat, and
 * when energy runs out the monster dies once and spawns a coin.
 */
using UnityEngine;

public class MonstyEvents : MonoBehaviour {
    
    Animator animator;
    float whenStrawTriggered;
    bool onStraw;
    /// <summary>
    /// Set once the monster has slept on the straw, so it cannot fall asleep again until it leaves
    /// the straw trigger.
    /// </summary>
    bool slept;
    Director director;
    GameObject healthBar;
    bool died;
    float energy = 1;
    /// <summary>
    /// Damage multiplier indexed by Director.inst.difficulty, so difficulty must be 0 to 3. Index 0
    /// doubles damage and index 3 reduces it to 0.8x.
    /// </summary>
    float[] difficultyFactor = {2, 1.5f, 1, 0.8f};

    public GameObject coinPrefab;

    void OnCollisionEnter (Collision c) {
        // Landing on anything tagged Floor ends air mode. Other collisions leave it unchanged.
        if (c.gameObject.tag == "Floor" && animator.airMode) {
            animator.AirMode(false);
        }                       
    }

    void OnTriggerStay (Collider other) {
        if (other.name == "Straw") {
            if (director.state != Director.StateID.Combat) {
                if (animator.state == Animator.StateID.eSleep) {
                    slept = true;
                }
    
                // Sleep needs a standing monster that has not slept on this visit and moves slower
                // than 1 unit per second. Any other state resets the timer, so the monster must
                // stay still for more than one continuous second.
                if (animator.state == Animator.StateID.eStand && !slept && rigidbody.velocity.magnitude < 1) {
                    if (Time.time - whenStrawTriggered > 1) {
                        animator.StartState_GoToSleep();
                    }
                } else {
                    whenStrawTriggered = Time.time;
                }
            }
        }
    }

    public void HitByWeapon (WeaponRound w) {
        animator.state = Animator.StateID.eTakeHit;
        // Faces the monster toward the hit: newFlip is false when the weapon is to its left and
        // true otherwise.
        animator.newFlip = w.transform.position.x < transform.position.x ? false : true;
        // For example, damage 0.25 at difficulty 0 removes 0.5 energy, and at difficulty 3 it
        // removes 0.2.
        energy -= w.damage * difficultyFactor[Director.inst.difficulty];
        energy = Mathf.Clamp01(energy);
        if (animator.state != Animator.StateID.eDie) GameAudio._.MonstyHurt();
    }

    void OnTriggerEnter(Collider other) {
        if (other.name == "Straw") {
            onStraw = true;
            // Restarts the one-second stillness timer on every entry into the straw.
            whenStrawTriggered = Time.time;
        }
    }
    
    void OnTriggerExit (Collider other) {
        if (other.name == "Straw") {
            slept = false;
            onStraw = false;
        }
    }

	void Start () {
        animator = GetComponent<Animator>();
        // Needs objects named Master and HealthBar in the scene at startup.
        director = GameObject.Find("Master").GetComponent<Director>();
        healthBar = GameObject.Find("HealthBar");
	}

    
	void Update () {

        if (director.state == Director.StateID.Combat) {
            // Keeps the bar 45 units above the monster during combat. Outside combat it is parked
            // at the origin.
            healthBar.transform.position = transform.position + new Vector3(0, 45, 0);
            // Shifts the texture by a third per full energy. Energy 1 gives offset 1.0, 0.5 gives
            // about 0.833, and 0 gives about 0.667.
            healthBar.renderer.material.mainTextureOffset = new Vector2(0.66666666f + energy / 3, 0);
        } else {
            healthBar.transform.position = Vector3.zero;
        }

        // The died flag makes this run once, so the death sound, the state change and the coin
        // happen only on the first frame energy drops below 0.01.
        if (energy < 0.01f && !died) {
            died = true;
            GameAudio._.MonstyDies();
            animator.state = Animator.StateID.eDie;
            var p = transform.position;
            p.y = 20;
            // The coin spawns at the monster's x and z but at height 20, and is launched straight
            // up at 100 units per second.
            var coin = Object.Instantiate(coinPrefab, p, Quaternion.identity) as GameObject;
            coin.rigidbody.velocity = new Vector3(0, 100, 0);
        }

	    if (animator.state == Animator.StateID.eSleep) {
            // Any horizontal or vertical axis input, or a Space press, wakes a sleeping monster.
            if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetKeyDown(KeyCode.Space)) {
                animator.state = Animator.StateID.eWake;
            }
        }
	}
}
