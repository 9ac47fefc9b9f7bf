/// <summary>
/// What a Toxicity Challenge tutorial screen does to the game when it opens, resumes or closes
/// (run by TC_TutorialScreen.ProcessGameCommand).
/// </summary>
public enum TC_GameFlowCommand
{
	StartTutorial = 0,
	ConfirmTutorialExit,
	TutorialComplete,
	SwipeUp,
	SwipeDown,
	SwipeLeft,
	SwipeRight,
	LockInput,
	UnlockInput,
	ShowTimer,
	StartTimer,
	HideTimer,
	ShowUrchinGauge,
	HideUrchinGauge,
}
