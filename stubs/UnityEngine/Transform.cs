// Stand-in for Unity's engine: Transform (hierarchy, local and world position and scale, Euler angles; no rotation in positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();
		Vector3 euler;

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		// Keeps the world position and scale, as Unity does.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 pos = position, scale = lossyScale;
				SetParent(value);
				position = pos;
				Vector3 ps = value == null ? new Vector3(1, 1, 1) : value.lossyScale;
				localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : localScale.x, ps.y != 0 ? scale.y / ps.y : localScale.y, ps.z != 0 ? scale.z / ps.z : localScale.z);
			}
		}

		internal void SetParent(Transform p)
		{
			if (ReferenceEquals(p, parentTransform)) return;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
		}

		internal void CopyFrom(Transform src, Transform newParent)
		{
			SetParent(newParent);
			localPosition = src.localPosition;
			localScale = src.localScale;
			euler = src.euler;
		}

		internal Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set {
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
				localPosition = new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
			}
		}

		// Each angle is read back in [0, 360).
		public Vector3 localEulerAngles {
			get { return euler; }
			// The three angles are kept as given, only wrapped, whereas Unity stores a rotation
			// and may read back a different but equivalent triple.
			set { euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
		}

		static float Wrap(float a)
		{
			a %= 360f;
			if (a < 0) a += 360f;
			return a >= 360f ? 0 : a;
		}

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// A bad index throws ArgumentOutOfRangeException from the list here, whereas Unity throws
		/// a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		// A direct child by name, or a path of names joined by '/'; inactive children too.
		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
