using UnityEngine;
using UnityEngine.UI;

public class ShieldWatcherText : MonoBehaviour {
	public ShieldedThing shieldToWatch;
	public string name;
	Text myText;

	// Use this for initialization
	void Start () {
		myText = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		// Hidden once the watched object is gone or unset.
		if(!shieldToWatch) {
			myText.enabled = false;
			return;
		}

		// The cast truncates, so 99.9% shows as 99.
		int shieldAmount = (int)(shieldToWatch.shieldRatio * 100.0f);
		myText.text = name + ": " + shieldAmount + "%";
		myText.enabled = true;
	}
}
