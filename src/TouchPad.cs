/*
 * Input control with no behaviour of its own: each lifecycle hook only calls the base class.
 */
using UnityEngine;

public class TouchPad : InputControl 
{
	protected override void Awake()
	{	
		base.Awake ();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
	}
}
