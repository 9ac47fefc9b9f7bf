using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The one owner of the touches. Each frame it updates every TouchInfo (finger touches, or the
/// left mouse button when no finger is down), drops the ones that have ended, and hands each new
/// touch to the controls whose zone it starts in. It is itself a control covering the whole
/// screen. A new touch is handed out before its first Update, so controls see it Pressed once.
/// It also reads the stick and d-pad axes as key-like presses, the tilt, and carries the touch
/// targets that TouchTargetSetters publish.
/// </summary>
public class InputController : InputControl
{
	/// <summary>
	/// An axis beyond this value counts as pushed.
	/// </summary>
	public const float kf_AxisThreshold = 0.5f;

	/// <summary>
	/// Sideways acceleration (in g) that counts as full tilt at the default sensitivity.
	/// </summary>
	public const float kf_FullTiltAccelerationX = 0.5f;

	/// <summary>
	/// The saved accelerometer sensitivity (0 to 1) that keeps kf_FullTiltAccelerationX as it is.
	/// </summary>
	public const float kf_DefaultAccelerometerSensitivity = 0.5f;

	public const float kf_SelectTweenDuration = 0.1f;
	public static readonly Color kc_SelectedColor = new Color( 1f, 0.85f, 0.3f, 1f );
	public static readonly Color kc_UnselectedColor = Color.white;

	/// <summary>
	/// A touch handed to a control, with the camera through which the control saw it.
	/// </summary>
	public struct sAssignedTouch
	{
		private TouchInfo mo_TouchInfo;
		private Camera mo_Camera;

		public sAssignedTouch( TouchInfo ao_TouchInfo, Camera ao_Camera )
		{
			mo_TouchInfo = ao_TouchInfo;
			mo_Camera = ao_Camera;
		}

		public TouchInfo GetTouchInfo()
		{
			return mo_TouchInfo;
		}

		public Camera GetCamera()
		{
			return mo_Camera;
		}
	}

	/// <summary>
	/// A control's collider hit by a touch point.
	/// </summary>
	public struct sTouchCollision
	{
		public InputControl o_CollidedControl;
		public RaycastHit o_HitInfo;
	}

	private struct sAxisState
	{
		public int i_Raw;
		public int i_Frame;
		public int i_Result;
	}

	private static InputController sInstance;
	private static Dictionary<string, sAxisState> sto_Axes = new Dictionary<string, sAxisState>();

	private List<TouchInfo> mto_TouchInfos = new List<TouchInfo>();
	private List<InputControl> mto_ControlsWithTouches = new List<InputControl>();
	private TouchTargets mo_TouchTargets = new TouchTargets();

	/// <summary>
	/// The scene's InputController, made when there is none.
	/// </summary>
	public static InputController GetInstance()
	{
		if ( sInstance == null )
		{
			sInstance = FindObjectOfType( typeof( InputController ) ) as InputController;
			if ( sInstance == null )
			{
				sInstance = new GameObject( "InputController" ).AddComponent<InputController>();
			}
		}
		return sInstance;
	}

	protected override void Awake()
	{
		if ( sInstance == null )
		{
			sInstance = this;
		}
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if ( sInstance == this )
		{
			sInstance = null;
		}
	}

	public override bool IsTouchInZone( Vector2 av2_ScreenPosition )
	{
		return true;
	}

	protected override void Update()
	{
		base.Update();
		mo_TouchTargets.Update();

		foreach ( TouchInfo touchInfo in mto_TouchInfos )
		{
			touchInfo.Update();
		}

		foreach ( TouchInfo touchInfo in mto_TouchInfos.FindAll( t => !t.Exists() ) )
		{
			Unassign( touchInfo );
			mto_TouchInfos.Remove( touchInfo );
		}

		for ( int i = 0; i < Input.touchCount; i++ )
		{
			Touch touch = Input.GetTouch( i );
			if ( touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && !IsTracked( touch.fingerId, false ) )
			{
				Assign( new TouchscreenTouch( touch.fingerId ) );
			}
		}

		if ( Input.touchCount == 0 && !HasTouchscreenTouch() && Input.GetMouseButtonDown( 0 ) && !IsTracked( 0, true ) )
		{
			Assign( new MouseTouch( 0 ) );
		}
	}

	/// <summary>
	/// -1, 0 or 1 on the frame the axis is pushed past the threshold (like a key going down), 0
	/// while it is held or at rest. Several reads in one frame give the same answer.
	/// </summary>
	public static int GetDirection( string as_Axis )
	{
		sAxisState state;
		sto_Axes.TryGetValue( as_Axis, out state );
		// i_Frame holds frameCount + 1, so a fresh entry (0) never matches.
		if ( state.i_Frame == Time.frameCount + 1 )
		{
			return state.i_Result;
		}

		float value = Input.GetAxis( as_Axis );
		int raw = value > kf_AxisThreshold ? 1 : ( value < -kf_AxisThreshold ? -1 : 0 );
		state.i_Result = raw != state.i_Raw ? raw : 0;
		state.i_Raw = raw;
		state.i_Frame = Time.frameCount + 1;
		sto_Axes[as_Axis] = state;
		return state.i_Result;
	}

	/// <summary>
	/// The sideways tilt, from -1 (full left) to 1 (full right); a higher saved sensitivity leans further.
	/// </summary>
	public float GetAccelerometerForceX()
	{
		float sensitivity = ManagerSingleton<SettingsManager>.Instance.GameSettings.AccelerometerSensitivity / kf_DefaultAccelerometerSensitivity;
		return Mathf.Clamp( Input.acceleration.x * sensitivity / kf_FullTiltAccelerationX, -1f, 1f );
	}

	public void SendTouchTarget( TouchTargets.eTouchTargetID ae_TouchTargetID, Vector3 av3_Target )
	{
		mo_TouchTargets.SendTouchTarget( ae_TouchTargetID, av3_Target );
	}

	/// <summary>
	/// Lists the active controls whose collider the touch point's ray through the camera hits,
	/// nearest first; true when there is one.
	/// </summary>
	public bool CollideTouchPoint( Vector2 av2_ScreenPosition, Camera ao_Camera, ref List<sTouchCollision> ato_Collisions )
	{
		if ( ao_Camera == null )
		{
			ao_Camera = Camera.main;
		}
		if ( ao_Camera == null )
		{
			return false;
		}

		Ray ray = ao_Camera.ScreenPointToRay( av2_ScreenPosition );
		foreach ( InputControl control in FindActiveControls() )
		{
			Collider zone = control.GetComponent<Collider>();
			RaycastHit hit;
			if ( zone != null && zone.Raycast( ray, out hit, float.MaxValue ) )
			{
				sTouchCollision collision = new sTouchCollision();
				collision.o_CollidedControl = control;
				collision.o_HitInfo = hit;
				ato_Collisions.Add( collision );
			}
		}
		ato_Collisions.Sort( ( a, b ) => a.o_HitInfo.distance.CompareTo( b.o_HitInfo.distance ) );
		return ato_Collisions.Count > 0;
	}

	/// <summary>
	/// Highlights a selected menu item (for key and pad navigation): its widgets, or with
	/// ab_IncludeChildren all the widgets under it, tint to the selection colour.
	/// </summary>
	public static void tweenOnSelect( GameObject ao_Object, bool ab_IncludeChildren )
	{
		TweenWidgetsColor( ao_Object, ab_IncludeChildren, kc_SelectedColor );
	}

	/// <summary>
	/// Takes the highlight of tweenOnSelect off.
	/// </summary>
	public static void tweenOnUnselect( GameObject ao_Object, bool ab_IncludeChildren )
	{
		TweenWidgetsColor( ao_Object, ab_IncludeChildren, kc_UnselectedColor );
	}

	private static void TweenWidgetsColor( GameObject ao_Object, bool ab_IncludeChildren, Color ac_Color )
	{
		if ( ao_Object == null )
		{
			return;
		}

		if ( !ab_IncludeChildren )
		{
			TweenColor.Begin( ao_Object, kf_SelectTweenDuration, ac_Color );
			return;
		}

		foreach ( UIWidget widget in ao_Object.GetComponentsInChildren<UIWidget>() )
		{
			TweenColor.Begin( widget.gameObject, kf_SelectTweenDuration, ac_Color );
		}
	}

	private List<InputControl> FindActiveControls()
	{
		List<InputControl> controls = new List<InputControl>();
		foreach ( Object found in FindObjectsOfType( typeof( InputControl ) ) )
		{
			InputControl control = found as InputControl;
			if ( control != null && control != this && control.enabled && control.gameObject.activeInHierarchy )
			{
				controls.Add( control );
			}
		}
		return controls;
	}

	private void Assign( TouchInfo ao_TouchInfo )
	{
		mto_TouchInfos.Add( ao_TouchInfo );

		Vector2 position = ao_TouchInfo.GetPosition();
		AssignedTouches.Add( new sAssignedTouch( ao_TouchInfo, Camera.main ) );
		foreach ( InputControl control in FindActiveControls() )
		{
			if ( control.IsTouchInZone( position ) )
			{
				control.AssignedTouches.Add( new sAssignedTouch( ao_TouchInfo, control.GetCamera() ) );
				if ( !mto_ControlsWithTouches.Contains( control ) )
				{
					mto_ControlsWithTouches.Add( control );
				}
			}
		}
	}

	private void Unassign( TouchInfo ao_TouchInfo )
	{
		AssignedTouches.RemoveAll( a => a.GetTouchInfo() == ao_TouchInfo );
		mto_ControlsWithTouches.RemoveAll( c => c == null );
		foreach ( InputControl control in mto_ControlsWithTouches )
		{
			control.AssignedTouches.RemoveAll( a => a.GetTouchInfo() == ao_TouchInfo );
		}
		mto_ControlsWithTouches.RemoveAll( c => c.AssignedTouches.Count == 0 );
	}

	private bool IsTracked( int ai_Id, bool ab_Mouse )
	{
		foreach ( TouchInfo touchInfo in mto_TouchInfos )
		{
			if ( ( touchInfo is MouseTouch ) == ab_Mouse && touchInfo.GetId() == ai_Id )
			{
				return true;
			}
		}
		return false;
	}

	private bool HasTouchscreenTouch()
	{
		return mto_TouchInfos.Exists( t => t is TouchscreenTouch );
	}
}
