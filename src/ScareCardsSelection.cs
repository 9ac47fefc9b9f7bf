/*
 * Shows the scare card collection as a horizontal strip of capsules, each a group of cards, which
 * the player pages through by swipe, keyboard or gamepad, with a row of dots marking the current
 * page. WantedSelection sets a target x for the strip. Update eases the strip toward that target
 * plus any drag offset, then reads CurrentSelection back from the strip's position to light the
 * matching dot. Clicking a card opens a full picture loaded asynchronously, with an optional
 * flippable back side, and IsBusy stays true until the picture is closed. Keyboard focus moves
 * between cards through UICamera.selectedObject, which tints the focused card grey and crosses the
 * capsule border in two presses.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScareCardsSelection : UIWindow 
{
#pragma warning disable
	public GameObject CapsuleObject;
	public GameObject[] CapsulePrefabs;
	public GameObject SelectDotObject;
	public GameObject SelectDotPrefab;
#pragma warning restore
	public InputControl SwipeInputControl;
	public Transform CardTransform;
	public UITexture Picture;
	public UITexture PictureBack;
	public Transform RotateCardObject;
	public UIButton ButtonRotate;
	public UIButton ButtonRotateBack;

	/// <summary>
	/// MaxAcceleration and MaxSpeed are handed to VectorTools.MoveToPosition3D on every strip move.
	/// </summary>
	public float MaxAcceleration = 1000.0f;
	public float MaxSpeed = 1111;
	/// <summary>
	/// Used both to space the capsules (capsule i sits at i times this) and to turn the strip's x
	/// back into a page index.
	/// </summary>
	public float DistanceBetweenCapsules = 1.4f;
	public float DistanceBetweenSelectedDots = 40;

	public bool DEBUG_UnlockAll = false;
	private int _currentSelection = 0;
	private int _wantedSelection = 0;
	/// <summary>
	/// Filled in CreateCapsules in prefab order, so index i is page i.
	/// </summary>
	private List<Transform> _capsuleTransforms = new List<Transform>();
	private List<ScareCardsCapsule> _capsules = new List<ScareCardsCapsule>();
	private List<GameSelectionSelectDot> _selectDots = new List<GameSelectionSelectDot>();
	
	/// <summary>
	/// The setter only refreshes the dots when the value changes, and it clamps to the valid page
	/// range after that check.
	/// </summary>
	protected int CurrentSelection
	{
		get { return _currentSelection; }
		set 
		{ 
			if (value != _currentSelection)
			{
				_currentSelection = Mathf.Clamp(value, 0, CapsulePrefabs.Length - 1);
				UpdateSelectionInterface();
			}
		}
	}
	
	/// <summary>
	/// The setter clamps to the valid range and moves the strip target to the negated x of that
	/// capsule. For example, with spacing 1.4, page 1 gives _wantedX = -1.4. A WantedSelection-- on
	/// page 0 clamps back to 0.
	/// </summary>
	protected int WantedSelection
	{
		get { return _wantedSelection; }
		set
		{
			if (value != _wantedSelection)
			{
				_wantedSelection = Mathf.Clamp(value, 0, CapsulePrefabs.Length - 1);
				
				_wantedX = - _capsuleTransforms[_wantedSelection].localPosition.x;
			}
		}
	}

	/// <summary>
	/// True while a card picture is open. TryOpenScareCard sets it and OnClosePictureClicked clears
	/// it.
	/// </summary>
	public bool IsBusy
	{
		get { return _isBusy; }
	}

	/// <summary>
	/// Target local x of the strip, always the negated position of the wanted capsule.
	/// </summary>
	private float _wantedX;
	private Vector3 _capsulesSpeed = Vector3.zero;
	private Transform _capsulesCachedTransform;
	
	private ScareCardsData _data;
	
	public static string LastSceneName = "GameSelection";
	
	/// <summary>
	/// Y rotation in degrees of RotateCardObject. Update eases the current angle toward the desired
	/// one.
	/// </summary>
	private float _currentCardAngle = 0;
	private float _desiredCardAngle = 0;
	private bool _isBusy = false;
    //International.รองรับ Keyboard,XboxONE
	private GameObject _currenFocusedCard;
	/// <summary>
	/// Two-press border crossing state. One flag is armed when the next press should move to the
	/// other capsule. _leftCard and _rightCard are the cards to focus on each side.
	/// </summary>
	private bool _gotoPreviousCapsule;
	private bool _gotoNextCapsule;
	private GameObject _previousLeftCard;
	private GameObject _previousRightCard;
	private GameObject _leftCard;
	private GameObject _rightCard;
	/// <summary>
	/// The HiddenCards children hold the cards that focus jumps to when crossing capsules. The
	/// Cards children hold the images that highlightCard tints.
	/// </summary>
	private Transform _hiddenCardsCapsule1;
	private Transform _hiddenCardsCapsule2;
	private Transform _cardsCapsule1;
	private Transform _cardsCapsule2;
	private GameObject _previousSelectedCard;
	
	
	private void Awake()
	{ 
		//Reset this on first awake
		GameData.Instance.CurrentPlayerData.HasNewScareCardUnlocked = false;
		
		//Get cache
		_capsulesCachedTransform = CapsuleObject.transform;
		
		//Load data
        _data = Resources.Load("Services/ScareCardsData") as ScareCardsData;
		
		//Unlock all - debug
		if (DEBUG_UnlockAll && GameData.Instance.CurrentPlayerData.UnlockedScareCards.Count == 0)
		{
			// ScareCard.COUNT acts as the number of real values, so this adds every value below
			// it. This only happens when nothing is unlocked yet.
			for (int i = 0; i < (int)ScareCard.COUNT; i++)
			{
				GameData.Instance.CurrentPlayerData.UnlockedScareCards.Add((ScareCard)i);
			}
		}
		
		//Create capsules and choose selection
		CreateCapsules();
		//International.รองรับ Keyboard,XboxONE
		_hiddenCardsCapsule1 = GameObject.Find("ScareCardsCapsule1(Clone)").transform.Find("ScaleObject").Find("HiddenCards");
		// Instantiate appends "(Clone)" to names, so both capsule prefabs must be named
		// ScareCardsCapsule1 and ScareCardsCapsule2. If either object is missing, .transform
		// throws here.
		_hiddenCardsCapsule2 = GameObject.Find("ScareCardsCapsule2(Clone)").transform.Find("ScaleObject").Find("HiddenCards");
		_cardsCapsule1 = GameObject.Find("ScareCardsCapsule1(Clone)").transform.Find("ScaleObject").Find("Cards");
		_cardsCapsule2 = GameObject.Find("ScareCardsCapsule2(Clone)").transform.Find("ScaleObject").Find("Cards");
		// Set after CreateCapsules because WantedSelection indexes _capsuleTransforms. On first
		// set, 0 equals the default, so _wantedX keeps 0, which is capsule 0's position.
		CurrentSelection = 0;
		WantedSelection = 0;

		//Save game. If recently unlocked first scare card, btn 'scare cards' will have changed momentarily
		GameData.Save();
	}

	protected override void Start()
	{
		// Tints whatever object the UI camera has selected once the window has started.
		base.Start();
		//International.รองรับ Keyboard,XboxONE
		highlightCard();
	}
	
	protected override void Update()
	{
		//International.รองรับ Keyboard,XboxONE
		float _deltaPos = 0f;

		//Swipe
		if (SwipeInputControl.AssignedTouches != null && SwipeInputControl.AssignedTouches.Count > 0)
		{
			// Only the first assigned touch drives paging.
			TouchInfo touch = SwipeInputControl.AssignedTouches[0].GetTouchInfo();
			if (touch.IsSwiped())
			{
				// A swipe to the left (x below -0.5) advances a page, and a swipe to the right
				// goes back one. Each is clamped by WantedSelection.
				if (touch.GetSwipeDirection().x < -0.5f)
				{
					WantedSelection++;
				}
			}
			if (touch.IsSwiped())
			{
				if (touch.GetSwipeDirection().x > 0.5f)
				{
					WantedSelection--;
				}
			}		
			
			//International.รองรับ Keyboard,XboxONE
			_deltaPos = touch.GetDeltaPosFromStart().x;
			float dt_sign = Mathf.Sign(_deltaPos);
			_deltaPos = Mathf.Abs(_deltaPos);
			// Rubber-band resistance: 300·d/(d+300). A 300 px drag moves 150 and a 600 px drag
			// moves 200. The offset never reaches 300, and the sign is restored on the next line.
			_deltaPos = (-1 / (_deltaPos / 300.00f + 1.00f) + 1) * 300;
			_deltaPos *= dt_sign;
		}

		//Move
		Vector3 position = new Vector3(_wantedX + _deltaPos, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
		Vector3 speed;
		// The speed change from MoveToPosition3D is accumulated into _capsulesSpeed and then
		// integrated over the frame, so the strip keeps momentum between frames.
		VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, position, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out speed);
		_capsulesSpeed += speed;
		_capsulesCachedTransform.localPosition += _capsulesSpeed * Time.deltaTime;
		// The page is whichever capsule the strip is nearest. For example, x = -1.5 with spacing
		// 1.4 gives 1.07, which rounds to page 1.
		CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);

		if (_currentCardAngle != _desiredCardAngle)
		{
			// Each of the four passes closes a deltaTime fraction of the remaining gap. Once
			// within 0.3 degrees, the angle snaps to the target so the block stops running.
			for (int i = 0; i < 4; i++)
			{
				_currentCardAngle += (_desiredCardAngle - _currentCardAngle)*Time.deltaTime;
			}

			if (Mathf.Abs(_currentCardAngle - _desiredCardAngle) < 0.3f)
			{
				_currentCardAngle = _desiredCardAngle;
			}

			RotateCardObject.rotation = Quaternion.Euler(0, _currentCardAngle, 0);
		}
	
		//International.รองรับ Keyboard,XboxONE
		KeyBoardInputHandle();
	}

	private void UpdateSelectionInterface()
	{
		if (_currentSelection < 0 || _currentSelection >= CapsulePrefabs.Length)
			return;

		for (int i = 0; i < _selectDots.Count; i++)
		{
			// Exactly one dot is selected, the one matching the current page.
			_selectDots[i].Selected = i == _currentSelection;
		}
	}
	
	private void CreateCapsules()
	{
		_capsuleTransforms.Clear();
		_selectDots.Clear();
		
		// There is one capsule and one dot per prefab, and both lists must stay the same length
		// for UpdateSelectionInterface.
		for (int i = 0; i < CapsulePrefabs.Length; i++)
		{
			//Capsules
			GameObject capsule = (GameObject)GameObject.Instantiate(CapsulePrefabs[i]);
			Transform transform = capsule.transform;
			transform.parent = CapsuleObject.transform;
			transform.localPosition = new Vector3(i * DistanceBetweenCapsules, 0, 0);
			transform.localScale = Vector3.one;
			
			ScareCardsCapsule scareCardsCapsule = capsule.GetComponent<ScareCardsCapsule>();
			// ScareCardsCapsule raises OnClick only when the clicked card's collider is enabled,
			// and its Awake disables the collider on locked cards.
			scareCardsCapsule.OnClick += OnCapsuleClick;
			_capsules.Add(scareCardsCapsule);
			
			_capsuleTransforms.Add(transform);
			
			//Select dots
			GameObject dot = (GameObject)GameObject.Instantiate(SelectDotPrefab);
			Transform dotTransform = dot.transform;
			dotTransform.transform.parent = SelectDotObject.transform;
			// Dot x is (count/2 − i)·−spacing. For example, with 2 prefabs and spacing 40, dot 0
			// sits at −40 and dot 1 at 0.
			dotTransform.transform.localPosition = new Vector3((CapsulePrefabs.Length / 2.00f - i) * -DistanceBetweenSelectedDots, 0, 0);
			dotTransform.transform.localScale = Vector3.one;
			
			_selectDots.Add(dot.GetComponentInChildren<GameSelectionSelectDot>());
		}
	}
	
	private void OnCapsuleClick(GameObject sender)
	{
		// Clicks on the strip are ignored while a picture is already open.
		if (IsBusy)
			return;
		TryOpenScareCard(sender);
	}
	
	private void TryOpenScareCard(GameObject scareCard)
	{
		// Card info is looked up by the card object's name. A card with no entry opens nothing.
		ScareCardsData.ScareCardInfo data = _data.GetScareCard(scareCard.name);
		if (data != null)
		{
			//International.รองรับ Keyboard,XboxONE
			_currenFocusedCard = scareCard;
            // Clears UI focus while the picture is open. OnClosePictureClicked returns focus to
            // _currenFocusedCard.
            UICamera.selectedObject = null;
			// The tiny gap forces Update to run the rotation block once, snap to 0 and reset
			// RotateCardObject to the front side.
			_currentCardAngle = 0.001f;
			_desiredCardAngle = 0;
			_isBusy = true;
			
			BundleInfo bundleInfo = UnityService<BundleLibrary>.Instance.GetBundleInfo(data.FullViewAssetName);
			CDNUITextureSetter textureSetter = null;
			// Falls back to the thumbnail asset unless the full-view bundle is already stored
			// locally.
			if (bundleInfo == null || !bundleInfo.HasLocalBundle)
			{
				textureSetter = new CDNUITextureSetter(data.ThumbnailAssetName, base.gameObject.name, Picture, CardTransform.gameObject);
			}
			else
			{
				textureSetter = new CDNUITextureSetter(data.FullViewAssetName, base.gameObject.name, Picture, CardTransform.gameObject);	
			}

			
			StartCoroutine(textureSetter.LoadTextureAsync());

			BundleInfo bundleInfoBack = UnityService<BundleLibrary>.Instance.GetBundleInfo(data.BackViewAssetName);
			// The back side and its rotate buttons are offered only when the language is English
			// and the back-view bundle is local.
			if (!SellariaLocalization.Instance.CurrentLanguage.Equals("English") || bundleInfoBack == null || !bundleInfoBack.HasLocalBundle)
			{
				ButtonRotate.gameObject.SetActive(false);
				ButtonRotateBack.gameObject.SetActive(false);
			}
			else
			{
				ButtonRotate.gameObject.SetActive(true);
                ButtonRotate.gameObject.SetActive(true);
				
				CDNUITextureSetter textureSetterBack = new CDNUITextureSetter(data.BackViewAssetName, base.gameObject.name, PictureBack, CardTransform.gameObject);
				StartCoroutine(textureSetterBack.LoadTextureAsync());	
			}
		}
	}

	//International.รองรับ Keyboard,XboxONE
	private bool front = true;
	/// <summary>
	/// Each press flips the side, shows the button for the side now facing away, moves focus to it
	/// and adds 180 degrees to the target.
	/// </summary>
	private void OnRotateCardClicked()
	{
		front = !front;
		ButtonRotate.gameObject.SetActive(front);
		ButtonRotateBack.gameObject.SetActive(!front);
		//International.รองรับ Keyboard,XboxONE
		if(front) {
			UICamera.selectedObject = ButtonRotate.gameObject;
		} else {
			UICamera.selectedObject = ButtonRotateBack.gameObject;
		}
		_desiredCardAngle += 180;
		// Wraps the angle while keeping the gap. For example, a desired 540 with a current 360
		// becomes 180 and 0, so the ease continues by the same 180 rather than spinning a full
		// turn.
		if (_desiredCardAngle > 360)
		{
			_desiredCardAngle -= 360;
			_currentCardAngle -= 360;
		}
	}
	
	private void OnBackClicked()
	{
		GameFlowManager.LoadScene(LastSceneName, "LoadingScreen_Black");
	}
	
	private void OnClosePictureClicked()
	{
		_isBusy = false;
		// Restores the front-side state so the next opened card starts facing front.
		CardTransform.gameObject.SetActive(false);
		ButtonRotate.gameObject.SetActive(true);
		ButtonRotateBack.gameObject.SetActive(false);
		front = true;
		//International.รองรับ Keyboard,XboxONE
		UICamera.selectedObject = _currenFocusedCard;
	}

	public static string CapsuleToShowOnStart;
	//International.รองรับ Keyboard,XboxONE
	private void KeyBoardInputHandle() {

		Vector3 position;
		Vector3 speed;
		float _deltaPos = 0f;

		// Back input closes an open picture first and otherwise leaves the scene.
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
		{
			if(CardTransform.gameObject.activeSelf) {
				OnClosePictureClicked();
			} else {
				OnBackClicked();
			}
		}
		int TouchDirectionH = 0;
		// Joystick direction wins, and the D-pad is read only when the joystick reports 0.
		TouchDirectionH = InputController.GetDirection("Joystick Horizontal");
		if(TouchDirectionH == 0) {
			TouchDirectionH = InputController.GetDirection("Dpad Horizontal");
		}
		int TouchDirectionV = 0;
		TouchDirectionV = InputController.GetDirection("Joystick Vertical");
		if(TouchDirectionV == 0) {
			TouchDirectionV = InputController.GetDirection("Dpad Vertical");
		}
		// GetKeyDown fires once per press. Crossing between capsules takes two steps: the first
		// press on a border card arms a target in the other capsule, and the next press moves
		// there.
		if (Input.GetKeyDown(KeyCode.RightArrow) || TouchDirectionH == 1) 
		{	
			// Horizontal navigation is ignored while a popup is open.
			if(!PopupMenu.PopupActive) {
				// Tints the previous card back to white, then tints the current selection grey.
				unHighlightCard();
				highlightCard();

				// Second press after arming moves one page right, sets the flag that lets the next
				// left press return, and focuses the card stored for the right side.
				if(_gotoNextCapsule) {
					_gotoPreviousCapsule = true;
					_gotoNextCapsule = false;
					WantedSelection++;		
					
					position = new Vector3(_wantedX + _deltaPos, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
					
					VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, position, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out speed);
					_capsulesSpeed += speed;

					Vector3 step = _capsulesSpeed * Time.deltaTime;
					// Applies one immediate step only if it is large enough. Update keeps moving
					// the strip toward _wantedX on later frames.
					if(step.sqrMagnitude > 0.1f)
						_capsulesCachedTransform.localPosition += step;
					
					CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);
					
					UICamera.selectedObject = _rightCard;
					Debug.Log("Jordan Right Arrow Clicked, Page Changed");
					
				} else if (_gotoPreviousCapsule) {
					// A right press while a left crossing is armed only disarms it.
					_gotoPreviousCapsule = false;
				} else if (UICamera.selectedObject != null) {				
					// Only these two named border cards arm a crossing to the right. Their
					// partners are found under capsule 2's HiddenCards.
					if ((UICamera.selectedObject.name).Equals("DorothyNewbern"))
					{
						_leftCard = UICamera.selectedObject;
						_rightCard = _hiddenCardsCapsule2.Find("FrankMcCay").gameObject; // Attention
						_gotoNextCapsule = true;
					}else if ((UICamera.selectedObject.name).Equals("CarlJohnson"))
					{
						_leftCard = UICamera.selectedObject;
						_rightCard = _hiddenCardsCapsule2.Find("RajKapoor").gameObject; // Attention
						_gotoNextCapsule = true;
					}
				} //New for capsule change
				
			} //End PopupActive
			
		} //End TouchDirectionH == 1

		if (Input.GetKeyDown(KeyCode.LeftArrow) || TouchDirectionH == -1) 
		{//Left
			if(!PopupMenu.PopupActive) {
				unHighlightCard();
				highlightCard();

				// Mirrors the right-arrow branch. It steps back a page, re-arms the right crossing
				// and focuses the card stored for the left side.
				if(_gotoPreviousCapsule) {
					_gotoNextCapsule = true;
					_gotoPreviousCapsule = false;
					WantedSelection--;
					
					position = new Vector3(_wantedX + _deltaPos, _capsulesCachedTransform.localPosition.y, _capsulesCachedTransform.localPosition.z);
					
					VectorTools.MoveToPosition3D(_capsulesCachedTransform.localPosition, position, _capsulesSpeed, MaxAcceleration, MaxSpeed, Time.deltaTime, out speed);
					_capsulesSpeed += speed;
					
					Vector3 step = _capsulesSpeed * Time.deltaTime;
					if(step.sqrMagnitude > 0.1f)
						_capsulesCachedTransform.localPosition += step;
					
					CurrentSelection = Mathf.RoundToInt(-_capsulesCachedTransform.localPosition.x / DistanceBetweenCapsules);
					
					UICamera.selectedObject = _leftCard;
					Debug.Log("Jordan Right Arrow Clicked, Page Changed");
					
				} else if (_gotoNextCapsule) {
					_gotoNextCapsule = false;
				} else if (UICamera.selectedObject != null) {
					// Only these two named border cards in capsule 2 arm a crossing to the left,
					// paired with cards under capsule 1's HiddenCards.
					if ((UICamera.selectedObject.name).Equals("FrankMcCay"))
					{
						_rightCard = UICamera.selectedObject;
						_leftCard = _hiddenCardsCapsule1.Find("DorothyNewbern").gameObject;
						_gotoPreviousCapsule = true;
					}else if ((UICamera.selectedObject.name).Equals("RajKapoor"))
					{
						_rightCard = UICamera.selectedObject;
						_leftCard = _hiddenCardsCapsule1.Find("CarlJohnson").gameObject;
						_gotoPreviousCapsule = true;
					}
				} //New for capsule change

			} //End PopupActive
			
		} //End TouchDirectionH == -1
		
		// Vertical moves only refresh the tint, since focus itself is moved by the UI camera's
		// navigation.
		if (Input.GetKeyDown(KeyCode.UpArrow) || TouchDirectionV == 1)
		{
			unHighlightCard();
			highlightCard();
		}
		
		if (Input.GetKeyDown(KeyCode.DownArrow) || TouchDirectionV == -1)
		{
			unHighlightCard();
			highlightCard();
		}
	}
	
	private void highlightCard()
	{
		GameObject focusedCardImage = null;
		
		if(UICamera.selectedObject)
		{
			// The selected object is matched by name among each capsule's Cards children, and the
			// tinted image is its same-named child.
			if ( _cardsCapsule1.Find ( UICamera.selectedObject.name ))
			{
				focusedCardImage = _cardsCapsule1.Find(UICamera.selectedObject.name).Find(UICamera.selectedObject.name).gameObject;
				TweenColor.Begin(focusedCardImage, InputController.kf_SelectTweenDuration, Color.grey);
			} else if ( _cardsCapsule2.Find ( UICamera.selectedObject.name )){
				focusedCardImage = _cardsCapsule2.Find(UICamera.selectedObject.name).Find(UICamera.selectedObject.name).gameObject;
				TweenColor.Begin(focusedCardImage, InputController.kf_SelectTweenDuration, Color.grey);
			}
			
			// This becomes null when the selection is not a card, so the next unHighlightCard does
			// nothing.
			_previousSelectedCard = focusedCardImage;

		}
			
	}

	private void unHighlightCard() 
	{
		if(_previousSelectedCard)
			TweenColor.Begin(_previousSelectedCard, InputController.kf_SelectTweenDuration, Color.white);

	}
}
