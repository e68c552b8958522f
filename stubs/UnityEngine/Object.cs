// Stand-in for the Unity engine, which can't run here: the scene's objects, their components and
// hierarchy, Instantiate and the messages that active objects get. No renderer draws them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;

		/// <summary>
		/// Copies a GameObject, or the GameObject that a component is on, with its children and
		/// components into the scene, and returns the copy's matching object or component.
		/// </summary>
		public static Object Instantiate(Object original) {
			Component component = original as Component;
			GameObject source = component != null ? component.gameObject : (GameObject)original;
			GameObject copy = source.Copy();
			copy.name = source.name + "(Clone)";
			Engine.AddToScene(copy);
			if (component == null)
				return copy;
			return copy.components[source.components.IndexOf(component)];
		}

		/// <summary>
		/// Takes the object, or the object that the component is on, out of the scene.
		/// </summary>
		public static void DestroyObject(Object obj) {
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.SetActive(false);
			go.transform.parent = null;
			Engine.roots.Remove(go);
		}

		/// <summary>
		/// The active components of type T in the scene.
		/// </summary>
		public static T[] FindObjectsOfType<T>() {
			return Engine.Active().SelectMany(go => go.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			Engine.roots.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// An object that becomes active in the scene wakes (the first time) and is enabled; one
		/// that stops being active is disabled.
		/// </summary>
		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy)
				Engine.Enable(this);
			else if (was && !activeInHierarchy)
				Engine.Send(Engine.Tree(this), "OnDisable");
		}

		internal GameObject Copy() {
			GameObject copy = (GameObject)MemberwiseClone();
			copy.components = components.Select(c => c.Copy(copy)).ToList();
			copy.transform.parentTransform = null;
			copy.transform.children = new List<Transform>();
			foreach (Transform child in transform.children)
				child.gameObject.Copy().transform.parent = copy.transform;
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return gameObject.components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>() {
			T found = GetComponent<T>();
			foreach (Transform child in transform.children) {
				if (found != null)
					break;
				found = child.GetComponentInChildren<T>();
			}
			return found;
		}

		internal virtual Component Copy(GameObject owner) {
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
	}

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = Vector3.one;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				else
					Engine.roots.Remove(gameObject);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				else
					Engine.roots.Add(gameObject);
			}
		}

		public Transform FindChild(string name) {
			return children.FirstOrDefault(child => child.gameObject.name == name);
		}
	}
}
