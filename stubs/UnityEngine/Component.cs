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
		public string tag { get { return _eGameObject.tag; } set { _eGameObject.tag = value; } }

		public Component GetComponent(Type type) { return _eGameObject.GetComponent(type); }
		public T GetComponent<T>() { return _eGameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return _eGameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return _eGameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return _eGameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return _eGameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return _eGameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _eGameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _eGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _eGameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return _eGameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return _eGameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { _eGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _eGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _eGameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _eGameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { _eGameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { _eGameObject.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _eGameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { _eGameObject.BroadcastMessage(methodName, value, options); }

		// Unity 4 shortcuts
		public Renderer renderer { get { return _eGameObject.renderer; } }
		public Collider collider { get { return _eGameObject.collider; } }
		public AudioSource audio { get { return _eGameObject.audio; } }
		public Rigidbody rigidbody { get { return _eGameObject.rigidbody; } }
		public Camera camera { get { return _eGameObject.camera; } }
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

	/// <summary>The base of the game's scripts: messages by name, coroutines and delayed calls.</summary>
	public class MonoBehaviour : Behaviour
	{

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Invoke(this, methodName, value) as IEnumerator;
			return routine == null ? null : Coroutines.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Coroutines.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Coroutines.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Coroutines.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Coroutines.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Coroutines.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
