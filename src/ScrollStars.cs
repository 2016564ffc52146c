/*
 * Scrolls the star texture opposite to this object's position to create parallax. It also drags
 * this object toward track with a pull that rises from zero at softRadius to full at hardRadius.
 */
using UnityEngine;

public class ScrollStars : MonoBehaviour {
	public Material starMaterial;
	public float scrollScale;
	public Transform track;
	public float softRadius = 3.0f, hardRadius = 6.0f;
	public float tension = 1.0f;
	

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
		if(!track) return;

		Vector2 trueOffset = new Vector2(-transform.position.x, -transform.position.y);
		trueOffset /= scrollScale;

		starMaterial.mainTextureOffset = trueOffset; 
		
		Vector3 position = transform.position;
		// Matching z keeps the measured distance in the XY plane.
		position.z = track.position.z;

		Vector3 toTrack = track.position - position;
		float dist = toTrack.magnitude;

		// For example, dist 4.5 with radii 3 and 6 gives 0.5, which moves the object at half of
		// tension units per second.
		float tensionFactor = Mathf.InverseLerp(softRadius, hardRadius, dist);
		tensionFactor = Mathf.Clamp01(tensionFactor);

		Vector3 p = transform.position;
		p.x += tensionFactor * toTrack.normalized.x * Time.deltaTime * tension;
		p.y += tensionFactor * toTrack.normalized.y * Time.deltaTime * tension;
		transform.position = p; 
	}
}
