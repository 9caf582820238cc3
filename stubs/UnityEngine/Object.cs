// Stand-in for the Unity engine, not Unity's code: objects, game objects, components and transforms as src/ uses them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static T Instantiate<T> (T original) where T : Object
		{
			return Engine.Clone (original, null, null);
		}

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Engine.Clone (original, position, rotation);
		}

		// Takes effect at the end of the frame.
		public static void Destroy (Object obj)
		{
			if (obj is GameObject g) {
				Engine.pending.Add (g);
			}
		}

		public static void DestroyImmediate (Object obj)
		{
			Engine.DestroyNow (obj as GameObject);
		}

		public static void DontDestroyOnLoad (Object target)
		{
			GameObject g = target as GameObject ?? ((Component)target).gameObject;
			g.keep = true;
		}

		// Live objects active in the hierarchy, newest first.
		static IEnumerable<T> Live<T> () where T : Object
		{
			for (int i = Engine.objects.Count - 1; i >= 0; i--) {
				GameObject g = Engine.objects [i];
				if (g.activeInHierarchy) {
					foreach (T found in g.components.OfType<T> ()) {
						yield return found;
					}
				}
			}
		}

		public static T FindObjectOfType<T> () where T : Object
		{
			return Live<T> ().FirstOrDefault ();
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			return Live<T> ().ToArray ();
		}

		internal virtual Object Duplicate ()
		{
			return (Object)MemberwiseClone ();
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator == (Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals (object other)
		{
			return ReferenceEquals (this, other);
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		internal bool keep;
		bool active = true;
		public string tag = "Untagged";

		public GameObject (string name)
		{
			this.name = name;
			Engine.objects.Add (this);
			AddComponent<Transform> ();
		}

		public Transform transform {
			get { return (Transform)components [0]; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			if (active == value) {
				return;
			}
			bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			active = value;
			if (parentActive && !destroyed) {
				if (value) {
					Engine.Activate (this);
				} else {
					Engine.Deactivate (this);
				}
			}
		}

		public T AddComponent<T> () where T : Component, new ()
		{
			T c = new T ();
			c.gameObject = this;
			c.name = name;
			components.Add (c);
			Engine.Register (c);
			if (c is MonoBehaviour b && activeInHierarchy) {
				Engine.Wake (b);
			}
			return c;
		}

		public T GetComponent<T> ()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false)
		{
			List<T> found = new List<T> ();
			Collect (found, includeInactive);
			return found.ToArray ();
		}

		void Collect<T> (List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) {
				return;
			}
			found.AddRange (components.OfType<T> ());
			foreach (Transform child in transform.children) {
				child.gameObject.Collect (found, includeInactive);
			}
		}

		internal override Object Duplicate ()
		{
			GameObject copy = (GameObject)base.Duplicate ();
			copy.components = new List<Component> ();
			copy.keep = false;
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public string tag {
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false)
		{
			return gameObject.GetComponentsInChildren<T> (includeInactive);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		internal override Object Duplicate ()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Duplicate ();
			copy.awoken = false;
			copy.started = false;
			return copy;
		}
	}

	// Children are placed by position and rotation; the stand-in does not scale them.
	public class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform> ();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value; }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild (int index)
		{
			return children [index];
		}

		public int GetSiblingIndex ()
		{
			return parent == null ? 0 : parent.children.IndexOf (this);
		}

		// Keeps the world position and rotation.
		public void SetParent (Transform newParent)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			Attach (newParent);
			position = p;
			rotation = r;
		}

		internal void Attach (Transform newParent)
		{
			if ((object)parentTransform != null) {
				parentTransform.children.Remove (this);
			}
			parentTransform = newParent;
			if ((object)newParent != null) {
				newParent.children.Add (this);
			}
		}

		public void LookAt (Transform target)
		{
			if (target == null) {
				return;
			}
			Vector3 direction = target.position - position;
			if (direction.sqrMagnitude > 0) {
				rotation = Quaternion.LookRotation (direction);
			}
		}

		public IEnumerator GetEnumerator ()
		{
			return children.ToArray ().GetEnumerator ();
		}

		internal override Object Duplicate ()
		{
			Transform copy = (Transform)base.Duplicate ();
			copy.children = new List<Transform> ();
			copy.parentTransform = null;
			return copy;
		}
	}
}
