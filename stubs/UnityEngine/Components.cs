// Stand-in for the Unity engine: the components that the scripts use. Nothing is drawn or heard;
// each keeps the state that the scripts and the host read.
namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float mass = 1, drag, angularVelocity;
		public bool isKinematic;
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class CircleCollider2D : Collider2D {
		// Scaled by the object's localScale.x.
		public float radius = 0.5f;
	}

	public struct ContactPoint2D {
		public Collider2D collider;
		public Vector2 normal;
	}

	public class Collision2D {
		public ContactPoint2D[] contacts;
	}

	public class ParticleSystem : Component {
		public float emissionRate, startSpeed, startSize;
		public int particleCount { get; private set; }
		public bool isPlaying { get; private set; }
		public void Emit (int count) { particleCount += count; }
		public void Clear () { particleCount = 0; }
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public class AudioSource : Behaviour {
		public float volume = 1, pitch = 1;
		public bool mute;
		public int timeSamples;
		// 44100 samples a second.
		internal override void Tick () { timeSamples += 882; }
	}

	public class Renderer : Component {
		// Nothing is drawn here, so nothing is seen unless the host says so.
		public bool isVisible;
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Color color = new Color(1, 1, 1, 1);
	}

	public class TrailRenderer : Renderer {
		public float time = 1;
		public bool autodestruct;
		float faded;
		// With autodestruct set, the object goes once the trail has faded for time seconds.
		internal override void Tick () {
			if(autodestruct && (faded += Time.deltaTime) >= time) Object.Destroy(gameObject);
		}
	}

	public class Material {
		public Vector2 mainTextureOffset;
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text;
	}
}
