// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (messages, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A part attached to a GameObject.</summary>
	public class Component : Object
	{
		internal GameObject _eGameObject;
		internal bool _eAwoken;
		internal bool _eStarted;

		public GameObject gameObject { get { return _eGameObject; } }
		public Transform transform { get { return _eGameObject == null ? null : _eGameObject.transform; } }
		public override string name { get { return _eGameObject == null ? base.name : _eGameObject.name; } set { if (_eGameObject != null) _eGameObject.name = value; else base.name = value; } }

		public Component GetComponent(Type type) { return _eGameObject.GetComponent(type); }
		public T GetComponent<T>() { return _eGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _eGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _eGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _eGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _eGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _eGameObject.GetComponentInParent<T>(); }

		// Unity 4 shortcuts
		public Renderer renderer { get { return _eGameObject.renderer; } }
		public Collider collider { get { return _eGameObject.collider; } }
		public AudioSource audio { get { return _eGameObject.audio; } }
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component
	{
		internal bool _eEnabled = true;

		public bool enabled
		{
			get { return _eEnabled; }
			set
			{
				if (_eEnabled == value) return;
				_eEnabled = value;
				if (_eGameObject != null && _eGameObject.activeInHierarchy && _eAwoken) Messages.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	/// <summary>The base of the game's scripts: messages by name and coroutines.</summary>
	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Only this overload is here; Unity's MonoBehaviour also has a string overload,
		/// StopCoroutine, StopAllCoroutines and Invoke.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
	}
}
