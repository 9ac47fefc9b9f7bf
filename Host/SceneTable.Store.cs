// The Host's table for the store, the popups and the scare cards (jobs E1-E9): the scenes Store and ScareCards, the
// capsule and scare-card capsule prefabs they copy (the page dot is Choosing/SelectDot), and the UIWindow/* popups
// (PopupDialog is in SceneTable.cs). A button is an object named as in the game; its handler is reached with send.
using UnityEngine;

public static partial class SceneTable
{
	static partial void RegisterStore()
	{
		EngineHost.RegisterScene("Store", Store);
		EngineHost.RegisterScene("ScareCards", ScareCards);

		EngineHost.RegisterPrefab("Store/StoreBoostCapsule", StoreBoostCapsule);
		EngineHost.RegisterPrefab("Store/StoreItemCapsule", () => StoreGenericCapsule<StoreItemCapsule>("StoreItemCapsule"));
		EngineHost.RegisterPrefab("Store/StoreIAPCapsule", () => StoreGenericCapsule<StoreIAPCapsule>("StoreIAPCapsule"));
		EngineHost.RegisterPrefab("ScareCards/ScareCardsCapsule1", () => ScareCardsCapsule("ScareCardsCapsule1", 0));
		EngineHost.RegisterPrefab("ScareCards/ScareCardsCapsule2", () => ScareCardsCapsule("ScareCardsCapsule2", 10));

		EngineHost.RegisterPrefab("UIWindow/MessageDialog", MessageDialog);
		EngineHost.RegisterPrefab("UIWindow/EnterTextPopup", EnterTextDialog);
		EngineHost.RegisterPrefab("UIWindow/FullScreenEndLevelImage", FullScreenEndLevelImage);
		EngineHost.RegisterPrefab("UIWindow/PopupDialogBuy", () => BuyDialog<PopupDialogBuy>("PopupDialogBuy"));
		EngineHost.RegisterPrefab("UIWindow/PopupDialogBuyMonster", () => BuyDialog<PopupDialogBuyMonster>("PopupDialogBuyMonster"));
		EngineHost.RegisterPrefab("UIWindow/ShareDialog", ShareDialog);
		EngineHost.RegisterPrefab("UIWindow/PopupSaveMe", PopupSaveMe);
	}

	// ---- store ----

	static void Store()
	{
		StoreMenu menu = Window<StoreMenu>("Store", root => Obj("Button_MainMenu", root));
		GameObject go = menu.gameObject;
		menu.LabelLevel = Label("LabelLevel", go);
		menu.LabelCoinCount = Label("LabelCoinCount", go);
		menu.LabelSecondChanceCount = Label("LabelSecondChanceCount", go);
		// The tab row, in the order of StoreMenu.TabType: each tab a button sprite and a label.
		foreach (StoreMenu.TabType type in new[] { StoreMenu.TabType.Boost, StoreMenu.TabType.Item, StoreMenu.TabType.IAP })
		{
			StoreMenu.Tab tab = new StoreMenu.Tab();
			tab.Type = type;
			tab.TabObject = Obj("Tab" + type, go);
			Add<UISprite>("Button", tab.TabObject);
			Label("Label", tab.TabObject).text = type.ToString();
			menu.Tabs.Add(tab);
		}
		menu.TabButtonSelectedSpriteName = "Store_Tab_Selected";
		menu.TabButtonUnselectedSpriteName = "Store_Tab_Unselected";
		menu.TabSelectedLabelColor = Color.white;
		menu.TabUnselectedLabelColor = Color.grey;
		menu.SelectedYOffset = 10f;
		menu.CapsuleObject = Obj("Capsules", go);
		menu.CapsulePrefabs.Add((GameObject)Resources.Load("Store/StoreBoostCapsule"));
		menu.CapsulePrefabs.Add((GameObject)Resources.Load("Store/StoreItemCapsule"));
		menu.CapsulePrefabs.Add((GameObject)Resources.Load("Store/StoreIAPCapsule"));
		SetField(menu, "_capsuleXSpacingOffset", 20f);
		menu.SelectDotObject = Obj("SelectDots", go);
		menu.SelectDotPrefab = (GameObject)Resources.Load("Choosing/SelectDot");
		// The busy overlay of a purchase, hidden until a purchase asks the store.
		menu.StoreLoading = Add<StoreLoading>("StoreLoading", go);
		menu.StoreLoading.gameObject.SetActive(false);
		menu.DebugMenu = Obj("DebugMenu", go);
	}

	/// <summary>
	/// A capsule's card, 300 pixels wide (the store lays the capsules out by their widgets' bounds).
	/// </summary>
	static GameObject StoreCapsuleBackground(string name)
	{
		GameObject capsule = Obj(name);
		Add<UISprite>("Background", capsule).transform.localScale = new Vector3(300f, 400f, 1f);
		return capsule;
	}

	static GameObject StoreBoostCapsule()
	{
		GameObject go = StoreCapsuleBackground("StoreBoostCapsule");
		StoreBoostCapsule capsule = go.AddComponent<StoreBoostCapsule>();
		capsule.LabelTitle = Label("LabelTitle", go);
		capsule.LabelDescription = Label("LabelDescription", go).gameObject.AddComponent<SellariaLocalize>();
		capsule.SpriteIcon = Add<UISprite>("SpriteIcon", go);
		capsule.NewBannerObject = Obj("NewBanner", go);
		capsule.LockedPlayerLevelObject = Obj("LockedPlayerLevel", go);
		capsule.LabelUnlockLevel = Label("LabelUnlockLevel", capsule.LockedPlayerLevelObject).gameObject.AddComponent<SellariaLocalize>();
		capsule.LockedItemLevelObject = Obj("LockedItemLevel", go);
		capsule.LabelUnlockBoost = Label("LabelUnlockBoost", capsule.LockedItemLevelObject);
		capsule.LockedCoinsObject = Obj("LockedCoins", go);
		capsule.LabelPrice = Label("LabelPrice", capsule.LockedCoinsObject);
		capsule.UnlockedObject = Obj("Unlocked", go);
		return go;
	}

	static GameObject StoreGenericCapsule<T>(string name) where T : StoreGenericCapsule
	{
		GameObject go = StoreCapsuleBackground(name);
		T capsule = go.AddComponent<T>();
		capsule.LabelTitle = Label("LabelTitle", go);
		capsule.LabelQuantity = Label("LabelQuantity", go);
		capsule.LabelPrice = Label("LabelPrice", go);
		capsule.SpriteIcon = Add<UISprite>("SpriteIcon", go);
		return go;
	}

	// ---- scare cards ----

	static void ScareCards()
	{
		ScareCardsSelection menu = Window<ScareCardsSelection>("ScareCards");
		GameObject go = menu.gameObject;
		menu.CapsuleObject = Obj("Capsules", go);
		menu.CapsulePrefabs = new[] { (GameObject)Resources.Load("ScareCards/ScareCardsCapsule1"), (GameObject)Resources.Load("ScareCards/ScareCardsCapsule2") };
		menu.SelectDotObject = Obj("SelectDots", go);
		menu.SelectDotPrefab = (GameObject)Resources.Load("Choosing/SelectDot");
		// The opened card: hidden until a card is opened; the picture turns on RotateCard, front and back.
		menu.CardTransform = Obj("Card", go).transform;
		menu.RotateCardObject = Obj("RotateCard", menu.CardTransform.gameObject).transform;
		menu.Picture = Add<UITexture>("Picture", menu.RotateCardObject.gameObject);
		menu.PictureBack = Add<UITexture>("PictureBack", menu.RotateCardObject.gameObject);
		menu.ButtonRotate = Add<UIButton>("ButtonRotate", menu.CardTransform.gameObject);
		menu.ButtonRotateBack = Add<UIButton>("ButtonRotateBack", menu.CardTransform.gameObject);
		menu.ButtonRotateBack.gameObject.SetActive(false);
		Obj("ButtonClose", menu.CardTransform.gameObject);
		menu.CardTransform.gameObject.SetActive(false);
	}

	/// <summary>
	/// A capsule of ten cards (from the ScareCard value first): under ScaleObject, HiddenCards holds the key
	/// navigation's targets and Cards the cards, each a cover sprite with a collider, named after its card, over its
	/// picture (a child of the same name), with its NEW banner. NewBanners is indexed by ScareCard value.
	/// </summary>
	static GameObject ScareCardsCapsule(string name, int first)
	{
		ScareCardsCapsule capsule = Add<ScareCardsCapsule>(name);
		GameObject scale = Obj("ScaleObject", capsule.gameObject);
		GameObject hidden = Obj("HiddenCards", scale);
		GameObject cards = Obj("Cards", scale);
		capsule.CardsTransform = cards.transform;
		capsule.NewBanners = new GameObject[(int)ScareCard.COUNT];
		for (int i = first; i < first + 10; i++)
		{
			string card = ((ScareCard)i).ToString();
			Obj(card, hidden);
			UISprite cover = Add<UISprite>(card, cards);
			cover.spriteName = "ScareCard_Locked";
			cover.gameObject.AddComponent<BoxCollider>();
			Add<UISprite>(card, cover.gameObject).spriteName = "ScareCard_" + card;
			capsule.NewBanners[i] = Add<UISprite>("NewBanner", cover.gameObject).gameObject;
		}
		return capsule.gameObject;
	}

	// ---- popups ----

	static GameObject MessageDialog()
	{
		MessagePopup popup = Add<MessagePopup>("MessageDialog");
		SetField(popup, "_contentLabel", Label("Content", popup.gameObject));
		return popup.gameObject;
	}

	static GameObject EnterTextDialog()
	{
		EnterTextPopup popup = Add<EnterTextPopup>("EnterTextPopup");
		GameObject go = popup.gameObject;
		SetField(popup, "_titleLabel", Label("Title", go));
		SetField(popup, "_contentLabel", Label("Content", go));
		foreach (string button in new[] { "yes", "no", "ok" })
		{
			GameObject buttonObject = Obj("Button" + char.ToUpper(button[0]) + button.Substring(1), go);
			SetField(popup, "_" + button + "Button", buttonObject);
			SetField(popup, "_" + button + "ButtonLabel", Label("Label", buttonObject));
		}
		return go;
	}

	static GameObject FullScreenEndLevelImage()
	{
		FullScreenEndLevelImage screen = Add<FullScreenEndLevelImage>("FullScreenEndLevelImage");
		GameObject go = screen.gameObject;
		SetField(screen, "_titleLabel", Label("Title", go));
		SetField(screen, "_contentLabel", Label("Content", go));
		ShowWebPageButton url = Add<ShowWebPageButton>("ButtonUrl", go);
		SetField(screen, "_urlButton", url);
		SetField(screen, "_urlLabel", Label("Label", url.gameObject));
		return go;
	}

	/// <summary>
	/// The buy dialogs: title, content, the cost under its cash icon, the OK or Yes/No buttons, and (for a
	/// power-up) the item's icon.
	/// </summary>
	static GameObject BuyDialog<T>(string name) where T : UIWindow
	{
		T dialog = Add<T>(name);
		GameObject go = dialog.gameObject;
		SetField(dialog, "LabelTitle", Label("Title", go));
		SetField(dialog, "LabelContent", Label("Content", go));
		GameObject cash = Obj("Cash", go);
		SetField(dialog, "CashTransform", cash.transform);
		SetField(dialog, "LabelItemCost", Label("LabelItemCost", cash));
		if (dialog is PopupDialogBuy)
			SetField(dialog, "SpriteItemIcon", Add<UISprite>("ItemIcon", go));
		SetField(dialog, "ButtonOk", Add<UIButton>("ButtonOk", go));
		SetField(dialog, "ButtonYes", Add<UIButton>("ButtonYes", go));
		SetField(dialog, "ButtonNo", Add<UIButton>("ButtonNo", go));
		return go;
	}

	static GameObject ShareDialog()
	{
		SharePopup popup = Add<SharePopup>("ShareDialog");
		foreach (string button in new[] { "ButtonFacebook", "ButtonTwitter", "ButtonEmail", "ButtonClose" })
			Obj(button, popup.gameObject);
		return popup.gameObject;
	}

	/// <summary>
	/// The second-chance popup with its three layouts: the countdown, buying a second chance, buying a coin pack.
	/// It waits closed until a run fails.
	/// </summary>
	static GameObject PopupSaveMe()
	{
		PopupSaveMe popup = Add<PopupSaveMe>("PopupSaveMe");
		GameObject go = popup.gameObject;
		popup.LayoutTimer = Obj("LayoutTimer", go);
		popup.LabelTimerContent = Label("LabelTimerContent", popup.LayoutTimer);
		popup.LabelTimer = Label("LabelTimer", popup.LayoutTimer);
		popup.LayoutBuySecondChance = Obj("LayoutBuySecondChance", go);
		popup.LabelSecondChanceContent = Label("LabelSecondChanceContent", popup.LayoutBuySecondChance);
		popup.LabelSecondChanceCost = Label("LabelSecondChanceCost", popup.LayoutBuySecondChance);
		popup.LayoutBuyCoinPack = Obj("LayoutBuyCoinPack", go);
		popup.LabelCoinPackContent = Label("LabelCoinPackContent", popup.LayoutBuyCoinPack);
		popup.LabelCoinQuantity = Label("LabelCoinQuantity", popup.LayoutBuyCoinPack);
		popup.LabelCoinPrice = Label("LabelCoinPrice", popup.LayoutBuyCoinPack);
		popup.StoreLoading = Add<StoreLoading>("StoreLoading", go);
		popup.StoreLoading.gameObject.SetActive(false);
		go.SetActive(false);
		return go;
	}
}
