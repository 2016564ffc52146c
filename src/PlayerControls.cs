/*
 * Drives the player ship each physics step from the Horizontal and Vertical axes or from
 * accumulated mouse movement. It turns toward the steering direction and thrusts, or, while Fire1
 * is held, builds a dash charge that is added as velocity along the facing once both fire buttons
 * are released. Beyond maxPlayfieldRadius, steering is forced toward the origin and the charge is
 * cleared. OnTriggerStay2D uses the thrustPower set here to push bodies inside the second collider
 * back along the facing. Everything stops once levelController reports game over or victory.
 */
using UnityEngine;

public class PlayerControls : MonoBehaviour {
	private Rigidbody2D rgbd;

	public float deadZone = 0.1f;
	public float normalThrust = 0.5f;
	public float dashCharge;
	public float dashChargeMax = 25.0f, chargeBleed = 0.25f, chargeAddImpulse = 5.0f;
	public float thrustEffectScale = 2.0f;
	public float rate = 50.0f;
	public ParticleSystem particles, chargeEffect;
	private Vector2 lastAim = new Vector2(1.0f, 0.0f);

	private Vector2 mouseSteer = Vector2.zero;

	public float pushRange = 3.0f;
	public float pushPower = 2.0f;
	Collider2D pushCone;
	private Vector2 rawControl = Vector2.zero;
	private float thrustPower = 0.0f;
	public float maxPlayfieldRadius = 50.0f;
	public float kickMultiplier = 3.0f;
	private AudioSource audio;
	public GameObject boostEffect;

	private float thrustVolume;
	public GameObject aimer;
	AudioSource chargeNoise;

	private bool mousemode;
	public SpawnAsteroids levelController;

	// Use this for initialization
	void Start () {
		rgbd = GetComponent<Rigidbody2D>();
		audio = GetComponent<AudioSource>();

		Cursor.visible = false;

		// Relies on the push trigger being the second Collider2D on this object.
		pushCone = GetComponents<Collider2D>()[1];

		chargeNoise = chargeEffect.GetComponent<AudioSource>();
	}

	// Called while something is inside my pushCone.
	void OnTriggerStay2D(Collider2D other) {
		
		if(other.gameObject == gameObject) return;
			
		Vector3 ctr = other.transform.position - transform.position;
		// Approximates the distance to the other body's edge, using its scale as a radius.
		float dist = ctr.magnitude - other.transform.localScale.x;
		Vector3 axial = -lastAim.normalized;
		
		// Gives full power at zero distance and none at pushRange; for example dist 1.5 with
		// pushRange 3 gives 0.5.
		float power = Mathf.InverseLerp(pushRange, 0.0f, dist);
		power = Mathf.Clamp01(power);
		
		Rigidbody2D orgbd = other.GetComponent<Rigidbody2D>();
		if(orgbd != null && !orgbd.isKinematic) {
			// Dividing by mass means heavier bodies gain less velocity from the same push.
			axial = axial * power * pushPower * thrustPower / orgbd.mass;
			orgbd.velocity += new Vector2(axial.x, axial.y);
		}
	}

	void FixedUpdate () {
		if(levelController.gameOver || levelController.victory) {
			particles.emissionRate = 0.0f;
			audio.volume = 0.0f;
			return;
		}

		Vector2 control = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
		Vector2 mouseMove = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * 0.08f;

		// The mode follows whichever input moved last, and the mouse wins if both moved in the
		// same step.
		if(control.magnitude != 0) mousemode = false;
		if(mouseMove.magnitude != 0) mousemode = true;

		if(!mousemode) {
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
		if(Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}

		// Mouse deltas accumulate into a virtual stick capped at unit length.
		mouseSteer += mouseMove;
		if(mouseSteer.magnitude > 1.0f) {
			mouseSteer.Normalize();
		}

		if(mousemode) {
			control = mouseSteer;
		}

		rawControl = control;

		bool playfieldHit = false;

		if(transform.position.magnitude > maxPlayfieldRadius) {
			// From this far out the vector to the origin is longer than 1, so thrust comes out at
			// full.
			control = -transform.position;
			playfieldHit = true;

			dashCharge = 0;
		}

		Vector2 steering = control;

		// Handle control input.
		float thrust = steering.magnitude;
		// Maps stick length to thrust; for example 0.55 gives InverseLerp(0.1, 1, 0.55) = 0.5, and
		// multiplying by normalThrust 0.5 gives 0.25.
		thrust = Mathf.InverseLerp(deadZone, 1.0f, thrust);
		thrust = Mathf.Clamp01(thrust);
	
		thrust *= normalThrust;
	
		steering.Normalize();
		steering.x *= thrust;
		steering.y *= thrust;
		
		
		// The ship turns only while thrusting, so it keeps its facing for aiming a dash.
		if(thrust > 0) {
			Quaternion rotation = transform.rotation;
			rotation.eulerAngles = new Vector3(0, 0, 
			                                   Mathf.Rad2Deg*Mathf.Atan2(steering.y, steering.x));
			transform.rotation = rotation;
	
			rgbd.angularVelocity = 0;
		}

		lastAim = transform.right;
		thrustPower = 0;

		// Handle dash charge/release.
		if(dashCharge > 0 && !Input.GetButton("Fire1") && !Input.GetButton("Fire2")) {

			rgbd.velocity = rgbd.velocity + lastAim.normalized * dashCharge;
			// kickMultiplier makes a dash push nearby bodies much harder than normal thrust does.
			thrustPower = dashCharge*kickMultiplier;

			for(int i=0; i < 50; i++) {
				particles.startSpeed = dashCharge*thrustEffectScale * 0.2f * Random.value;
				particles.startSize = 0.15f;
				particles.emissionRate = rate;
				particles.Emit(1);
			}
			particles.startSize = 0.05f;
			particles.Play();

			Instantiate(boostEffect, transform.position, Quaternion.identity);
			
			dashCharge = 0;	
		} else if(playfieldHit || (!Input.GetButton("Fire1") && !Input.GetButton("Fire2"))) {
			// Thrust!
			particles.startSpeed = steering.magnitude*thrustEffectScale;
			// Reached when neither fire button is held or when the ship is outside the playfield;
			// it applies normal thrust and drops any charge.
			thrustPower = steering.magnitude;
			rgbd.velocity = rgbd.velocity + steering;
			dashCharge = 0;
		
			if(thrust <= 0) {
				particles.emissionRate = 0;

			} else {
				particles.emissionRate = rate;
			}
		} else {
			particles.emissionRate = 0;

			if(Input.GetButton("Fire1") && !Input.GetButton("Fire2")) {
				// Charge grows by normalThrust each physics step up to dashChargeMax, taking 50
				// steps from 0 to 25 with the defaults. Holding Fire2 clears it instead.
				dashCharge += normalThrust;
				if(dashCharge > dashChargeMax) {
					dashCharge = dashChargeMax;
				}
				thrustPower = 0;
			} else {
				dashCharge = 0;
			}
		}

		// Charge effect.
		if(dashCharge <= 0) {
			chargeEffect.Stop();
		} else {
			if(!chargeEffect.isPlaying) {
				chargeEffect.Play();
			}
		}

		aimer.transform.position = (Vector2)transform.position + control * 3.0f;

		// Exponential smoothing with one fifth weight on the new target, so the volume eases
		// toward the thrust level over several steps.
		thrustVolume = (thrustVolume*4.0f + Mathf.Clamp01(thrustPower*2))/5.0f;
		audio.volume = thrustVolume;

		// Pitch rises from 0 to 1 as the charge fills.
		chargeNoise.pitch = dashCharge/dashChargeMax;
	}
}
