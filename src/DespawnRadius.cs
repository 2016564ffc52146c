/*
 * Destroys a body once it is beyond radius from the origin, not rendered, moving outward or
 * standing still, and slower than speedThreshold.
 */
using UnityEngine;

public class DespawnRadius : MonoBehaviour {
	public Rigidbody2D rgbd;
	public float radius = 40.0f;
	public float speedThreshold = 2.1f;
	
	// Use this for initialization
	void Start () {
		rgbd = GetComponent<Rigidbody2D>();
	}
	
	void FixedUpdate () {
		Vector3 pos = transform.position;

		if(pos.magnitude > radius && !GetComponent<MeshRenderer>().isVisible) {
			if(Vector2.Dot(rgbd.velocity, new Vector2(transform.position.x, transform.position.y)) >= 0) {
				if(rgbd.velocity.magnitude < speedThreshold) {
					Destroy(gameObject);
				}
			}
		}
	}
}
