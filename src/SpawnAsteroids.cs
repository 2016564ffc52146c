/*
 * Runs the level. It keeps up to targetBigAsteroids spawned asteroids alive by adding one per
 * spawnInterval, and spawns one UFO at a time, ufoTime after the last one. Victory comes when the
 * gate's shield is full. Game over comes when the player or gate no longer exists and victory was
 * not reached. Either outcome shows its text, and Fire1 reloads the scene after two seconds;
 * PlayerControls reads both flags to stop.
 */
using UnityEngine;
using System.Collections.Generic;

// Spawns asteroids in a donut shape around the centerpoint (assumed to be zero) at a specified distance.
// Things outside of the radius DespawnRadius are deleted when they're off-screen.
// Presumably we have to have something pointing to the center.
public class SpawnAsteroids : MonoBehaviour {

	public GameObject asteroidProto;
	public List<GameObject> trackedAsteroids;
	public int targetBigAsteroids = 30;
	public float playfieldRadius = 25.0f;
	public float spawnDistance = 35.0f;
	public float despawnDistance = 40.0f;
	public float spawnInterval = 2.0f, spawnTimer;

	public GameObject ufoProto, trackedUFO;
	public float ufoTime;
	public float ufoTimer;

	public GameObject player, gate;
	public ShieldWatcherText enemyText;
	AudioSource baseMusic, threatMusic, crisisMusic;

	public GameObject gameOverText, victoryText;
	public bool gameOver, victory;
	public float gameOverTime;

	// Use this for initialization
	void Start () {
		trackedAsteroids = new List<GameObject>();
		AudioSource[] audios = GetComponents<AudioSource>();
		baseMusic = audios[0];
	}
	
	void SpawnNewAsteroid() {
		float angle = Random.value * Mathf.PI * 2.0f;
		Vector3 dir = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);
		Vector3 tangent = new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle), 0);

		// The tangent offset sets how far from the centre the asteroid's straight path passes.
		tangent *= Random.Range(-playfieldRadius, playfieldRadius);

		Vector3 pos = dir * -spawnDistance + tangent;

		// Projecting back onto the spawn circle keeps the spawn at spawnDistance. An offset of 25
		// at distance 35 leaves the path passing about 20.3 units from the centre, from
		// 35*25/sqrt(35²+25²).
		pos = pos.normalized * spawnDistance;

		GameObject newAsteroid = (GameObject)Instantiate(asteroidProto, pos, Quaternion.identity);
		// Velocity points along dir, back across the playfield from the side the asteroid spawned
		// on.
		newAsteroid.GetComponent<Rigidbody2D>().velocity = new Vector2(dir.x, dir.y) * 2.0f;
		trackedAsteroids.Add(newAsteroid);

		newAsteroid.SendMessage("SetSize", 1.5f + Random.value*2.0f);
	}

	void FixedUpdate () {
		if(Input.GetKey(KeyCode.Escape)) {
			Application.Quit();
		}

		if(gate && gate.GetComponent<ShieldedThing>().shieldRatio >= 1) {
			victory = true;
		}

		// The UFO countdown runs only while no UFO exists and the round is still on, so the next
		// UFO appears about ufoTime after the previous one is gone.
		if(!trackedUFO && !victory && !gameOver) {
			ufoTimer -= Time.deltaTime;
			if(ufoTimer <= 0) {
				float angle = Random.value * Mathf.PI * 2.0f;
			
				trackedUFO = (GameObject)Instantiate(ufoProto, 			                 
				             	new Vector3(Mathf.Cos(angle)*spawnDistance, Mathf.Sin(angle)*spawnDistance),
					            Quaternion.identity);

				ufoTimer = ufoTime;
			
				enemyText.shieldToWatch = trackedUFO.GetComponent<ShieldedThing>();
			}
		}

		List<GameObject> deadList = new List<GameObject>();
		// Destroyed objects compare equal to null, so this collects them. Removal happens in a
		// second loop because changing a list during foreach throws.
		foreach(GameObject ast in trackedAsteroids) {
			if(!ast) {
				deadList.Add(ast);
			}
		}

		foreach(GameObject ast in deadList) {
			trackedAsteroids.Remove(ast);
		}

		// Try to spawn new asteroids.
		spawnTimer += Time.deltaTime;
		
		// Only asteroids added by SpawnNewAsteroid are counted, and at most one spawns per
		// interval.
		if(trackedAsteroids.Count < targetBigAsteroids && spawnTimer > spawnInterval) {
			SpawnNewAsteroid();

			spawnTimer = 0;
		}

		if(!player || !gate) {
			// Victory takes precedence, so losing the gate or player after winning does not become
			// game over.
			if(!victory) {
				gameOver = true;
			}
		}
	
		if(gameOver) {
			gameOverText.SetActive(true);
			gameOverTime += Time.deltaTime;

			// The two-second delay keeps a held Fire1 from restarting the level at once.
			if(gameOverTime > 2.0f && Input.GetButton("Fire1")) {
				Application.LoadLevel(Application.loadedLevel);
			}
		}

		if(victory) {
			if(trackedUFO) {
				Destroy(trackedUFO);
			}

			victoryText.SetActive(true);
			gameOverTime += Time.deltaTime;
			
			if(gameOverTime > 2.0f && Input.GetButton("Fire1")) {
				Application.LoadLevel(Application.loadedLevel);
			}
		}
	}
}
