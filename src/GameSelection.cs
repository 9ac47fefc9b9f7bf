/*
 * A horizontal carousel of GameCapsule tiles built from MinigameDataList, moved by swipes, arrow
 * keys or a gamepad, with dots marking the selection and a title naming it. Setting
 * WantedSelection fixes a target x in _wantedX. Each Update then accelerates CapsuleObject toward
 * that target plus a damped swipe offset, and derives CurrentSelection from the actual position,
 * which refreshes the dots and the title. Clicking a capsule starts the tutorial or level
 * selection. If the capsule's bundle is missing, the player is asked and then sent to the download
 * scene with the DownloadingScreen statics set. _busy and GUIHelper.IsActive block clicks while a
 * popup is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSelection : UIWindow
{
	[System.Serializable]
	public class MiniGameData
	{
		public Texture BaseTexture;
		public string BundleID;
		public GameManager.Minigame MiniGame;
		public bool HasTutorial = false;
		public bool Playable;
	}
	
	public GameObject CapsuleObject;
	public GameObject CapsulePrefab;
	public GameObject SelectDotObject;
	public GameObject SelectDotPrefab;

	public UILabel PlayerLevel;
	public UILabel GameTitle;
	public LittleCard LittleCard;

	public InputControl SwipeInputController;
	public List<MiniGameData> MinigameDataList = new List<MiniGameData>();	

	/// <summary>
	/// The acceleration and speed limits are passed to VectorTools.MoveToPosition3D each step.
	/// </summary>
	public float MaxAcceleration = 8000;
	public float MaxSpeed = 30000;
	/// <summary>
	/// Capsule i is placed at x = i times this value, and the same value maps the container
	/// position back to an index.
	/// </summary>
	public float DistanceBetweenCapsules = 800;
	public float DistanceBetweenSelectedDots = 35;
	
	/// <summary>
	/// When set, every created capsule is unlocked whatever the player data says.
	/// </summary>
	public bool DEBUG_UnlockAll;
	
	/// <summary>
	/// Both selections stay -1 until Awake sets them to 0.
	/// </summary>
	private int _currentSelection = -1;
	private int _wantedSelection = -1;
	/// <summary>
	/// The negative of the target capsule's local x, because the container moves left to center
	/// that capsule. For example, index 2 at a spacing of 800 gives -1600.
	/// </summary>
	private float _wantedX;
	private Transform _capsulesCachedTransform;

	private List<Transform> _minigameTransforms = new List<Transform> ();
	private List<GameSelectionSelectDot> _selectDots = new List<GameSelectionSelectDot> ();

	/// <summary>
	/// Velocity kept across frames, so the motion eases in and out instead of jumping.
	/// </summary>
	private Vector3 _capsulesSpeed = Vector3.zero;
	
	private bool _busy;

	public bool IsBusy
	{
		get { return _busy || GUIHelper.IsActive; }
	}

	protected int CurrentSelection
	{
		get 
		{ 
			return _currentSelection; 
		}
		
		set 
		{
			// The comparison uses the raw value before clamping. For example, setting -1 while the
			// current value is 0 clamps to 0 and still refreshes the interface.
			if (value != _currentSelection)
			{
				_currentSelection = Mathf.Clamp (value, 0, MinigameDataList.Count - 1);
				UpdateSelectionInterface ();
			}
		}
	}
	
	protected int WantedSelection
	{
		get
		{
			return _wantedSelection;
		}
		
		set
		{
			if (value != _wantedSelection)
			{
				// Clamped to the built transforms, so a swipe past either end keeps the end
				// capsule as the target.
				_wantedSelection = Mathf.Clamp (value, 0, _minigameTransforms.Count - 1);
				_wantedX = - _minigameTransforms [_wantedSelection].localPosition.x;
			}
		}
	}
	
	#region Mono behavior methods

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		_capsulesCachedTransform = CapsuleObject.transform;
		// The capsules must exist before WantedSelection is set, because its setter reads
		// _minigameTransforms.
		CreateCapsules ();
		// Moving from -1 to 0 triggers the first UpdateSelectionInterface.
		CurrentSelection = 0;
		WantedSelection = 0;
		
		// The stored level starts at zero, so one is added for display.
		PlayerLevel.text = (GameData.Instance.GetCurrentCharacterLevelProgression ().Level + 1).ToString();
		
		LittleCard.OnLittleCardClicked += OnLittleCardClicked;
	}
	
	private GameObject _backButton = null;
	#region KeyBoard support
	private bool _isFocusOnButton = false;
	#endregion
	
	private void Start()
	{
		base.Start ();
		
		_backButton = GameObject.Find("Button_MainMenu");
	}

	/// <summary>
	/// Update()
	/// </summary>
	protected override void Update()
	{
		float swipeDistance = 0;

        if (SwipeInputController.AssignedTouches != null && SwipeInputController.AssignedTouches.Count > 0)
        {
            TouchInfo touchInfo = SwipeInputController.AssignedTouches[0].GetTouchInfo();
            if (touchInfo.IsSwiped())
            {
                // Swiping left moves the target to the next game; swiping right moves it to the
                // previous one.
                if (touchInfo.GetSwipeDirection().x < -0.5f)
                {
                    ++WantedSelection;
                }
            }
            
            if (touchInfo.IsSwiped())
            {
                if (touchInfo.GetSwipeDirection().x > 0.5f)
                {
                    --WantedSelection;
                }
            }

			// Damps the drag offset to 300·d/(d+300), which stays below 300 pixels. For example, a
			// 300-pixel drag gives 150 and a 900-pixel drag gives 225, with the sign restored
			// afterward.
			swipeDistance = touchInfo.GetDeltaPosFromStart().x;
			float swipeSymbol = Mathf.Sign(swipeDistance);
			swipeDistance = Mathf.Abs(swipeDistance);
			swipeDistance = (-1.0f / (swipeDistance / 300.0f + 1.0f) + 1.0f) * 300.0f;
			swipeDistance = swipeDistance * swipeSymbol;
        }

		Vector3 wantedPosition = new Vector3 (_wantedX + swipeDistance, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
		Vector3 acceleration;
		// Produces an acceleration toward the target from the current speed. It is added to the
		// speed and then integrated over deltaTime.
		VectorTools.MoveToPosition3D (_capsulesCachedTransform.localPosition, wantedPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out acceleration);

		_capsulesSpeed += acceleration;

		Vector3 moveDirection = _capsulesSpeed * Time.deltaTime;
		// Steps whose squared length is 0.1 or less are dropped, so the container stays still once
		// it has nearly settled.
		if (moveDirection.sqrMagnitude > 0.1f)
		{
			_capsulesCachedTransform.localPosition += moveDirection;
		}

		// The nearest index to the actual position. For example, x = -1250 gives 1.5625, which
		// rounds to 2.
		CurrentSelection = Mathf.RoundToInt (- _capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);
		KeyBoardInputHandle();
	}

	private void UpdateSelectionInterface()
	{
		// Guards against -1 and an empty list before the dots and the title are touched.
		if (_currentSelection < 0 || _currentSelection >= MinigameDataList.Count)
		{
			return;
		}
		
		for (int i = 0; i < _selectDots.Count; ++i)
		{
			_selectDots [i].Selected = i == _currentSelection;
		}

		GameTitle.text = GameManager.GetMinigameName (MinigameDataList [_currentSelection].MiniGame);
	}

	private void CreateCapsules ()
	{
		_minigameTransforms.Clear ();
		_selectDots.Clear ();

		// Builds one capsule and one dot for every entry except the last one in MinigameDataList.
		for (int i = 0; i < MinigameDataList.Count-1; ++i)
		{
			GameObject gameObject = (GameObject)Instantiate (CapsulePrefab);
			Transform transform = gameObject.transform;
			transform.parent = CapsuleObject.transform;
			transform.localPosition = new Vector3 (i * DistanceBetweenCapsules, 0, 0);
			transform.localScale = Vector3.one;

			GameCapsule gameCapsule = gameObject.GetComponent <GameCapsule> ();
			gameCapsule.Background.mainTexture = MinigameDataList[i].BaseTexture;
			gameCapsule.BundleID = MinigameDataList[i].BundleID;
			gameCapsule.MiniGame = MinigameDataList[i].MiniGame;
			gameCapsule.HasTutorial = MinigameDataList[i].HasTutorial;
			gameCapsule.Playable = MinigameDataList[i].Playable;
			gameCapsule.OnClick += OnCapsuleClick;
			// Sets the lock state and labels from player data. DEBUG_UnlockAll below can then
			// override the lock.
			gameCapsule.UpdateValues ();
			
			// Loading the capsule texture from the CDN might fail, failures are ignored.
			try {
				string imageToLoadName = MinigameDataList[i].BaseTexture.name;
				// Removes everything from the tag character onward, so the CDN lookup uses the
				// untagged texture name.
				int tagIndex = imageToLoadName.IndexOf(BundleConfig.Instance.TagsDetectionCharacter);
				if (tagIndex != -1)
				{
					imageToLoadName = imageToLoadName.Substring(0, tagIndex);
				}
				CDNUITextureSetter textureSetter = new CDNUITextureSetter(
					imageToLoadName, gameCapsule.Background.name, gameCapsule.Background
				);
	        	StartCoroutine(textureSetter.LoadTextureAsync());
			} catch {
			}
			
			if (DEBUG_UnlockAll)
			{
				gameCapsule.IsLocked = false;
			}
			
			_minigameTransforms.Add (transform);

			GameObject dot = (GameObject)Instantiate (SelectDotPrefab);
			Transform dotTransform = dot.transform;
			dotTransform.transform.parent = SelectDotObject.transform;
			// Dot x is (Count/2 − i) times the negative spacing, using integer division. For
			// example, with 5 entries and a spacing of 35, i = 0, 1, 2 give -70, -35, 0.
			dotTransform.transform.localPosition = new Vector3 ((MinigameDataList.Count/2 - i) * -DistanceBetweenSelectedDots, 0, 0);
			dotTransform.transform.localScale = Vector3.one;
			
			_selectDots.Add (dot.GetComponentInChildren<GameSelectionSelectDot>());
		}
		// Highlights the first capsule, matching the initial selection of 0.
		InputController.tweenOnSelect(_minigameTransforms[0].gameObject, true);
	}

	private void OnCapsuleClick(GameCapsule gameCapsule)
	{
		if (IsBusy)
		{
			return;
		}
		
		//update since build might finished downloading bundle - Fensafen.
		gameCapsule.UpdateDownloadedStatus();
		
		if (gameCapsule.IsDownloaded)
		{
			GameManager.CurrentMinigame = gameCapsule.MiniGame;
		
			// The tutorial path is used only for games that have a tutorial and are still at
			// unlock difficulty 0.
			if (gameCapsule.HasTutorial && GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int)gameCapsule.MiniGame] == 0)
			{
				GameManager.SelectedDifficulty = 0;
				PreTutorialMovieMenu.ReturnToStageSelectAfterMovie = false;
				
				if (PreTutorialMovieMenu.TutorialMovieExists(GameManager.CurrentMinigame))
				{				
					GameFlowManager.LoadScene("PreTutorialMovie", "LoadingScreen_Black");
				} 
				else 
				{
					GameManager.StartGame();
				}
			}
			else
			{
				GameFlowManager.LoadScene("LevelSelection", "LoadingScreen_Black");
			}
		}
		else 
		{
			// Disabling the component stops Update, and with it the swipe and keyboard input,
			// until the popup callback turns it back on.
			enabled = false;
			_busy = true;
			
			PopupMenu.ShowPopup("ItemNotDownloadedTitle", "GameNotDownloadedDescription", delegate(bool isYes)	
			{	
				_busy = false;
				enabled = true;
				if (isYes)
				{
					DownloadingScreen.sNextSceneName = "GameSelection";
					DownloadingScreen.sNextLoadingSceneName = "LoadingScreen_Black";
					
					// Queues both the bundle and its tutorial movie, and DownloadingScreen returns
					// to this scene when it is done.
					DownloadingScreen.sFileToDownload.Add(gameCapsule.BundleID);
					DownloadingScreen.sFileToDownload.Add(PreTutorialMovieMenu.GetTutorialMovieName(gameCapsule.MiniGame));
			
					GameFlowManager.LoadScene("DownloadScene", "LoadingScreen_Black");
				}
			});
		}
	}

	private void OnBackClicked()
	{
		if (IsBusy)
		{
			return;
		}
		
		GameFlowManager.LoadScene ("MainMenu", "LoadingScreen_Black");
	}

	private void OnInfoButtonClicked()
	{ }

	private void OnLittleCardClicked(LittleCard littleCard)
	{
		if (IsBusy)
		{
			return;
		}
		
		CharacterSelection.LastSceneName = "GameSelection";
		GameFlowManager.LoadScene ("CharacterSelect", "LoadingScreen_Black");
	}
	
	#endregion
	
	#region KeyBoard support

	private static float mNextEvent = 0;
	
	private static int GetDirection(string axis)
	{
		float tTime = Time.realtimeSinceStartup;
		if(mNextEvent < tTime)
		{
			float v = Input.GetAxis(axis);
			if(v!=0)
				Debug.Log("***Fensafen Value for : "+axis+"  =  "+v);
			if(v>0)
			{
				mNextEvent = tTime+0.250f;
				return 1;
			}
			
			if(v<0)
			{
				mNextEvent = tTime+0.250f;
				return -1;
			}
		}
		return 0;
	}
	
	private void KeyBoardInputHandle()
	{
		Vector3 wantedPosition, acceleration;
		float swipeDistance = 0;
		
		if(Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
		{
			if(!PopupMenu.PopupActive)
				OnBackClicked();
		}
		
		if(Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Joystick A"))
		{
			if(!PopupMenu.PopupActive && !_isFocusOnButton)
			{
				// Uses _currentSelection, which comes from the container position, rather than the
				// target index.
				GameCapsule gameCapsule = _minigameTransforms[_currentSelection].GetComponent<GameCapsule>();
				OnCapsuleClick(gameCapsule);
			}
		}
		
		int joyStickInputH = 0;
		// The stick is read first, and the D-pad only when the stick gives no direction.
		joyStickInputH = InputController.GetDirection("Joystick Horizontal");
		if(joyStickInputH==0)
			joyStickInputH = InputController.GetDirection("Dpad Horizontal");
		
		int joyStickInputV = 0;
		joyStickInputV = InputController.GetDirection("Joystick Vertical");
		if(joyStickInputV==0)
			joyStickInputV = InputController.GetDirection("Dpad Vertical");
		
		
		// Left is allowed only while the target is not the first capsule.
		if(WantedSelection-1 >= 0)
		{
			if(Input.GetKeyDown(KeyCode.LeftArrow) || joyStickInputH==-1)
			{
				if(!PopupMenu.PopupActive && !_isFocusOnButton)
				{
					Debug.Log("Fensafen Left Arrow Clicked - currentSelection :  "+ WantedSelection);
					// The old capsule is unhighlighted before the target moves, and one motion
					// step like the one in Update runs at once before the new target is
					// highlighted.
					InputController.tweenOnUnselect(_minigameTransforms[WantedSelection].gameObject, true);
					WantedSelection--;
					wantedPosition = new Vector3 (_wantedX + swipeDistance, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
					
					VectorTools.MoveToPosition3D (_capsulesCachedTransform.localPosition, wantedPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out acceleration);
					
					_capsulesSpeed += acceleration;
			
					Vector3 moveDirection = _capsulesSpeed * Time.deltaTime;
					if (moveDirection.sqrMagnitude > 0.1f)
					{
						_capsulesCachedTransform.localPosition += moveDirection;
					}
			
					CurrentSelection = Mathf.RoundToInt (- _capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);
					
					
					InputController.tweenOnSelect(_minigameTransforms[WantedSelection].gameObject, true);
					Debug.Log("Fensafen Left Arrow Clicked - currentSelection :  "+ WantedSelection);
				}
			}
		}
		
		// The right limit matches CreateCapsules, which built Count − 1 capsules.
		if(WantedSelection+1 < MinigameDataList.Count-1)//as we have 2 extra entries for back and next stuff.
		{
			if(Input.GetKeyDown(KeyCode.RightArrow) || joyStickInputH==1)
			{
				if(!PopupMenu.PopupActive && !_isFocusOnButton)
				{
					Debug.Log("Fensafen Right Arrow Clicked - currentSelection :  "+ WantedSelection);
					InputController.tweenOnUnselect(_minigameTransforms[WantedSelection].gameObject, true);
					WantedSelection++;
					wantedPosition = new Vector3 (_wantedX + swipeDistance, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
					
					VectorTools.MoveToPosition3D (_capsulesCachedTransform.localPosition, wantedPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out acceleration);
					
					_capsulesSpeed += acceleration;
			
					Vector3 moveDirection = _capsulesSpeed * Time.deltaTime;
					if (moveDirection.sqrMagnitude > 0.1f)
					{
						_capsulesCachedTransform.localPosition += moveDirection;
					}
			
					CurrentSelection = Mathf.RoundToInt (- _capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);
					
					
					InputController.tweenOnSelect(_minigameTransforms[WantedSelection].gameObject, true);
					Debug.Log("Fensafen Right Arrow Clicked - currentSelection :  "+ WantedSelection);
				}
			}
		}
		
		// Up returns focus from the back button to the capsule carousel.
		if(_isFocusOnButton)
		{
			if(Input.GetKeyDown(KeyCode.UpArrow) || joyStickInputV==1)
			{
				_isFocusOnButton = false;
				UICamera.selectedObject = null;
				InputController.tweenOnSelect(_minigameTransforms[WantedSelection].gameObject, true);
			}
		}
		
		// Down moves focus to the back button found in Start, and unhighlights the current
		// capsule.
		if(!_isFocusOnButton)
		{
			if(Input.GetKeyDown(KeyCode.DownArrow) || joyStickInputV==-1)
			{
				_isFocusOnButton = true;
				UICamera.selectedObject = _backButton;
				InputController.tweenOnUnselect(_minigameTransforms[WantedSelection].gameObject, true);
			}
		}
	}
	
	#endregion
}
