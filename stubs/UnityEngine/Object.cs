// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object, with Unity's null rule.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Base of engine objects. A destroyed object compares equal to null and is false.</summary>
	public class Object
	{
		private static int s_nextId = 1;
		internal bool _eDestroyed;
		private readonly int _id = s_nextId++;
		private string _name;

		public virtual string name { get { return _name ?? ""; } set { _name = value; } }

		public int GetInstanceID() { return _id; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._eDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return _id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>An asset loaded through Resources is destroyed only with allowDestroyingAssets; else an error, as in Unity.</summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!allowDestroyingAssets && Resources.IsAsset(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
			if (go != null) go.transform.root.gameObject._eDontDestroy = true;
		}

		/// <summary>Live objects of the type (components, game objects or other engine objects), as a typed array.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Engine.FindLive(type);
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
		public static Object FindObjectOfType(Type type) { return Engine.FindLive(type).FirstOrDefault(); }
	}

}
