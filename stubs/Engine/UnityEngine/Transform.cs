// Stand-in for Unity's engine for this project: Transform (hierarchy, local values, world position without rotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentRef;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform(GameObject owner) { go = owner; }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentRef is null ? ls : Vector3.Scale(parentRef.lossyScale, ls);
		public Vector3 position
		{
			// Ignores rotation, unlike Unity, where the parent's rotation turns the local offset.
			get => parentRef is null ? lp : parentRef.position + Vector3.Scale(parentRef.lossyScale, lp);
			set
			{
				if (parentRef is null) { lp = value; return; }
				Vector3 s = parentRef.lossyScale, d = value - parentRef.position;
				lp = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}
		public Transform root => parentRef is null ? this : parentRef.root;
		public Transform parent { get => parentRef; set => SetParent(value); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		/// <summary>
		/// Unity's one-argument SetParent and its parent setter keep the world position (true);
		/// here both pass false.
		/// </summary>
		public void SetParent(Transform p) => SetParent(p, false);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentRef) || go.destroyed) return;
			for (var t = p; !(t is null); t = t.parentRef) if (ReferenceEquals(t, this)) { Debug.LogError("Cannot parent a transform under itself"); return; }
			Vector3 pos = position, scale = lossyScale;
			bool was = go.activeInHierarchy;
			if (parentRef is null) Engine.roots.Remove(go); else parentRef.children.Remove(this);
			parentRef = p;
			if (p is null) { if (!go.isAsset) Engine.roots.Add(go); }
			else p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				Vector3 s = p is null ? Vector3.one : p.lossyScale;
				ls = new Vector3(s.x == 0 ? 0 : scale.x / s.x, s.y == 0 ? 0 : scale.y / s.y, s.z == 0 ? 0 : scale.z / s.z);
			}
			if (go.activeInHierarchy != was) Engine.ActiveChanged(go, !was);
		}

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}

		public void SetAsFirstSibling()
		{
			var list = parentRef is null ? null : parentRef.children;
			if (list == null) { if (Engine.roots.Remove(go)) Engine.roots.Insert(0, go); return; }
			list.Remove(this);
			list.Insert(0, this);
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
