/*
 * Keeps this sprite three units from the player on the line toward the origin. It fades in as the
 * player strays, from transparent at fadeMin to opaque at fadeMax, and destroys itself once the
 * player is gone.
 */
using UnityEngine;

public class PointToCenter : MonoBehaviour {

	public Transform player;
	public float fadeMin = 5.0f, fadeMax = 10.0f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(!player) {
			Destroy(gameObject);
			return;
		}

		Vector3 toCenter = -player.transform.position;
		float dist = toCenter.magnitude;
		transform.position = player.transform.position + toCenter.normalized * 3.0f;

		Color myColor = GetComponent<SpriteRenderer>().color;
		GetComponent<SpriteRenderer>().color = new Color(myColor.r, myColor.g, myColor.b, 
		                                                 Mathf.InverseLerp(fadeMin, fadeMax, dist));
	}
}
