using UnityEngine;

/// <summary>
/// The Toxicity Challenge hero's race: the control runs it each frame, until the run is won (the
/// Win flag, set on the last block) or lost, when it brakes in the End state.
/// </summary>
public class ToxicityChallengeMCState_Run : State
{
	private ToxicityChallengeMCControl mo_Control;

	public override bool In()
	{
		mo_Control = GetComponent<ToxicityChallengeMCControl>();
		return true;
	}

	public override bool Execute()
	{
		ToxicityChallengeMC hero = mo_Control.ControlledObject;
		bool lost = ToxicityChallengeGameManager.Instance != null && ToxicityChallengeGameManager.Instance.IsGameEnd && !GameManager.IsMinigameSuccess;
		if (hero.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.Win) || lost)
		{
			GetSM().ChangeState(typeof(ToxicityChallengeMCState_End));
			return false;
		}

		mo_Control.UpdateRun(Time.deltaTime);
		return true;
	}
}
