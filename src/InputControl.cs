using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A touch zone. The InputController gives it each new touch that starts inside its zone, and
/// takes the touch back once it has ended; AssignedTouches holds them, oldest first. The zone is
/// the object's collider as its camera sees it; a control without a collider covers the whole
/// screen.
/// </summary>
public class InputControl : MonoBehaviour
{
	private List<InputController.sAssignedTouch> mto_AssignedTouches = new List<InputController.sAssignedTouch>();

	public List<InputController.sAssignedTouch> AssignedTouches
	{
		get { return mto_AssignedTouches; }
	}

	protected virtual void Awake()
	{
		// Touches are tracked from now on, also in scenes that do not hold an InputController.
		InputController.GetInstance();
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		mto_AssignedTouches.Clear();
	}

	protected virtual void Update()
	{
	}

	/// <summary>
	/// True when the screen point falls on the control's collider, seen through its camera.
	/// </summary>
	public virtual bool IsTouchInZone( Vector2 av2_ScreenPosition )
	{
		Collider zone = GetComponent<Collider>();
		if ( zone == null )
		{
			return true;
		}

		Camera camera = GetCamera();
		if ( camera == null )
		{
			return false;
		}

		RaycastHit hit;
		return zone.Raycast( camera.ScreenPointToRay( av2_ScreenPosition ), out hit, float.MaxValue );
	}

	/// <summary>
	/// The camera that draws the control's layer, the nearest to the screen first; else the main
	/// camera.
	/// </summary>
	public Camera GetCamera()
	{
		Camera best = null;
		int layerBit = 1 << gameObject.layer;
		foreach ( Camera camera in Camera.allCameras )
		{
			if ( ( camera.cullingMask & layerBit ) != 0 && ( best == null || camera.depth > best.depth ) )
			{
				best = camera;
			}
		}
		return best != null ? best : Camera.main;
	}
}
