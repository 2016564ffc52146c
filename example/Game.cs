// The start: plays the engine's part. Builds the scene in code as level 0, holds the typed input
// for the frames asked and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game {
	/// <summary>
	/// Replaced by Build on every level load. Screen and the tests read them.
	/// </summary>
	public static GameObject controller, ship, gate;
	/// <summary>
	/// The single blank prefab that Build puts in every hit, break, boost and collect slot. The
	/// tests count its clones by the name "effect".
	/// </summary>
	static GameObject effect;
	/// <summary>
	/// Index 0 watches the gate, index 1 is the UFO text with no shield given, and index 2 watches
	/// the ship.
	/// </summary>
	public static Text[] hud;

	/// <summary>
	/// Prints the screen once at start-up is not done here. Each input line plays and prints one
	/// screen, until end of input or until Application.quit is set.
	/// </summary>
	static void Main () {
		Start();
		string line;
		while(!Application.quit && (line = Console.ReadLine()) != null) {
			Console.WriteLine(Play(line));
		}
	}

	/// <summary>
	/// Build is the only level, at index 0. Clearing the list and quit first lets the tests call
	/// this again for a fresh scene.
	/// </summary>
	public static void Start () {
		Application.levels.Clear();
		Application.levels.Add(Build);
		Application.quit = false;
		Engine.Load(0);
	}

	// "<frames> [Axis=value]... [Name]...": holds those inputs for that many frames.
	public static string Play (string line) {
		// Empty entries are dropped, so extra spaces change nothing. An empty line gives no words,
		// no frames and just the screen.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Input is replaced on every call, so a button held in one command is released in the
		// next.
		Input.axes.Clear();
		Input.held.Clear();
		foreach(string word in words.Skip(1)) {
			string[] pair = word.Split('=');
			if(pair.Length == 2) {
				// "MouseX=1" is stored under "Mouse X". The invariant culture makes '.' the
				// decimal point on any machine.
				Input.axes[pair[0].Replace("Mouse", "Mouse ")] = float.Parse(pair[1], CultureInfo.InvariantCulture);
			} else {
				// Any word without exactly one '=' is a held button, such as Fire1, Mouse1 or
				// Escape.
				Input.held.Add(word);
			}
		}
		// The first word is the frame count, so "30 MouseX=1" steps 30 frames. A quit stops early,
		// and a first word that is not an integer makes int.Parse throw.
		for(int i = words.Length > 0 ? int.Parse(words[0]) : 0; i > 0 && !Application.quit; i--) {
			Engine.Step();
		}
		return Screen();
	}

	static string Screen () {
		// Frames times the fixed 0.02 s, so 150 frames print t=3.00.
		string s = string.Format(CultureInfo.InvariantCulture, "t={0:0.00}", Engine.frames * Time.deltaTime);
		// Once the ship is destroyed, its position, velocity and charge are left off the line.
		if(ship) {
			Vector2 v = ship.GetComponent<Rigidbody2D>().velocity;
			s += string.Format(CultureInfo.InvariantCulture, " ship=({0:0.0},{1:0.0}) v=({2:0.0},{3:0.0}) charge={4:0.0}",
				ship.transform.position.x, ship.transform.position.y, v.x, v.y, ship.GetComponent<PlayerControls>().dashCharge);
		}
		// Texts that are destroyed, disabled or without text are skipped.
		foreach(Text t in hud.Where(t => t && t.enabled && t.text != null)) s += " | " + t.text;
		s += " | rocks=" + Count(o => o.tag == "Asteroid") + " gems=" + Count(o => o.tag == "Gem")
			+ " ufos=" + Count(o => o.GetComponent<UFOAI>() != null);
		SpawnAsteroids game = controller.GetComponent<SpawnAsteroids>();
		// An end text shows by its object's name once the controller activates it.
		foreach(GameObject text in new[] { game.gameOverText, game.victoryText }.Where(o => o.activeSelf)) s += " | " + text.name;
		return s;
	}

	public static int Count (Func<GameObject, bool> which) {
		return Engine.Live().Count(which);
	}

	/// <summary>
	/// Prefabs come first because each is wired to ones made before it: explosion into missile and
	/// gem, gem into rock, missile into UFO. The live scene then points at all of them.
	/// </summary>
	static void Build () {
		// Prefabs are inactive; the effects are blank placeholders.
		effect = Prefab("effect");

		GameObject explosion = Prefab("explosion");
		explosion.AddComponent<Explosion>();
		Circle(explosion, 1.5f, true);

		GameObject missile = Prefab("missile");
		missile.tag = "Missile";
		missile.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
		missile.AddComponent<Rigidbody2D>();
		Circle(missile, 1, false);
		// The missile's shield of 1 makes any damage destroy it. Its deathEffect is the explosion,
		// and impact damage is scaled by 10.
		Shield(missile, 1, 10, false).deathEffect = explosion;
		missile.AddComponent<ImpactDetector2D>();

		GameObject gem = Prefab("gem");
		gem.tag = "Gem";
		gem.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		gem.AddComponent<GemStuff>().explosion = explosion;
		gem.AddComponent<AudioSource>();
		gem.AddComponent<Rigidbody2D>();
		Circle(gem, 1, false);
		Shield(gem, 10, 2, false);
		gem.AddComponent<ImpactDetector2D>();
		GameObject trail = new GameObject("trail");
		trail.transform.parent = gem.transform;
		trail.AddComponent<TrailRenderer>();
		// The trail is a child, so every gem clone gets its own trail through Clone's copy of
		// children.
		trail.AddComponent<orphanedTrailHandler>();

		GameObject rock = Prefab("rock");
		rock.tag = "Asteroid";
		rock.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		AsteroidRoll roll = rock.AddComponent<AsteroidRoll>();
		roll.gemProto = gem;
		roll.impactProto = roll.breakProto = effect;
		rock.AddComponent<Rigidbody2D>();
		Circle(rock, 1, false);
		rock.AddComponent<MeshRenderer>();
		rock.AddComponent<DespawnRadius>();
		rock.AddComponent<ImpactDetector2D>();
		// The odd key "Asterpoid" is what the tests pass to Resources.Load.
		Resources.assets["Asterpoid"] = rock;

		GameObject ufo = Prefab("UFO");
		ufo.AddComponent<UFOAI>().missilePrefab = missile;
		Shield(ufo, 100, 0, false).deathEffect = explosion;
		ufo.AddComponent<AudioSource>();
		// The second AudioSource starts muted. The tests read it as index 1 of GetComponents.
		ufo.AddComponent<AudioSource>().mute = true;
		// Kinematic. The tests expect a push to leave its velocity at zero.
		ufo.AddComponent<Rigidbody2D>().isKinematic = true;
		Circle(ufo, 0.5f, false);
		// A solid body of 0.5 with a trigger of radius 8 around it.
		Circle(ufo, 8, true);

		// The scene.
		controller = new GameObject("GameController");
		controller.tag = "GameController";
		SpawnAsteroids game = controller.AddComponent<SpawnAsteroids>();
		controller.AddComponent<AudioSource>();

		ship = new GameObject("ship");
		ship.tag = "Player";
		// Starts 6 below the centre, and the tests measure distances from (0, −6).
		ship.transform.position = new Vector3(0, -6);
		ship.AddComponent<Rigidbody2D>().drag = 3;
		Circle(ship, 0.5f, false);
		// A solid radius of 0.5 plus a trigger of radius 4 around the ship.
		Circle(ship, 4, true);
		ship.AddComponent<AudioSource>();
		PlayerControls controls = ship.AddComponent<PlayerControls>();
		controls.particles = ship.AddComponent<ParticleSystem>();
		GameObject charge = new GameObject("charge");
		charge.transform.parent = ship.transform;
		controls.chargeEffect = charge.AddComponent<ParticleSystem>();
		charge.AddComponent<AudioSource>();
		controls.aimer = new GameObject("aimer");
		controls.boostEffect = effect;
		controls.levelController = game;
		ShieldedThing shipShield = Shield(ship, 100, 10, true);
		shipShield.shieldRecoverPerSecond = 5;
		shipShield.criticalParticles = ship.AddComponent<ParticleSystem>();
		ship.AddComponent<ImpactDetector2D>();

		gate = new GameObject("gate");
		gate.AddComponent<GateScript>().gemCollectEffect = effect;
		ShieldedThing gateShield = Shield(gate, 400, 0, false);
		// Starts half full, at 200 of 400, after Shield has set both to 400.
		gateShield.shieldCurrent = 200;
		Circle(gate, 2, true);

		hud = new[] { Hud("Gate", gateShield), Hud("UFO", null), Hud("Ship", shipShield) };

		game.asteroidProto = rock;
		game.ufoProto = ufo;
		game.ufoTimer = 5;
		game.ufoTime = 20;
		game.player = ship;
		game.gate = gate;
		// hud[1] has no watched shield, and the controller drives it as the enemy text.
		game.enemyText = hud[1].GetComponent<ShieldWatcherText>();
		game.gameOverText = new GameObject("GAME OVER");
		game.gameOverText.SetActive(false);
		game.victoryText = new GameObject("VICTORY");
		game.victoryText.SetActive(false);

		GameObject pointer = new GameObject("pointer");
		pointer.AddComponent<SpriteRenderer>();
		pointer.AddComponent<PointToCenter>().player = ship.transform;

		GameObject camera = new GameObject("camera");
		camera.transform.position = ship.transform.position;
		ScrollStars stars = camera.AddComponent<ScrollStars>();
		stars.starMaterial = new Material();
		stars.scrollScale = 10;
		stars.track = ship.transform;
	}

	/// <summary>
	/// Inactive, so nothing runs on the template. Its Instantiate clones are new GameObjects and
	/// start active.
	/// </summary>
	static GameObject Prefab (string name) {
		GameObject o = new GameObject(name);
		o.SetActive(false);
		return o;
	}

	static void Circle (GameObject o, float radius, bool trigger) {
		CircleCollider2D c = o.AddComponent<CircleCollider2D>();
		c.radius = radius;
		c.isTrigger = trigger;
	}

	// A full shield with the blank hit and break effects.
	static ShieldedThing Shield (GameObject o, float max, float impactScale, bool lastChance) {
		// Current is set equal to max, so the gate must lower its own value afterwards.
		ShieldedThing s = o.AddComponent<ShieldedThing>();
		s.shieldMax = s.shieldCurrent = max;
		s.impactDamageScale = impactScale;
		s.lastChanceAllowed = lastChance;
		s.shieldHitEffect = s.shieldBreakEffect = effect;
		return s;
	}

	/// <summary>
	/// Returns the Text that Screen prints; the watcher sits beside it on the same object.
	/// </summary>
	static Text Hud (string name, ShieldedThing watched) {
		GameObject o = new GameObject(name + " text");
		Text text = o.AddComponent<Text>();
		ShieldWatcherText watcher = o.AddComponent<ShieldWatcherText>();
		watcher.name = name;
		watcher.shieldToWatch = watched;
		return text;
	}
}
