/*
 * Builds a horizontal carousel of character capsules from CharacterDataList and lets the player
 * scroll it by swipe, arrow keys, joystick or d-pad. The player can then buy, download or select
 * the centered character. WantedSelection sets the target x that the strip of capsules eases
 * toward each frame, and CurrentSelection is recomputed from where the strip actually is, which
 * lights the matching select dot. Clicks come back from the capsules through their OnClick event
 * to OnCapsuleClick, which spends coins, opens popups or stores the choice and returns to
 * LastSceneName. Popups clear UICamera's selection and restore it afterwards through
 * _previousSelectedObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelection : UIWindow
{
    /// <summary>
    /// Inspector entry for one character; CreateCapsules copies each field onto a spawned capsule.
    /// </summary>
    [System.Serializable]
    public class CharacterData
    {
        public string BundleID;
        public GameManager.Characters Character;
        public string SpriteName;
        public string ModelBundleId;
        public GameObject ModelPrefab;
        public bool ComingSoon;

    }

    public GameObject CapsuleObject;
    public GameObject CapsulePrefab;
    public GameObject SelectDotObject;
    public GameObject SelectDotPrefab;
    public List<CharacterData> CharacterDataList;
    public InputControl SwipeInputControl;

    /// <summary>
    /// Limits passed to VectorTools.MoveToPosition3D when easing the strip toward its target.
    /// </summary>
    public float MaxAcceleration;
    public float MaxSpeed;

    /// <summary>
    /// Spacing of capsules along x; the strip position is also divided by it to get the current
    /// index.
    /// </summary>
    public float DistanceBetweenCapsules;
    public float DistanceBetweenSelectedDots;

    /// <summary>
    /// Static flag: while it is true, the next Update recomputes and redraws every capsule once and
    /// then clears it. CreateCapsules sets it again.
    /// </summary>
    public static bool initDone = true;
    public bool DEBUG_UnlockAll;
    public GameObject DebugMenuObject;
    /// <summary>
    /// Scene loaded by OnBackClicked; it is static so other scenes can set where to return.
    /// </summary>
    public static string LastSceneName = "GameSelection";
    int _currentSelection;

    protected int CurrentSelection
    {
        get
        {
            return _currentSelection;
        }
        set
        {
            if (value != _currentSelection)
            {
                // The value is compared before clamping, so a change is detected on the raw value,
                // and only a change refreshes the dots.
                _currentSelection = Mathf.Clamp(value, 0, CharacterDataList.Count - 1);

                UpdateSelectionInterface();
            }
        }
    }

    int _wantedSelection;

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
                // Clamped to the capsule count. The strip target is the negated capsule x, so with
                // a spacing of 400, index 2 gives a target of -800, which moves that capsule to
                // the strip's origin.
                _wantedSelection = Mathf.Clamp(value, 0, _characterTransforms.Count - 1);
                _wantedX = -_characterTransforms[_wantedSelection].localPosition.x;
            }
        }
    }
    /// <summary>
    /// Capsule transforms in creation order, so a list index equals a selection index.
    /// </summary>
    List<Transform> _characterTransforms = new List<Transform>();
    List<CharacterCapsule> _capsules = new List<CharacterCapsule>();
    List<GameSelectionSelectDot> _selectDots = new List<GameSelectionSelectDot>();
    /// <summary>
    /// Target local x of the strip, set only through WantedSelection.
    /// </summary>
    float _wantedX;
    /// <summary>
    /// Current strip velocity, kept between frames so the motion accelerates and brakes smoothly.
    /// </summary>
    Vector3 _capsulesSpeed;
    Transform _capsulesCachedTransform;
    GameObject _backButton;
    /// <summary>
    /// True while keyboard or pad focus is on the back button instead of the capsules.
    /// </summary>
    bool _isFocusOnButton;
    /// <summary>
    /// Selection saved before a popup opens so it can be restored when the popup closes.
    /// </summary>
    GameObject _previousSelectedObject;
    PopupMenu.PopupMenuOkDelegate _closePopupMenuOkDelegate;

    void Awake()
    {
        _capsulesCachedTransform = CapsuleObject.transform;

        // Cached once so the same delegate instance is passed to every no-coins popup.
        _closePopupMenuOkDelegate = ClosePopupDelegate;

        // Capsules are built in Awake so they exist before any Update reads them.
        CreateCapsules();
        UpdateDebugButton();
    }

    private void Start()
    {
        // Looked up by name; the down-navigation in KeyBoardInputHandle selects this object.
        _backButton = GameObject.Find("Button_MainMenu");
    }

    protected override void Update()
    {
        float deltaPosX = 0f;

        // Only the first assigned touch steers the carousel.
        if (SwipeInputControl.AssignedTouches != null && SwipeInputControl.AssignedTouches.Count > 0)
        {
            TouchInfo touchInfo = SwipeInputControl.AssignedTouches[0].GetTouchInfo();

            if (touchInfo.IsSwiped())
            {
                // A horizontal swipe component beyond 0.5 steps one capsule: a swipe to the right
                // shows the previous capsule, and a swipe to the left shows the next one.
                if (touchInfo.GetSwipeDirection().x > 0.5f)
                {
                    WantedSelection--;
                }
                else if (touchInfo.GetSwipeDirection().x < -0.5f)
                {
                    WantedSelection++;
                }
            }

            // The finger's drag also pulls the strip, damped to 300*d/(d+300) so it never reaches
            // 300. A drag of 300 gives 150, a drag of 900 gives 225, and the sign is restored
            // afterwards.
            deltaPosX = touchInfo.GetDeltaPosFromStart().x;
            float sign = Mathf.Sign(deltaPosX);
            deltaPosX = Mathf.Abs(deltaPosX);
            deltaPosX = (-1f / (deltaPosX / 300f + 1f) + 1f) * 300f;
            deltaPosX *= sign;
        }

        Vector3 wantedPosition = new Vector3(_wantedX + deltaPosX, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
        Vector3 speedModification;
        // MoveToPosition3D returns only a velocity change; it is added to the stored speed, which
        // is then integrated over the frame time.
        VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, wantedPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out speedModification);
        _capsulesSpeed += speedModification;
        _capsulesCachedTransform.localPosition += _capsulesSpeed * Time.deltaTime;
        // Picks the index nearest the strip's real position: with a spacing of 400 and x at -620,
        // 620/400 = 1.55, which rounds to 2.
        CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);

        KeyBoardInputHandle();
        // One-time refresh of all capsules, run on the first frame after creation.
        if (initDone)
        {
            foreach (CharacterCapsule cap in _capsules)
            {
                cap.UpdateValues();
                cap.UpdateInterface();
            }
            initDone = false;
        }
    }

    private void UpdateSelectionInterface()
    {
        // Guards against an index outside the data list before touching the dots.
        if (_currentSelection < 0 || _currentSelection >= CharacterDataList.Count)
        {
            return;
        }

        for (int i = 0; i < _selectDots.Count; i++)
        {
            _selectDots[i].Selected = i == _currentSelection;
        }
    }

    private void CreateCapsules()
    {
        // Re-arms the one-time capsule refresh in Update.
        initDone = true;
        _characterTransforms.Clear();
        _selectDots.Clear();
        // The loop runs to Count - 1, so the last CharacterDataList entry gets no capsule or dot;
        // the keyboard right bound uses the same count.
        for (int i = 0; i < CharacterDataList.Count - 1; i++)
        {
            GameObject capsuleObject = Instantiate(CapsulePrefab) as GameObject;
            Transform tr = capsuleObject.transform;
            tr.parent = CapsuleObject.transform;
            // Capsule i sits at i times the spacing, so the strip must move to negative x to reach
            // later capsules.
            tr.localPosition = new Vector3(i * DistanceBetweenCapsules, 0f, 0f);
            tr.localScale = Vector3.one;

            CharacterCapsule cap = capsuleObject.GetComponent<CharacterCapsule>();
            cap.BundleID = CharacterDataList[i].BundleID;
            cap.Character = CharacterDataList[i].Character;
            cap.SpriteName = CharacterDataList[i].SpriteName;
            cap.ModelBundleId = CharacterDataList[i].ModelBundleId;
            cap.ModelPrefab = CharacterDataList[i].ModelPrefab;
            cap.IsComingSoon = CharacterDataList[i].ComingSoon;
            cap.OnClick += OnCapsuleClick;
            // The level lock is computed before the debug override below, so the override wins.
            cap.UpdateValues();
            _capsules.Add(cap);
            if (DEBUG_UnlockAll)
            {
                cap.IsLocked = false;
            }
            _characterTransforms.Add(tr);

            GameObject selectDotObject = Instantiate(SelectDotPrefab) as GameObject;
            Transform selectDotTransform = selectDotObject.transform;
            selectDotTransform.transform.parent = SelectDotObject.transform;
            // Dot i is placed at (Count/2 - i) times the negative dot spacing. With 5 entries and
            // a spacing of 20, dot 0 sits at -50 and dot 1 at -30, with each next dot 20 further
            // right.
            selectDotTransform.transform.localPosition = new Vector3((CharacterDataList.Count / 2f - i) * -DistanceBetweenSelectedDots, 0f, 0f);
            selectDotTransform.transform.localScale = Vector3.one;
            _selectDots.Add(selectDotObject.GetComponentInChildren<GameSelectionSelectDot>());
        }

        // Highlights the first capsule for key and pad navigation.
        InputController.tweenOnSelect(_characterTransforms[0].gameObject, false);

        // _wantedSelection is already 0, so this setter makes no change and _wantedX keeps its
        // default of 0, which matches capsule 0's x.
        WantedSelection = 0;
        CurrentSelection = 0;

        GameData.Save();
    }

    private void OnCapsuleClick(CharacterCapsule characterCapsule)
    {
        // A false CharacterLockStatus means the character is not owned yet, so the click is a
        // purchase attempt.
        if (!GameData.Instance.CurrentPlayerData.CharacterLockStatus[(int)characterCapsule.Character])
        {
            //Monster is locked: we try to purchase!
            if (GameData.Instance.CurrentPlayerData.Coins >= GameSettings_Data.GetPriceOfCharacter(characterCapsule.Character))
            {
                //We can buy it!
                GameData.Instance.SpendCoins(GameSettings_Data.GetPriceOfCharacter(characterCapsule.Character));
                // Marks the character owned after spending, then redraws the capsule so its button
                // switches from the price to Download or Select.
                GameData.Instance.CurrentPlayerData.CharacterLockStatus[(int)characterCapsule.Character] = true;
                characterCapsule.UpdateInterface();
                // Sent after spending, so the coin balance reported is the one left after the
                // purchase.
                AnalyticsEvent.SendInAppCurrencyAction(
                    GameSettings_Data.GetPriceOfCharacter(characterCapsule.Character),
                    "Monster purchase",
                    GameManager.GetCharacterName(characterCapsule.Character),
                    1,
                    GameData.Instance.CurrentPlayerData.Coins,
                    "CharacterSelect",
                    1);
            }
            else
            {
                // Saves and clears the UI selection while the popup is open; the cached OK
                // delegate puts it back.
                _previousSelectedObject = characterCapsule.gameObject;
                UICamera.selectedObject = null;
                PopupMenu.ShowPopup("StoreNoEnoughCoinTitle", "StoreNoEnoughCoinDescription", _closePopupMenuOkDelegate);
            }
        }
        else
        {
            // Refreshes the download flag before reading it, because assets may have arrived since
            // the last redraw.
            characterCapsule.UpdateDownloadedStatus();
            if (characterCapsule.IsDownloaded)
            {
                //Selecting unlocked and downloaded monster
                GameManager.SelectedCharacter = characterCapsule.Character;
                // Queues the character's select voice line for the main menu, with a path built
                // from the enum name.
                MainMenu.voToPlay = "SFX/Game/" + characterCapsule.Character.ToString() + "/VO/Select";
                GameData.Instance.CurrentPlayerData.HasNewCharacterUnlocked = false;
                GameData.Save();
                // After saving, leaves the scene through the same path as the back button.
                OnBackClicked();
            }
            else
            {
                GameData.Instance.CurrentPlayerData.HasNewCharacterUnlocked = false;
                GameData.Save();
                //Selecting unlocked and NOT downloaded monster
                _previousSelectedObject = characterCapsule.gameObject;
                UICamera.selectedObject = null;
                // On yes, queues the Monsters download and loads the download scene, which then
                // returns to CharacterSelect; on no, the earlier selection is restored.
                PopupMenu.ShowPopup("ItemNotDownloadedTitle", "CharacterNotDownloadedDescription", delegate (bool isYes) 
                {
                    if (isYes)
                    {
                        DownloadingScreen.sNextSceneName = "CharacterSelect";
                        DownloadingScreen.sNextLoadingSceneName = "LoadingScreen_Black";
                        DownloadingScreen.sFileToDownload.Add("Monsters");
                        GameFlowManager.LoadScene("DownloadScene", "LoadingScreen_Black");
                    }
                    else
                    {
                        UICamera.selectedObject = _previousSelectedObject;
                    }
                });
            }
        }
    }

    private void OnBackClicked()
    {
        // Clears and saves the new-character flag only when it is set, then loads LastSceneName.
        if (GameData.Instance.CurrentPlayerData.HasNewCharacterUnlocked)
        {
            GameData.Instance.CurrentPlayerData.HasNewCharacterUnlocked = false;
            GameData.Save();
        }
        GameFlowManager.LoadScene(LastSceneName, "LoadingScreen_Black");
    }

    public void UpdateDebugButton()
    {
        // The debug menu is shown only when the build config enables it.
        DebugMenuObject.SetActive(BuildConfig_Data.Instance.LevelSelectDebugMenu);
    }

    private void OnClickDebug()
    {
        // Turning the debug toggle on forces every capsule unlocked; turning it off recomputes the
        // level locks and redraws each capsule.
        DEBUG_UnlockAll = !DEBUG_UnlockAll;
        foreach (CharacterCapsule cap in _capsules)
        {
            if (DEBUG_UnlockAll)
            {
                cap.IsLocked = false;
            }
            else
            {
                cap.UpdateValues();
                cap.UpdateInterface();
            }
        }
    }

    void KeyBoardInputHandle()
    {

        // Escape or joystick button 1 goes back unless a popup is open.
        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
        {
            if (!PopupMenu.PopupActive)
                OnBackClicked();
        }

        if (Input.GetKeyUp(KeyCode.Return) || Input.GetButtonDown("Joystick A"))
        {
            if (!PopupMenu.PopupActive)
            {
                Debug.Log("Alex Enter Clicked");
                // Clicks the capsule nearest the strip's real position, which is CurrentSelection,
                // not the target WantedSelection.
                CharacterCapsule selectedCapsule = _characterTransforms[_currentSelection].GetComponent<CharacterCapsule>();
                OnCapsuleClick(selectedCapsule);
            }
        }

        // The analog stick is read first, with the d-pad as a fallback when the stick is neutral.
        int horizontalDirection = InputController.GetDirection("Joystick Horizontal");
        if (horizontalDirection == 0)
        {
            horizontalDirection = InputController.GetDirection("Dpad Horizontal");
        }

        int verticalDirection = InputController.GetDirection("Joystick Vertical");
        if (verticalDirection == 0)
        {
            verticalDirection = InputController.GetDirection("Dpad Vertical");
        }

        // Left is allowed only when a previous capsule exists.
        if (WantedSelection - 1 >= 0)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || horizontalDirection == -1)
            {
                if (!PopupMenu.PopupActive && !_isFocusOnButton)
                {
                    // Moves the highlight tween from the old capsule to the new one around the
                    // index change.
                    InputController.tweenOnUnselect(_characterTransforms[WantedSelection].gameObject, false);
                    WantedSelection--;


                    //Update the position of the capsules array
                    Vector3 wantedPosition = new Vector3(_wantedX, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
                    Vector3 speedModification;
                    // Runs one easing step right away instead of waiting for Update. The step is
                    // applied only when its squared length exceeds 0.1, so tiny nudges are
                    // dropped.
                    VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, wantedPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out speedModification);
                    _capsulesSpeed += speedModification;
                    Vector3 deltaPos = _capsulesSpeed * Time.deltaTime;
                    if (deltaPos.sqrMagnitude > 0.1f)
                    {
                        _capsulesCachedTransform.localPosition += deltaPos;
                    }

                    // Uses the same rounding as Update so the dots follow the strip.
                    CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);
                    InputController.tweenOnSelect(_characterTransforms[WantedSelection].gameObject, false);
                }
            }
        }

        // The right bound is Count - 1, the number of capsules CreateCapsules builds; with 5
        // entries, the last reachable index is 3.
        if (WantedSelection + 1 < CharacterDataList.Count-1)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow) || horizontalDirection == 1)
            {
                if (!PopupMenu.PopupActive && !_isFocusOnButton)
                {
                    InputController.tweenOnUnselect(_characterTransforms[WantedSelection].gameObject, false);
                    WantedSelection++;

                    //Update the position of the capsules array
                    Vector3 wantedPosition = new Vector3(_wantedX, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
                    Vector3 speedModification;
                    VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, wantedPosition, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out speedModification);
                    _capsulesSpeed += speedModification;
                    Vector3 deltaPos = _capsulesSpeed * Time.deltaTime;
                    if (deltaPos.sqrMagnitude > 0.1f)
                    {
                        _capsulesCachedTransform.localPosition += deltaPos;
                    }

                    CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);
                    InputController.tweenOnSelect(_characterTransforms[WantedSelection].gameObject, false);
                }
            }
        }

        // Up moves focus from the back button back to the current capsule.
        if (_isFocusOnButton)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow) || verticalDirection == 1)
            {
                _isFocusOnButton = false;
                UICamera.selectedObject = null;
                InputController.tweenOnSelect(_characterTransforms[WantedSelection].gameObject, false);
            }
        }

        // Down moves focus to the back button and removes the capsule highlight; while focus is
        // there, left and right are ignored.
        if (!_isFocusOnButton)
        {
            if (Input.GetKeyDown(KeyCode.DownArrow) || verticalDirection == -1)
            {
                _isFocusOnButton = true;
                UICamera.selectedObject = _backButton.gameObject;
                InputController.tweenOnUnselect(_characterTransforms[WantedSelection].gameObject, false);
            }
        }
    }

    private void ClosePopupDelegate()
    {
        // OK on the no-coins popup restores the selection saved in OnCapsuleClick.
        UICamera.selectedObject = _previousSelectedObject;
    }
}
