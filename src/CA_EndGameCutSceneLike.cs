/*
 * Window that plays every listed tween forward on open and backward on close, and reports its
 * transition finished once none of them is still enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class CA_EndGameCutSceneLike : UIWindow
{
	public List<UITweener> _tweens = new List<UITweener>();

	public override bool IsTransitionFinished()
	{
		return !_tweens.Exists(delegate(UITweener p) {return p.enabled;});
	}
	
	public override void Open()
	{
		base.Open();
		
		foreach(UITweener tweener in _tweens)
			tweener.Play(true);
	}
	
	public override void Close()
	{
		base.Close();
		
		foreach(UITweener tweener in _tweens)
			tweener.Play(false);
	}
}
