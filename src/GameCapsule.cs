/*
 * A mini-game tile that shows score and star labels when playable and free-upgrade or coming-soon
 * labels when not, and chooses between its play and download sections using the downloaded status
 * from the base class. UpdateValues reads the player's best data for MiniGame to set the lock
 * state and the texts. Update raises OnClick when the first assigned touch clicks while the tile
 * is unlocked and playable.
 */
using UnityEngine;

public class GameCapsule : BaseCapsule
{
	public delegate void OnClickHandler (GameCapsule gameCapsule);

	public UITexture Background;
	public UILabel LabelTotalScoreTitle;
	public UILabel LabelTotalScore;
	public UILabel LabelStarCount;
	public UILabel LabelFreeUpgrade;
	public UISprite SpriteRibbonFreeUpgrade;
	public UILabel LabelComingSoon;

	public Transform BottomPart;
	public Transform BottomPartDownload;

	public InputControl Input;
	/// <summary>
	/// Used as an index into RunsBestData, so it must be a valid position in that list.
	/// </summary>
	public GameManager.Minigame MiniGame;
	
	public bool HasTutorial = false;
	public bool Playable;

	public event OnClickHandler OnClick;
	
    public override void UpdateInterface()
    {
        base.UpdateInterface();
		
		LabelTotalScoreTitle.enabled = Playable; 
		LabelTotalScore.enabled = Playable; 
		LabelStarCount.enabled = Playable; 
		
		LabelFreeUpgrade.enabled = !Playable; 
		SpriteRibbonFreeUpgrade.enabled = !Playable; 
		
		LabelComingSoon.enabled = !Playable; 
		
		
		// Refreshes IsDownloaded before the section toggles below read it.
		UpdateDownloadedStatus();
		
		BottomPart.gameObject.SetActive(IsDownloaded && Playable);
		// The download section appears whenever the bundle is missing, even for a tile that is not
		// playable.
		BottomPartDownload.gameObject.SetActive(!IsDownloaded);
		// The lock object is hidden here no matter what IsLocked is.
		LockObject.gameObject.SetActive(false);
	}

	protected override void Update()
	{
		base.Update();

		// The checks before indexing stop a frame with no assigned touches from throwing, and
		// subscribers only get clicks on unlocked, playable tiles.
		if (OnClick != null && !IsLocked && Playable && Input.AssignedTouches != null && Input.AssignedTouches.Count > 0)		
		{
			if (Input.AssignedTouches[0].GetTouchInfo().IsClicked())
			{
				OnClick(this);
			}
		}
	}

    public void UpdateValues()
    {
		GameData.PlayerData.MiniGameBestData miniGameBestData = GameData.Instance.CurrentPlayerData.RunsBestData[(int)MiniGame];

        // The tile is locked exactly when the stored best data is not unlocked.
        IsLocked = !miniGameBestData.IsUnlocked;
		
		LabelTotalScore.text = SellariaLocalization.Instance.GetFormattedInt (miniGameBestData.GetTotalHighScore ());
        LabelStarCount.text =  string.Format("{0}/{1}", miniGameBestData.GetTotalStarCount(), miniGameBestData.GetMaximumStarCount());
	}
}
