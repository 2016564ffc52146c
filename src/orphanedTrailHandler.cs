using UnityEngine;

public class orphanedTrailHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Once unparented, the trail destroys its own object after fading out.
		if(!(transform.parent)){
			GetComponent<TrailRenderer>().autodestruct = true;
		}
	}
}
