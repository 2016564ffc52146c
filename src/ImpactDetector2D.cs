using UnityEngine;

public class ImpactDetector2D : MonoBehaviour {

	Rigidbody2D rgbd;
	public Vector2 lastImpact;

	// Use this for initialization
	void Start () {
		rgbd = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnCollisionEnter2D(Collision2D collision) {
		rgbd = GetComponent<Rigidbody2D>();

		foreach(ContactPoint2D point in collision.contacts) {
			if(!point.collider) continue;
			if(!point.collider.attachedRigidbody) continue;

			Vector2 contactNormal = point.normal;

			Vector2 relativeV = rgbd.velocity - point.collider.attachedRigidbody.velocity;
			// Closing speed along the contact normal.
			float magV = relativeV.x * contactNormal.x + relativeV.y * contactNormal.y;
			
			// Determine the weight of each of the colliding things...
			// 1) If the weight is the same, then rebound the same in each direction
			// 2) If one object is lighter than the other, then scale the rebound in this direction 
			//    from the mass of the one against you
			float relativeMass = rgbd.mass / (rgbd.mass + point.collider.attachedRigidbody.mass);
			// Rebound is scaled by the other body's share of the total mass: masses 1 and 3 give
			// relativeMass 0.25 and keep 0.75 of magV.
			float reboundMag = magV * (1.0f - relativeMass);
		
			lastImpact = contactNormal * reboundMag;
	
			// The other collider must be a CircleCollider2D, or this cast throws.
			CircleCollider2D colCircle = (CircleCollider2D)point.collider;

			// Hit point is the other body's center plus its scaled radius along the normal.
			SendMessage("HitAt", 
			            (Vector2)(point.collider.transform.position + colCircle.radius*(Vector3)contactNormal*
			          point.collider.transform.localScale.x), SendMessageOptions.DontRequireReceiver);
			// Sent once per contact point, so one collision may report several impacts.
			SendMessage("Impact", lastImpact, SendMessageOptions.DontRequireReceiver);
		}
	}
}
