// Stand-in for Unity's engine for this project: Object (with Unity's null for destroyed objects) and GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get => _name; set => _name = value; }

		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>
		/// Instantiate uses this for objects outside any GameObject. It is a shallow
		/// MemberwiseClone, so arrays and other reference fields stay shared with the original,
		/// whereas Unity clones such objects through serialization.
		/// </summary>
		internal Object CloneAsset()
		{
			var c = (Object)MemberwiseClone();
			c.destroyed = false;
			c.name = name + "(Clone)";
			return c;
		}

		public static Object Instantiate(Object original) => Engine.Instantiate(original);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original);
		public static void Destroy(Object obj) => Engine.Destroy(obj, false);
		public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, true);

		/// <summary>
		/// Marks the root of the target's hierarchy to survive scene loads. Unity instead applies
		/// DontDestroyOnLoad only to root objects and warns for any others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.gameObject;
			if (!(g is null)) g.transform.root.gameObject.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var g in Engine.Walk(true))
				foreach (var c in g.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type)
		{
			var r = new List<Object>();
			foreach (var g in Engine.Walk(true))
				foreach (var c in g.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
			return r.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true, isAsset, pending, dontDestroy, dying;
		readonly Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool root)
		{
			this.name = name;
			isAsset = Engine.assetDepth > 0;
			pending = Engine.building > 0;
			_transform = new Transform(this);
			components.Add(_transform);
			if (root && !isAsset) Engine.roots.Add(this);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => !destroyed && !isAsset && activeSelfField && (_transform.parentRef is null || _transform.parentRef.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfField == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			if (activeInHierarchy != was) Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) is null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Activate(c);
			return c;
		}
		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour b && !isAsset) Engine.behaviours.Add(b);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t && !c.destroyed) return t;
			return default;
		}
		public T[] GetComponents<T>()
		{
			var r = new List<T>();
			foreach (var c in components) if (c is T t && !c.destroyed) r.Add(t);
			return r.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			foreach (var g in Tree(false)) { var c = g.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			foreach (var g in Tree(includeInactive)) r.AddRange(g.GetComponents<T>());
			return r.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (var t = _transform; !(t is null); t = t.parentRef)
				if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
			return default;
		}

		internal List<GameObject> Tree(bool includeInactive)
		{
			var r = new List<GameObject>();
			if (includeInactive || activeInHierarchy) Collect(r, includeInactive);
			return r;
		}
		internal void Collect(List<GameObject> r, bool includeInactive)
		{
			r.Add(this);
			foreach (var c in _transform.children)
				if (includeInactive || c.go.activeSelfField) c.go.Collect(r, includeInactive);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.Send(this, methodName, value, options, false);
		public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, options, false);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.Send(this, methodName, parameter, options, true);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, options, true);

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split('/');
				foreach (var r in Engine.roots.ToArray())
				{
					if (r.name != parts[0] || !r.activeInHierarchy) continue;
					var t = r.transform;
					for (int i = 1; i < parts.Length && !(t is null); i++)
					{
						var n = t.Find(parts[i]);
						t = n is null || !n.go.activeSelfField ? null : n;
					}
					if (!(t is null)) return t.go;
				}
				return null;
			}
			foreach (var g in Engine.Walk(true)) if (g.name == name) return g;
			return null;
		}
	}
}
