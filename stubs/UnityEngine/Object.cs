// Stand-in for the Unity engine (UnityEngine), which can't be had here: its object model,
// Object, GameObject, Component, Transform, Behaviour, MonoBehaviour and messages, as the game's scripts use them.
// The frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == (o as Object); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (comp != null) go = comp.gameObject;
			if (go == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");
			GameObject copy = Cloner.Clone(go, position, rotation);
			if (comp != null) return copy.GetComponents()[go.GetComponents().IndexOf(comp)];
			return copy;
		}

		// takes effect at the end of the frame
		public static void Destroy(Object obj) {
			if (!IsNull(obj)) Engine.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (!IsNull(obj)) obj.DestroyNow();
		}

		internal virtual void DestroyNow() { destroyed = true; }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool inScene;
		Transform trans;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			trans = new Transform();
			trans.go = this;
			components.Add(trans);
			Engine.Register(this);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		public bool activeInHierarchy {
			get { return active && inScene && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Turning the object off only clears the flag here and sends no OnDisable, unlike Unity.
		/// Turning it on hands the scripts to Engine.AwakeTree.
		/// </summary>
		public void SetActive(bool value) {
			active = value;
			if (value) Engine.AwakeTree(this);
		}

		internal List<Component> GetComponents() { return components; }

		public Component AddComponent(Type type) {
			if (type == typeof(Collider)) type = typeof(BoxCollider);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			Engine.OnAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string type) {
			foreach (Component c in components)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		/// <summary>
		/// Only a whole-name match is found here. Unity's GameObject.Find also treats a name
		/// containing '/' as a path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in Engine.objects)
				if (go.name == name && !go.destroyed && go.activeInHierarchy) return go;
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
			if (!BroadcastTree(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver! (" + name + ")");
		}

		bool BroadcastTree(string methodName, object value) {
			bool got = Deliver(methodName, value);
			foreach (Transform child in trans)
				got |= child.gameObject.BroadcastTree(methodName, value);
			return got;
		}

		// calls the method of that name on each script of this object, if the object is active
		bool Deliver(string methodName, object value) {
			if (destroyed || !activeInHierarchy) return false;
			bool got = false;
			foreach (Component c in components.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Messages.Find(c.GetType(), methodName, value);
				if (m == null) continue;
				got = true;
				Messages.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			return got;
		}

		internal override void DestroyNow() {
			if (destroyed) return;
			NotifyDestroy();
			MarkDestroyed();
			if (trans.parent != null) trans.parent.children.Remove(trans);
		}

		// OnDestroy to the whole tree first, parents before children, then it all goes
		void NotifyDestroy() {
			foreach (Component c in components.ToArray())
				if (c.awoken && c is MonoBehaviour) Messages.Send(c, "OnDestroy");
			foreach (Transform child in trans) child.gameObject.NotifyDestroy();
		}

		void MarkDestroyed() {
			foreach (Transform child in trans) child.gameObject.MarkDestroyed();
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			Engine.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }

		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody>(); } }
		public GUITexture guiTexture { get { return go.GetComponent<GUITexture>(); } }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { go.BroadcastMessage(methodName, value, options); }

		internal override void DestroyNow() {
			if (destroyed) return;
			// Destroying a Transform here destroys its whole GameObject. Unity refuses to destroy
			// a Transform and logs an error saying to destroy the GameObject instead.
			if (this is Transform && !go.destroyed) { go.DestroyNow(); return; }
			if (awoken && this is MonoBehaviour) Messages.Send(this, "OnDestroy");
			destroyed = true;
			go.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field in the stub, so setting it sends no OnEnable or OnDisable, unlike
		/// Unity's enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal float resumeAt;
		internal int frame;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// The owner's state is not checked, so the coroutine starts even on an inactive
		/// GameObject. Unity refuses that case and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine co = new Coroutine { routine = routine, owner = this };
			if (Engine.Step(co)) Engine.coroutines.Add(co);
			return co;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTrans;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTrans; }
			set {
				// keeps the world position, rotation and scale, as Unity does
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (parentTrans != null) parentTrans.children.Remove(this);
				parentTrans = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 position {
			get { return parentTrans == null ? localPosition : parentTrans.TransformPoint(localPosition); }
			set { localPosition = parentTrans == null ? value : parentTrans.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTrans == null ? localRotation : parentTrans.rotation * localRotation; }
			set { localRotation = parentTrans == null ? value : Quaternion.Inverse(parentTrans.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale {
			get { return parentTrans == null ? localScale : Vector3.Scale(parentTrans.lossyScale, localScale); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTrans == null ? local : parentTrans.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = parentTrans == null ? p : parentTrans.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }

		/// <summary>
		/// Only direct children with exactly this name are searched. Unity's Transform.Find also
		/// accepts a '/'-separated path to reach deeper descendants.
		/// </summary>
		public Transform Find(string name) {
			foreach (Transform t in children)
				if (t.name == name) return t;
			return null;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	// finds and calls the game's message methods (public or not) by name
	static class Messages
	{
		static Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] All(Type type, string name) {
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		public static MethodInfo Find(Type type, string name, object value) {
			MethodInfo none = null;
			foreach (MethodInfo m in All(type, name)) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) return m;
			}
			return none;
		}

		public static void Send(Component c, string name) {
			MethodInfo m = Find(c.GetType(), name, null);
			if (m != null && m.GetParameters().Length == 0) Call(c, m, null);
		}

		public static void Call(object target, MethodInfo m, object[] args) {
			try {
				m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}
	}
}
