/*
 * Runs the end of a chase for the character in one of two ways, chosen by the Win status flag. On
 * a win the character plays a brake sound, stays snapped to Archie's snap point and leans toward
 * him. Once the animator reports DoneBreaking, it plays the ending sound once. Otherwise
 * FixedExecute slows the character along the spline as it nears the spline's end, while Execute
 * fades the run sound, and the character halts once almost at the end. In stores the speed and
 * sound settings that Out restores.
 */
using UnityEngine;
using P31.ThePit;
using P31.ThePit.DataInfo;

public class ChaseArchieMCState_End: State 
{
	/// <summary>
	/// Lean units per second; RideLean moves toward 0.5 by this value times the frame time.
	/// </summary>
	private const float kf_LeanAdjustSpeed = 1.0f;
	/// <summary>
	/// Speed the failing run slows toward as mf_PercentToEnd goes from 0 to 1.
	/// </summary>
	private const float kf_MinSpeed = 4.5f;
	/// <summary>
	/// Distance held back from the spline's last point when measuring how far is left.
	/// </summary>
	private const float kf_DistanceBeforeEndTolerance = 2.5f;
	
	//
	// Components:
	//
	private ChaseArchieMCControl	mo_Control = null;
	private ChaseArchieMC 			mo_ControlledObject = null;
	
	//
	// Member Variables:
	//
	private float	mf_StartRunSpeed = 0.0f;
	private float	mf_StartRunSoundVolume;
	private float	mf_StartRunSoundPitch;
	private float	mf_PercentToEnd;
	private bool	mb_DoneBreaking;
	private bool	mb_HasPlayedEndingSound;
	
	//
	// Methods:
	//
	public void Start()
	{
		mo_Control = GetComponent< ChaseArchieMCControl >();
		DebugTools.Assert( mo_Control != null, 
							string.Format( "{0} has no mo_Control for state {1}\n", DebugTools.GetHierarchy( gameObject ), GetStateName() ) );
		
		mo_ControlledObject = mo_Control.ControlledObject;
		DebugTools.Assert( mo_ControlledObject != null, 
							string.Format( "{0} has no mo_ControlledObject for state {1}\n", DebugTools.GetHierarchy( gameObject ), GetStateName() ) );
	}
	
	public override bool In()
	{
		mo_ControlledObject.po_Animator.SetBool( "Restart", false );
		mo_Control.po_Archie.po_Animator.SetBool( "Restart", false );
		mb_HasPlayedEndingSound = false;
		// Saved so the failing slowdown starts from the speed the character had on entry.
		mf_StartRunSpeed = mo_ControlledObject.RunSpeed;
		
		mf_PercentToEnd = 0.0f;
		
		mb_DoneBreaking = false;
		
		// Volume and pitch are saved so Out can restore them after Execute fades them.
		mf_StartRunSoundVolume = mo_ControlledObject.po_RunSample.Volume;
		mf_StartRunSoundPitch = mo_ControlledObject.po_RunSample.Source.pitch;
		
		if( mo_Control.StatusFlags.GetFlag( ChaseArchieMCControl.eStatusFlags.ke_Win ) )
		{
			mo_ControlledObject.SnapShadow( true );
			mo_ControlledObject.po_SoundBank.Play( "Brake" );
		}
		else
		{
			// A failed run keeps the run sound playing so Execute can fade it; Out stops it only
			// in this case.
			mo_ControlledObject.po_RunSample.Play();
		}
		
		return false;
	}
	
	public override bool Execute()
	{
		if( mo_Control.StatusFlags.GetFlag( ChaseArchieMCControl.eStatusFlags.ke_Win ) )
		{
			// Lean toward Archie to get closer.
			float lf_RideLean = mo_ControlledObject.po_Animator.GetFloat( "RideLean" );
			lf_RideLean = Tools.MoveToTargetValue( lf_RideLean, 0.5f, kf_LeanAdjustSpeed * Time.deltaTime );
			mo_ControlledObject.po_Animator.SetFloat( "RideLean", lf_RideLean );
			
			// Update position so we touch archie.
			mo_ControlledObject.SetPosition( mo_Control.po_Archie.CharacterSnapPosition.position );
			
			// Position and rotation are copied every frame, so the character stays on Archie's
			// snap point while he moves.
			mo_ControlledObject.SetRotation( mo_Control.po_Archie.CharacterSnapPosition.rotation );
			
			// The flag limits the ending sound to once per entry, even though DoneBreaking stays
			// true.
			if( mo_Control.ControlledObject.po_Animator.GetBool( "DoneBreaking" ) && !mb_HasPlayedEndingSound )
			{
				mo_ControlledObject.po_SoundBank.Play( "Ending" );
				mb_HasPlayedEndingSound = true;
			}
			
		}
		else
		{
			if( mb_DoneBreaking )
			{
				mo_ControlledObject.po_Animator.SetFloat( "Moving Speed", mo_ControlledObject.TopSpeed );
				
				mo_Control.ControlledObject.po_Animator.SetBool( "DoneBreaking", true );

				mo_ControlledObject.po_RunSample.Stop();
			}
			else
			{
				mo_ControlledObject.po_Animator.SetFloat( "Moving Speed", mo_ControlledObject.RunSpeed );
				
				//
				// We are failing; adjust the audio:
				//
				mo_ControlledObject.po_RunSample.Volume =
					Mathf.Lerp( mf_StartRunSoundVolume, 0.0f, mf_PercentToEnd );
					
				// Together with the volume line above, at mf_PercentToEnd 0.5 the volume is half
				// its start value and a start pitch of 1 becomes 0.75.
				mo_ControlledObject.po_RunSample.Source.pitch = 
					Mathf.Lerp( mf_StartRunSoundPitch, 0.5f, mf_PercentToEnd );
			}
		}
		return true;
	}
	
	public override void FixedExecute()
	{
		if( !mo_Control.StatusFlags.GetFlag( ChaseArchieMCControl.eStatusFlags.ke_Win ) )
		{
			
			// Distance left is the spline length minus the 2.5 tolerance minus the distance
			// travelled; that value is turned into a clamped percent between the fail-end and
			// start-breaking distances and then subtracted from 1.
			mf_PercentToEnd = 1.0f - Tools.ToClampedPercent(
				mo_Control.SplineFollowerData.GetSpline().GetMaxSplineDistance() - 
					kf_DistanceBeforeEndTolerance - mo_Control.SplineFollowerData.SplineDistance,
						ChaseArchieGameManager.Instance.EndFailSequenceEndBreakingDistance,
							ChaseArchieGameManager.Instance.EndSequenceStartBreakingDistance );
			
			// With a start speed of 10 and mf_PercentToEnd 0.5, RunSpeed is 10 + (4.5 - 10) * 0.5
			// = 7.25.
			mo_ControlledObject.RunSpeed = 
				Mathf.Lerp( mf_StartRunSpeed, kf_MinSpeed, mf_PercentToEnd );
			
			// mb_DoneBreaking latches: once set, later steps keep the speed at 0 and the body
			// kinematic until In clears it.
			if( mf_PercentToEnd > 0.99f || mb_DoneBreaking )
			{
				mb_DoneBreaking = true;
				
				mo_ControlledObject.RunSpeed = 0.0f;
				mo_ControlledObject.SetKinematic( true );
			}
			else
			{
				mo_ControlledObject.SplineFollowerPhysic.FixedExecute( AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.FollowNodeDistance, 
													mo_ControlledObject.RunSpeed,
													mo_ControlledObject.po_RigidBody );
			}
		}
	}
	
	public override void LateExecute()
	{
		base.LateExecute();

		// Keeps the shadow pointing down after each frame's movement, in both outcomes.
		mo_ControlledObject.ShadowPointDown();
	}
	
	public override void Out()
	{
		mo_ControlledObject.po_RunSample.Volume = mf_StartRunSoundVolume;
		mo_ControlledObject.po_RunSample.Source.pitch = mf_StartRunSoundPitch;
		
		mo_Control.ControlledObject.po_Animator.SetBool( "DoneBreaking", false );
		
		mo_ControlledObject.po_Animator.SetBool( "Win", false );
		mo_Control.po_Archie.po_Animator.SetBool( "Win", false );
		
		// Restart is raised on both animators here and cleared again in In.
		mo_ControlledObject.po_Animator.SetBool( "Restart", true );
		mo_Control.po_Archie.po_Animator.SetBool( "Restart", true );
			
		mo_ControlledObject.SnapShadow( false );
		
		if( !mo_Control.StatusFlags.GetFlag( ChaseArchieMCControl.eStatusFlags.ke_Win ) )
		{
			mo_ControlledObject.po_RunSample.Stop();
		}
	}
}
