// Stand-in for the HOTween tweening library (Holoville.HOTween) as this project uses it: tweens driven by the Host's frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only six of HOTween's ease types exist in this stub, while the library defines many more,
	/// such as the Sine, Cubic and Elastic families.
	/// </summary>
	public enum EaseType { Linear, EaseInQuad, EaseOutQuad, EaseInCirc, EaseOutBack, EaseOutBounce }

	public enum UpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }

	public enum PathType { Linear, Curved }

	public class TweenParms
	{
		internal readonly List<(string name, object end, bool relative)> props = new List<(string, object, bool)>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal float delay;
		internal int loops = 1;
		internal TweenDelegate.TweenCallback onComplete, onStepComplete;

		public TweenParms Prop(string prop, object endValue) { return Prop(prop, endValue, false); }
		public TweenParms Prop(string prop, object endValue, bool isRelative) { props.Add((prop, endValue, isRelative)); return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms Delay(float delay) { this.delay = delay; return this; }
		public TweenParms Loops(int loops) { this.loops = loops < 0 ? -1 : Math.Max(1, loops); return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback function) { onComplete = function; return this; }
		public TweenParms OnStepComplete(TweenDelegate.TweenCallback function) { onStepComplete = function; return this; }
	}

	public class Tweener
	{
		const float Eps = 1e-4f;

		class PropTween
		{
			public Func<object> get;
			public Action<object> set;
			public Type type;
			public object endArg;
			public bool relative;
			Vector3 v0, v1;
			float f0, f1;
			Vector3[] path;
			PathType pathType;

			public void ReadStart()
			{
				object cur = get();
				if (type == typeof(float))
				{
					f0 = (float)cur;
					f1 = Convert.ToSingle(endArg) + (relative ? f0 : 0f);
					return;
				}
				v0 = type == typeof(Quaternion) ? ((Quaternion)cur).eulerAngles : (Vector3)cur;
				if (endArg is PlugVector3Path plug)
				{
					path = new Vector3[plug.points.Length + 1];
					path[0] = v0;
					for (int i = 0; i < plug.points.Length; i++) path[i + 1] = plug.points[i] + (relative ? v0 : Vector3.zero);
					pathType = plug.pathType;
					return;
				}
				path = null;
				v1 = (endArg is Quaternion q ? q.eulerAngles : (Vector3)endArg) + (relative ? v0 : Vector3.zero);
			}

			public void Apply(float k)
			{
				if (type == typeof(float)) { set(f0 + (f1 - f0) * k); return; }
				Vector3 v = path != null ? VectorPath.Evaluate(path, pathType, k) : v0 + (v1 - v0) * k;
				set(type == typeof(Quaternion) ? (object)Quaternion.Euler(v) : v);
			}
		}

		internal readonly object target;
		readonly float duration;
		readonly TweenParms parms;
		internal readonly UpdateType updateType;
		readonly List<PropTween> props = new List<PropTween>();
		float elapsed;
		int loopsDone, generation;
		bool started;
		internal bool paused, finished, killed;

		internal Tweener(object target, float duration, TweenParms p, UpdateType updateType)
		{
			this.target = target;
			this.duration = duration;
			parms = p;
			this.updateType = updateType;
			foreach (var (name, end, relative) in p.props)
			{
				PropTween pt = Bind(target, name);
				if (pt == null || end == null || !(end is PlugVector3Path) && pt.type != typeof(float) && !(end is Vector3 || end is Quaternion))
				{
					Debug.Log("HOTween: " + name + " is not a valid tween property of " + target);
					continue;
				}
				pt.endArg = end;
				pt.relative = relative;
				props.Add(pt);
			}
		}

		static PropTween Bind(object target, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			Type t = target.GetType();
			PropertyInfo pi = t.GetProperty(name, flags);
			PropTween pt = null;
			if (pi != null && pi.CanRead && pi.CanWrite)
				pt = new PropTween { type = pi.PropertyType, get = () => pi.GetValue(target), set = v => pi.SetValue(target, v) };
			else
			{
				FieldInfo fi = t.GetField(name, flags);
				if (fi != null) pt = new PropTween { type = fi.FieldType, get = () => fi.GetValue(target), set = v => fi.SetValue(target, v) };
			}
			// Only float, Vector3 and Quaternion members can be tweened in this stub, so a tween
			// of any other type is dropped with a log line, while HOTween also has plugins for
			// types such as int, Vector2 and Color.
			return pt != null && (pt.type == typeof(float) || pt.type == typeof(Vector3) || pt.type == typeof(Quaternion)) ? pt : null;
		}

		internal bool TargetGone
		{
			get
			{
				if (target is UnityEngine.Object o && o == null) return true;
				return target is Component c && c.gameObject == null;
			}
		}

		internal void Rewind()
		{
			if (started) foreach (PropTween p in props) p.Apply(0f);
			elapsed = 0f;
			loopsDone = 0;
			started = paused = finished = false;
			generation++;
		}

		internal void Update(float dt)
		{
			if (paused || finished || killed) return;
			if (TargetGone) { killed = true; return; }
			elapsed += dt;
			if (!started)
			{
				if (elapsed < parms.delay - Eps) return;
				elapsed = Math.Max(0f, elapsed - parms.delay);
				started = true;
				foreach (PropTween p in props) p.ReadStart();
			}
			int gen = generation;
			while (elapsed >= duration - Eps)
			{
				Apply(1f);
				loopsDone++;
				elapsed = duration > 0f ? Math.Max(0f, elapsed - duration) : 0f;
				bool last = parms.loops >= 0 && loopsDone >= parms.loops;
				if (last) finished = true;
				parms.onStepComplete?.Invoke();
				if (gen != generation || killed || TargetGone) return;
				if (last)
				{
					parms.onComplete?.Invoke();
					return;
				}
				if (duration <= 0f) return;
			}
			Apply(elapsed / duration);
		}

		void Apply(float t)
		{
			float k = EaseCurves.Evaluate(parms.ease, Mathf.Clamp01(t));
			foreach (PropTween p in props) p.Apply(k);
		}
	}

	public static class HOTween
	{
		public static UpdateType defUpdateType = UpdateType.Update;
		static readonly List<Tweener> tweens = new List<Tweener>();
		static readonly Action tick = Tick, reset = ResetAll;

		/// <summary>
		/// This stub ignores all three arguments and only hooks into the Host, while in HOTween
		/// they keep its manager object across scene loads, show the tween count in that object's
		/// name and turn on the overwrite manager.
		/// </summary>
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager) { Hook(); }

		static void Hook()
		{
			if (!Host.FrameHooks.Contains(tick)) Host.FrameHooks.Add(tick);
			if (!Host.ResetHooks.Contains(reset)) Host.ResetHooks.Add(reset);
		}

		static void ResetAll()
		{
			tweens.Clear();
			Host.FrameHooks.Remove(tick);
			defUpdateType = UpdateType.Update;
		}

		static void Tick()
		{
			foreach (Tweener t in tweens.ToArray())
			{
				if (t.finished || t.killed) continue;
				// LateUpdate and FixedUpdate tweens advance in this one per-frame hook with
				// Time.deltaTime here, unlike HOTween, which steps them in those Unity callbacks.
				t.Update(t.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
			}
			tweens.RemoveAll(t => t.finished || t.killed);
		}

		public static Tweener To(object target, float duration, TweenParms p)
		{
			Hook();
			Tweener t = new Tweener(target, duration, p, defUpdateType);
			tweens.Add(t);
			return t;
		}

		static List<Tweener> Select(object targetOrTweener)
		{
			if (targetOrTweener is Tweener tw) return new List<Tweener> { tw };
			return tweens.FindAll(t => ReferenceEquals(t.target, targetOrTweener));
		}

		public static void Kill(object targetOrTweener)
		{
			foreach (Tweener t in Select(targetOrTweener)) { t.killed = true; tweens.Remove(t); }
		}

		public static void Pause(object targetOrTweener)
		{
			foreach (Tweener t in Select(targetOrTweener)) t.paused = true;
		}

		public static void Restart(object targetOrTweener)
		{
			foreach (Tweener t in Select(targetOrTweener))
			{
				if (t.killed) continue;
				t.Rewind();
				if (!tweens.Contains(t)) tweens.Add(t);
			}
		}
	}
}

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween.Core.Easing
{
	public static class EaseCurves
	{
		public static float Evaluate(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.Linear: return t;
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
				case EaseType.EaseOutBack: { const float s = 1.70158f; t -= 1f; return t * t * ((s + 1f) * t + s) + 1f; }
				case EaseType.EaseOutBounce:
					if (t < 1f / 2.75f) return 7.5625f * t * t;
					if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
				default: return t * (2f - t);
			}
		}
	}
}

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path
	{
		internal readonly Vector3[] points;
		internal readonly PathType pathType;

		public PlugVector3Path(Vector3[] path, PathType pathType)
		{
			points = (Vector3[])path.Clone();
			this.pathType = pathType;
		}
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	public static class VectorPath
	{
		public static Vector3 Evaluate(Vector3[] p, PathType type, float t)
		{
			int n = p.Length - 1;
			if (n < 1) return p[0];
			float[] len = new float[n];
			float total = 0f;
			for (int i = 0; i < n; i++) total += len[i] = (p[i + 1] - p[i]).magnitude;
			float d = Mathf.Clamp01(t) * total;
			int s = 0;
			while (s < n - 1 && d > len[s]) d -= len[s++];
			float u = len[s] > 0f ? Mathf.Clamp01(d / len[s]) : 1f;
			Vector3 a = p[s], b = p[s + 1];
			if (type == PathType.Linear) return a + (b - a) * u;
			Vector3 a0 = s > 0 ? p[s - 1] : a, b1 = s + 2 <= n ? p[s + 2] : b;
			return 0.5f * (2f * a + (b - a0) * u + (2f * a0 - 5f * a + 4f * b - b1) * (u * u) + (3f * a - a0 - 3f * b + b1) * (u * u * u));
		}
	}
}
