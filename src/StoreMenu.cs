/*
 * Drives a store screen where a row of capsules slides horizontally under a set of tabs, with one
 * capsule per store entry and, for boosts, one per level. Setting SelectedTab moves the IAP event
 * subscriptions, refreshes the tab visuals and rebuilds the capsule row from the loaded store
 * data. The IAP tab builds its row only once the purchases manager reports item info. Each frame
 * Update eases the row's parent toward the x that centers WantedSelection, offset by a damped
 * swipe drag, then takes the capsule nearest the center as CurrentSelection and runs keyboard and
 * gamepad navigation. Coin and second-chance labels refresh only when player data changes, and
 * player data is saved on open, pause and destroy.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// The capsule row and its dot indicators are rebuilt whenever the tab changes, and the parallel
/// capsule lists below stay index-aligned.
/// </summary>
[System.Serializable]
public class StoreMenu : UIWindow
{
	#region UI variables
	/// <summary>
	/// Parent of all capsule instances. Moving its local x scrolls the whole row, and capsules sit
	/// at increasing local x starting at zero.
	/// </summary>
	public GameObject CapsuleObject;

	/// <summary>
	/// SelectDotObject parents the page dots and is re-centered after each rebuild. SelectDotPrefab
	/// is instantiated once per capsule.
	/// </summary>
	public GameObject SelectDotObject, SelectDotPrefab;

	/// <summary>
	/// Only the first assigned touch drives swipes and drag.
	/// </summary>
	public InputControl SwipeInputControl;

	public UILabel LabelLevel,
					LabelCoinCount,
					LabelSecondChanceCount;

	public StoreLoading StoreLoading;

	public GameObject DebugMenu;
	#endregion

	/// <summary>
	/// Indexed by the integer value of TabType, so the order must match the enum: Boost, Item, IAP.
	/// </summary>
	public List<GameObject> CapsulePrefabs = new List<GameObject>();

	/// <summary>
	/// The tab click handlers set SelectedTab to a TabType value, so list positions should follow
	/// the enum order as well.
	/// </summary>
	public List<Tab> Tabs = new List<Tab>();

	public string TabButtonSelectedSpriteName,
				  TabButtonUnselectedSpriteName;

	public Color TabSelectedLabelColor,
				 TabUnselectedLabelColor;

	/// <summary>
	/// Copied to every tab in Awake. The active tab eases up to this local y.
	/// </summary>
	public float SelectedYOffset;

	/// <summary>
	/// Horizontal gap between page dots in local units. With 35 and four capsules the dots sit at
	/// 0, 35, 70 and 105.
	/// </summary>
	public float DistanceBetweenSelectedDots = 35.0f;

	/// <summary>
	/// Limits passed to VectorTools.MoveToPosition3D when easing the row toward its target.
	/// </summary>
	public float MaxAcceleration = 8000.0f,
				 MaxSpeed = 30000.0f;

	/// <summary>
	/// When false, Update skips swipe handling, row movement, center detection and keyboard
	/// navigation.
	/// </summary>
	public bool canSweep = true;

	/// <summary>
	/// Target local x of the row parent: the negated local x of the wanted capsule, so that capsule
	/// ends up at the parent's origin.
	/// </summary>
	private float _wantedX;

	// Transform cache
	Transform _capsulesParentCachedTransform;

	#region private
	/// <summary>
	/// These stay -1 until Awake assigns 0, and the setters compare against them before changing
	/// anything.
	/// </summary>
	int _selectedTab = -1,
		_currentSelection = -1,
		_wantedSelection = -1;

	/// <summary>
	/// This list, _capsules and _cachedCapsulesTransform are filled together in CreateCapsule, so
	/// one index refers to the same capsule in each.
	/// </summary>
	List<GameObject> _capsuleObjects = new List<GameObject>(); // Left here on purpose, to be able to destroy
	List<StoreCapsule> _capsules = new List<StoreCapsule>();
	List<Transform> _cachedCapsulesTransform = new List<Transform>();

	/// <summary>
	/// Extra gap added after each capsule's measured width when laying out the row.
	/// </summary>
	[SerializeField]
	private float _capsuleXSpacingOffset;

	/// <summary>
	/// One dot per capsule in the same order. Only the dot at WantedSelection is shown as selected.
	/// </summary>
	List<GameSelectionSelectDot> _selectDots = new List<GameSelectionSelectDot>();

	/// <summary>
	/// Row velocity carried between frames and shared by Update and the keyboard moves.
	/// </summary>
	Vector3 _capsulesSpeed = Vector3.zero;

	/// <summary>
	/// Last values written to the labels. Update rewrites a label only when the player data differs
	/// from these.
	/// </summary>
	int _lastCoinCount = -1,
		_lastSecondChanceCount = -1;

	//Back Button
	private GameObject _backButton;
	/// <summary>
	/// True when navigation focus is on the tab bar or back button instead of the capsule row. Down
	/// input sets it and up input clears it.
	/// </summary>
	private bool _isFocusOnButton;
	/// <summary>
	/// Stepped by one on each left or right key move and assigned to CurrentSelection.
	/// </summary>
	private int _index;
	private Vector3 _capsuleScale;

	/// <summary>
	/// Changing the tab moves the IAP event subscriptions from the old tab to the new one, then
	/// calls UpdateTabs, which rebuilds the capsules. Setting the same value does nothing.
	/// </summary>
	protected int SelectedTab
	{
		get
		{
			return _selectedTab;
		}
		set
		{
			if(value != _selectedTab)
			{
				// Stop listening for IAP feedback
				if(_selectedTab != -1 && Tabs[_selectedTab].Type == TabType.IAP)
				{
					InAppPurchasesManager.Instance.OnGetItemsSucceeded -= OnGetItemsSucceeded;
					InAppPurchasesManager.Instance.OnGetItemsFailed -= OnGetItemsFailed;
				}

				// Listen for IAP feedback
				if(value != -1 && Tabs[value].Type == TabType.IAP)
				{
					InAppPurchasesManager.Instance.OnGetItemsSucceeded += OnGetItemsSucceeded;
					InAppPurchasesManager.Instance.OnGetItemsFailed += OnGetItemsFailed;
				}

				// Assigned before UpdateTabs because the rebuild reads SelectedTab to pick the
				// data and the prefab.
				_selectedTab = value;

				UpdateTabs();
			}
		}
	}

	/// <summary>
	/// The capsule nearest the row center. New values are clamped into the capsule range, so 7 with
	/// five capsules becomes 4. With no capsules any new value stores 0.
	/// </summary>
	protected int CurrentSelection
	{
		get
		{
			return _currentSelection;
		}
		set
		{
			if(value != _currentSelection)
			{
				if(_capsuleObjects.Count > 0)
				{
					_currentSelection = Mathf.Clamp(value, 0, _capsuleObjects.Count -1);
				}
				else
				{
					_currentSelection = 0;
				}
			}
		}
	}

	/// <summary>
	/// The capsule the row scrolls toward. It is clamped like CurrentSelection and then updates dot
	/// highlighting and _wantedX. The comparison uses the raw value before clamping, so stepping
	/// from 4 to 5 with five capsules still runs the setter and lands back on 4.
	/// </summary>
	protected int WantedSelection
	{
		get
		{
			return _wantedSelection;
		}
		set
		{
			if(value != _wantedSelection)
			{
				if(_capsuleObjects.Count > 0)
				{
					_wantedSelection = Mathf.Clamp(value, 0, _capsuleObjects.Count - 1);
				}
				else
				{
					_wantedSelection = 0;
				}

				for (int i = 0; i < _selectDots.Count; i++)
				{
					_selectDots[i].Selected = i == _wantedSelection;
				}

				// With no capsules the row target returns to the origin.
				if (_cachedCapsulesTransform.Count > 0)
				{
					_wantedX = -_cachedCapsulesTransform[_wantedSelection].localPosition.x;
				}
				else
				{
					_wantedX = 0;
				}
			}
		}
	}
	#endregion


	/// <summary>
	/// Tabs are set up before SelectedTab = 0, because that assignment triggers UpdateTabs, which
	/// uses each tab's cached button and label.
	/// </summary>
	void Awake()
	{
		// Cache transform
		_capsulesParentCachedTransform = CapsuleObject.transform;

		// Init caches the tab's sprite and label, and then the shared styling from this window is
		// copied in.
		foreach(Tab tab in Tabs)
		{
			tab.Init();

			tab.ButtonSelectedSpriteName = TabButtonSelectedSpriteName;
			tab.ButtonUnselectedSpriteName = TabButtonUnselectedSpriteName;
			tab.SelectedLabelColor = TabSelectedLabelColor;
			tab.UnselectedLabelColor = TabUnselectedLabelColor;
			tab.SelectedYOffset = SelectedYOffset;
		}

		// The level is shown one higher than the stored value.
		LabelLevel.text = (GameData.Instance.GetCurrentCharacterLevelProgression().Level + 1).ToString();

		_capsuleScale = new Vector3(1.1f, 1.1f, 0.0f);

		// With no capsules yet, both setters store 0.
		CurrentSelection = 0;
		WantedSelection = 0;
		// Moving from -1 to 0 subscribes the IAP events if tab 0 is an IAP tab and builds the
		// first capsule row.
		SelectedTab = 0;

		_lastCoinCount = GameData.Instance.CurrentPlayerData.Coins;
		LabelCoinCount.text = SellariaLocalization.Instance.GetFormattedInt(GameData.Instance.CurrentPlayerData.Coins);

		_lastSecondChanceCount = GameData.Instance.CurrentPlayerData.SecondChanceCount;
		LabelSecondChanceCount.text = SellariaLocalization.Instance.GetFormattedInt(GameData.Instance.CurrentPlayerData.SecondChanceCount);

		DebugMenu.SetActive(BuildConfig_Data.Instance.StoreDebugMenu);

		// Opening the store clears the new-power-up flag, and the change is saved at once.
		GameData.Instance.CurrentPlayerData.HasNewPowerUpUnlocked = false;

		// Save
		GameData.Save();
	}

	/// <summary>
	/// Looks up the back button by scene object name. Keyboard navigation moves UI focus to it from
	/// the Boost tab.
	/// </summary>
	void Start()
	{
		base.Start();
		_backButton = GameObject.Find ("Button_MainMenu");
	}


	/// <summary>
	/// Removes the IAP handlers when the current tab is the IAP tab, then saves.
	/// </summary>
	void OnDestroy()
	{
		// Stop listening for IAP feedback
		if(Tabs[_selectedTab].Type == TabType.IAP)
		{
			InAppPurchasesManager.Instance.OnGetItemsSucceeded -= OnGetItemsSucceeded;
			InAppPurchasesManager.Instance.OnGetItemsFailed -= OnGetItemsFailed;
		}

		// Save
		GameData.Save();
	}


	/// <summary>
	/// Saves only when the app is paused, not on resume.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			// Save
			GameData.Save();
		}
	}


	/// <summary>
	/// Destroys the current row and builds a new one for the selected tab. Boost and Item build
	/// synchronously and set up dots. IAP only requests item info, and OnGetItemsSucceeded builds
	/// that row later.
	/// </summary>
	void UpdateCapsules()
	{
		Debug.Log("StoreMenu.UpdateCapsules(), currentType=" + Tabs[SelectedTab].Type.ToString());

		ClearCapsuleUI();

		// Returns both indices to 0 before the new row is built.
		CurrentSelection = 0;
		WantedSelection = 0;

		switch(Tabs[SelectedTab].Type)
		{
			case TabType.Boost:
				float xOffset = 0;
				// Boost capsules are laid out level by level: all items at level 0 first, then the
				// items that have a second level. With three boosts that each have at least one
				// level, two of them with two levels, the row holds five capsules.
				for (int level = 0; level < 2; level++)
				{
					foreach (Store_Data.JSONTabBoost.JSONItem item in AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items)
					{
						if (item.Levels.Count <= level)
							continue;

						StoreBoostCapsule boostCapsule = (StoreBoostCapsule)CreateCapsule(item, level, ref xOffset);
						// On a match with the static StartBoostToShow pair, the index of the
						// capsule just added becomes WantedSelection.
						if (StartBoostToShowLevel == level && boostCapsule.BoostType == StartBoostToShow)
							WantedSelection = _capsuleObjects.Count - 1;
					}
				}
				SetupSelectDotsForCurrentCapsuleList();
				break;
			case TabType.Item:
				xOffset = 0;
				foreach(Store_Data.JSONTabItems.JSONItem item in AssetBundleJSONDataLoader<Store_Data>.Instance.TabItems.Items)
				{
					CreateCapsule(item, -1, ref xOffset);
				}
				SetupSelectDotsForCurrentCapsuleList();
				break;
			case TabType.IAP:
                // When this check fails, no request is sent and the row stays empty.
                if (GUIHelper.CheckInternetAvailability(false)) { 
                    List<string> items = new List<string>();

                    foreach (Store_Data.JSONTabIAP.JSONItem item in AssetBundleJSONDataLoader<Store_Data>.Instance.TabIAP.Items)
                    {
                        items.Add(item.StoreId);
                    }
                    // Requests info for every product id. The result arrives through the handlers
                    // subscribed in SelectedTab.
                    InAppPurchasesManager.Instance.UpdateItemsInfo(items);
                }
				break;
		}
		// The row parent snaps back to the origin so the new row starts at its first capsule.
		_capsulesParentCachedTransform.localPosition = Vector3.zero;
		if (_cachedCapsulesTransform.Count > 0)
		{
			// _currentSelection was reset to 0 above, so this highlights the first capsule.
			InputController.tweenOnSelect(_cachedCapsulesTransform[_currentSelection].gameObject, false);
		}
		// The start request is consumed so later tab switches do not jump to it again.
		StartBoostToShow = PowerupType.None;
		StartBoostToShowLevel = -1;
	}


	/// <summary>
	/// Destroys every capsule and dot object and empties all four lists together so their indices
	/// stay aligned.
	/// </summary>
	void ClearCapsuleUI()
	{
		foreach(GameObject capsule in _capsuleObjects)
		{
			Destroy(capsule);
		}
		_capsuleObjects.Clear();
		_capsules.Clear();
		_cachedCapsulesTransform.Clear();

		foreach(GameSelectionSelectDot dot in _selectDots)
		{
			Destroy(dot.gameObject);
		}
		_selectDots.Clear();
	}


	/// <summary>
	/// Instantiates the prefab for the current tab type and places it at xOffset under
	/// CapsuleObject. It then advances xOffset by the capsule's width plus _capsuleXSpacingOffset,
	/// measured after reparenting so the bounds are in the row's space. With widths of 200 and
	/// spacing of 20, capsules land at 0, 220 and 440. The level is -1 for tabs without levels.
	/// </summary>
	StoreCapsule CreateCapsule(object capsuleData, int level, ref float xOffset)
	{
		GameObject capsule = (GameObject)Instantiate(CapsulePrefabs[(int)Tabs[SelectedTab].Type]);

		Transform capsuleCachedTransform = capsule.transform;
		capsuleCachedTransform.parent = CapsuleObject.transform;
		capsuleCachedTransform.localPosition = new Vector3(xOffset, 0, 0);
		capsuleCachedTransform.localScale = Vector3.one;

		_capsuleObjects.Add(capsule);
		_cachedCapsulesTransform.Add(capsuleCachedTransform);

		xOffset += NGUIMath.CalculateRelativeWidgetBounds(CapsuleObject.transform, capsuleCachedTransform).size.x + _capsuleXSpacingOffset;

		StoreCapsule storeCapsule = capsule.GetComponent<StoreCapsule>();
		storeCapsule.TabType = Tabs[SelectedTab].Type;
		// TabType is set before SetValues receives the raw data object.
		storeCapsule.SetValues(capsuleData, level, this);

		// A buy on any capsule refreshes all capsules.
		storeCapsule.OnBuy += OnCapsuleBuy;
		storeCapsule.OnClick += OnCapsuleClick;

		_capsules.Add(storeCapsule);

		return storeCapsule;
	}


	/// <summary>
	/// Creates one dot per capsule, spaced DistanceBetweenSelectedDots apart, then shifts the dot
	/// parent left by half the span so the dots are centered. Four dots at 35 span 105, so the
	/// parent moves to x = -52.5. Does nothing when there are no capsules.
	/// </summary>
	void SetupSelectDotsForCurrentCapsuleList()
	{
		if(_capsules.Count == 0)
		{
			return;
		}

		int selectDotCounter = 0;

		// Create select dots
		foreach(StoreCapsule capsule in _capsules)
		{
			GameObject selectDot = (GameObject)Instantiate(SelectDotPrefab);

			Transform selectDotCachedTransform = selectDot.transform;
			selectDotCachedTransform.parent = SelectDotObject.transform;
			selectDotCachedTransform.localPosition = new Vector3((selectDotCounter++) * DistanceBetweenSelectedDots, 0, 0);
			selectDotCachedTransform.localScale = Vector3.one;

			_selectDots.Add(selectDot.GetComponentInChildren<GameSelectionSelectDot>());
		}

		// Position dots correctly
		Vector3 pos1 = _selectDots[0].transform.localPosition;
		Vector3 pos2 = _selectDots[_selectDots.Count - 1].transform.localPosition;
		Vector3 parentPos = SelectDotObject.transform.localPosition;
		parentPos.x = -0.5f * (pos2.x - pos1.x);
		SelectDotObject.transform.localPosition = parentPos;


		// Select dot
		int dotIndex = (_wantedSelection >= 0 && _wantedSelection < _selectDots.Count) ? _wantedSelection: 0;
		_selectDots[dotIndex].Selected = true;
	}

	#region IAP
	/// <summary>
	/// Builds the IAP row from the store data's IAP list once item info is available, and gives
	/// each capsule the loading overlay.
	/// </summary>
	void OnGetItemsSucceeded(Dictionary<string, StoreItem> items)
	{
		float xOffset = 0;
		foreach(Store_Data.JSONTabIAP.JSONItem item in AssetBundleJSONDataLoader<Store_Data>.Instance.TabIAP.Items)
		{
			StoreIAPCapsule storeCapsule = (StoreIAPCapsule)CreateCapsule(item, -1, ref xOffset);
			storeCapsule.StoreLoading = StoreLoading;
		}

		SetupSelectDotsForCurrentCapsuleList();
	}

	void OnGetItemsFailed()
	{
		// Shows a popup whose title and message are given by these keys.
		PopupMenu.ShowPopup("CoinPacksUnavailableTitle", "CoinPacksUnavailableMessage");
	}

	void OnCapsuleClick(StoreCapsule storeCapsule)
	{
	}

	/// <summary>
	/// All capsules refresh their interface after any purchase.
	/// </summary>
	void OnCapsuleBuy(StoreCapsule storeCapsule)
	{
		foreach(StoreCapsule capsule in _capsules)
		{
			capsule.UpdateInterface();
		}
	}
	#endregion


	/// <summary>
	/// Marks only the selected tab active, which swaps its sprite and label color, then rebuilds
	/// the capsule row.
	/// </summary>
	void UpdateTabs()
	{
		for(int i = 0; i < Tabs.Count; i++)
		{
			Tabs[i].IsActive = SelectedTab == i;
		}

		UpdateCapsules();
	}


	/// <summary>
	/// Runs tab easing every frame. If canSweep is set, it then handles swipe, scrolling, center
	/// detection and keyboard input. Label refresh and back handling come last.
	/// </summary>
	protected override void Update()
	{
		foreach(Tab tab in Tabs)
		{
			tab.Update();
		}

		if (canSweep)
		{
			//Swipe Input handle

			float deltaPosX = 0;

			if ((SwipeInputControl.AssignedTouches != null) && (SwipeInputControl.AssignedTouches.Count > 0))
			{
				TouchInfo tInfo = SwipeInputControl.AssignedTouches[0].GetTouchInfo();


				if (tInfo.IsSwiped())
				{
					Vector2 dir = tInfo.GetSwipeDirection();

					// A swipe whose x direction is below -0.5 moves to the next capsule, and one
					// above 0.5 moves to the previous. The setter clamps at both ends.
					if (dir.x < -0.5f)
					{
						WantedSelection++;
					}
				}

				if (tInfo.IsSwiped())
				{
					Vector2 dir = tInfo.GetSwipeDirection();

					if (dir.x > 0.5f)
					{
						WantedSelection--;

					}
				}

				// Drag distance from the touch start is compressed so the row follows the finger
				// less the farther it goes: d becomes 300 * (1 - 1 / (d / 300 + 1)). So 300 px
				// gives 150 and 900 gives 225, and the result never reaches 300.
				deltaPosX = tInfo.GetDeltaPosFromStart().x;
				float sign = Mathf.Sign(deltaPosX);
				deltaPosX = Mathf.Abs(deltaPosX);
				deltaPosX = (-1f / ((deltaPosX) / (300) + 1f) + 1f) * 300;
				deltaPosX *= sign;
			}

			// Move the line
			Vector3 targetPos = new Vector3(_wantedX + deltaPosX, _capsulesParentCachedTransform.localPosition.y, _capsulesParentCachedTransform.localPosition.z);
			Vector3 acceleration;
			VectorTools.MoveToPosition3D(_capsulesParentCachedTransform.localPosition, targetPos, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out acceleration);
			_capsulesSpeed += acceleration;
			_capsulesParentCachedTransform.localPosition += _capsulesSpeed * Time.deltaTime;

			// Find the capsule closest to the center
			float lastDistance = float.MaxValue;
			int lastIndex = 0;
			for (int i = 0; i < _cachedCapsulesTransform.Count; i++)
			{
				float dist = Mathf.Abs(-_capsulesParentCachedTransform.localPosition.x - _cachedCapsulesTransform[i].localPosition.x);
				if (dist < lastDistance)
				{
					lastDistance = dist;
					lastIndex = i;
				}
			}
			CurrentSelection = lastIndex;
			KeyBoardInputHandle();

		}

		// Labels are rewritten only when the values change, so formatting does not run every
		// frame.
		if(_lastCoinCount != GameData.Instance.CurrentPlayerData.Coins)
		{
			_lastCoinCount = GameData.Instance.CurrentPlayerData.Coins;
			LabelCoinCount.text = SellariaLocalization.Instance.GetFormattedInt(GameData.Instance.CurrentPlayerData.Coins);
		}

		if(_lastSecondChanceCount != GameData.Instance.CurrentPlayerData.SecondChanceCount)
		{
			_lastSecondChanceCount = GameData.Instance.CurrentPlayerData.SecondChanceCount;
			LabelSecondChanceCount.text = SellariaLocalization.Instance.GetFormattedInt(GameData.Instance.CurrentPlayerData.SecondChanceCount);
		}


		// Escape or joystick button 1 leaves the store unless a popup is open.
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
		{
			if (!PopupMenu.PopupActive)
			{
				OnBackClicked();
			}
		}
	}

	/// <summary>
	/// Ignored while GUIHelper reports it is active. Otherwise loads the main menu behind a black
	/// loading screen.
	/// </summary>
	void OnBackClicked()
	{
		if(GUIHelper.IsActive)
		{
			return; // Don't spam user interactions
		}

		// Go back
		GameFlowManager.LoadScene("MainMenu", "LoadingScreen_Black");
	}

	/// <summary>
	/// Tab switches are ignored while the ad view is open.
	/// </summary>
	void OnTabBoostsClicked()
	{
		if(StoreTapjoy._instance.IsAdViewOpen)
		{
			return;
		}
		SelectedTab = (int)TabType.Boost;
	}

	void OnTabSecondChancesClicked()
	{
		if(StoreTapjoy._instance.IsAdViewOpen)
		{
			return;
		}
		SelectedTab = (int)TabType.Item;
	}

	void OnTabBankClicked()
	{
		if(StoreTapjoy._instance.IsAdViewOpen)
		{
			return;
		}
		SelectedTab = (int)TabType.IAP;
	}

	/// <summary>
	/// Debug button that adds 1000 coins and saves at once.
	/// </summary>
	void OnDebugGiveMoneyClicked()
	{
		GameData.Instance.AddCoins(1000, true);

		// Save
		GameData.Save();
	}

	//Input Keyoboard and Jostick
	private void KeyBoardInputHandle()
	{
		// Enter or A buys the current capsule. Left and right move between capsules, or between
		// tabs and the back button when focus is on the tab bar. Up and down move focus between
		// the row and the tab bar.
		Vector3 targetPos,
				acceleration;

		float deltaPosX = 0;

		// Axis names passed to InputController.GetDirection. The stick is read first, and the
		// D-pad only when the stick gives 0.
		const string HORIZONTAL_AXIS_BASED_INPUT = "Joystick Horizontal";
		const string HORIZONTAL_AXIS_BASED_DPAD = "Dpad Horizontal";
		const string VERTICAL_AXIS_BASED_INPUT = "Joystick Vertical";
		const string VERTICAL_AXIS_BASED_DPAD = "Dpad Vertical";

		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
		{
			if (!PopupMenu.PopupActive)
			{
				OnBackClicked();
			}
		}

		if(Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Joystick A"))
		{
			if(!PopupMenu.PopupActive && !_isFocusOnButton && _capsules.Count > 0)
			{
				Debug.Log ("Alex Enter Clicked");
				StoreCapsule capsule = null;

				// The capsule's exact runtime type picks which OnBuyClicked runs, so a subclass of
				// these types matches none of the branches.
				Type type = _capsules[_currentSelection].GetType();

				if(type == typeof(StoreItemCapsule))
				{
					capsule = _cachedCapsulesTransform[_currentSelection].GetComponent<StoreItemCapsule>();
					(capsule as StoreItemCapsule).OnBuyClicked();
				}

				else if(type == typeof(StoreBoostCapsule))
				{
					capsule = _cachedCapsulesTransform[_currentSelection].GetComponent<StoreBoostCapsule>();
					(capsule as StoreBoostCapsule).OnBuyClicked();
				}
				
				else if(type == typeof(StoreIAPCapsule))
				{
					capsule = _cachedCapsulesTransform[_currentSelection].GetComponent<StoreIAPCapsule>();
					(capsule as StoreIAPCapsule).OnBuyClicked();
				}
			}
		}


		int horizontalDirection = 0;

		horizontalDirection = InputController.GetDirection(HORIZONTAL_AXIS_BASED_INPUT);
		if(horizontalDirection == 0) horizontalDirection = InputController.GetDirection(HORIZONTAL_AXIS_BASED_DPAD);

		int verticalDirection = 0;
		verticalDirection = InputController.GetDirection(VERTICAL_AXIS_BASED_INPUT);
		if(verticalDirection == 0) verticalDirection = InputController.GetDirection(VERTICAL_AXIS_BASED_DPAD);


		deltaPosX = 0;
		// Left moves focus from the Boost tab to the back button, or from another tab to the
		// previous one. In the row it moves to the previous capsule if there is one.
		if (Input.GetKeyDown(KeyCode.LeftArrow) || horizontalDirection == -1)
		{
			
			if(!PopupMenu.PopupActive)
			{
				if (_isFocusOnButton) 
				{
					if (_selectedTab == (int)TabType.Boost && UICamera.selectedObject != _backButton)
					{
						InputController.tweenOnUnselect (Tabs [_selectedTab].TabObject, true);
						UICamera.selectedObject = _backButton;
					}
					else if (_selectedTab > 0)
					{
						InputController.tweenOnUnselect(Tabs[_selectedTab].TabObject, true);
						SelectedTab = (_selectedTab - 1);
						InputController.tweenOnSelect(Tabs[_selectedTab].TabObject, false);
					}
				}
				else
				{
					if (WantedSelection - 1 >= 0)
					{
						Debug.Log ("Alex Left Arrow Clicked - currentSelection :  " + WantedSelection);
						// The old capsule's highlight is undone before WantedSelection changes,
						// and the new capsule is highlighted afterward.
						InputController.tweenOnUnselect(_cachedCapsulesTransform[WantedSelection].gameObject, true);

						WantedSelection = (WantedSelection - 1);
						// One easing step is applied at once. Moves with a squared length of 0.1
						// or less are dropped.
						targetPos = new Vector3 (_wantedX + deltaPosX, _capsulesParentCachedTransform.localPosition.y, _capsulesParentCachedTransform.localPosition.z);

						VectorTools.MoveToPosition3D (_capsulesParentCachedTransform.localPosition, targetPos, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out acceleration);
						_capsulesSpeed += acceleration;
						Vector3 move = _capsulesSpeed * Time.deltaTime;
						if (move.sqrMagnitude > 0.1f)
						{
							_capsulesParentCachedTransform.localPosition += move;
						}
						CurrentSelection = (_index -= 1);

						InputController.tweenOnSelect(_cachedCapsulesTransform[WantedSelection].gameObject, false);
						Debug.Log ("Alex Left Arrow Clicked - currentSelection :  " + WantedSelection);
					}

				}

			}

		}

		// Right moves from the back button to the Boost tab, or from a tab to the next tab. In the
		// row it moves to the next capsule if there is one.
		if (Input.GetKeyDown(KeyCode.RightArrow) || horizontalDirection == 1)
		{

			if(!PopupMenu.PopupActive)
			{
				if(_isFocusOnButton)
				{
					if(UICamera.selectedObject == _backButton)
					{
						SelectedTab = (int)TabType.Boost;
						UICamera.selectedObject = null;
						InputController.tweenOnSelect(Tabs[_selectedTab].TabObject, true);
					}
					else
					{
						if(_selectedTab < (Tabs.Count -1))
						{
							InputController.tweenOnUnselect(Tabs[_selectedTab].TabObject, true);
							SelectedTab = (_selectedTab + 1);
							InputController.tweenOnSelect(Tabs[_selectedTab].TabObject, false);
						}
					}

				}
				else
				{
					if (WantedSelection + 1 < _cachedCapsulesTransform.Count)
					{
						Debug.Log ("Alex Right Arrow Clicked - currentSelection :  " + WantedSelection);
						InputController.tweenOnUnselect(_cachedCapsulesTransform[WantedSelection].gameObject, true);

						WantedSelection = (WantedSelection + 1);
						targetPos = new Vector3 (_wantedX + deltaPosX, _capsulesParentCachedTransform.localPosition.y, _capsulesParentCachedTransform.localPosition.z);

						VectorTools.MoveToPosition3D (_capsulesParentCachedTransform.localPosition, targetPos, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out acceleration);
						_capsulesSpeed += acceleration;
						Vector3 move = _capsulesSpeed * Time.deltaTime;
						if (move.sqrMagnitude > 0.1f)
						{
							_capsulesParentCachedTransform.localPosition += move;
						}
						CurrentSelection = (_index += 1);

						InputController.tweenOnSelect(_cachedCapsulesTransform[WantedSelection].gameObject, false);
						Debug.Log ("Alex Right Arrow Clicked - currentSelection :  " + WantedSelection);
					}
				}
			}
		}


		// Up returns focus to the row, tints the tab back to white and re-highlights the wanted
		// capsule. Down then moves focus to the current tab, so an up and a down in the same frame
		// leave focus on the tab bar.
		if (_isFocusOnButton)
		{
			if (Input.GetKeyDown(KeyCode.UpArrow) || verticalDirection == 1)
			{
				_isFocusOnButton = false;
				UICamera.selectedObject = null;
				TweenColor.Begin (Tabs [_selectedTab].TabObject, InputController.kf_SelectTweenDuration, Color.white);
				if (_cachedCapsulesTransform.Count > 0)
				{
					InputController.tweenOnSelect (_cachedCapsulesTransform [WantedSelection].gameObject, false);
				}
			}
		}

		if (!_isFocusOnButton)
		{
			if (Input.GetKeyDown (KeyCode.DownArrow) || verticalDirection == -1)
			{
				_isFocusOnButton = true;
				InputController.tweenOnSelect (Tabs [_selectedTab].TabObject, false);
			}
		}
	}

	#region Static variables
	/// <summary>
	/// Picks the boost capsule to land on when the Boost row is built. UpdateCapsules clears both
	/// after building.
	/// </summary>
	public static PowerupType StartBoostToShow = PowerupType.None;
	public static int StartBoostToShowLevel = -1;
	#endregion

	#region Tab implementation
	/// <summary>
	/// A single tab button. Its object eases vertically to SelectedYOffset when active and back to
	/// 0 otherwise, and its sprite and label color follow IsActive.
	/// </summary>
	[System.Serializable]
	public class Tab
	{
		public GameObject TabObject;
		public TabType Type;

		private UISprite _button;
		private UILabel _label;
		private bool _isActive;
		private string _buttonSelectedSpriteName,
					   _buttonUnselectedSpriteName;
		private Color _selectedLabelColor,
					  _unselectedLabelColor;
		private float _selectedYOffset;

		/// <summary>
		/// Vertical speed carried between frames for the easing in Update.
		/// </summary>
		Vector3 _lastSpeed;

		// Transform cache
		Transform _tabCachedTransform;

		#region property
		public UISprite Button
		{
			get
			{
				return _button;
			}
			set
			{
				_button = value;
			}
		}

		public UILabel Label
		{
			get
			{
				return _label;
			}
			set
			{
				_label = value;
			}
		}

		/// <summary>
		/// Setting IsActive refreshes the sprite and color at once, so Init must have run first.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;

				// Update values
				UpdateValues();
			}
		}

		public string ButtonSelectedSpriteName
		{
			get
			{
				return _buttonSelectedSpriteName;
			}
			set
			{
				_buttonSelectedSpriteName = value;
			}
		}

		public string ButtonUnselectedSpriteName
		{
			get
			{
				return _buttonUnselectedSpriteName;
			}
			set
			{
				_buttonUnselectedSpriteName = value;
			}
		}

		public Color SelectedLabelColor
		{
			get
			{
				return _selectedLabelColor;
			}
			set
			{
				_selectedLabelColor = value;
			}
		}

		public Color UnselectedLabelColor
		{
			get
			{
				return _unselectedLabelColor;
			}
			set
			{
				_unselectedLabelColor = value;
			}


		}

		public float SelectedYOffset
		{
			get
			{
				return _selectedYOffset;
			}
			set
			{
				_selectedYOffset = value;
			}
		}
		#endregion


		/// <summary>
		/// Must run before IsActive or Update are used, since both rely on the cached transform,
		/// sprite and label.
		/// </summary>
		public void Init()
		{
			_tabCachedTransform = TabObject.transform;
			_button = TabObject.GetComponentInChildren<UISprite>();
			_label = TabObject.GetComponentInChildren<UILabel>();
			_lastSpeed = Vector3.zero;
		}

		/// <summary>
		/// Only y is eased, with limits of 1000, and only the y speed is applied, so the tab's x
		/// and z stay where they were placed.
		/// </summary>
		public void Update()
		{
			Vector3 targetPos = new Vector3(0.0f, IsActive ? _selectedYOffset : 0.0f, 0.0f);
			Vector3 currentPos = new Vector3(0.0f, _tabCachedTransform.localPosition.y, 0);
			VectorTools.MoveToPosition3D(currentPos, targetPos, ref _lastSpeed, 1000, 1000, Time.deltaTime);
			_tabCachedTransform.localPosition += new Vector3(0.0f, _lastSpeed.y, 0.0f) * Time.deltaTime;
		}

		public void UpdateValues()
		{
			_button.spriteName = IsActive ? _buttonSelectedSpriteName : _buttonUnselectedSpriteName;
			_label.color = IsActive ? _selectedLabelColor : _unselectedLabelColor;
		}
	}

	// Tab type
	public enum TabType
	{
		Boost,
		Item,
		IAP
	}
	#endregion
}
