/*
 * Links a tutorial screen to the game through three inspector lists of commands, run on enter, on
 * the pause hook and on exit. It also turns the HUD pause button off and on. ProcessGameCommand
 * walks a list in order and applies each command to the ToxicityChallengeGameManager singleton,
 * its main character or TC_HUDData. Order within a list therefore matters: a list can, for
 * example, lock input, force a jump, then show the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class TC_TutorialScreen : GenericTutorialScreen
{

    [SerializeField]
    private List<TC_GameFlowCommand> _tutorialCommandsEnter = new List<TC_GameFlowCommand>();

    [SerializeField]
    private List<TC_GameFlowCommand> _tutorialCommandsOnUnpause = new List<TC_GameFlowCommand>();

    [SerializeField]
    private List<TC_GameFlowCommand> _tutorialCommandsExit = new List<TC_GameFlowCommand>();

    protected override void ProcessOnPause()
    {
        // The pause hook runs the _tutorialCommandsOnUnpause list.
        ProcessGameCommand( _tutorialCommandsOnUnpause );
    }

    protected override void ProcessOnEnter()
    {
        ProcessGameCommand( _tutorialCommandsEnter );
    }

    protected override void ProcessOnExit()
    {
        ProcessGameCommand( _tutorialCommandsExit );
    }

    protected override void DisableHUD()
    {
        // Hiding the HUD here only disables the pause button. Timer and gauge visibility are set
        // by commands instead.
        ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled = false;
    }

    protected override void EnableHUD()
    {
        ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled = true;
    }

    public static void ProcessGameCommand( List<TC_GameFlowCommand> commands )
    {
        // Fetched once, so every command in the list acts on this same manager instance.
        ToxicityChallengeGameManager gameManager = ToxicityChallengeGameManager.Instance;
        foreach ( TC_GameFlowCommand command in commands )
        {
            // Commands without a case below are skipped with no error.
            switch ( command )
            {
                case TC_GameFlowCommand.StartTutorial:
                    gameManager.IsTutorialLevel = true;
                    break;
                case TC_GameFlowCommand.ConfirmTutorialExit:
                    gameManager.ConfirmEndTutorial();
                    break;
                case TC_GameFlowCommand.TutorialComplete:
                    gameManager.StopSpawningBlocks = true;
                    // Besides stopping block spawning, this silences the GotHim sound effect.
                    ManagerSingleton<AudioManager>.Instance.GetAudioNode( "SFX.UI.GameManager.GotHim" ).Stop( );
                    break;
                // The swipe commands act for the player. Up and down send jump and slide events to
                // the character; left and right request a lane change of -1 or +1 through the
                // controller.
                case TC_GameFlowCommand.SwipeUp:
                    gameManager.GetMainCharacter().EventReceiver.SendEvent(ToxicityChallengeMCEventList.eEvents.ke_Jump);
                    break;
                case TC_GameFlowCommand.SwipeDown:
                    gameManager.GetMainCharacter().EventReceiver.SendEvent(ToxicityChallengeMCEventList.eEvents.ke_Slide);
                    break;
                case TC_GameFlowCommand.SwipeLeft:
                    var controlLeft = gameManager.GetMainCharacterController().Control;
                    controlLeft.RequestLaneChange( -1 );
                    break;
                case TC_GameFlowCommand.SwipeRight:
                    var controlRight = gameManager.GetMainCharacterController().Control;
                    controlRight.RequestLaneChange( 1 );
                    break;
                case TC_GameFlowCommand.LockInput:
                    gameManager.IsLockedInput = true;
                    break;
                case TC_GameFlowCommand.UnlockInput:
                    gameManager.IsLockedInput = false;
                    break;
                case TC_GameFlowCommand.ShowTimer:
                    ManagerSingleton<TC_HUDData>.Instance.IsGameTimerVisible = true;
                    break;
                case TC_GameFlowCommand.StartTimer:
                    ManagerSingleton<TC_HUDData>.Instance.ClockStarted = true;
                    break;
                case TC_GameFlowCommand.HideTimer:
                    ManagerSingleton<TC_HUDData>.Instance.IsGameTimerVisible = false;
                    break;
                case TC_GameFlowCommand.ShowUrchinGauge:
                    ManagerSingleton<TC_HUDData>.Instance.IsUrchinGaugeVisible = true;
                    break;
                case TC_GameFlowCommand.HideUrchinGauge:
                    ManagerSingleton<TC_HUDData>.Instance.IsUrchinGaugeVisible = false;
                    break;
            }
        }
    }
}
