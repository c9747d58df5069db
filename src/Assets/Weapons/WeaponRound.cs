/*
 * Handles a weapon round's first collision. It notifies the owner and whatever it struck, matched
 * by object name, and plays melee hit audio. It spawns hit and impact particles, stops its own
 * emitters and schedules its destruction four seconds later. The owner checks only fire if
 * SetOwner has run before the hit, and Update takes the round out of play 0.2 seconds after
 * impact.
 */
using UnityEngine;

public class WeaponRound : MonoBehaviour {
    public bool sticky = false;
    public float damage = 0.3f;
    public GameObject particles, hitParticles;
    public string type;

    /// <summary>
    /// Latches on the first collision so later contacts during the destroy delay are ignored.
    /// </summary>
    bool hitSomething = false;
    float whenHitSomething;

    Director director;
    public GameObject owner;

    public void SetOwner(GameObject g, string t)
    {
        type = t;
        owner = g;
    }

    /// <summary>
    /// Stops emission on each direct child of the "particles" child so existing particles can fade
    /// out; does nothing if that child is absent.
    /// </summary>
    void StopParticleEmission(){
        Transform particles = transform.FindChild("particles");
        if(particles != null){
            GameObject children = particles.gameObject;
            for(int i = 0; i < children.transform.childCount; i++){
                GameObject particle = children.transform.GetChild(i).gameObject;
                particle.particleEmitter.emit = false;
            }
        }
    }

    void OnCollisionEnter(Collision c){
        if(hitSomething){
            return;
        }

        // Recorded so Update can wait before disabling the collider.
        whenHitSomething = Time.time;
        hitSomething = true;

        Debug.Log("            HIT " + c.gameObject.name) ;

        if (owner != null)
        {
            if (owner.name == "Vessel")
            {
                owner.GetComponent<VesselEvents>().WeaponHit(c);
            }
        }

        if (owner != null && owner.name == "Vessel" && type == "Melee")
            GameAudio._.VesselAttackHit();
        if (owner != null && owner.name == "Monsty" && type == "Melee")
            GameAudio._.MonstyAttackHit();
        
        if(c.gameObject.name == "Vessel"){
            c.gameObject.GetComponent<VesselEvents>().HitByWeapon(this);
        }

        if(c.gameObject.name == "Monsty"){
            c.gameObject.GetComponent<MonstyEvents>().HitByWeapon(this);
        }

        if(hitParticles != null){
            GameObject h = Instantiate(hitParticles, transform.position, Quaternion.identity) as GameObject;
            //if collider hit is sticky (monsty, bookshelf),
            //parentize with hit object so that the particles follow it if it moves
            if (sticky)
            {
                GameAudio._.Burining();
                h.transform.parent = c.gameObject.transform;
                if (c.gameObject.name == "Monsty")
                {
                    h.transform.localPosition = new Vector3(0,20,0);
                }
            }
        }

        GameObject p = Instantiate(particles) as GameObject;
        // The spawned prefab stays where it was instantiated; only its "ps" child is moved to the
        // impact point.
        p.transform.FindChild("ps").position = transform.position;

        StopParticleEmission();

        Destroy(gameObject, 4f);
    }

    void Update () {
        // Example: a hit at t=5.0 disables the collider and moves the round to the origin once t
        // passes 5.2, before destruction at 9.0.
        if (hitSomething && Time.time - whenHitSomething > 0.2)
        {
            collider.enabled = false;
            transform.position = Vector3.zero;
        }
	}

    void Awake()
    {
        director = GameObject.Find("Master").GetComponent<Director>();
    }
}
