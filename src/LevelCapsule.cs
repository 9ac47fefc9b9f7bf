using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level-select tile that shows the number, background and stars for its state and raises
/// OnCapsuleClick when clicked.
/// </summary>
public class LevelCapsule : MonoBehaviour
{
	public delegate void OnCapsuleClickHandler (LevelCapsule capsule);
	
	// The text displaying the level number on the two possible background designs
	public UILabel LabelNew;
	public UILabel LabelPlayed;

	// The capsule's background
	public UISprite BackGround;

	// The stars parent object the display depends on
	public GameObject Stars;

	// The stars in the array from left to right, every star can either be on or off
	public List<UISprite> StarSprites;

	// Text the level label will show
	public int Level;

	// The count of not-empty stars counting from the left
	public int StarCount;

	// Names of the background sprites from spriteSheetCommon
	public string BackgroundSpriteNameLocked;
	public string BackgroundSpriteNameNew;
	public string BackgroundSpriteNamePlayed;
	public string BackgroundSpriteNameFinished;

	// Names of the star sprites from spriteSheetCommon
	public string StarSpriteNameEmpty;
	public string StarSpriteNameFilled;

	// The current state of the capsule (Locked, New, Played)
	public StateType CurrentState;

	public enum StateType { Locked, New, Played }

	// Changed values, used for actualization
	private int _lastLevel;
	private int _lastStarCount;
	private StateType _lastCurrentState;

	// OnCapsuleClick event that is triggered on a click onto the capsule
	public event OnCapsuleClickHandler OnCapsuleClick;
	
	private void Start ()
	{
		// Built here once, because the defaults (level 0, no stars, Locked) equal the cached
		// values and Update would never see a change.
		UpdateInterface(); // Initialize the state of everything
	}
	
	private void Update ()
	{
		// The public fields are polled, and the interface is rebuilt only when one differs from
		// what was last shown.
		if (Level != _lastLevel || StarCount != _lastStarCount || CurrentState != _lastCurrentState)
		{
			UpdateInterface();
		}
	}

	// Set up a capsule according to the reference states
	private void UpdateInterface ()
	{
		// Snapshots are taken first so the next Update compares against what is now displayed.
		_lastLevel = Level;
		_lastStarCount = StarCount;
		_lastCurrentState = CurrentState;

		// Update the level label
		LabelNew.text = Level.ToString();
		// Both labels get the number, and the state decides which one is visible.
		LabelPlayed.text = Level.ToString();

		// Update the capsule's look on the basis of the current state
		switch (CurrentState)
		{
			// Locked shows no number and no stars.
			case StateType.Locked:
				LabelNew.gameObject.SetActive(false);
				LabelPlayed.gameObject.SetActive(false);

				Stars.gameObject.SetActive(false);

				BackGround.spriteName = BackgroundSpriteNameLocked;
				break;

			case StateType.New:
				LabelNew.gameObject.SetActive(true);
				LabelPlayed.gameObject.SetActive(false);

				Stars.gameObject.SetActive(false);

				BackGround.spriteName = BackgroundSpriteNameNew;
				break;

			case StateType.Played:
				LabelNew.gameObject.SetActive(false);
				LabelPlayed.gameObject.SetActive(true);

				Stars.gameObject.SetActive(true);

				// Example: with 3 star sprites, StarCount 3 or more shows the finished background
				// and fills every star, while 0 leaves all stars empty. Only Played shows stars.
				if (StarCount < StarSprites.Count)
				{
					// The capsule has stars left within, the background remains active
					BackGround.spriteName = BackgroundSpriteNamePlayed;
				}
				else
				{
					// All stars have been collected
					BackGround.spriteName = BackgroundSpriteNameFinished;
				}

				// Actualize the states of the stars
				for (int i = 0; i < StarSprites.Count; i++)
				{
					// Star counting from left, starting at 0 - determines if the star is of type empty or of type filled
					StarSprites[i].spriteName = (i < StarCount) ? StarSpriteNameFilled : StarSpriteNameEmpty;
				}

				break;
		}
	}

	// Execute OnCapsuleClick on... capsule click
	private void OnButtonClick ()
	{
		// The capsule passes itself, so one handler can serve every tile.
		if (OnCapsuleClick != null)
		{
			OnCapsuleClick(this);
		}
	}
}
