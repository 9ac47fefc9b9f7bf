// Stand-in for the Unity engine: Instantiate's copying and the blank placeholders that stand in for missing art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>Copies objects as Instantiate does: the tree, the components and their fields, references remapped to the copies.</summary>
	internal static class Cloner
	{
		private const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = Create(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) Messages.Call(copy, "Awake", null);
				return copy;
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map, 0);
			foreach (KeyValuePair<Component, Component> p in pairs) Engine.ComponentAdded(p.Value);
			return (Object)map[original];
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst._eActiveSelf = src._eActiveSelf;
			dst._ePlaceholder = src._ePlaceholder;
			dst.layer = src.layer;
			dst.tag = src.tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.SetParentSilently(parent);
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src._eComponents)
			{
				if (c is Transform || c._eDestroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._eGameObject = dst;
				dst._eComponents.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform._eChildren.ToArray()) CloneTree(child.gameObject, dst.transform, map, pairs);
			return dst;
		}

		/// <summary>A new engine object of the type, by its simplest constructor (default arguments).</summary>
		internal static Object Create(Type type)
		{
			ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length).First();
			return (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
		}

		private static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);
		}

		/// <summary>Copies every instance field through the type hierarchy (the engine's own bookkeeping aside).</summary>
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			if (src is Behaviour b) ((Behaviour)dst)._eEnabled = b._eEnabled;
			// Every instance field is copied, private non-serialized ones too, and references
			// other than lists, arrays and [Serializable] classes are shared; Unity's Instantiate
			// copies only serialized fields and leaves the rest at their initial values.
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(kFields))
					if (!f.IsInitOnly || !(src is Object)) f.SetValue(dst, Remap(f.GetValue(src), map, depth));
		}

		private static object Remap(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Object || value is Delegate || depth > 8) return value;
			Type type = value.GetType();
			if (value is Array arr)
			{
				Type et = type.GetElementType();
				Array copy = Array.CreateInstance(et, arr.Length);
				map[value] = copy;
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object o in (IList)value) copy.Add(Remap(o, map, depth + 1));
				return copy;
			}
			if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}
	}

	/// <summary>Fills null serialized references of built components with blank placeholders (missing art).</summary>
	internal static class Placeholders
	{
		private const int kMaxDepth = 1;

		/// <summary>
		/// Unity leaves an unassigned serialized reference null; here each one gets a blank: a new
		/// child GameObject named after the field, with the field's component type added, or a new
		/// asset object.
		/// </summary>
		internal static void Fill(List<GameObject> created, int depth)
		{
			List<GameObject> made = new List<GameObject>();
			foreach (GameObject go in created)
				foreach (Component c in go._eComponents.ToArray())
					if (!(c is Transform) && !c._eDestroyed) FillComponent(c, made);
			// Blanks get their own null fields filled once more (kMaxDepth 1), so a blank made for
			// a blank keeps null references.
			if (made.Count > 0 && depth < kMaxDepth) Fill(made, depth + 1);
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		private static void FillComponent(Component c, List<GameObject> made)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || !typeof(Object).IsAssignableFrom(f.FieldType) || !Object.IsNull((Object)f.GetValue(c))) continue;
					Object blank = Make(f.FieldType, f.Name, c.gameObject, made);
					if (blank != null) f.SetValue(c, blank);
				}
		}

		private static Object Make(Type type, string name, GameObject owner, List<GameObject> made)
		{
			// Abstract field types and plain Object fields get no blank and stay null.
			if (type.IsAbstract || type == typeof(Object)) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name) { _ePlaceholder = true };
				go.transform.SetParentSilently(owner.transform);
				made.Add(go);
				if (type == typeof(GameObject)) return go;
				if (type == typeof(Transform)) return go.transform;
				return go.AddComponent(type);
			}
			Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Cloner.Create(type);
			o.name = name;
			return o;
		}
	}
}
