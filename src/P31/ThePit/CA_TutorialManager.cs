using UnityEngine;

namespace P31.ThePit
{
	/// <summary>
	/// The Chase Archie tutorial (difficulty 0): the hero runs freely until Archie is in reach; then
	/// input is locked to the pounce (a tap on Archie, or Return), and while riding to the balance
	/// taps (riding time). Falling off gives the free run back; the ride's win ends the tutorial.
	/// </summary>
	public class CA_TutorialManager : ManagerSingleton<CA_TutorialManager>
	{
		private enum eStep
		{
			ke_None = 0,
			ke_Chase,
			ke_Pounce,
			ke_Ride,
			ke_Done,
		}

		private eStep _step = eStep.ke_None;

		public bool IsRidingTimeActivated
		{
			get { return _step == eStep.ke_Ride; }
		}

		public void StartTutorial()
		{
			SetStep(eStep.ke_Chase);
		}

		private void SetStep(eStep step)
		{
			_step = step;
			ManagerSingleton<GameManager>.Instance.IsLockedInput = (step == eStep.ke_Pounce || step == eStep.ke_Ride);
		}

		private void Update()
		{
			ChaseArchieGameManager gameManager = ChaseArchieGameManager.Instance;
			if (_step == eStep.ke_None || _step == eStep.ke_Done || gameManager == null || !gameManager.IsTutorialLevel || GameFlowManager.IsPaused())
				return;

			ChaseArchieMCControl control = gameManager.GetMainCharacterControl();
			if (control == null)
				return;

			bool riding = control.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Riding)
				|| control.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Pouncing);

			if (control.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Win) || gameManager.IsGameEnd)
			{
				SetStep(eStep.ke_Done);
			}
			else if (riding)
			{
				if (_step != eStep.ke_Ride)
					SetStep(eStep.ke_Ride);
			}
			else if (control.CanPounce())
			{
				if (_step != eStep.ke_Pounce)
					SetStep(eStep.ke_Pounce);
			}
			else if (_step != eStep.ke_Chase)
			{
				SetStep(eStep.ke_Chase);
			}
		}
	}
}
