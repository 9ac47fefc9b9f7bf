/*
 * Shows a paged help popup whose pages come from a prefab chosen by the current minigame and whose
 * tab icons are matched to those pages by sorted name. Awake builds the page and icon lists,
 * SetPage lights one icon and shows only its page, and PreviousPage and NextPage step between
 * pages from swipes, arrow keys, joystick or d-pad. Show registers a back listener and opens the
 * popup under a given parent; OnClickBack and Escape go through Dispose, which runs that listener
 * and closes. The _isBusy flag blocks repeated button actions until Show or a declined download
 * clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupInfo : UIWindow
{
	private const string kPopupResourcePath = "UIWindow/PopupInfo";
	/// <summary>
	/// Indexed by the integer value of GameManager.CurrentMinigame, so it needs one entry per
	/// minigame in enum order.
	/// </summary>
	private static string[] _infoTabs =
	{
		"UIWindow/PopupInfoTabsCA",
		"UIWindow/PopupInfoTabsTC",
		"UIWindow/PopupInfoTabsATP",
		"UIWindow/PopupInfoTabsHAS",
		"UIWindow/PopupInfoTabsDSTT",
		"UIWindow/PopupInfoTabsSS"
	};

	public GameObject TabIconsParent;
	public GameObject PopupsParent;
	public GameObject MovieButton;
	public GameObject ReplayTutorialButton;
	private GameObject TabContainersParent;
	public Color TabSelectedColor;
	public Color TabUnselectedColor;
	public InputControl BackgroundInputControl;
	
	private int _currentTab;
	private List<GameObject> _tabContainers = new List<GameObject>();
	private List<UISprite> _tabIcons = new List<UISprite>();
	/// <summary>
	/// Set by the back, tutorial and video buttons to ignore further clicks; cleared by Show and
	/// when the movie download is declined or has no connection.
	/// </summary>
	private bool _isBusy;

	public delegate void PopupInfoBackDelegate();
	protected static PopupInfo _instance = null;
	private static bool _popupActive = false;
	private static event PopupInfoBackDelegate _clickBackEvent;

	public static bool PopupActive
	{
		get { return _popupActive; }
	}

	public static PopupInfo Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObjectTools.InstanciateFromRessource<PopupInfo>(kPopupResourcePath);
				_instance.name = "PopupInfoSingleton";
			}
			return _instance;
		}
	}

	private GameObject _backButton;
	private GameObject _tutorialButton;
	/// <summary>
	/// True while keyboard or joystick focus is on the bottom buttons; left and right then stop
	/// changing pages.
	/// </summary>
	private bool _isFocusOnButton;

	private void Awake()
	{
		// Load appropriate tab container
		TabContainersParent = Instantiate(Resources.Load(_infoTabs[(int)GameManager.CurrentMinigame])) as GameObject;
		TabContainersParent.name = "Tabs";
		Vector3 pos = TabContainersParent.transform.localPosition;
		Vector3 scale = TabContainersParent.transform.localScale;
		// Reparenting keeps the world pose, so the saved local position and scale are restored to
		// keep the prefab's layout inside PopupsParent.
		TabContainersParent.transform.parent = PopupsParent.transform;
		TabContainersParent.transform.localPosition = pos;
		TabContainersParent.transform.localScale = scale;

		// Alphabetize all popup information tabs (ex. "Popup1", "Popup2" .. "Popup10")
		// Icon should already be properly aligned in the scene
		_tabContainers = new List<GameObject>();
		foreach ( Transform container in TabContainersParent.transform )
		{
			_tabContainers.Add( container.gameObject );
		}
		// Sorting by name makes index i of the pages match index i of the icons.
		_tabContainers.Sort( (GameObject obj1, GameObject obj2) => obj1.name.CompareTo( obj2.name ) );

		// Alphabetize all tab icons (ex. "TabIcon1", "TabIcon2" .. "TabIcon10")
		List<GameObject> tempTabIcons = new List<GameObject>();
		foreach (Transform icon in TabIconsParent.transform)
		{
			tempTabIcons.Add(icon.gameObject);
		}
		tempTabIcons.Sort((GameObject obj1, GameObject obj2) => obj1.name.CompareTo(obj2.name));

		_tabIcons.Clear();
		// With 8 icons and 5 pages, icons 0 to 4 are kept and 5 to 7 destroyed; Destroy takes
		// effect at frame end, so the child count read on each pass stays the same.
		for (int i = 0; i < TabIconsParent.transform.GetChildCount(); ++i)
		{
			if (i < TabContainersParent.transform.GetChildCount())
			{
				_tabIcons.Add(tempTabIcons[i].GetComponentInChildren<UISprite>());
			}
			else
			{
				Destroy(tempTabIcons[i]);
			}
		}

		if (!SellariaLocalization.Instance.IsCurrentLanguageMediaSupported())
		{
			// Hidden when the current language has no supported media, so the intro movie cannot
			// be requested.
			MovieButton.SetActive(false);
		}

		SetPage(0);
		_isBusy = false;
	}

    protected override void Start()
    {
        base.Start();

		_backButton = GameObject.Find("ButtonClose");
		_tutorialButton = GameObject.Find("ButtonTutorial");
    }

    private void OnDestroy()
	{
		// Only the current singleton clears the static reference and the open flag (a scene change
		// destroys an open popup), so destroying another copy does not reset them.
		if (_instance == this)
		{
			_instance = null;
			_popupActive = false;
		}
	}

	protected override void Update()
	{
		base.Update();

		//Touch swiping
		if (BackgroundInputControl.AssignedTouches != null && BackgroundInputControl.AssignedTouches.Count > 0)
		{
			// Only the first assigned touch is read; a swipe with x below -0.5 moves forward,
			// above 0.5 moves back, and a mostly vertical swipe does nothing.
			TouchInfo touch = BackgroundInputControl.AssignedTouches[0].GetTouchInfo();
			if (touch.IsSwiped() && touch.GetSwipeDirection().x < -0.5f)
			{
				NextPage();
			}
			else if (touch.IsSwiped() && touch.GetSwipeDirection().x > 0.5f)
			{
				PreviousPage();
			}
		}
		KeyBoardInputHandle();
		if (!IsInTransition)
		{
			if ( Input.GetKeyUp( KeyCode.Escape ) || Input.GetKeyUp( KeyCode.JoystickButton1 ) )
			{
				// Added to make sure escape doesn't close both popup and web browser
				bool isWebOpen = ManagerSingleton<WebManager>.Instance.IsActive();
				// Escape is ignored while a PopupMenu is open, so closing that dialog does not
				// also close this popup.
				bool isPopupDialogOpen = PopupMenu.PopupActive;
				if ( !isWebOpen && !isPopupDialogOpen )
				{
					Dispose();
				}
			}
		}
	}

	public void PreviousPage()
	{
		if (_currentTab > 0)
		{
			SetPage(_currentTab - 1);
		}
	}
	public void NextPage()
	{
		// Stops at the last page; with 5 pages, tab 4 stays on 4.
		if (_currentTab < (_tabContainers.Count - 1))
		{
			SetPage(_currentTab + 1);
		}
	}
	
	private void SetPage(int page)
	{
		_currentTab = Mathf.Clamp(page, 0, _tabIcons.Count);
		for( int i = 0; i < _tabIcons.Count; ++i )
		{
			// Only the current icon gets the selected color and only its page stays active; every
			// other icon and page is recolored and hidden.
			bool isActive = (i == _currentTab);
			_tabIcons[i].color = isActive ? TabSelectedColor : TabUnselectedColor;
			_tabContainers[i].SetActive( isActive );
		}
	}
	
	public void Show(PopupInfoBackDelegate delegateEvent, Transform parentTransform)
	{
		if (delegateEvent != null)
		{
			_clickBackEvent += delegateEvent;
		}

		_isBusy = false;
		Open();
		// Reparented after Open, with scale forced to one relative to the new parent.
		transform.parent = parentTransform;
		transform.localScale = Vector3.one;
	}

	public override void Open()
	{
		base.Open();
		_popupActive = true;
	}

	public override void Close()
	{
		base.Close();
		_popupActive = false;
		_clickBackEvent = null;
	}

	public void OnClickBack()
	{
		if (_isBusy)
		{
			return;
		}
		// Set before Dispose so a second click during the same close cannot run the back listener
		// twice.
		_isBusy = true;

		Dispose();
	}

	private void Dispose()
	{
		// Listeners run before Close, so they still see PopupActive as true.
		if (_clickBackEvent != null)
		{
			_clickBackEvent();
		}

		_clickBackEvent = null;

		Close();
	}

	private void OnReplayTutorialClick()
	{
		if (_isBusy)
		{
			return;
		}
		
		_isBusy = true;
		ReplayTutorialButton.GetComponent<UIButtonSound>().volume = 0.0f;
		// Starts the tutorial from the menu at difficulty 0; _isBusy stays set, so the popup
		// ignores further clicks.
		GameManager.SelectedDifficulty = 0;
		GameManager.sIsTutorialFromMenu = true;
		GameManager.StartGame();
	}

	private void OnWatchIntroClick()
	{
		if (_isBusy)
		{
			return;
		}

		_isBusy = true;
		
		// If movie exists, play it
		if (PreTutorialMovieMenu.TutorialMovieExists(GameManager.CurrentMinigame))
		{
			// Set up to go back to StageSelect after Tutorial is skipped
			PreTutorialMovieMenu.ReturnToStageSelectAfterMovie = true;
			GameFlowManager.LoadScene("PreTutorialMovie", "LoadingScreen_Black");
		}
		else
		{
			// A delegate is passed, so PopupMenu shows Yes and No; only Yes with an internet
			// connection queues the movie download and loads the download scene, and every other
			// outcome clears _isBusy.
			PopupMenu.ShowPopup("ItemNotDownloadedTitle", "VideoNotDownloadedDescription",
				(bool isYes) =>
				{
					if (isYes)
					{
						if (GUIHelper.CheckInternetAvailability(false))
						{
							PreTutorialMovieMenu.ReturnToStageSelectAfterMovie = true;
							DownloadingScreen.sNextSceneName = "PreTutorialMovie";
							DownloadingScreen.sNextLoadingSceneName = "LoadingScreen_Black";
							DownloadingScreen.sFileToDownload.Add(PreTutorialMovieMenu.GetTutorialMovieName(GameManager.CurrentMinigame));
							GameFlowManager.LoadScene("DownloadScene", "LoadingScreen_Black");
						}
						else
						{
							_isBusy = false;
						}
					}
					else
					{
						_isBusy = false;
					}
				});
		}
	}

	private void KeyBoardInputHandle()
	{
		UIButtonKeys selectScript = null;
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Joystick A"))
		{
			Debug.Log("Robin Enter Clicked");
		}

		int dirH = 0;
		// The joystick axis wins; the d-pad is read only when the joystick reports 0.
		dirH = InputController.GetDirection("Joystick Horizontal");
		if( dirH == 0 )
		{
			dirH = InputController.GetDirection("Dpad Horizontal");
		}

		int dirV = 0;
		dirV = InputController.GetDirection("Joystick Vertical");
		if (dirV == 0)
		{
			dirV = InputController.GetDirection("Dpad Vertical");
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow) || dirH == -1)
		{
			if (!_isFocusOnButton)
			{
				PreviousPage();
			}
		}
		if (Input.GetKeyDown(KeyCode.RightArrow) || dirH == 1)
		{
			if (!_isFocusOnButton)
			{
				NextPage();
			}

		}
		if (UICamera.selectedObject)
		{
			selectScript = UICamera.selectedObject.GetComponent<UIButtonKeys>();
			UIButtonKeys selectOnDown = selectScript.selectOnDown;
			UIButtonColor scriptTemp = UICamera.selectedObject.GetComponent<UIButtonColor>();
		}
		if (_isFocusOnButton)
		{
			if (Input.GetKeyDown(KeyCode.UpArrow) || dirV == 1)
			{
				// Up moves from the tutorial button to the video button, and from the video button
				// back to page navigation with nothing selected.
				if (UICamera.selectedObject == GameObject.Find("ButtonTutorial"))
				{
					UICamera.selectedObject = GameObject.Find("ButtonVideo");
				}
				else if (UICamera.selectedObject == GameObject.Find("ButtonVideo"))
				{
					_isFocusOnButton = false;
					UICamera.selectedObject = null;
				}
			}
		}
		if (!_isFocusOnButton)
		{
			// Down from the pages puts focus on the close button found in Start.
			if (Input.GetKeyDown(KeyCode.DownArrow) || dirV == -1)
			{
				_isFocusOnButton = true;
				UICamera.selectedObject = _backButton;
			}
		}
	}
}
