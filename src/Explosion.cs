/*
 * Sends TakeDamage once to each rigidbody whose non-trigger collider enters this trigger. After
 * the first hit, the next Update sets done, so any later entries are ignored.
 */
using UnityEngine;
using System.Collections;

public class Explosion : MonoBehaviour {
	private bool hit = false, done = false;
	private ArrayList hits = new ArrayList();
	public float damage = 100.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(hit) {
			done = true;	
		}
	}

	void OnTriggerEnter2D(Collider2D contact) {
		if(!hits.Contains(contact.attachedRigidbody) && !contact.isTrigger && !done) {
			hits.Add(contact.attachedRigidbody);
			contact.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);

			hit = true;
		}
	}
}
