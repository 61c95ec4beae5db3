// Stand-in for Unity's engine for this project: the core (lifecycle calls, messages, coroutines, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		/// <summary>
		/// Every frame moves game time by this fixed 1/30 second, scaled by Time.timeScale for
		/// Time.t. Unity instead uses each frame's real duration, so timing here does not depend on
		/// the machine.
		/// </summary>
		internal const double Step = 1.0 / 30;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<Action> later = new List<Action>();
		internal static int building, assetDepth, frame;
		internal static string pendingLoad;

		// ---- reflection: methods by name, public or private, declared on the type or its bases
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var r)) return r;
			var list = new List<MethodInfo>();
			var sigs = new HashSet<string>();
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var ps = m.GetParameters();
					if (m.Name != name || ps.Length > 1 || m.IsGenericMethodDefinition) continue;
					if (sigs.Add(ps.Length == 0 ? "" : ps[0].ParameterType.FullName)) list.Add(m);
				}
			return methods[(type, name)] = list.ToArray();
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
		}

		/// <summary>
		/// Unity logs an uncaught script exception and carries on. This records the exception type,
		/// the message and at most eight stack lines, cut at the first reflection frame, into
		/// Host.Errors as well as standard error.
		/// </summary>
		internal static void Report(Exception e)
		{
			var lines = (e.StackTrace ?? "").Split('\n').TakeWhile(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")).Take(8);
			string s = e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", lines);
			Host.Errors.Add(s);
			Console.Error.WriteLine("Exception: " + s);
		}

		internal static object Call(MonoBehaviour b, string name)
		{
			foreach (var m in Methods(b.GetType(), name))
				if (m.GetParameters().Length == 0) return Invoke(b, m, null);
			return null;
		}

		internal static object CallByName(MonoBehaviour b, string name, object value, out bool found)
		{
			var ms = Methods(b.GetType(), name);
			found = ms.Length > 0;
			MethodInfo pick = null;
			if (value != null) foreach (var m in ms) if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) { pick = m; break; }
			if (pick == null) foreach (var m in ms) if (m.GetParameters().Length == 0) { pick = m; break; }
			if (pick == null && value == null && found) pick = ms[0];
			if (pick == null)
			{
				if (found) Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + ": wrong parameter for " + value);
				return null;
			}
			var ps = pick.GetParameters();
			if (ps.Length == 0) return Invoke(b, pick, null);
			var t = ps[0].ParameterType;
			return Invoke(b, pick, new[] { value ?? (t.IsValueType ? Activator.CreateInstance(t) : null) });
		}

		internal static void Send(GameObject g, string name, object value, SendMessageOptions options, bool broadcast)
		{
			bool any = false;
			var targets = broadcast ? g.Tree(false) : g.activeInHierarchy ? new List<GameObject> { g } : new List<GameObject>();
			foreach (var o in targets)
				foreach (var c in o.components.ToArray())
					if (c is MonoBehaviour b && !b.destroyed) { CallByName(b, name, value, out bool f); any |= f; }
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver! (" + g.name + ")");
		}

		// ---- lifecycle
		internal static void Activate(Component c)
		{
			var g = c.go;
			if (c.destroyed || g.pending || g.isAsset || !g.activeInHierarchy) return;
			if (!(c is MonoBehaviour b)) { c.OnEngineActivate(); return; }
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
				if (b.destroyed || !g.activeInHierarchy) return;
			}
			if (b.enabledField && !b.activeEnabled)
			{
				b.activeEnabled = true;
				Call(b, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour b)
		{
			if (!b.activeEnabled) return;
			b.activeEnabled = false;
			Call(b, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour be)
		{
			if (!(be is MonoBehaviour b) || !b.awoken || b.go.pending || !b.go.activeInHierarchy) return;
			if (b.enabledField) Activate(b); else Disable(b);
		}

		internal static void ActiveChanged(GameObject g, bool active)
		{
			var list = new List<GameObject>();
			g.Collect(list, false);
			foreach (var o in list)
				foreach (var c in o.components.ToArray())
				{
					if (active) Activate(c);
					else if (c is MonoBehaviour b && b.activeEnabled) { Disable(b); StopRoutines(b); }
				}
		}

		// Runs the Awake/OnEnable held back while a scene or a copy was being built, in hierarchy order.
		internal static void ActivateTree(GameObject root)
		{
			var list = new List<GameObject>();
			root.Collect(list, true);
			foreach (var o in list)
			{
				if (!o.pending) continue;
				o.pending = false;
				foreach (var c in o.components.ToArray()) Activate(c);
			}
		}

		internal static List<GameObject> Walk(bool activeOnly)
		{
			var list = new List<GameObject>();
			foreach (var r in roots.ToArray())
				if (!activeOnly || r.activeInHierarchy) r.Collect(list, !activeOnly);
			return list;
		}

		// ---- coroutines
		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (b.destroyed || !b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = b, routine = routine };
			coroutines.Add(c);
			StepRoutine(c);
			return c;
		}

		static void StepRoutine(Coroutine c)
		{
			c.stepFrame = frame;
			c.wait = null;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more) c.done = true;
			if (c.done) return;
			object y = c.routine.Current;
			if (y is WaitForSeconds w) c.resumeAt = Time.t + w.seconds;
			else if (y is IEnumerator e && !(y is CustomYieldInstruction)) y = StartRoutine(c.owner, e);
			c.wait = y;
		}

		static bool Ready(Coroutine c)
		{
			switch (c.wait)
			{
				case WaitForSeconds _: return Time.t >= c.resumeAt - 1e-4;
				case CustomYieldInstruction y:
					try { return !y.keepWaiting; }
					catch (Exception e) { Report(e); return true; }
				case Coroutine o: return o.done;
				default: return true;
			}
		}

		internal static void StopRoutines(MonoBehaviour b)
		{
			foreach (var c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true;
		}

		internal static void RunRoutines()
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (c.stepFrame != frame && Ready(c)) StepRoutine(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static bool WaitingOnRequest()
		{
			foreach (var c in coroutines)
				if (!c.done && !c.owner.destroyed && c.wait is CustomYieldInstruction && !Ready(c)) return true;
			return false;
		}

		// ---- frame phases
		internal static void StartAndUpdate()
		{
			behaviours.RemoveAll(b => b.destroyed);
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var b in behaviours.ToArray())
					if (!b.started && b.activeEnabled && !b.destroyed)
					{
						any = b.started = true;
						if (Call(b, "Start") is IEnumerator e) StartRoutine(b, e);
					}
				if (!any) break;
			}
			foreach (var b in behaviours.ToArray())
				if (b.started && b.activeEnabled && !b.destroyed) Call(b, "Update");
		}

		internal static void LateUpdate()
		{
			foreach (var b in behaviours.ToArray())
				if (b.started && b.activeEnabled && !b.destroyed) Call(b, "LateUpdate");
		}

		// ---- destruction
		internal static void Destroy(Object o, bool now)
		{
			if (o is null || o.destroyed) return;
			if (!now) { if (!doomed.Contains(o)) doomed.Add(o); return; }
			if (o is GameObject g) DestroyObject(g, true);
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour b) { Disable(b); if (b.awoken) Call(b, "OnDestroy"); }
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		internal static void DestroyObject(GameObject g, bool callbacks)
		{
			if (g.destroyed || g.dying) return;
			var all = new List<GameObject>();
			g.Collect(all, true);
			foreach (var o in all) o.dying = true;
			if (callbacks)
			{
				foreach (var o in all) foreach (var c in o.components.ToArray()) if (c is MonoBehaviour b && !b.destroyed) Disable(b);
				foreach (var o in all) foreach (var c in o.components.ToArray()) if (c is MonoBehaviour b && !b.destroyed && b.awoken) Call(b, "OnDestroy");
			}
			foreach (var o in all)
			{
				o.destroyed = true;
				foreach (var c in o.components) c.destroyed = true;
			}
			var p = g.transform.parentRef;
			if (p is null) roots.Remove(g); else p.children.Remove(g.transform);
		}

		internal static void DestroyDoomed()
		{
			while (doomed.Count > 0)
			{
				var list = doomed.ToArray();
				doomed.Clear();
				foreach (var o in list) Destroy(o, true);
			}
		}

		// ---- Instantiate: deep copy of a GameObject tree, references into the tree point at the copy
		internal static Object Instantiate(Object original)
		{
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null) return original.CloneAsset();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject copy;
			building++;
			try
			{
				copy = CloneTree(src, null, map, pairs);
				copy.name = src.name + "(Clone)";
				copy.transform.localPosition = src.transform.position;
				foreach (var (s, d) in pairs) CopyFields(s, d, map);
			}
			finally { building--; }
			if (building == 0 && !copy.isAsset) ActivateTree(copy);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src.name, parent is null);
			g.pending = true;
			g.activeSelfField = src.activeSelfField;
			var t = g.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (!(parent is null)) { t.parentRef = parent; parent.children.Add(t); }
			map[src] = g;
			map[src.transform] = t;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour sb) ((Behaviour)d).enabledField = sb.enabledField;
				g.Attach(d);
				map[c] = d;
				pairs.Add((c, d));
			}
			foreach (var ch in src.transform.children.ToArray()) CloneTree(ch.go, t, map, pairs);
			return g;
		}

		/// <summary>
		/// Copies every instance field declared on the runtime type and on its bases above
		/// MonoBehaviour, Behaviour or Component, private and non-serialized ones included. Unity's
		/// Instantiate copies only serialized fields. Remap also rebuilds generic lists and
		/// dictionaries and points references into the copied tree at their copies.
		/// </summary>
		static void CopyFields(Component s, Component d, Dictionary<object, object> map)
		{
			for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(d, Remap(f.GetValue(s), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var c) ? c : o;
				case Array a:
					var na = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
					return na;
				case IDictionary dict when v.GetType().IsGenericType:
					try
					{
						var nd = (IDictionary)Activator.CreateInstance(v.GetType());
						foreach (DictionaryEntry e in dict) nd[Remap(e.Key, map)] = Remap(e.Value, map);
						return nd;
					}
					catch (MissingMethodException) { return v; }
				case IList list when v.GetType().IsGenericType:
					try
					{
						var nl = (IList)Activator.CreateInstance(v.GetType());
						foreach (var e in list) nl.Add(Remap(e, map));
						return nl;
					}
					catch (MissingMethodException) { return v; }
				default: return v;
			}
		}
	}
}
