/*
 * Orbits the origin and reacts to triggers. A gem is collected and heals this object through a
 * negative TakeDamage, and a missile takes 100 damage while this object takes 25.
 */
using UnityEngine;

public class GateScript : MonoBehaviour {

	public GameObject gemCollectEffect;
	public float gemHealAmount = 100.0f;
	ShieldedThing myShield;
	
	// Use this for initialization
	void Start () {
		myShield = GetComponent<ShieldedThing>();
	}
	
	// Update is called once per frame
	void Update () {
		transform.RotateAround(Vector3.zero, Vector3.forward, -20.0f*Time.deltaTime);
	}

	void OnTriggerEnter2D(Collider2D other) {
		if(other.tag == "Gem") {
			Instantiate(gemCollectEffect, other.transform.position, Quaternion.identity);
			SendMessage("TakeDamage", -gemHealAmount);
			
			// The gem's children are released first so they outlast it.
			other.transform.DetachChildren();
			Destroy(other.gameObject);
		}
		if (other.tag == "Missile") {
			other.SendMessage("TakeDamage", 100);
			SendMessage("TakeDamage", 25);
		}
	}
}
