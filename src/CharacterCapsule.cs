/*
 * Drives one character card in the selection carousel. It shows the name, the portrait, a button
 * whose label switches between download, select and a coin price, and a level or status line, and
 * it can spawn a 3D model. The owner copies character data into the public fields, calls
 * UpdateValues to work out the level lock, then calls UpdateInterface to redraw. A click is
 * forwarded through the OnClick event. Awake must fill the button list before the first
 * UpdateInterface, and InitFirst records the price label's starting x before any branch moves it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterCapsule : BaseCapsule
{
    /// <summary>
    /// Local x given to the button label when it shows the Download or Select text centered without
    /// the coin icon.
    /// </summary>
    private const float kCenterSelectButtonLabelXPos = 0f;

    public UISprite Background;
    public UISprite Portrait;
    public UILabel LabelCharacterName;
    public GameObject ModelParent;
    public GameObject ButtonObject;
    public Transform SelectButton;
    public UILabel SelectButtonLabel;
    public Transform SelectedButton;
    public UILabel LabelStudent;
    public UISprite SpriteCoin;
    public GameObject NewLabelObject;

    public string SpriteName;
    public string ModelBundleId;
    public GameObject ModelPrefab;

    public GameManager.Characters Character;

    /// <summary>
    /// Model spawned by Load3DModel; it stays null until then, and a non-null value stops a second
    /// spawn.
    /// </summary>
    private GameObject _3DModel;

    public delegate void OnClickHandler(CharacterCapsule characterCapsule);

    public event OnClickHandler OnClick;

    protected void Awake()
    {
        // Gathers every UIButton on ButtonObject; UpdateInterface enables or disables exactly this
        // set.
        _selectButtons.Clear();
        _selectButtons.AddRange(ButtonObject.GetComponents<UIButton>());
    }

    protected override void Start()
    {
        base.Start();

        //Let's display the red "NEW!" sign near the monster icon
        //according to whether it's flagged as just unlocked
        NewLabelObject.gameObject.SetActive(GameData.Instance.CurrentPlayerData.NewUnlockedCharacters.Contains((int)Character));

        //Remove it from the NewUnlocked list
        GameData.Instance.CurrentPlayerData.NewUnlockedCharacters.Remove((int)Character);
    }

    public override void UpdateInterface()
    {
        // Must run before any branch below overwrites the label position, so the design-time x is
        // kept for the buy layout.
        InitFirst();

        UpdateDownloadedStatus();

        // Two lock notions meet here: CharacterLockStatus is the purchase flag, which becomes true
        // once the character is bought, while IsLocked comes from the player level in
        // UpdateValues.
        bool isSelected = GameManager.SelectedCharacter == Character;
        bool characterIsUnlocked = GameData.Instance.CurrentPlayerData.CharacterLockStatus[(int)Character];


        foreach (UIButton button in _selectButtons)
        {
            // The selected character's buttons are disabled so it cannot be picked again, and
            // UpdateColor refreshes their tint at once.
            button.isEnabled = !isSelected;
            button.UpdateColor(button.isEnabled, false);
        }

        LabelCharacterName.text = GameManager.GetFullCharacterName(Character).ToUpper();
        SellariaLocalize.AutoFitLabel(LabelCharacterName);

        SelectButton.gameObject.SetActive(!isSelected);
        SelectedButton.gameObject.SetActive(isSelected);
        // Hidden by default; only the buy branch below turns the coin back on.
        SpriteCoin.gameObject.SetActive(false);

        Portrait.enabled = !string.IsNullOrEmpty(SpriteName);
        Portrait.spriteName = SpriteName;

        // Branch order: an owned character that is not downloaded gives Download, an owned and
        // downloaded one gives Select, and any character not owned shows its price.
        if (!IsDownloaded && characterIsUnlocked)
        {
            // Download button
            SelectButtonLabel.text = SellariaLocalization.Instance.GetValue("CharacterCapsule_Download");

            Vector3 position = SelectButtonLabel.transform.localPosition;
            position.x = kCenterSelectButtonLabelXPos;
            SelectButtonLabel.transform.localPosition = position;
        }
        else if (characterIsUnlocked)
        {
            // Select button
            SelectButtonLabel.text = SellariaLocalization.Instance.GetValue("CharacterCapsule_Select");
            //set the position to standard width (it could have been moved for the price with coin on the same billing row)
            Vector3 position = SelectButtonLabel.transform.localPosition;
            position.x = kCenterSelectButtonLabelXPos;
            SelectButtonLabel.transform.localPosition = position;
        }
        else
        {
            // Buy button
            SelectButtonLabel.text = GameSettings_Data.GetPriceOfCharacter(Character).ToString();
            //set the position to the right of the label so it can fit attached near the coin icon
            Vector3 position = SelectButtonLabel.transform.localPosition;
            // Restores the x captured in InitFirst, since the other two branches move the label to
            // the center.
            position.x = _startSelectButtonLabelXPosition;
            SelectButtonLabel.transform.localPosition = position;
            SpriteCoin.gameObject.SetActive(true);
        }
        SellariaLocalize.AutoFitLabel(SelectButtonLabel);

        // Coming soon wins over the level lock. For a locked character whose unlock level is 4,
        // the text is filled with 5, because levels are shown counting from one.
        if (IsComingSoon)
        {
            LabelStudent.text = SellariaLocalization.Instance.GetValue("CharacterCapsule_ComingSoon");
        }
        else if (IsLocked)
        {
            LabelStudent.text = string.Format(SellariaLocalization.Instance.GetValue("CharacterCapsule_Level"), (GameSettings_Data.GetUnlockedLevelOfCharacter(Character) + 1).ToString());
        }
        else
        {
            LabelStudent.text = SellariaLocalization.Instance.GetValue("CharacterCapsule_Student");
        }
        SellariaLocalize.AutoFitLabel(LabelStudent);

        base.UpdateInterface();
    }

    public void UpdateValues()
    {
        // A coming-soon character is always locked. Otherwise it is locked while the player level
        // is below its unlock level: level 3 against an unlock level of 5 locks it, and level 5
        // does not.
        IsLocked = IsComingSoon;

        if (!IsLocked)
        {
            IsLocked = GameData.Instance.PlayerLevel < GameSettings_Data.GetUnlockedLevelOfCharacter(Character);
        }
    }

    public void Load3DModel()
    {
        // Spawns only once, and only from ModelPrefab when no ModelBundleId is set; with a bundle
        // id or no prefab, nothing happens.
        if (_3DModel == null)
        {
            if (string.IsNullOrEmpty(ModelBundleId))
            {
                if (ModelPrefab != null)
                {
                    _3DModel = Instantiate(ModelPrefab) as GameObject;
                    _3DModel.AddComponent<IdleBreakController>();
                    Transform modelTransform = _3DModel.transform;
                    // Parented under ModelParent with zero offset, unit scale and no rotation so
                    // it sits exactly at the anchor.
                    modelTransform.parent = ModelParent.transform;
                    modelTransform.localPosition = Vector3.zero;
                    modelTransform.localScale = Vector3.one;
                    modelTransform.localRotation = Quaternion.identity;
                    // Copies ModelParent's layer down the whole spawned hierarchy, because
                    // instantiated children keep the prefab's own layers.
                    SetLayerRecursively(_3DModel, ModelParent.layer);
                }
            }
        }
    }

    /// <summary>
    /// Depth-first: sets the layer on the object, then on each child in turn.
    /// </summary>
    private void SetLayerRecursively(GameObject objectTarget, int layer)
    {
        objectTarget.layer = layer;
        foreach (Transform child in objectTarget.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    /// <summary>
    /// Raises OnClick with this capsule when there is a subscriber; CharacterSelection subscribes
    /// its buy, download and select handler.
    /// </summary>
    private void OnSelectClicked()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    /// <summary>
    /// Design-time local x of SelectButtonLabel, captured once in InitFirst.
    /// </summary>
    private float _startSelectButtonLabelXPosition;
    private List<UIButton> _selectButtons = new List<UIButton>();
    /// <summary>
    /// True until InitFirst has run, so the position capture happens on the first UpdateInterface
    /// only.
    /// </summary>
    private bool _firstPass = true;

    void InitFirst()
    {
        if (_firstPass == false)
        {
            return;
        }

        _firstPass = false;

        // With no label assigned, the stored x stays 0.
        if (SelectButtonLabel != null)
        {
            _startSelectButtonLabelXPosition = SelectButtonLabel.transform.localPosition.x;
        }
    }
}
