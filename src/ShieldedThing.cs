/*
 * Keeps a regenerating shield that TakeDamage lowers and negative amounts raise, capped at
 * shieldMax. Impact turns collision vectors into damage through impactDamageScale. A hit that
 * empties the shield normally breaks it, leaving a negative value that must regenerate back. If
 * lastChanceAllowed is false, or the shield was already empty, the hit instead destroys the object
 * after sending GetKilled and spawning deathEffect.
 */
using UnityEngine;

public class ShieldedThing : MonoBehaviour {
	public float shieldCurrent;
	public float shieldMax;
	public float shieldBreakTime = 5.0f;
	public float shieldRecoverPerSecond;
	public bool lastChanceAllowed;
	public float impactDamageScale = 0.0f;
	public ParticleSystem criticalParticles;
	public float shieldRatio {
		get {
			return Mathf.Clamp01(shieldCurrent/shieldMax);
		}
	}

	public GameObject shieldHitEffect, shieldBreakEffect, deathEffect;

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
		shieldCurrent += shieldRecoverPerSecond * Time.deltaTime;
		if(shieldCurrent > shieldMax) {
			shieldCurrent = shieldMax;
		}

		if(criticalParticles) {
			if(shieldCurrent <= 0) {
				if(!criticalParticles.isPlaying) {
					criticalParticles.Clear();
					criticalParticles.Play();
				}
			} else {
				criticalParticles.Stop();
			}
		}
	}


	void Impact(Vector2 hit) {
		TakeDamage(hit.magnitude*impactDamageScale);
	}

	// Allows things to be damaged!
	void TakeDamage(float amount) {
		bool permaKill = false;
		// Any positive hit that lands while the shield is at or below zero is fatal.
		if(shieldCurrent <= 0) {
			// We're overkilling!
			permaKill = true;
		}
		
		shieldCurrent -= amount;
		
		if(shieldCurrent <= 0 && !lastChanceAllowed) {
			permaKill = true;
		}
		
		// Zero or negative amounts are heals and never kill, even when the shield is empty.
		if(amount <= 0) {
			permaKill = false;	
		}
		
		if(shieldCurrent > shieldMax) {
			shieldCurrent = shieldMax;	
		}
		
		if(permaKill) {
			// Spawn any death-time effects.
			SendMessage("GetKilled", SendMessageOptions.DontRequireReceiver);
			
			if(deathEffect) {
				Instantiate(deathEffect, transform.position, transform.rotation);
			}
			
			Destroy(gameObject);
		} else {
			if(shieldCurrent <= 0) {
				// Break shield.
				if(shieldBreakEffect) {
					Instantiate(shieldBreakEffect, transform.position, transform.rotation);
				}
				
				// Sets the shield so that regeneration needs shieldBreakTime seconds to climb back
				// to zero; for example 5 s at 10 per second gives -50.
				shieldCurrent = -shieldBreakTime * shieldRecoverPerSecond;
				
			} else {
				if(shieldHitEffect && amount > 0) {
					GameObject newEffect = (GameObject)Instantiate(shieldHitEffect, transform.position, transform.rotation);
					// Parented so the hit effect follows the object.
					newEffect.transform.parent = transform;
				}
			}
		}
	}
}
