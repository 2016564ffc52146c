/*
 * Ties a gem's sound to its speed. When the gem dies, it spawns an explosion at the last recorded
 * hit point, or at its own position if none was recorded.
 */
using UnityEngine;

public class GemStuff : MonoBehaviour {
	AudioSource source;
	Rigidbody2D rgbd;
	public GameObject explosion;
	Vector2 hitCoords = Vector2.zero;
	
	// Use this for initialization
	void Start () {
		source = GetComponent<AudioSource>();
		rgbd = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () {
		// For example, a speed of 10 gives volume 0.5 and pitch 0.5.
		source.volume = rgbd.velocity.magnitude * 0.05f;
		source.pitch = rgbd.velocity.magnitude * 0.02f + 0.3f;
	}

	void HitAt(Vector2 location) {
		hitCoords = location;
	}

	void GetKilled() {
		transform.DetachChildren();
		if(hitCoords.Equals(Vector2.zero)) {
			hitCoords = transform.position;
		}
		Instantiate(explosion, hitCoords, Quaternion.identity);
	}
}
