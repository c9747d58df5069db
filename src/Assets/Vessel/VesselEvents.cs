/*
 * Tracks the vessel's collisions, damage and energy, and passes the results to its Animator, the
 * Director and the on-screen heart bar. A third weapon hit on anything but Monsty triggers the
 * stuck-aim handler, unless five seconds pass after a hit, which resets the count. A contact with
 * a non-Coin object that lasts more than a second after the last collision entry triggers the
 * stuck handler. Update turns low energy into the dying state and redraws the hearts.
 */
using UnityEngine;

public class VesselEvents : MonoBehaviour {
	public Texture fullheart;
	public Texture halfheart;
	public Texture emptyheart;

	Director director;
	Animator animator;
	Animator monsty;
	float whenStrawTriggered;
	bool onStraw = false;
	bool slept = false;

	float energy = 1f;
	int previousEnergyBar = -1;
	float[] difficultyFactor = { 0.5f, 1f, 1.5f, 2f };

	/// <summary>
	/// A zero time means no pending streak; Update relies on that to skip the timeout check.
	/// </summary>
	int hitOtherThanMonstyCount = 0;
	float lasthitOtherThanMonstyTime = 0;
	float lastCollisionTime;

	void OnCollisionEnter(Collision c)
	{
		lastCollisionTime = Time.time;
		if (c.gameObject.tag == "Floor")
		{
			if (animator.airMode)
				animator.AirMode(false);
		}
	}

	public void WeaponHit(Collision c)
	{
		if (c.gameObject != monsty.gameObject)
		{
			hitOtherThanMonstyCount++;
			lasthitOtherThanMonstyTime = Time.time;
			if (hitOtherThanMonstyCount >= 3)
			{
				animator.DetectedStuckAim();
				hitOtherThanMonstyCount = 0;
				lasthitOtherThanMonstyTime = 0;
			}
		}
		else
		{
			hitOtherThanMonstyCount = 0;
		}
	}

	void OnTriggerEnter(Collider other) {
		Debug.LogWarning(other.name);
		if (other.name == "Straw")
		{
			if (director.state == Director.StateID.VesselEntering)
				director.VesselHitsStraw();
		}
	}

	void OnCollisionStay(Collision collisionInfo)
	{
		if (collisionInfo.gameObject.tag != "Coin" && Time.time - lastCollisionTime > 1f)
		{
			animator.DetectedStuck();
		}
	}

	public void HitByWeapon(WeaponRound w)
	{
		animator.state = Animator.StateID.eTakeHit;
		animator.newFlip = w.transform.position.x < transform.position.x;
		// Difficulty indexes the factor table, so it must lie in 0 to 3; at difficulty 0 a 0.2
		// damage round costs 0.1 energy.
		energy -= w.damage * difficultyFactor[Director.inst.difficulty];

		if (energy > 0f)
			GameAudio._.VesselHurt();
	}

	void Awake () {
		animator = GetComponent<Animator>();
		director = GameObject.Find("Master").GetComponent<Director>();
		monsty = GameObject.Find("Characters/Monsty").GetComponent<Animator>();
	}

	void Start () {

	}

	void Update () {
		if (lasthitOtherThanMonstyTime != 0 && Time.time - lasthitOtherThanMonstyTime > 5)
		{
			hitOtherThanMonstyCount = 0;
			lasthitOtherThanMonstyTime = 0;
		}

		if (energy < 0.01f) {
			animator.state = Animator.StateID.eDie;
		}

		// Energy maps to half-heart units: 0.73 gives (int)(7.3 + 0.5) = 7, drawn as three full
		// hearts, one half and one empty across the five slots.
		int maxHeartCount = (int)(energy * 10 + 0.5f) ;
		if (maxHeartCount != previousEnergyBar)
		{
			previousEnergyBar = maxHeartCount;
			int i=0;
			// Each pass consumes two units; a final single unit becomes a half heart.
			while (maxHeartCount > 0)
			{	
				GameObject.Find("LifeBar/Heart" + (i + 1)).guiTexture.texture = (maxHeartCount <= 1 ? halfheart : fullheart);
				maxHeartCount -= 2;
				i++;
			}
			while (i < 5)
			{
				GameObject.Find("LifeBar/Heart" + (i + 1)).guiTexture.texture =  emptyheart;
				i++;
			}
		}
	}
}
