using UnityEngine;

/// <summary>
/// End of a Toxicity Challenge run: after a win the hero brakes to a stop over the brake distance
/// and sets DoneBreaking (the game then shows the tally); after a loss it stops at once.
/// </summary>
public class ToxicityChallengeMCState_End : State
{
	private ToxicityChallengeMCControl mo_Control;
	private float mf_Deceleration;
	private bool mb_Win;

	public override bool In()
	{
		mo_Control = GetComponent<ToxicityChallengeMCControl>();
		ToxicityChallengeMC hero = mo_Control.ControlledObject;

		mb_Win = hero.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.Win);
		float brakeDistance = AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.BrakeDistance;
		mf_Deceleration = Mathf.Max(hero.RunSpeed * hero.RunSpeed / (2.0f * Mathf.Max(brakeDistance, 0.01f)), 0.01f);

		hero.SetColliderType(ToxicityChallengeMC.ColliderType.Normal);
		hero.Animator.SetBool(mb_Win ? "Win" : "Fail", true);
		if (!mb_Win)
			hero.RunSpeed = 0.0f;
		return true;
	}

	public override bool Execute()
	{
		ToxicityChallengeMC hero = mo_Control.ControlledObject;
		float dt = Time.deltaTime;

		hero.RunSpeed = Tools.MoveToTargetValue(hero.RunSpeed, 0.0f, mf_Deceleration * dt);
		mo_Control.MoveAlongTrack(hero.RunSpeed * dt);

		if (hero.RunSpeed <= 0.0f && !hero.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.DoneBreaking))
		{
			hero.StatusFlags.SetFlag(ToxicityChallengeMC.eStatusFlags.DoneBreaking);
			hero.Animator.SetBool("DoneBreaking", true);
		}
		return true;
	}

	public override void Out()
	{
		ToxicityChallengeMC hero = mo_Control.ControlledObject;
		hero.Animator.SetBool("Win", false);
		hero.Animator.SetBool("Fail", false);
		hero.Animator.SetBool("DoneBreaking", false);
	}
}
