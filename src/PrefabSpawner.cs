using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
	/// <summary>
	/// The prefab used by the spawner.
	/// </summary>
	[SerializeField] private GameObject _prefab = null;
	
	/// <summary>
	/// The prefab instance.
	/// </summary>
	private GameObject _instance = null;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		// The prefab is instantiated in Awake, so Instance exists before any Start. A null prefab
		// makes Instantiate throw.
		Instance = Object.Instantiate( Prefab ) as GameObject;
		
		Tools.AttachObjectToTarget( Instance.transform, transform );
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected virtual void Start(){}
	
	/// <summary>
	/// On destroy.
	/// </summary>
	protected virtual void OnDestroy(){}
	
	/// <summary>
	/// Gets the prefab.
	/// </summary>
	/// <value>The prefab.</value>
	public GameObject Prefab
	{
		get{ return _prefab; }
	}
	
	/// <summary>
	/// Gets or sets the prefab instance.
	/// </summary>
	/// <value>The instance.</value>
	public GameObject Instance
	{
		get{ return _instance; }
		
		// Only Awake assigns this.
		private set{ _instance = value; }
	}
}
