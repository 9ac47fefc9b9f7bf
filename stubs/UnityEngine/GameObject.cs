// Stand-in for the Unity engine: GameObject, a node of the scene tree that carries components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A scene object: a name, an active flag, a Transform and components.</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _eComponents = new List<Component>();
		internal bool _eActiveSelf = true;
		internal bool _eDontDestroy;
		internal bool _eLive;
		internal bool _ePlaceholder;
		private Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = new Transform();
			_transform._eGameObject = this;
			_eComponents.Add(_transform);
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept as the tag, even one never defined, while Unity throws a
		/// UnityException for a tag missing from its tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return _eActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return _eActiveSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_eActiveSelf == value) return;
			bool was = activeInHierarchy;
			_eActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActiveChanged(this, now);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c._eGameObject = this;
			_eComponents.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return _eComponents.FirstOrDefault(c => !IsNull(c) && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return _eComponents.FirstOrDefault(c => !IsNull(c) && c.GetType().Name == type); }
		private Component[] GetComponents(Type type) { return Engine.Typed<Component>(type, _eComponents.Where(c => !IsNull(c) && type.IsInstanceOfType(c))); }
		public T[] GetComponents<T>() { return _eComponents.Where(c => !IsNull(c) && c is T).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		private Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return Engine.Typed<Component>(type, found);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go._eComponents.Where(c => !IsNull(c) && type.IsInstanceOfType(c)));
			foreach (Transform child in go._transform._eChildren.ToArray()) Collect(child.gameObject, type, includeInactive, found);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// With RequireReceiver and no receiver this throws MissingMethodException, while Unity
			// only logs an error and goes on.
			if (!Messages.SendTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				throw new MissingMethodException("SendMessage " + methodName + " has no receiver on " + name + "!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = Broadcast(this, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		private static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (!go.activeInHierarchy) return false;
			bool any = Messages.SendTo(go, methodName, parameter);
			foreach (Transform child in go._transform._eChildren.ToArray()) any |= Broadcast(child.gameObject, methodName, parameter);
			return any;
		}

		/// <summary>The active object with this name, or at this path ("A/B": B a child of root A).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				foreach (GameObject root in Engine.Roots())
				{
					if (root.name != first || !root.activeInHierarchy) continue;
					if (path == first) return root;
					Transform t = root.transform.Find(path.Substring(first.Length + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		// Unity 4 shortcuts
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
