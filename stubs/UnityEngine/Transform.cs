// Stand-in for the Unity engine: Transform, the position of a GameObject in the parent/child tree.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Position, rotation and scale, relative to the parent; the children of the object.</summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> _eChildren = new List<Transform>();
		private Transform _parent;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}
		private void SetParent(Transform value, bool worldPositionStays)
		{
			if (_parent == value) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (_parent != null) _parent._eChildren.Remove(this);
			_parent = value;
			if (value != null) value._eChildren.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive != isActive) Engine.ActiveChanged(gameObject, isActive);
		}
		internal void SetParentSilently(Transform value)
		{
			if (_parent != null) _parent._eChildren.Remove(this);
			_parent = value;
			if (value != null) value._eChildren.Add(this);
		}
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int GetChildCount() { return _eChildren.Count; }
		public Transform GetChild(int index) { return _eChildren[index]; }
		public IEnumerator GetEnumerator() { return _eChildren.ToArray().GetEnumerator(); }

		/// <summary>The child with this name, or at this path ("A/B").</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t._eChildren) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? q : _parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = _parent == null ? p : _parent.InverseTransformPoint(p);
			Vector3 r = Quaternion.Inverse(localRotation) * (q - localPosition);
			return new Vector3(Div(r.x, localScale.x), Div(r.y, localScale.y), Div(r.z, localScale.z));
		}

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}

}
