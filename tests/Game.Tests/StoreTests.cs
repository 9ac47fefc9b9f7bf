/*
 * Store, popup and scare card screens are tested on a save that StartOn edits and then reloads the
 * scene for. Steps are sent as keys or messages through Do, and coins, second chances and boost
 * levels are read back from GameData through the Coins and Chances shortcuts. Show's text tree is
 * searched for labels, and Count counts repeated objects in it. Billing is driven through
 * AmazonIAPManager's simulated items and events, and every test that adds a handler or items
 * removes them again in a finally block.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StoreTests : Run
{
	/// <summary>
	/// Path prefix of the cards inside the first scare card capsule. It is joined with a card name
	/// to form the target of OnSelectClicked.
	/// </summary>
	const string kCards = "UI Root/ScareCards/Capsules/ScareCardsCapsule1(Clone)/ScaleObject/Cards/";

	/// <summary>
	/// The scene on a save of player level 7 with the free first levels of five boosts, as level-ups give them.
	/// </summary>
	void StartOn(string scene, int coins, int secondChances = 0, bool offline = false)
	{
		Start(scene, offline);
		// Level 6 here is shown as "7" on the Store's level label.
		GameData.Instance.GetCurrentCharacterLevelProgression().Level = 6;
		// Each of the first five boosts is set to level 0, which is the free first level the
		// summary mentions.
		for (int i = 0; i < 5; i++)
			GameData.Instance.CurrentPlayerData.BoostUnlockLevel[i] = 0;
		GameData.Instance.CurrentPlayerData.Coins = coins;
		GameData.Instance.CurrentPlayerData.SecondChanceCount = secondChances;
		// Only the ScareCards scene gets three unlocked cards, with FrankMcCay marked as new, so
		// exactly one new banner is expected there.
		if (scene == "ScareCards")
		{
			GameData.Instance.CurrentPlayerData.UnlockedScareCards.AddRange(new[] { ScareCard.EdnaPickett, ScareCard.HowardLane, ScareCard.FrankMcCay });
			GameData.Instance.CurrentPlayerData.NewUnlockedScareCards.Add(ScareCard.FrankMcCay);
		}
		// The scene is loaded again so that its UI is built from the edited save and not from the
		// one Start read.
		EngineHost.LoadScene(scene);
		Do("wait 1");
	}

	void StartStore(int coins, int secondChances = 0, bool offline = false)
	{
		StartOn("Store", coins, secondChances, offline);
	}

	static int Coins { get { return GameData.Instance.CurrentPlayerData.Coins; } }

	static int Chances { get { return GameData.Instance.CurrentPlayerData.SecondChanceCount; } }

	static int Count(string text, string part)
	{
		// Splitting on the part gives one more piece than there are matches. "aXbXc" split on "X"
		// gives 3 pieces, so the count is 2.
		return text.Split(new[] { part }, System.StringSplitOptions.None).Length - 1;
	}

	[Fact]
	public void StoreShowsTheSaveBuildsEachTabAndBrowses()
	{
		StartStore(1234, 3);
		string shown = Show();
		Assert.Contains("LabelLevel [label \"7\"]", shown);
		Assert.Contains("LabelCoinCount [label \"1,234\"]", shown);
		Assert.Contains("LabelSecondChanceCount [label \"3\"]", shown);
		Assert.Equal(12, Count(shown, "StoreBoostCapsule(Clone)"));
		Assert.Contains("LabelTitle [label \"Magnet 2\"]", shown);
		Do("key RightArrow\nwait 1");
		// After one RightArrow the second dot is the selected one. Carriage returns are removed so
		// the two-line match works on any line ending.
		Assert.Contains("SelectDot(Clone) [sprite dot_not_selected]\n      SelectDot(Clone) [sprite dot_selected]", Show().Replace("\r", ""));
		Do("send Store OnTabSecondChancesClicked");
		shown = Show();
		// Switching tabs removes every boost capsule and shows the second-chance items.
		Assert.Equal(0, Count(shown, "StoreBoostCapsule(Clone)"));
		Assert.Contains("LabelTitle [label \"5 Second Chances\"]", shown);
		Assert.Contains("TabItem\n      Button [sprite Store_Tab_Selected]", shown.Replace("\r", ""));
	}

	[Fact]
	public void BoostBoughtWithCoinsIsShownAndKeptAfterANewStart()
	{
		StartStore(5000);
		// The level-2 capsules follow the six level-1 ones: the seventh is Magnet 2 (500 coins).
		Do("key RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nwait 1\nkey Return\nwait 1");
		// Buying Magnet 2 at 500 coins: 5000 − 500 = 4500. The stored Magnet level goes from 0 to
		// 1.
		Assert.Equal(4500, Coins);
		Assert.Equal(1, GameData.Instance.CurrentPlayerData.BoostUnlockLevel[(int)PowerupType.Magnet]);
		Assert.Contains("LabelCoinCount [label \"4,500\"]", Show());
		Do("key Escape\nwait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// The purchase must already be on disk, since NewProcess drops the in-memory save before
		// the second Start.
		NewProcess();
		Start("Store");
		Assert.Equal(4500, Coins);
		Assert.Equal(1, GameData.Instance.CurrentPlayerData.BoostUnlockLevel[(int)PowerupType.Magnet]);
	}

	[Fact]
	public void TooFewCoinsShowsThePopupAndOkGivesSweepingBack()
	{
		// 499 is one coin short of the 500 the Magnet 2 capsule costs.
		StartStore(499);
		// The menu is fetched before buying so that canSweep can be checked while the popup is
		// open and again after OK.
		StoreMenu menu = (StoreMenu)Object.FindObjectOfType(typeof(StoreMenu));
		Do("key RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nwait 1\nkey Return\nwait 1");
		Assert.True(PopupMenu.PopupActive);
		Assert.False(menu.canSweep);
		Assert.Contains("[label \"Not enough coins\"]", Show());
		Assert.Equal(499, Coins);
		Assert.Equal(0, GameData.Instance.CurrentPlayerData.BoostUnlockLevel[(int)PowerupType.Magnet]);
		Do("send PopupMenuSingleton ClickOnOk\nwait 1");
		Assert.True(menu.canSweep);
	}

	[Fact]
	public void BoostLevelOnlyRises()
	{
		StartStore(0);
		GameData.Instance.IncreaseBoostItemLevel(PowerupType.Magnet, 2);
		GameData.Instance.IncreaseBoostItemLevel(PowerupType.Magnet, 1);
		Assert.Equal(2, GameData.Instance.CurrentPlayerData.BoostUnlockLevel[(int)PowerupType.Magnet]);
	}

	[Fact]
	public void SecondChancesAreBoughtWithCoinsUntilTheyRunShort()
	{
		StartStore(1000, 1);
		Do("send Store OnTabSecondChancesClicked\nkey Return\nwait 1");
		// The first item costs 200 for 1 chance: 1000 − 200 = 800 coins, and 1 + 1 = 2 chances.
		Assert.Equal(2, Chances);
		Assert.Equal(800, Coins);
		Do("key RightArrow\nwait 1\nkey Return\nwait 1");
		// The next item costs 800 for 5 chances: 800 − 800 = 0 coins, and 2 + 5 = 7 chances.
		Assert.Equal(7, Chances);
		Assert.Equal(0, Coins);
		// Buying the same item again with 0 coins is refused. The chances stay at 7 and the popup
		// opens.
		Do("key Return\nwait 1");
		Assert.Equal(7, Chances);
		Assert.True(PopupMenu.PopupActive);
		Do("send PopupMenuSingleton ClickOnOk");
	}

	[Fact]
	public void BankTabAsksBillingWhichOffersNothing()
	{
		StartStore(0);
		Do("send Store OnTabBankClicked\nwait 1");
		// Without any simulated items, the bank tab shows the unavailable popup and builds no coin
		// pack capsules.
		Assert.True(PopupMenu.PopupActive);
		Assert.Contains("[label \"Store unavailable\"]", Show());
		Assert.Equal(0, Count(Show(), "StoreIAPCapsule(Clone)"));
		Do("send PopupMenuSingleton ClickOnOk");
	}

	[Fact]
	public void CoinPackPricesComeFromBillingAndAPurchaseIsRefusedWhileOneIsPending()
	{
		int failures = 0;
		System.Action<string> failed = sku => failures++;
		AmazonIAPManager.purchaseFailedEvent += failed;
		// One price has no currency sign and one has a dollar sign. The check below shows that the
		// dollar price is still listed.
		AmazonIAPManager.SimulateItems(new AmazonItem { sku = "coinpack_small", price = "1.49" }, new AmazonItem { sku = "coinpack_large", price = "$5.49" });
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// The invariant culture fixes number formatting for the price labels, and the finally
		// block restores the caller's culture.
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		try
		{
			StartStore(0);
			Do("send Store OnTabBankClicked\nwait 1");
			// A price in a currency other than the device's still lists the packs.
			Assert.Contains("LabelPrice [label \"$5.49\"]", Show());
			GameObject capsule = GameObject.Find("StoreIAPCapsule(Clone)");
			capsule.SendMessage("OnBuyClicked", SendMessageOptions.RequireReceiver);
			// Two clicks in a row. After the wait exactly one failure has been reported, the
			// loading indicator is gone and no coins were added.
			capsule.SendMessage("OnBuyClicked", SendMessageOptions.RequireReceiver);
			Assert.NotNull(GameObject.Find("UI Root/Store/StoreLoading"));
			Do("wait 1");
			Assert.Equal(1, failures);
			Assert.Null(GameObject.Find("UI Root/Store/StoreLoading"));
			Assert.Equal(0, Coins);
			Do("key Return");
			// A successful small pack adds 1000 coins to the 0 the save started with.
			AmazonIAPManager.SimulatePurchaseSucceeded("coinpack_small");
			Assert.Equal(1000, Coins);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
			AmazonIAPManager.purchaseFailedEvent -= failed;
			AmazonIAPManager.ClearSimulated();
		}
	}

	[Fact]
	public void OfflineBankTabIsRefusedBeforeBillingIsAsked()
	{
		int answers = 0;
		System.Action failed = () => answers++;
		System.Action<System.Collections.Generic.List<string>, System.Collections.Generic.List<AmazonItem>> finished = (a, b) => answers++;
		AmazonIAPManager.itemDataRequestFailedEvent += failed;
		AmazonIAPManager.itemDataRequestFinishedEvent += finished;
		try
		{
			StartStore(0, 0, true);
			Do("send Store OnTabBankClicked\nwait 1");
			// Offline, an alert appears. Both billing event counters stay at 0, which shows that
			// item data was never requested.
			Assert.True(EtceteraAndroid.IsAlertShowing);
			Assert.Equal(0, answers);
			Assert.Equal(0, Count(Show(), "StoreIAPCapsule(Clone)"));
			Do("send EtceteraAndroidManager alertButtonClicked OK");
			Assert.False(EtceteraAndroid.IsAlertShowing);
			// Enter, and Up from the tab row, find no capsule on the empty tab.
			Do("key Return\nkey DownArrow\nkey UpArrow");
			// These keys on the empty tab must not raise any exception in the engine.
			Assert.Empty(EngineHost.Exceptions);
		}
		finally
		{
			AmazonIAPManager.itemDataRequestFailedEvent -= failed;
			AmazonIAPManager.itemDataRequestFinishedEvent -= finished;
		}
	}

	[Fact]
	public void BackGoesToTheMainMenuAndTheDebugGiftIsHiddenButSaved()
	{
		StartStore(0);
		// The debug menu is absent from the shown tree, yet its handler can still be sent.
		Assert.DoesNotContain("DebugMenu", Show());
		Do("send Store OnDebugGiveMoneyClicked");
		Assert.Equal(1000, Coins);
		// The gift is written to savegamedata.xml at once, without leaving the Store.
		Assert.Contains("<Coins>1000</Coins>", File.ReadAllText(Path.Combine(DataFolder, "savegamedata.xml")));
		Do("send Store OnBackClicked\nwait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void PopupMenuAndMessagePopupAnswerAndClose()
	{
		StartStore(0);
		bool? answer = null;
		PopupMenu.ShowPopup("StoreNoEnoughCoinTitle", "CoinPacksUnavailableMessage", (bool yes) => answer = yes);
		Do("wait 1");
		Assert.Contains("ButtonYes", Show());
		Do("key Escape\nwait 1");
		// Escape answers the popup with false and closes it.
		Assert.False(answer.Value);
		Assert.False(PopupMenu.PopupActive);
		bool closed = false;
		// The popup is shown for 2 seconds. After 1 + 1.5 seconds of waiting it has closed and run
		// its callback.
		MessagePopup.ShowPopup("Popup_SaveMe_ContentTimer", 2f, () => closed = true);
		Do("wait 1");
		Assert.Contains("PopupMessage\n    Content [label \"Use a second chance?\"]", Show().Replace("\r", ""));
		Do("wait 1.5");
		Assert.True(closed);
		// This overload puts the number 3 into the stage message.
		MessagePopup.ShowPopup("CA_Message_Stage", null, 3);
		Do("wait 1");
		Assert.Contains("[label \"Stage 3\"]", Show());
	}

	[Fact]
	public void DialogsShowTheirTextAndAnswer()
	{
		StartStore(0);
		string entered = null;
		EnterTextPopup.ShowPopup("TwitterPopup_Header", "TwitterMessageLengthError", "ButtonSend", "ButtonCancel", (bool yes, string text) => entered = yes + " " + text);
		Do("wait 1\nsend EnterTextPopup ClickOnYes");
		// The callback receives true and the text of the field, which holds the localized message
		// given as the second key.
		Assert.Equal("True The message is too long.", entered);
		FullScreenEndLevelImage.ShowScreen("Title", "", "", "http://example.org/page");
		Do("wait 1");
		// The page address passed to ShowScreen ends up on the ShowWebPageButton.
		Assert.Equal("http://example.org/page", ((ShowWebPageButton)Object.FindObjectOfType(typeof(ShowWebPageButton)))._webPage);
		Assert.Null(GameObject.Find("FullScreenEndLevelImageSingleton/Content"));
		Do("send FullScreenEndLevelImageSingleton Dispose\nwait 1");
		Assert.True(FullScreenEndLevelImage.Instance.IsClosed);
		bool? bought = null;
		// TimeBonus picks the time tally sprite for the item icon.
		PopupDialogBuy.ShowPopup("Title", PowerupType.TimeBonus, "Content", "800", (bool yes) => bought = yes);
		Do("wait 1");
		Assert.Contains("ItemIcon [sprite TallyBox_Time]", Show());
		Do("send PopupMenuBuySingleton ClickOnYes");
		Assert.True(bought.Value);
		PopupDialogBuyMonster.ShowPopup("Title", GameManager.Characters.Sulley, "Content", "1500", (bool yes) => bought = yes);
		Do("wait 1\nsend PopupMenuBuyMonsterSingleton ClickOnNo");
		Assert.False(bought.Value);
	}

	[Fact]
	public void ShareGoesThroughTheSocialStandInsAndTheMailComposer()
	{
		StartStore(0);
		bool closed = false;
		SharePopup.ShowPopup(() => closed = true);
		Do("wait 1\nsend PopupShare ClickFacebook");
		// The share post gets the store link that is checked below.
		Assert.Equal("http://store.example/app", SellariaFacebookWrapper.FB_Command_PostScore.Link);
		Do("wait 1\nsend PopupShare ClickTwitter\nwait 1");
		Assert.Contains("http://store.example/app\"]", Show());
		Do("send EnterTextPopup ClickOnYes\nwait 1\nsend PopupShare ClickEmail\nwait 1");
		// The mail subject names Chase Archie, the minigame NewProcess sets.
		Assert.Equal("New high score in Chase Archie", EtceteraAndroid.MailSubject);
		Do("send PopupShare ClickClose\nwait 1");
		Assert.True(closed);
	}

	[Fact]
	public void SaveMeCountsDownThenUsesOrBuysASecondChance()
	{
		StartStore(300, 1);
		string result = null;
		PopupSaveMe.ShowPopup(5, () => result = "accept", () => result = "decline");
		Do("wait 1.5");
		// After 1.5 of the 5 seconds the timer shows 4. Letting it run out calls decline.
		Assert.Contains("LabelTimer [label \"4\"]", Show());
		Do("wait 4");
		Assert.Equal("decline", result);
		PopupSaveMe.ShowPopup(5, () => result = "accept", () => result = "decline");
		Do("wait 0.5\nsend PopupSaveMeSingleton OnSaveMeClicked");
		Assert.Equal("accept", result);
		// With one chance in hand, Save Me accepts and takes no coins.
		Assert.Equal(300, Coins);
		GameData.Instance.CurrentPlayerData.SecondChanceCount = 0;
		PopupSaveMe.ShowPopup(5, () => result = "accept2", () => result = "decline");
		Do("wait 0.5\nsend PopupSaveMeSingleton OnSaveMeClicked");
		// With no chances left, the popup offers one for 200 coins.
		Assert.Contains("LabelSecondChanceCost [label \"200\"]", Show());
		Do("send PopupSaveMeSingleton OnBuySecondChanceClicked");
		Assert.Equal("accept2", result);
		// 300 − 200 = 100 coins, and the chance count reads 1.
		Assert.Equal(100, Coins);
		Assert.Equal(1, Chances);
	}

	[Fact]
	public void SaveMeCoinPackWaitsForBillingsPriceThenBuysTheSecondChance()
	{
		StartStore(50);
		int failures = 0;
		System.Action<string> failed = sku => failures++;
		AmazonIAPManager.purchaseFailedEvent += failed;
		AmazonIAPManager.SimulateItems(new AmazonItem { sku = "coinpack_small", price = "1.49" });
		try
		{
			string result = null;
			PopupSaveMe.ShowPopup(5, () => result = "accept", () => result = "decline");
			// With 50 coins the 200-coin chance cannot be bought, so the popup offers the coin
			// pack at billing's price.
			Do("wait 0.5\nsend PopupSaveMeSingleton OnSaveMeClicked\nsend PopupSaveMeSingleton OnBuySecondChanceClicked\nwait 1");
			Assert.Contains("LabelCoinPrice [label \"1.49\"]", Show());
			Do("send PopupSaveMeSingleton OnBuyCoinPackClicked\nwait 1");
			// Billing answers unpaid: the popup goes on waiting.
			Assert.Equal(1, failures);
			Assert.Null(result);
			AmazonIAPManager.SimulatePurchaseSucceeded("coinpack_small");
			Assert.Equal("accept", result);
			// 50 + 1000 from the pack − 200 for the chance = 850 coins, with 1 chance.
			Assert.Equal(850, Coins);
			Assert.Equal(1, Chances);
		}
		finally
		{
			AmazonIAPManager.purchaseFailedEvent -= failed;
			AmazonIAPManager.ClearSimulated();
		}
	}

	[Fact]
	public void ScareCardsShowUnlockedAndNewCardsAndOpenAndFlipOne()
	{
		// Set before the scene starts, so the last Escape returns to MainMenu.
		ScareCardsSelection.LastSceneName = "MainMenu";
		StartOn("ScareCards", 0);
		string shown = Show().Replace("\r", "");
		Assert.Contains("Cards\n            EdnaPickett\n", shown);
		Assert.Contains("MabelKorb [sprite ScareCard_Locked]", shown);
		Assert.Equal(1, Count(shown, "NewBanner"));
		// Showing the cards empties the list of newly unlocked ones.
		Assert.Empty(GameData.Instance.CurrentPlayerData.NewUnlockedScareCards);
		Do("send ScareCardsCapsule1(Clone) OnSelectClicked " + kCards + "MabelKorb\nwait 1");
		// Selecting a locked card opens nothing.
		Assert.Null(GameObject.Find("UI Root/ScareCards/Card"));
		Do("send ScareCardsCapsule1(Clone) OnSelectClicked " + kCards + "EdnaPickett\nwait 2");
		Assert.NotNull(GameObject.Find("UI Root/ScareCards/Card/RotateCard/Picture").GetComponent<UITexture>().mainTexture);
		Do("send ScareCards OnRotateCardClicked\nwait 3");
		// The absolute dot product is 1 when two rotations match, whatever the quaternion's sign,
		// so this checks a half turn about Y.
		Assert.Equal(1f, Mathf.Abs(Quaternion.Dot(Quaternion.Euler(0f, 180f, 0f), GameObject.Find("UI Root/ScareCards/Card/RotateCard").transform.rotation)), 3);
		Assert.NotNull(GameObject.Find("UI Root/ScareCards/Card/ButtonRotateBack"));
		Do("key Escape\nwait 1");
		Assert.Null(GameObject.Find("UI Root/ScareCards/Card"));
		// The first Escape closes the card and the second leaves the scene.
		Do("key Escape\nwait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}
}
