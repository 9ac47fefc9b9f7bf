/*
 * Builds and drives a paged level-selection screen for the current minigame. It lays out 30 level
 * capsules in a grid spread across horizontal pages, marks each one played, new or locked from the
 * player's saved data, and scrolls the capsule container between pages. Touch swipes and keyboard
 * or gamepad input both set a wanted page, and each Update steers the container toward it with
 * capped acceleration and speed. The shown page and its indicator dot are then derived from where
 * the container actually is. A shared busy flag blocks input while a popup is open or a scene
 * change is under way; popup close callbacks clear it and mark the next frame as just returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSelect : UIWindow {
    /// <summary>
    /// Write-only. The label text is rewritten only when the number changes, and because the
    /// backing value starts at -1, the first assignment always writes it.
    /// </summary>
    public int Level
    {
        set
        {
            if (_levelShownValue != value)
            {
                _levelShownValue = value;
                LabelLevel.text = _levelShownValue.ToString();
            }
        }
    }
    /// <summary>
    /// Container that holds every capsule as a child. Scrolling between pages moves this one
    /// transform, and keyboard focus finds capsules by their child index in it.
    /// </summary>
    public GameObject CapsulesGameObject;
    public UIRect CapsulesZone; 
    /// <summary>
    /// The world positions of these two markers bound the grid area of a single page in
    /// CreateCapsules.
    /// </summary>
    public GameObject CapsulesZoneTopLeft;
    public GameObject CapsulesZoneBottomRight;
    public GameObject CapsulePrefab;
    /// <summary>
    /// Touch source for swipes; its first assigned touch drives paging in Update.
    /// </summary>
    public InputControl SwippingZoneInputControl;

    /// <summary>
    /// With the defaults, 5 × 2 gives 10 capsules per page, so the 30 levels fill 3 pages.
    /// </summary>
    public int ColumnCount = 5;
    public int RowCountPerPage = 2;

    /// <summary>
    /// Limits passed to MoveToPosition3D when steering the container toward the wanted page.
    /// </summary>
    public float MaxAcceleration = 40f;
    public float MaxSpeed = 150f;
    /// <summary>
    /// Local x distance the container moves per page; page n sits at local x of -n times this
    /// value.
    /// </summary>
    public float DistanceBetweenPages = 4f;

    public GameObject SelectDotObject;
    public GameObject SelectDotPrefab;
    /// <summary>
    /// Spacing of the page indicator dots, in their parent's local units.
    /// </summary>
    public float DistanceBetweenSelectedDots = 50f;

    public LittleCard LittleCard;

    /// <summary>
    /// Size of one capsule cell in pixels, turned into world units in CreateCapsules.
    /// </summary>
    public float CapsuleZoneCellPixelWidth;
    public float CapsuleZoneCellPixelHeight;

    public GameObject DebugMenuObject;
    public GameObject DebugMenuButtonOn;
    public GameObject DebugMenuButtonOff;
    public GameObject DebugMenuButtonLabel;

    public UILabel LabelLevel;
    public UILabel LabelTitle;

    /// <summary>
    /// Either this or _unlockAllDifficulties opens every capsule and skips the locked check in
    /// OnCapsuleClick.
    /// </summary>
    bool DEBUG_UnlockAll = false;
    bool _ShowDebugMenu = false;
    bool _unlockAllDifficulties = false;

    /// <summary>
    /// Set while a popup is open or a scene load or game start is under way. It blocks clicks,
    /// back, info and swipe scrolling until a popup close or Open clears it.
    /// </summary>
    bool _isBusy = false;
    /// <summary>
    /// Set by a popup close and cleared after the next Update's key handling, so a back key
    /// released in that frame does not also leave the screen.
    /// </summary>
    bool _justReturned = false;

    /// <summary>
    /// Static so it can be set before this window opens; Open consumes it once.
    /// </summary>
    static bool _autoOpenInfoScreen = false;
    public static bool AutoOpenInfoScreen { set { _autoOpenInfoScreen = value; } }
    int _levelShownValue = -1;

    private int _currentSelection = -1;
    /// <summary>
    /// The page the container currently shows, clamped to the page range; each change refreshes the
    /// dots.
    /// </summary>
    protected int CurrentSelection 
    { 
        get { return _currentSelection; } 
        set
        {
            if (value != _currentSelection)
            {
                _currentSelection = Mathf.Clamp(value, 0, _totalPageCount-1);

                UpdateSelectionInterface();
            }
        }
    }

    private int _wantedSelection = -1;
    /// <summary>
    /// The page the container steers toward. Setting it also fixes the target x: with
    /// DistanceBetweenPages 4, page 2 gives _wantedX -8.
    /// </summary>
    protected int WantedSelection 
    {
        get { return _wantedSelection; }
        set
        {
            if (value != _wantedSelection)
            {
                _wantedSelection = Mathf.Clamp(value, 0, _totalPageCount-1);

                _wantedX = -_wantedSelection * DistanceBetweenPages;
            }
        }
    }

    float _wantedX = 0f;

    List<LevelCapsule>     _capsules = new List<LevelCapsule>();

    /// <summary>
    /// Velocity of the container, kept across frames so scrolling eases in and out instead of
    /// jumping.
    /// </summary>
    Vector3 _capsulesSpeed = Vector3.zero;

    Transform _capsulesCachedTransform;

    /// <summary>
    /// Both are set in CreateCapsules. Selection clamping depends on _totalPageCount, so the
    /// selections are meaningful only after it runs.
    /// </summary>
    int _totalPageCount = 0;
    int _totalCapsulesCount = 0;

    List<GameSelectionSelectDot> _selectDots = new List<GameSelectionSelectDot>();

    Transform _popupInfoParent = null;

    /// <summary>
    /// When true, the next Update places the container on the target page at once instead of
    /// animating there.
    /// </summary>
    bool _firstUpdate = true;

    /// <summary>
    /// Set once a game is started; from then on, low-battery and status-bar events are only
    /// flagged.
    /// </summary>
    bool _levelSelected = false;

    ////

    PopupInfo.PopupInfoBackDelegate _closeInfoPopupDelegate;
    PopupMenu.PopupMenuOkDelegate _closePopupMenuOkDelegate;
    
    ////

    protected void Awake()
    {
        // a trick to get access to the parent. The parent is the camera !!! And it's the official way unfortunately...
        _popupInfoParent = transform.parent;
		
		////

		_capsulesCachedTransform = CapsulesGameObject.transform;

        // Created once and reused for every popup, so the same delegate instance is handed over
        // each time; both end in ClosePopupDelegate.
        _closeInfoPopupDelegate = new PopupInfo.PopupInfoBackDelegate(ClosePopupDelegate);
        _closePopupMenuOkDelegate = new PopupMenu.PopupMenuOkDelegate(ClosePopupDelegate);

        UpdateDebugButton();
        UpdateInterfaceValues();

		// preload loading screen, it's missing in many levels
        UnityService<BundleDownloadManager>.Instance.LoadBundle("Image_Background_Loading", false, null, null, null);
    
        LittleCard.OnLittleCardClicked += new LittleCard.OnLittleCardClickedHandler(OnLittleCardClicked);

        // Setup Low Battery Handler
        GameObject lowBatteryHandlerObject = new GameObject();
        // A separate object hosts the handler, which calls back into LowBattery.
        lowBatteryHandlerObject.name = "LowBatteryHandler";
        _lowBatteryHandler = lowBatteryHandlerObject.AddComponent<LowBatteryHandler>();
        _lowBatteryHandler.mo_OnLowBatteryMethod = LowBattery;

        _currentFocusedCapsule = 0;

        // Assignment replaces any earlier handler. OnDestroy clears it so the manager no longer
        // calls into this window once it is gone.
        ManagerSingleton<AndroidSettingsManager>.Instance.StatusBarVisibilityChanged = StatusBarChanged;
    }

    //////////////////////////////
    // EVENTS
    private void LowBattery()
    {
        // Before a level is chosen nothing happens. After StartGame the event is only recorded in
        // a static flag for code outside this screen.
        if (_levelSelected)
        {
            Debug.Log("LevelSelect - LowBattery Triggered");
            LowBatteryHandler.TriggeredOutsideGameplay = true;
        }
    }

    public void StatusBarChanged(bool visibility)
    {
        // Only the status bar becoming visible after a level was chosen is recorded; hiding it, or
        // any change before then, is ignored.
        if (_levelSelected && visibility)
            ManagerSingleton<AndroidSettingsManager>.Instance.StatusBarTriggeredOutsideGameplay = true;
    }

    protected override void Start ()
    {
        base.Start();

        // Runs after Awake, which has cached the container transform that CreateCapsules reads.
        CreateCapsules();

        ManagerSingleton<AudioManager>.Instance.PlayMusic("Music.Menu.MU_MonsU_MainMenu", 0f, true, false);

        // Shows an interstitial ad only when the loaded ad data enables the menu banner.
        if (AssetBundleJSONDataLoader< AdManager_Data >.Instance.IAdMenuBannerEnabled)
            ManagerSingletonPlugins<SellariaIADManager>.Instance.ShowInterstitial();

        // The Info and main-menu buttons found here are the targets of up and down navigation in
        // KeyBoardInputHandle.
        _buttons = FindObjectsOfType(typeof(UIButtonKeys)) as UIButtonKeys[];
        _buttonUp = GameObject.Find("Info");
        _buttonDown = GameObject.Find("Button_MainMenu");
        Debug.Log("Sam buttonUp = " + _buttonUp.name);
        Debug.Log("Sam buttonDown = " + _buttonDown.name);
        foreach (UIButtonKeys button in _buttons)
            Debug.Log("Sam Name of gameobject = " + button.gameObject.name);
    }

    void OnDestroy()
    {
        ManagerSingleton<AndroidSettingsManager>.Instance.StatusBarVisibilityChanged = null;
    }

    LowBatteryHandler _lowBatteryHandler;

    /// <summary>
    /// Index of the capsule with keyboard or gamepad focus, used as a child index of the container;
    /// it ranges from 0 to _totalCapsulesCount - 1.
    /// </summary>
    int _currentFocusedCapsule;
    int _capsulesPerPage;

    /// <summary>
    /// Real time before which GetDirection reports no further movement. It is static, so one timer
    /// is shared by every axis and instance.
    /// </summary>
    static float mNextEvent;
    UIButtonKeys[] _buttons;
    /// <summary>
    /// True when up or down has moved focus from the capsules to one of the two buttons; capsule
    /// navigation and Enter are ignored then.
    /// </summary>
    bool _isFocusOnButton = false;
    GameObject _buttonUp;
    GameObject _buttonDown;

    protected override void Update ()
    {
        // Key handling runs before _justReturned is cleared, so the first Update after a popup
        // closes still sees the flag and ignores the back key.
        KeyBoardInputHandle();

        if (_justReturned)
            _justReturned = false;

        // Refreshed every frame so the level and title follow the saved data and the current
        // minigame.
        UpdateInterfaceValues();

        // wait for some unwanted touches to vanish
        if (!_isBusy)
        {
            // SwippingZoneInputControl is already in relative to the camera coordinates
            float deltaX = 0f;
            if (SwippingZoneInputControl.AssignedTouches != null && SwippingZoneInputControl.AssignedTouches.Count > 0)
            {
                TouchInfo touchInfo = SwippingZoneInputControl.AssignedTouches[0].GetTouchInfo();

                // A swipe whose direction x is below -0.5 moves to the next page. One above 0.5
                // moves to the previous page.
                if (touchInfo.IsSwiped() && touchInfo.GetSwipeDirection().x < -0.5f)
                    WantedSelection++;
                else if (touchInfo.IsSwiped() && touchInfo.GetSwipeDirection().x > 0.5f)
                    WantedSelection--;

                // Drag offset since the touch began. It makes the strip follow the finger on top
                // of the page target.
                deltaX = touchInfo.GetDeltaPosFromStart().x;

                // customize the swipe distance
                float sign = Mathf.Sign(deltaX);
                deltaX = Mathf.Abs(deltaX);
                // Maps a drag of d pixels to 300·d/(d+300): 300 becomes 150, 900 becomes 225, and
                // no drag moves the strip more than 300, however long it is.
                deltaX = (-(1f / ((deltaX / 300f) + 1f)) + 1f) * 300f;
                deltaX *= sign;
            }

			// The target combines the page position with the softened drag, keeping the current y
			// and z.
			Vector3 wantedLocalPosition = new Vector3(_wantedX + deltaX, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);

            if (_firstUpdate)
            {
                _capsulesCachedTransform.localPosition = wantedLocalPosition;

                _firstUpdate = false;
            }
            else
            {
                Vector3 accel;
                // MoveToPosition3D returns an acceleration toward the target within the given
                // limits. It is added to the stored velocity, and the position is advanced by
                // velocity times frame time.
                VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, wantedLocalPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out accel);
				_capsulesSpeed += accel;
				_capsulesCachedTransform.localPosition += _capsulesSpeed * Time.deltaTime;
            }

            // The shown page follows the actual position, not the target. With
            // DistanceBetweenPages 4, a local x of -5.9 gives 1.475, which rounds to page 1, so
            // the dots switch once the strip is past halfway.
            CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / (DistanceBetweenPages));
        }
    }

    /// <summary>
    /// Rebuilds the whole grid: old capsules and dots are destroyed, 30 capsules are placed page by
    /// page, their states are read from best-run data, and the view is reset to the page of the
    /// last open level.
    /// </summary>
    private void CreateCapsules()
    {
        // get the capsules' grid
        
        Vector3 topLeft = CapsulesZoneTopLeft.transform.position;
        Vector3 bottomRight = CapsulesZoneBottomRight.transform.position;
        // Size of one page's grid area in world units, taken from the two corner markers.
        float width = Mathf.Abs(bottomRight.x - topLeft.x);
        float height = Mathf.Abs(bottomRight.y - topLeft.y);

        // Destroy all previous capsules
        for (int i = 0; i < _capsules.Count; i++)
            Destroy(_capsules[i].gameObject);
        _capsules.Clear();

        for (int i = 0; i < _selectDots.Count; i++)
            Destroy(_selectDots[i].gameObject);
        _selectDots.Clear();

        // Create the new capsules

        int levelCount = 30;
        _totalCapsulesCount = levelCount;

        // Rows actually used on a page: with 30 levels and 5 columns, 31 / 5 = 6 is capped to
        // RowCountPerPage, 2.
        int rowCount = Mathf.Min((levelCount + 1) / ColumnCount, RowCountPerPage);
        // Ceiling of levels over capsules per page: (30 - 1) / 10 + 1 = 3 pages.
        _totalPageCount = (levelCount - 1) / (ColumnCount * RowCountPerPage) + 1;

        int capsulesPerPage = ColumnCount * RowCountPerPage;
        _capsulesPerPage = capsulesPerPage;

        // unlock a few capsules // I didn't put the unlock logic into the LevelCapsules because there is a grid computation based on the number of unlocked capsules
        int lastOpenLevel = GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int)GameManager.CurrentMinigame];

        // get the capsule cell width and height in world space
        float capsuleWidth = CapsuleZoneCellPixelWidth * base.transform.TransformPoint(new Vector3(1f, 0f, 0f)).x;
        float capsuleHeight = CapsuleZoneCellPixelHeight * base.transform.TransformPoint(new Vector3(0f, 1f, 0f)).y;
        
        float remainingPaddingX = width - ColumnCount * capsuleWidth;
        float remainingPaddingY = height - rowCount * capsuleHeight;

        // Leftover width is split into ColumnCount + 1 equal gaps, before, between and after the
        // columns. For example, width 10 with five cells of 1.5 leaves 2.5, giving gaps of about
        // 0.42.
        float spacingX = remainingPaddingX / (ColumnCount+1);
        float spacingY = remainingPaddingY / (rowCount+1);

        // World x offset between pages, measured through the container transform, so the
        // container's current position feeds into the result.
        float pageDistance = _capsulesCachedTransform.TransformPoint(new Vector3(DistanceBetweenPages, 0f, 0f)).x;

		// Instantiate capsules
        for (int i = 0; i < levelCount; i++)
        {
            // create
			GameObject go = (GameObject)GameObject.Instantiate(CapsulePrefab);
            LevelCapsule levelCapsule = go.GetComponent<LevelCapsule>();

            // setup
            Transform goTransform = levelCapsule.transform;
			Vector3 localPositionBackup = goTransform.localPosition;

			goTransform.parent = CapsulesGameObject.transform;
            goTransform.localScale = Vector3.one;
			goTransform.localPosition = localPositionBackup;

            // Index i maps to a grid cell and page: with 5 columns and 2 rows, i = 13 is column 3,
            // row 0 of page 1.
            int column = i % ColumnCount;
            int row = (i / ColumnCount) % RowCountPerPage;
            int page = i / (ColumnCount * RowCountPerPage);

            // Cells are centered: each column adds one gap and one cell width past the left edge,
            // plus half a cell. The y position goes downward from the top edge the same way.
            float wantedX = topLeft.x + spacingX * (column + 1) + capsuleWidth * column + capsuleWidth / 2f + page * pageDistance;
            float wantedY = topLeft.y - spacingY * (row + 1) - capsuleHeight * row - capsuleHeight / 2f;

			goTransform.position = new Vector3(wantedX, wantedY, goTransform.position.z);

            // Capsule i shows level i + 1 and reads entry i + 1 of the level data; capsules
            // without such an entry keep the prefab's defaults and get no click handler.
            if (i < GameData.Instance.CurrentPlayerData.RunsBestData[(int)GameManager.CurrentMinigame].LevelData.Count-1)
            {
                GameData.RunData levelData = GameData.Instance.CurrentPlayerData.RunsBestData[(int)GameManager.CurrentMinigame].LevelData[i + 1];
                
                levelCapsule.Level = i + 1;
                levelCapsule.StarCount = levelData.StarCount;

                if (i < lastOpenLevel || _unlockAllDifficulties || DEBUG_UnlockAll)
                {
                    if (levelData.Played)
                        levelCapsule.CurrentState = LevelCapsule.StateType.Played;
                    else
                        levelCapsule.CurrentState = LevelCapsule.StateType.New;
                }
                else
                    levelCapsule.CurrentState = LevelCapsule.StateType.Locked;

                // Subscribed for every capsule that has data, locked ones included; OnCapsuleClick
                // sorts out the lock.
                levelCapsule.OnCapsuleClick += new LevelCapsule.OnCapsuleClickHandler(OnCapsuleClick);
            }

            _capsules.Add(levelCapsule);
        }

        // setup the position and limits (with current selection)
        CurrentSelection = (lastOpenLevel - 1) / capsulesPerPage;
        WantedSelection = (lastOpenLevel - 1) / capsulesPerPage;

        // Makes the next Update jump straight to that page.
        _firstUpdate = true;

        Debug.Log("Current Level = " + lastOpenLevel);

        //Create SelectedDots
        for (int i = 0; i < _totalPageCount; i++)
        {
            GameObject go = (GameObject)Instantiate(SelectDotPrefab);
            Transform goTransform = go.transform;
            goTransform.transform.parent = SelectDotObject.transform;
            // Dot i sits at (i - pages / 2) × spacing: with 3 pages and spacing 50, the dots are
            // at -75, -25 and 25.
            goTransform.transform.localPosition = new Vector3((_totalPageCount / 2f - i) * -DistanceBetweenSelectedDots, 0, 0);
            goTransform.transform.localScale = Vector3.one;

            // The dot component may sit on a child of the prefab, so it is looked up in children.
            GameSelectionSelectDot dot = go.GetComponentInChildren<GameSelectionSelectDot>();
            _selectDots.Add(dot);
        }

        // Needed here because the selection was set while the dot list was still empty.
        UpdateSelectionInterface();

        // Taken from the new capsules: destroyed old ones stay children until the frame ends.
        InputController.tweenOnSelect(_capsules[Mathf.Max(lastOpenLevel - 1, 0)].gameObject, true);
        // Focus starts on the last open level's capsule, or on the first when none is open.
        _currentFocusedCapsule = Mathf.Max(lastOpenLevel - 1, 0);
    }

    void OnCapsuleClick(LevelCapsule capsule)
    {
        // The busy test runs first, so a locked tap while busy shows no popup whose close would
        // clear the flag.
        if (_isBusy)
            return;

        // A level counts as locked when its number exceeds the open count and neither unlock
        // option is on. It then shows a popup and stays busy until the popup's OK runs
        // ClosePopupDelegate.
        if (DEBUG_UnlockAll == false && _unlockAllDifficulties == false && capsule.Level > GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int)GameManager.CurrentMinigame])
        {
            _isBusy = true;
            PopupMenu.ShowPopup("PopupLockedLevel_Title", "PopupLockedLevel_Content", _closePopupMenuOkDelegate);
        }
        else
        {
            // The capsule's level number becomes the selected difficulty before the game loads.
            GameManager.SelectedDifficulty = capsule.Level;

            StartGame();
        }
    }

    /// <summary>
    /// Leaves _isBusy set for the rest of this screen's life, so no further input is handled while
    /// the game loads.
    /// </summary>
    void StartGame()
    {
        // stop menu music
        ManagerSingleton<AudioManager>.Instance.FadeMusic(true);

        // Load Game Level
        GameManager.StartGame();

        _levelSelected = true;
        _isBusy = true;
    }

    void OnBackClicked()
    {
        if (_isBusy)
            return;

        // Set before the load so repeated back presses during the transition are ignored.
        _isBusy = true;

        GameFlowManager.LoadScene("GameSelection", "LoadingScreen_Black");
    }

    void OnLittleCardClicked(LittleCard littleCard)
    {
        if (_isBusy)
            return;

        CharacterSelection.LastSceneName = "LevelSelection"; // this comes back to level select

        GameFlowManager.LoadScene("CharacterSelect", "LoadingScreen_Black");
    }

    public void ShowDebugMenu()
    {
        _ShowDebugMenu = true;
        UpdateDebugButton();
    }

    public void HideDebugMenu()
    {
        _ShowDebugMenu = false;
        UpdateDebugButton();
    }

    public void UpdateDebugButton()
    {
        // All four objects stay hidden unless the build config enables the debug menu. Then the
        // menu and the off button show together, and the on button shows only while the menu is
        // hidden.
        DebugMenuObject.SetActive(BuildConfig_Data.Instance.LevelSelectDebugMenu && _ShowDebugMenu);
        DebugMenuButtonOn.SetActive(BuildConfig_Data.Instance.LevelSelectDebugMenu && !_ShowDebugMenu);
        DebugMenuButtonOff.SetActive(BuildConfig_Data.Instance.LevelSelectDebugMenu && _ShowDebugMenu);
        DebugMenuButtonLabel.SetActive(BuildConfig_Data.Instance.LevelSelectDebugMenu);
    }

    public void ToggleUnlockAllDifficulties()
    {
		// Resets the container to local x 0 before rebuilding, because CreateCapsules measures
		// page distance through the container transform and would otherwise include the current
		// scroll offset.
		_capsulesCachedTransform.localPosition = new Vector3(0f, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
		_unlockAllDifficulties = !_unlockAllDifficulties;
        CreateCapsules();
    }

    public void OnInfoButtonClicked()
    {
        if (_isBusy)
            return;

        _isBusy = true;

        // Parented to the window's parent, as set in Awake; closing it runs ClosePopupDelegate,
        // which clears the busy flag.
        PopupInfo.Instance.Show(_closeInfoPopupDelegate, _popupInfoParent.transform);
    }

    /// <summary>
    /// Shared close handler for the locked-level and info popups.
    /// </summary>
    void ClosePopupDelegate()
    {
        _isBusy = false;
        _justReturned = true;
    }

    //////

    public override void Open()
    {
        base.Open();

        // Opening clears any busy state left over from before.
        _isBusy = false;

        if (_autoOpenInfoScreen)
        {
            _isBusy = true;

            PopupInfo.Instance.Show(_closeInfoPopupDelegate, _popupInfoParent.transform);

            // Reset so the info screen opens automatically only once per request.
            AutoOpenInfoScreen = false;
        }
    }

    public override void Close()
    {
        base.Close();
    }

    void UpdateSelectionInterface()
    {
        // Skips while no valid page is selected, for example before CreateCapsules has run.
        if (_currentSelection < 0 || _currentSelection >= _totalPageCount)
            return;

        // Exactly one dot, the shown page's, is marked selected.
        for (int i = 0; i < _selectDots.Count; ++i)
            _selectDots[i].Selected = (i == _currentSelection);
    }

    public void UpdateInterfaceValues()
	{
        // Update Level
		Level = GameData.Instance.GetCurrentCharacterLevelProgression().Level + 1;

        // Update Game Name
		LabelTitle.text = GameManager.GetMinigameName(GameManager.CurrentMinigame);

        string language = SellariaLocalization.Instance.CurrentLanguage;
        // Only Japanese changes the title scale; other languages leave whatever scale is already
        // set.
        if (language == "Japanese")
            LabelTitle.transform.localScale = Vector3.one * 67f;
    }



    // joystick input
    static int GetDirection(string axis)
    {
        // Uses real time, so the 0.25 s repeat delay holds even when game time is scaled.
        float time = Time.realtimeSinceStartup;

        // Returns ±1 for an axis outside rest and then blocks all axes read through this method
        // for 0.25 s. A centered axis returns 0 without touching the timer.
        if (mNextEvent < time)
        {
            float val = Input.GetAxis(axis);
            if (val != 0) Debug.Log("***Sam Value for : " + axis + "  =  " + val.ToString());
            if (val > 0f)
            {
                mNextEvent = time + 0.25f;
                return 1;
            }
            else if (val < 0f)
            {
                mNextEvent = time + 0.25f;
                return -1;
            }
        }
        return 0;
    }

    void KeyBoardInputHandle()
    {
        if (Input.GetKeyDown(KeyCode.I))
        {
            OnInfoButtonClicked();
        }

        // android back key. Ignore if it was just pressed to close a popup for example
        if ((Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1)) && _justReturned == false && ManagerSingleton<WebManager>.Instance.IsActive() == false)
        {
            OnBackClicked();
        }

        if (Input.GetKeyUp(KeyCode.Return) || Input.GetButtonDown("Joystick A"))
        {
            // Enter or gamepad A clicks the focused capsule only when no popup is open and focus
            // is on the capsules.
            if (PopupMenu.PopupActive == false && _isFocusOnButton == false && PopupInfo.PopupActive == false)
            {
                Debug.Log("Sam Enter Clicked");
                LevelCapsule _lCapsule = _capsulesCachedTransform.GetChild(_currentFocusedCapsule).GetComponent<LevelCapsule>();
                OnCapsuleClick(_lCapsule);
            }
        }

        int x = 0;
        // The stick takes priority; the d-pad is read only when the stick reports nothing.
        x = InputController.GetDirection("Joystick Horizontal");
        if (x == 0)
            x = InputController.GetDirection("Dpad Horizontal");

        int y = 0;
        y = InputController.GetDirection("Joystick Vertical");
        if (y == 0)
            y = InputController.GetDirection("Dpad Vertical");

        if (Input.GetKeyUp(KeyCode.RightArrow) || x == 1)
        {
            // Focus stops at the last capsule.
            if (PopupMenu.PopupActive == false && _isFocusOnButton == false && PopupInfo.PopupActive == false && _currentFocusedCapsule < _totalCapsulesCount - 1)
            {
                InputController.tweenOnUnselect(_capsulesCachedTransform.GetChild(_currentFocusedCapsule).gameObject, true);
                _currentFocusedCapsule++;
                InputController.tweenOnSelect(_capsulesCachedTransform.GetChild(_currentFocusedCapsule).gameObject, true);
                Debug.Log("Sam Right Arrow Clicked, current capsule focused is :" + (_currentFocusedCapsule + 1));


                // Stepping onto the first capsule of a page turns the page: with 10 per page,
                // moving from 9 to 10 advances WantedSelection.
                if (_currentFocusedCapsule != 0 && _currentFocusedCapsule % _capsulesPerPage == 0)
                {
                    WantedSelection++;
                    float deltaX = 0;

                    Vector3 wantedLocalPosition = new Vector3(_wantedX + deltaX, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);

                    Vector3 accel;
                    // One steering step is taken right away, skipped when it is tiny (squared
                    // length 0.1 or less). Update carries the move on in later frames.
                    VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, wantedLocalPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out accel);
                    _capsulesSpeed += accel;
                    Vector3 moveDirection = _capsulesSpeed * Time.deltaTime;
                    if (moveDirection.sqrMagnitude > 0.1f)
                        _capsulesCachedTransform.localPosition += moveDirection;

                    CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / (DistanceBetweenPages));
                    Debug.Log("Sam Right Arrow Clicked, Page Changed");
                }
            }
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow) || x == -1)
        {
            if (PopupMenu.PopupActive == false && _isFocusOnButton == false && PopupInfo.PopupActive == false && _currentFocusedCapsule > 0)
            {
                InputController.tweenOnUnselect(_capsulesCachedTransform.GetChild(_currentFocusedCapsule).gameObject, true);
                _currentFocusedCapsule--;
                InputController.tweenOnSelect(_capsulesCachedTransform.GetChild(_currentFocusedCapsule).gameObject, true);
                Debug.Log("Sam Left Arrow Clicked, current capsule focused is :" + (_currentFocusedCapsule + 1));


                // Stepping back onto the last capsule of a page turns back: with 10 per page,
                // going from 10 to 9 gives (9 + 1) % 10 == 0.
                if (_currentFocusedCapsule != 0 && (_currentFocusedCapsule + 1) % _capsulesPerPage == 0)
                {
                    WantedSelection--;
                    float deltaX = 0;

                    Vector3 wantedLocalPosition = new Vector3(_wantedX + deltaX, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);

                    Vector3 accel;
                    VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, wantedLocalPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out accel);
                    _capsulesSpeed += accel;
                    Vector3 moveDirection = _capsulesSpeed * Time.deltaTime;
                    if (moveDirection.sqrMagnitude > 0.1f)
                        _capsulesCachedTransform.localPosition += moveDirection;

                    CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / (DistanceBetweenPages));
                    Debug.Log("Sam Left Arrow Clicked, Page Changed");
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.UpArrow) || y == 1)
        {
            if (PopupInfo.PopupActive == false)
            {
                // Up from the main-menu button returns focus to the capsule, and up from a capsule
                // moves it to the Info button. Up while already on Info does nothing.
                if (_isFocusOnButton && UICamera.selectedObject != _buttonUp)
                {
                    _isFocusOnButton = false;
                    UICamera.selectedObject = null;
                    InputController.tweenOnSelect(_capsulesCachedTransform.GetChild(_currentFocusedCapsule).gameObject, true);
                }
                else if (_isFocusOnButton == false)
                {
                    InputController.tweenOnUnselect(_capsulesCachedTransform.GetChild(_currentFocusedCapsule).gameObject, true);
                    UICamera.selectedObject = _buttonUp;
                    _isFocusOnButton = true;
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.DownArrow) || y == -1)
        {
            if (PopupInfo.PopupActive == false)
            {
                // Down from Info returns focus to the capsule; from a capsule or the main-menu
                // button, it selects the main-menu button.
                if (_isFocusOnButton && UICamera.selectedObject == _buttonUp)
                {
                    _isFocusOnButton = false;
                    UICamera.selectedObject = null;
                    InputController.tweenOnSelect(_capsulesCachedTransform.GetChild(_currentFocusedCapsule).gameObject, true);
                }
                else
                {
                    _isFocusOnButton = true;
                    UICamera.selectedObject = _buttonDown;
                    InputController.tweenOnUnselect(_capsulesCachedTransform.GetChild(_currentFocusedCapsule).gameObject, true);
                }
            }
        }
    }
}
