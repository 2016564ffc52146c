/*
 * Simulates a rolling asteroid whose logical size sets both its scale and its mass, and which
 * splits into two smaller rocks when hit hard enough. Impact and TakeDamage are the entry points
 * from other objects. A strong impact only sets doBreak, and the next Update calls Fracture, while
 * damage above 20 fractures at once. Fracture sizes the new pieces through SendMessage to the
 * private SetSize, then spawns effects and an optional gem and destroys this object.
 */
using UnityEngine;

public class AsteroidRoll : MonoBehaviour {
	private Rigidbody2D rgbd;
	public float size, scale = 0.25f, driftSpeed = 0.5f;
	public float damage, impactRebound, drag = 0.5f;
	public bool doBreak;
	public Vector2 impactVector = Vector2.zero;
	public float breakThreshold = 0.3f, minSize = 1.0f, childScaleFactor = 0.75f;
	public GameObject rockProto, gemProto, impactProto, breakProto;
	public float gemChance = 0.5f;

	// Use this for initialization
	void Start () {
		rgbd = GetComponent<Rigidbody2D>();

		// Recovers the logical size from the placed scale; for example localScale.x 0.5 with scale
		// 0.25 gives size 2 and mass 4.
		SetSize(transform.localScale.x / scale);

		rockProto = (GameObject)Resources.Load("Asterpoid");
	}
	
	void SetSize(float s) {
		rgbd = GetComponent<Rigidbody2D>();

		size = s;
		transform.localScale = new Vector3(size * scale, size * scale, size * scale);

		rgbd.mass = size * size;
	}

	// Update is called once per frame
	void Update () {
		Vector3 axis = new Vector3(rgbd.velocity.y, -rgbd.velocity.x, 0.0f);
		
		// Turns the distance moved this frame into a rolling angle by dividing by the radius-like
		// scale, then converts radians to degrees.
		float speed = rgbd.velocity.magnitude * Time.deltaTime / transform.localScale.x * Mathf.Rad2Deg;
		transform.RotateAround(transform.position, axis, speed);
	
		// Drag applies only above driftSpeed, so slow rocks keep drifting instead of coming to
		// rest.
		if(rgbd.velocity.magnitude > driftSpeed) {
			rgbd.drag = drag;
		} else {
			rgbd.drag = 0;
		}

		if(doBreak) {
			Fracture();
		}

		GetComponent<CircleCollider2D>().enabled = true;
	}

	public void Impact(Vector2 impact) {
		float mag = impact.magnitude;
		Vector2 dir = impact.normalized;

		if(mag > breakThreshold) {
			doBreak = true;
			impactVector = dir;
			impactRebound = mag;
		} else {
			// Places the impact effect on the surface on the side opposite the impact vector, one
			// scale length from the centre.
			Vector2 p = -impact.normalized * transform.localScale.x;
			Instantiate(impactProto, transform.position + new Vector3(p.x, p.y), Quaternion.identity);
		}
	}

	public void TakeDamage(float amount) {
		if(amount > 20.0f) {
			float angle = Random.value * Mathf.PI * 2.0f;
			impactVector = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			Fracture();
		}
	}

	public void Fracture() {
		Vector2 perp = new Vector2(impactVector.y, -impactVector.x);
		perp *= transform.localScale.x * childScaleFactor * 1.25f;

		Vector2 p1 = transform.position;

		// Disabled before the pieces appear, so this rock, which lingers until Destroy takes
		// effect, does not collide with them.
		GetComponent<CircleCollider2D>().enabled = false;
		// s lies in [0.4, 0.6), and the pieces get size*childScaleFactor*2*s and
		// size*childScaleFactor*2*(1-s); for example size 2 with s 0.5 gives two rocks of size
		// 1.5.
		float s = Random.value * 0.2f + 0.4f;

		// No pieces are spawned once they would fall below minSize, but the effect, the gem roll
		// and destruction still happen.
		if(size * childScaleFactor >= minSize) {
			GameObject o1 = (GameObject)Instantiate(rockProto, p1 + perp, Quaternion.identity);
			GameObject o2 = (GameObject)Instantiate(rockProto, p1 - perp, Quaternion.identity);

			o1.SendMessage("SetSize", size * childScaleFactor * s * 2);
			o2.SendMessage("SetSize", size * childScaleFactor * (1 - s) * 2);

			o1.GetComponent<Rigidbody2D>().velocity = rgbd.velocity + perp.normalized * driftSpeed;
			o2.GetComponent<Rigidbody2D>().velocity = rgbd.velocity - perp.normalized * driftSpeed;
		}

		Instantiate(breakProto, p1, Quaternion.identity);

		if(Random.value < gemChance) {
			GameObject o3 = (GameObject)Instantiate(gemProto, p1, Quaternion.identity);
			o3.GetComponent<Rigidbody2D>().velocity = rgbd.velocity;
		}

		Destroy(gameObject);
	}
}
