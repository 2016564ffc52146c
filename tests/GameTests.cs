/*
 * Tests drive the example through Game.Start and Game.Play, the same text commands the console
 * loop reads, and check both the live objects and the screen line that Play returns. xUnit builds
 * a new instance of the class for each test, and the constructor reloads level 0, so every test
 * starts from a fresh scene. Start switches off rock and UFO arrivals, so a test places what it
 * needs with Make, which clones a prefab through Object.Instantiate. Prefabs are reached through
 * the objects that hold them, such as the gem through the rock's AsteroidRoll. Expected numbers
 * follow from the fixed 0.02 s frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Engine state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene anew and plays it through the stand-in's frame loop.
public class GameTests {
	SpawnAsteroids game;

	/// <summary>
	/// Runs before every test, so nothing from an earlier test's scene carries over.
	/// </summary>
	public GameTests () { Start(); }

	void Start () {
		Game.Start();
		game = Of<SpawnAsteroids>(Game.controller);
		// No rock or UFO arrives unless a test asks for one.
		game.targetBigAsteroids = 0;
		game.ufoTimer = 1000;
	}

	static T Of<T> (GameObject o) { return o.GetComponent<T>(); }
	static Vector2 V (GameObject o) { return Of<Rigidbody2D>(o).velocity; }
	static ShieldedThing Shield (GameObject o) { return Of<ShieldedThing>(o); }
	/// <summary>
	/// The float goes through SendMessage, so a negative amount heals, as ShieldRules shows.
	/// </summary>
	static void Hit (GameObject o, float amount) { o.SendMessage("TakeDamage", amount); }
	static int Named (string name) { return Game.Count(o => o.name == name); }
	static GameObject[] Rocks () { return Engine.Live().Where(o => o.tag == "Asteroid").ToArray(); }
	/// <summary>
	/// The last match in Engine.Live's order; tests use it right after making an object to get that
	/// one.
	/// </summary>
	static GameObject Newest (string name) { return Engine.Live().Last(o => o.name == name); }

	/// <summary>
	/// A prefab with no Rigidbody2D, such as the explosion, is placed without a velocity.
	/// </summary>
	static GameObject Make (Object prefab, float x, float y, float vx = 0, float vy = 0) {
		GameObject o = (GameObject)Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity);
		Rigidbody2D body = Of<Rigidbody2D>(o);
		if(body) body.velocity = new Vector2(vx, vy);
		return o;
	}
	static GameObject Rock (float x, float y, float vx = 0, float vy = 0) { return Make(Resources.Load("Asterpoid"), x, y, vx, vy); }
	/// <summary>
	/// The gem and explosion prefabs are reached only through the components that hold them,
	/// because Build registers just the rock under a key.
	/// </summary>
	static GameObject GemPrefab () { return Of<AsteroidRoll>((GameObject)Resources.Load("Asterpoid")).gemProto; }
	static GameObject Gem (float x, float y, float vx = 0, float vy = 0) { return Make(GemPrefab(), x, y, vx, vy); }
	GameObject Missile (float x, float y) { return Make(Of<UFOAI>(game.ufoProto).missilePrefab, x, y); }
	GameObject Explosion (float x, float y) { return Make(Of<GemStuff>(GemPrefab()).explosion, x, y); }

	[Fact]
	public void SteerAndThrust () {
		PlayerControls controls = Of<PlayerControls>(Game.ship);
		// A stick value of 0.05 held for five frames gives no motion, no particles and no engine
		// sound.
		Game.Play("5 Horizontal=0.05");
		Assert.Equal(0, V(Game.ship).magnitude);
		Assert.Equal(0, controls.particles.emissionRate);
		Assert.Equal(0, Of<AudioSource>(Game.ship).volume);

		Game.Play("1 Horizontal=-1");
		Assert.True(V(Game.ship).x < 0 && V(Game.ship).y == 0);
		// A full left turn leaves the ship facing -x in a single frame.
		Assert.Equal(-1, Game.ship.transform.right.x, 3);
		Assert.Equal(controls.rate, controls.particles.emissionRate);
		Assert.Equal(0.2f, Of<AudioSource>(Game.ship).volume, 3);
	}

	[Fact]
	public void MouseSteering () {
		Game.Play("30 MouseX=1");
		// The mouse wins a step where both moved; its stick is capped at length 1.
		Game.Play("1 MouseX=1 Vertical=-1");
		// The aimer sits 3 units per stick length from the ship's position before this frame's
		// move, so adding back one frame of velocity (v × 0.02) and dividing by 3 recovers the
		// stick.
		Vector2 stick = (Of<PlayerControls>(Game.ship).aimer.transform.position - Game.ship.transform.position + (Vector3)(V(Game.ship) * Time.deltaTime)) / 3;
		Assert.Equal(1, stick.x, 3);
		Assert.Equal(0, stick.y, 3);
		Assert.False(Cursor.visible);

		Game.Play("1 Vertical=1");
		Assert.True(Cursor.visible);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		// Mouse1 hides and locks the cursor again after keyboard steering had freed it.
		Game.Play("1 Vertical=1 Mouse1");
		Assert.False(Cursor.visible);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
	}

	[Fact]
	public void Dash () {
		PlayerControls controls = Of<PlayerControls>(Game.ship);
		Game.Play("10 Fire1");
		// Ten frames give 5, which is 0.5 per frame. Seventy frames would give 35, but the charge
		// stops at 25.
		Assert.Equal(5, controls.dashCharge);
		Assert.True(controls.chargeEffect.isPlaying);
		Assert.Equal(0.2f, Of<AudioSource>(controls.chargeEffect.gameObject).pitch, 3);
		Game.Play("60 Fire1");
		Assert.Equal(25, controls.dashCharge);

		int effects = Named("effect");
		Game.Play("1");
		// The whole charge of 25 becomes speed along +x, divided by 1.06, which is 1 + the ship's
		// drag of 3 × 0.02.
		Assert.Equal(25 / 1.06f, V(Game.ship).x, 3);
		Assert.Equal(50, controls.particles.particleCount);
		Assert.Equal(effects + 1, Named("effect"));

		Game.Play("10 Fire1");
		// Fire2 pressed together with Fire1 leaves the charge at 0.
		Game.Play("1 Fire1 Fire2");
		Assert.Equal(0, controls.dashCharge);
	}

	[Fact]
	public void PushCone () {
		// The near rock is 1.5 and the far one 2.5 from the ship at (0, -6), both inside its
		// trigger of radius 4. The UFO is kinematic and must stay still.
		GameObject near = Rock(1.5f, -6), far = Rock(-2.5f, -6), ufo = Make(game.ufoProto, 0, -3);
		Game.Play("1 Vertical=1");
		Assert.True(V(near).y < V(far).y && V(far).y < 0);
		Assert.Equal(0, V(ufo).magnitude);

		float pushed = V(near).y;
		Game.Play("10 Fire1");
		Game.Play("1");
		// A push after a charge of 5 is more than ten times the plain thrust's push.
		Assert.True(V(near).y < pushed * 10);
	}

	[Fact]
	public void PlayfieldEdge () {
		Game.Play("10 Fire1");
		// x = 60 lies past the playfield's edge. The next frame drops the charge and sends the
		// ship back toward -x.
		Game.ship.transform.position = new Vector3(60, 0);
		Game.Play("1 Fire1");
		Assert.Equal(0, Of<PlayerControls>(Game.ship).dashCharge);
		Assert.True(V(Game.ship).x < 0);
		Assert.Equal(-1, Game.ship.transform.right.x, 3);
	}

	[Fact]
	public void AsteroidField () {
		game.targetBigAsteroids = 5;
		// 101 frames bring exactly one rock, on the ring 34.5 to 35 from the centre and moving
		// inward (negative dot product).
		Game.Play("101");
		GameObject rock = Assert.Single(game.trackedAsteroids);
		Assert.InRange(rock.transform.position.magnitude, 34.5f, 35);
		Assert.True(Vector2.Dot(V(rock), rock.transform.position) < 0);

		// With no interval the field fills to the target of 5 within 10 frames. A destroyed rock
		// leaves the tracked list and is replaced within 2 frames.
		game.spawnInterval = 0;
		Game.Play("10");
		Assert.Equal(5, game.trackedAsteroids.Count);
		Assert.All(game.trackedAsteroids, o => Assert.InRange(Of<AsteroidRoll>(o).size, 1.5f, 3.5f));
		Object.Destroy(rock);
		Game.Play("2");
		Assert.Equal(5, game.trackedAsteroids.Count);
		Assert.DoesNotContain(rock, game.trackedAsteroids);
	}

	[Fact]
	public void RollingRocks () {
		GameObject rock = Rock(0, 10, 3, 0);
		Game.Play("1");
		// Drag is 0.5 while the rock moves at 3 and drops to 0 once its speed is 0.2.
		Assert.Equal(0.5f, Of<Rigidbody2D>(rock).drag);
		Assert.True(rock.transform.right.x < 0.999f);
		Of<Rigidbody2D>(rock).velocity = new Vector2(0.2f, 0);
		Game.Play("1");
		Assert.Equal(0, Of<Rigidbody2D>(rock).drag);
	}

	[Fact]
	public void BreakingRocks () {
		GameObject rock = Rock(0, 10);
		Game.Play("1");
		int effects = Named("effect");
		// An impact of 0.5 splits the rock into two pieces whose sizes add up to 3, with one
		// effect.
		rock.SendMessage("Impact", new Vector2(0.5f, 0));
		Game.Play("1");
		Assert.False(rock);
		float[] sizes = Rocks().Select(o => Of<AsteroidRoll>(o).size).ToArray();
		Assert.Equal(2, sizes.Length);
		Assert.Equal(3, sizes.Sum(), 3);
		Assert.Equal(effects + 1, Named("effect"));
	}

	[Fact]
	public void WeakHitsShowAnEffectAndSmallRocksLeaveNoChildren () {
		GameObject rock = Rock(0, 10), small = Rock(0, -15);
		small.SendMessage("SetSize", 1.2f);
		Game.Play("1");
		// An impact of 0.2 plus 20 damage leaves the rock whole. Its effect shows at x = -0.5, the
		// rock's edge (radius 1 at scale 0.5) on the side facing away from the impact.
		rock.SendMessage("Impact", new Vector2(0.2f, 0));
		Hit(rock, 20);
		Game.Play("1");
		Assert.True(rock);
		Assert.Equal(-0.5f, Newest("effect").transform.position.x, 3);

		// With the earlier 20, the big rock takes 41 in total and breaks into 2. The small rock of
		// size 1.2 breaks with no pieces, so 2 rocks remain.
		Hit(rock, 21);
		Hit(small, 21);
		Game.Play("1");
		Assert.False(rock || small);
		Assert.Equal(2, Rocks().Length);
	}

	[Fact]
	public void Impacts () {
		Rock(0, -5.2f, 0, -3);
		Game.Play("1");
		// Closing at 3 against a rock of mass 4 keeps 0.8 of it; the shield takes 10 times that.
		Assert.Equal(2.4f, Of<ImpactDetector2D>(Game.ship).lastImpact.y, 3);
		Assert.Equal(76, Shield(Game.ship).shieldCurrent, 3);
	}

	[Fact]
	public void Shields () {
		ShieldedThing shield = Shield(Game.ship);
		shield.shieldCurrent = 50;
		Game.Play("50");
		// 50 frames are 1 s at 5 per second, so 50 becomes 55.
		Assert.Equal(55, shield.shieldCurrent, 2);

		int effects = Named("effect");
		Hit(Game.ship, 10);
		Assert.Equal(effects + 1, Named("effect"));
		// 45 − 100 overshoots to −55, yet the shield reads −25, the same as a hit to exactly zero
		// in ShieldRules.
		Hit(Game.ship, 100);
		Assert.Equal(-25, shield.shieldCurrent);
		Assert.Equal(effects + 2, Named("effect"));
		Game.Play("1");
		Assert.True(shield.criticalParticles.isPlaying);

		// A hit of 1 on a broken shield destroys the ship.
		Hit(Game.ship, 1);
		Game.Play("1");
		Assert.False(Game.ship);
	}

	[Fact]
	public void ShieldRules () {
		ShieldedThing shield = Shield(Game.ship);
		// Healing 50 on a full shield stays at the maximum of 100.
		Hit(Game.ship, -50);
		Assert.Equal(100, shield.shieldCurrent);
		// Exactly zero breaks the shield where a last chance is allowed.
		Hit(Game.ship, 100);
		Assert.Equal(-25, shield.shieldCurrent);
		// Healing a broken shield never kills.
		Hit(Game.ship, -10);
		Game.Play("1");
		Assert.True(Game.ship);

		// The gate holds 200 and has no last chance, so 200 damage destroys it.
		Hit(Game.gate, 200);
		Game.Play("1");
		Assert.False(Game.gate);
	}

	[Fact]
	public void Gems () {
		GameObject gem = Gem(10, 10, 10, 0);
		Game.Play("1");
		// A gem moving at 10 plays at volume and pitch 0.5.
		Assert.Equal(0.5f, Of<AudioSource>(gem).volume, 3);
		Assert.Equal(0.5f, Of<AudioSource>(gem).pitch, 3);

		// A rock rams it: it explodes at the rock's edge.
		Rock(11, 10, -10, 0);
		Game.Play("1");
		Assert.False(gem);
		// The rock's centre moves from 11 by 10 × 0.02 = 0.2 to 10.8. Less its radius 0.5, that
		// puts the explosion at 10.3.
		Assert.Equal(10.3f, Newest("explosion").transform.position.x, 3);

		GameObject still = Gem(-10, 10);
		Game.Play("1");
		Hit(still, 20);
		// A gem destroyed by damage explodes at its own centre.
		Assert.Equal(-10, Newest("explosion").transform.position.x, 3);
	}

	[Fact]
	public void Explosions () {
		Explosion(0, -6);
		Game.Play("2");
		// Hit once: the shield broke and did not kill.
		Assert.True(Game.ship);
		// −24.9 is the broken shield's −25 plus 5 × 0.02 = 0.1 of recovery.
		Assert.Equal(-24.9f, Shield(Game.ship).shieldCurrent, 3);
	}

	[Fact]
	public void ExplosionsSkipTriggersAndStopAfterTheFrameOfTheirFirstHit () {
		// Only the ship's push cone reaches it.
		Explosion(0, -2.5f);
		GameObject rock = Rock(0, 10);
		Game.Play("1");
		Assert.Equal(100, Shield(Game.ship).shieldCurrent);

		rock.transform.position = new Vector3(0, -2);
		Game.Play("1");
		Assert.False(rock);
		// Its pieces lie in the explosion too, but come after its first hit.
		GameObject[] pieces = Rocks();
		Game.Play("2");
		// Both pieces are still alive two frames later.
		Assert.Equal(2, pieces.Count(o => o));
	}

	[Fact]
	public void Gate () {
		ShieldedThing shield = Shield(Game.gate);
		GameObject gem = Gem(1, 0), trail = Newest("trail");
		int effects = Named("effect");
		Game.Play("1");
		// A gem at (1, 0) lies inside the gate's trigger of radius 2 and adds 100, taking 200 to
		// 300. Its trail stays alive, detached.
		Assert.Equal(300, shield.shieldCurrent);
		Assert.Equal(effects + 1, Named("effect"));
		Assert.False(gem);
		Assert.True(trail && trail.transform.parent == null);

		GameObject missile = Missile(1, 0);
		Game.Play("1");
		Assert.False(missile);
		// A missile takes 25 from the gate.
		Assert.Equal(275, shield.shieldCurrent);

		Game.Play("50");
		// After 50 frames the gate has turned, its right vector pointing below −0.3 in y.
		Assert.True(Game.gate.transform.right.y < -0.3f);
	}

	[Fact]
	public void Victory () {
		Shield(Game.gate).shieldCurrent = 350;
		GameObject ship = Game.ship, ufo = game.trackedUFO = Make(game.ufoProto, 20, 0);
		Gem(1, 0);
		// 350 + 100 passes the gate's maximum of 400 and shows VICTORY. The tracked UFO is removed
		// and the ship stops answering thrust.
		Assert.Contains("VICTORY", Game.Play("2"));
		Assert.False(ufo);
		Game.Play("1 Vertical=1");
		Assert.Equal(0, V(ship).magnitude);

		Game.Play("101");
		// After 101 more frames, Fire1 clears VICTORY and the ship captured earlier no longer
		// lives.
		Assert.DoesNotContain("VICTORY", Game.Play("1 Fire1"));
		Assert.False(ship);
	}

	[Fact]
	public void GameOver () {
		GameObject gate = Game.gate;
		Object.Destroy(Game.ship);
		Assert.Contains("GAME OVER", Game.Play("2"));
		// Fire1 within the first 52 frames does not clear GAME OVER. After 60 more frames it does,
		// and the old gate is gone.
		Assert.Contains("GAME OVER", Game.Play("50 Fire1"));
		Game.Play("60");
		Assert.DoesNotContain("GAME OVER", Game.Play("1 Fire1"));
		Assert.False(gate);
	}

	[Fact]
	public void LosingTheGateEndsTheGameButLosingAfterVictoryDoesNot () {
		Object.Destroy(Game.gate);
		Game.Play("2");
		Assert.True(game.gameOver);

		Start();
		// A full gate wins even when the ship is destroyed, and gameOver stays false.
		Shield(Game.gate).shieldCurrent = 400;
		Object.Destroy(Game.ship);
		Game.Play("2");
		Assert.True(game.victory);
		Assert.False(game.gameOver);
	}

	[Fact]
	public void Ufo () {
		game.ufoTimer = 1;
		game.ufoTime = 2;
		// A ufoTimer of 1 s is passed after 51 frames (1.02 s), and the UFO arrives near radius
		// 35.
		Game.Play("51");
		GameObject ufo = game.trackedUFO;
		Assert.InRange(ufo.transform.position.magnitude, 34.9f, 35.1f);
		Assert.Contains("UFO: 100%", Game.Play("50"));
		Assert.True(ufo.transform.position.magnitude < 34.8f);
		Assert.True(ufo.transform.right.y > 0.1f);
		// Every UFO AudioSource is at the controller's timeSamples.
		Assert.All(ufo.GetComponents<AudioSource>(), a => Assert.Equal(Of<AudioSource>(Game.controller).timeSamples, a.timeSamples));

		Object.Destroy(ufo);
		Assert.DoesNotContain("UFO", Game.Play("95"));
		// 95 + 10 frames are 2.1 s, past the ufoTime of 2, so a new UFO has arrived.
		Assert.Contains("ufos=1", Game.Play("10"));
	}

	[Fact]
	public void UfoFiresAtTheShipWhileApproachingAndAtTheCentreOnTheRing () {
		GameObject ufo = Make(game.ufoProto, 6, -6);
		Of<UFOAI>(ufo).missileTimer = 0;
		Game.Play("1");
		// From (6, −6) the missile flies straight at the ship at (0, −6), at 2.5. The second
		// AudioSource stays muted while the UFO approaches.
		Assert.Equal(-2.5f, V(Newest("missile")).x, 3);
		Assert.Equal(0, V(Newest("missile")).y, 2);
		Assert.True(ufo.GetComponents<AudioSource>()[1].mute);

		ufo.transform.position = new Vector3(0, 7);
		Of<UFOAI>(ufo).missileTimer = 0;
		Game.Play("1");
		// From (0, 7) the missile heads for the centre, and the second AudioSource plays.
		Assert.Equal(-2.5f, V(Newest("missile")).y, 2);
		Assert.False(ufo.GetComponents<AudioSource>()[1].mute);
	}

	[Fact]
	public void Hud () {
		Shield(Game.gate).shieldCurrent = 199.9f;
		string screen = Game.Play("1");
		// 199.9 of 400 is 49.975 %, shown as 49 %, so the percentage is cut down, not rounded.
		Assert.Contains("Gate: 49%", screen);
		Assert.Contains("Ship: 100%", screen);
		Assert.DoesNotContain("UFO", screen);
		Object.Destroy(Game.ship);
		Assert.DoesNotContain("Ship:", Game.Play("2"));
	}

	[Fact]
	public void CentrePointer () {
		GameObject pointer = Newest("pointer");
		Game.Play("1");
		// With the ship at (0, −6) the pointer sits at y = −3, halfway to the centre, with alpha
		// 0.2.
		Assert.Equal(-3, pointer.transform.position.y, 3);
		Assert.Equal(0.2f, Of<SpriteRenderer>(pointer).color.a, 3);
		Object.Destroy(Game.ship);
		Game.Play("2");
		Assert.False(pointer);
	}

	[Fact]
	public void CameraAndStars () {
		GameObject camera = Newest("camera");
		Game.ship.transform.position = new Vector3(10, -6);
		Game.Play("2");
		// After two frames toward a ship 10 away, the camera has moved to x = 0.04.
		Assert.Equal(0.04f, camera.transform.position.x, 4);
		Assert.Equal(-0.002f, Of<ScrollStars>(camera).starMaterial.mainTextureOffset.x, 4);

		// A ship only 2 from the camera leaves the camera where it was.
		Game.ship.transform.position = camera.transform.position + new Vector3(2, 0);
		Game.Play("1");
		Assert.Equal(0.04f, camera.transform.position.x, 4);
	}

	[Fact]
	public void Despawn () {
		// Only the rock past 41 that moves outward at 1 and is not visible goes. The rock heading
		// inward, the one moving outward at 3 and the visible one remain.
		GameObject leaving = Rock(41, 0, 1, 0), coming = Rock(-41, 0, 1, 0), fast = Rock(0, 41, 0, 3), seen = Rock(0, -41, 0, -1);
		Of<MeshRenderer>(seen).isVisible = true;
		Game.Play("1");
		Assert.False(leaving);
		Assert.True(coming && fast && seen);
	}

	[Fact]
	public void Trails () {
		GameObject gem = Gem(10, 10), trail = Newest("trail");
		Gem(-10, 10);
		GameObject kept = Newest("trail");
		Game.Play("1");
		Hit(gem, 20);
		// A trail outlives its destroyed gem for 45 frames but is gone by frame 55. The other
		// gem's trail is unaffected.
		Game.Play("45");
		Assert.True(trail);
		Game.Play("10");
		Assert.False(trail);
		Assert.True(kept);
	}

	[Fact]
	public void Quit () {
		int frames = Engine.frames;
		// Escape quits during the first of the five frames asked, so only one frame runs.
		Game.Play("5 Escape");
		Assert.True(Application.quit);
		Assert.Equal(frames + 1, Engine.frames);
	}
}
