/*
 * Moves a UFO in toward hoverDistance from the origin while it slides sideways around the origin
 * and spins. While still outside that distance, it fires a missile at any asteroid or player
 * inside its trigger. Once it arrives, it unmutes its second audio source and fires toward the
 * origin instead. Both paths share missileTimer, so missiles leave at most about once per
 * missileTime.
 */
using UnityEngine;

public class UFOAI : MonoBehaviour {
	public float hoverDistance = 7.0f;
	public float closeSpeed = 0.3f;
	public float lateralSpeed = 0.5f;
	public float spinSpeed = 20.0f;
	public GameObject missilePrefab;
	public float missileTimer = 2.0f, missileTime = 2.0f, missileSpeed = 2.5f;

	// Use this for initialization
	void Start () {
		GameObject gc = GameObject.FindGameObjectWithTag("GameController");
		AudioSource baseMusic = gc.GetComponent<AudioSource>();
		AudioSource[] myAudios = GetComponents<AudioSource>();
		// Starts both audio sources at the same sample position as the GameController's music, so
		// they play in step.
		myAudios[0].timeSamples = baseMusic.timeSamples;
		myAudios[1].timeSamples = baseMusic.timeSamples;
	}
	
	void OnTriggerStay2D(Collider2D other) {
		// Try to hover close to distance.
		float closeness = transform.position.magnitude - hoverDistance;
		// Fires at trigger contacts only while the UFO is more than 0.1 outside hoverDistance.
		if(closeness >= 0.1f) {
			if(other.tag == "Asteroid" || other.tag == "Player") {
				if(missileTimer <= 0) {
					Vector3 dir = other.transform.position - transform.position;
					dir.Normalize();
					missileTimer = missileTime;
			
					GameObject missile = (GameObject)Instantiate(missilePrefab, 
					                                 transform.position + dir * 1.4f,
				                                     Quaternion.identity);
					missile.GetComponent<Rigidbody2D>().velocity = dir*missileSpeed;
				}
			}
		}
	}

	void FixedUpdate () {
		transform.RotateAround(transform.position, Vector3.forward, spinSpeed * Time.deltaTime);

		Vector3 toCenter = -transform.position.normalized;
		// Crossing with the forward axis gives a direction perpendicular to the centre line within
		// the plane, so this motion circles the origin.
		Vector3 lateral = Vector3.Cross(toCenter, Vector3.forward);
		transform.position += lateral * lateralSpeed * Time.deltaTime;

		float closeness = transform.position.magnitude - hoverDistance;
		// Caps the approach speed; for example closeness 2, closeSpeed 0.3 and a 0.02 s step give
		// 0.006 units this step.
		float step = Mathf.Clamp(closeness, -closeSpeed*Time.deltaTime, closeSpeed*Time.deltaTime);
	
		missileTimer -= Time.deltaTime;

		if(closeness <= 0.1f) {
			GetComponents<AudioSource>()[1].mute = false; 
			if(missileTimer <= 0) {
				missileTimer = missileTime;

				GameObject missile = (GameObject)Instantiate(missilePrefab, 
				                                             transform.position + toCenter.normalized * 1.4f, Quaternion.identity);
				missile.GetComponent<Rigidbody2D>().velocity = toCenter*missileSpeed;
			}
		}

		// A positive step moves inward along toCenter and a negative one moves outward.
		transform.position += toCenter * step;
	}
}
