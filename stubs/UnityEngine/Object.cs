// Stand-in for the Unity engine: objects, components, scripts and transforms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		internal bool destroyed;
		internal virtual bool alive { get { return !destroyed; } }

		// A destroyed object, or a component of one, is false and equals null.
		public static implicit operator bool (Object o) { return !ReferenceEquals(o, null) && o.alive; }
		public static bool operator == (Object a, Object b) { return !a || !b ? !a && !b : ReferenceEquals(a, b); }
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return base.Equals(o); }
		public override int GetHashCode () { return base.GetHashCode(); }

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			// Only a GameObject passes the cast here; any other Object throws, while Unity would
			// also clone a lone component.
			return Clone((GameObject)original, position, rotation, null);
		}

		// Each component is made fresh through its constructor, then its public fields are copied.
		static GameObject Clone (GameObject original, Vector3 position, Quaternion rotation, Transform parent) {
			GameObject o = new GameObject(original.name) { tag = original.tag };
			o.transform.localScale = original.transform.localScale;
			o.transform.rotation = rotation;
			o.transform.position = position;
			o.transform.parent = parent;
			foreach(Component c in original.components.Where(c => !(c is Transform))) {
				Component copy = o.Add((Component)Activator.CreateInstance(c.GetType()));
				foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					f.SetValue(copy, f.GetValue(c));
				}
			}
			foreach(Transform child in original.transform.children) {
				Clone(child.gameObject, position + (child.position - original.transform.position), child.rotation, o.transform);
			}
			return o;
		}

		// Takes effect at the end of the frame.
		public static void Destroy (Object o) {
			// The cast throws for a component, which Unity would destroy alone.
			Engine.doomed.Add((GameObject)o);
		}
	}

	public class GameObject : Object {
		public string name, tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		// An inactive object, or one under an inactive parent, is a prefab: nothing runs on it.
		public bool activeInHierarchy {
			get { return !destroyed && activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) { activeSelf = value; }

		public T AddComponent<T> () where T : Component, new() { return (T)Add(new T()); }
		internal Component Add (Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T> () { return components.OfType<T>().ToArray(); }

		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool received = false;
			foreach(MonoBehaviour m in GetComponents<MonoBehaviour>()) {
				received |= m.Call(methodName, value);
			}
			if(!received && options == SendMessageOptions.RequireReceiver) {
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver on " + name);
			}
		}

		public static GameObject FindGameObjectWithTag (string tag) {
			return Engine.Live().FirstOrDefault(o => o.tag == tag);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		internal override bool alive { get { return gameObject; } }

		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T> () { return gameObject.GetComponents<T>(); }
		public void SendMessage (string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			gameObject.SendMessage(methodName, value, options);
		}

		// The engine's own work for this component, once a frame after Update.
		internal virtual void Tick () { }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		// Calls a method of that name, private ones too; a number converts to the parameter's type.
		internal bool Call (string name, object value = null) {
			MethodInfo m = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m == null) return false;
			object[] args = null;
			ParameterInfo[] parameters = m.GetParameters();
			if(parameters.Length == 1) {
				Type p = parameters[0].ParameterType;
				args = new[] { value is IConvertible && value.GetType() != p ? Convert.ChangeType(value, p) : value };
			}
			m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			return true;
		}
	}

	public class Transform : Component {
		Vector3 worldPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		/// <summary>
		/// When the rotation changes, or RotateAround runs, children only shift with the parent's
		/// move and never turn with it, unlike Unity.
		/// </summary>
		public Quaternion rotation = Quaternion.identity;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		// Children move along with their parent.
		public Vector3 position {
			get { return worldPosition; }
			set {
				foreach(Transform child in children) child.position += value - worldPosition;
				worldPosition = value;
			}
		}

		public Vector3 right { get { return rotation.Rotate(new Vector3(1, 0)); } }

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				parentTransform?.children.Add(this);
			}
		}

		public void DetachChildren () {
			foreach(Transform child in children.ToArray()) child.parent = null;
		}

		public void RotateAround (Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q.Rotate(position - point);
			rotation = Quaternion.Mul(q, rotation);
		}
	}
}
