using System;

/// <summary>
/// The 20 scare cards, in collection order: ScareCardsCapsule1 holds 0-9 (top row 0-4, bottom row
/// 5-9), ScareCardsCapsule2 holds 10-19 (top row 10-14, bottom row 15-19). The value indexes
/// ScareCardsCapsule.NewBanners, the name is the card's sprite name and is stored in the save.
/// </summary>
public enum ScareCard
{
	EdnaPickett,
	HowardLane,
	MabelKorb,
	OttoVance,
	DorothyNewbern,
	IrisDalton,
	LeoHarmon,
	NoraBlythe,
	WalterQuince,
	CarlJohnson,
	FrankMcCay,
	GretaSolberg,
	HugoMarsh,
	LenaOkafor,
	VictorPell,
	RajKapoor,
	SylviaDunne,
	TheoBrandt,
	UrsulaFenn,
	ZoeWhitlock,
	COUNT,
	NONE,
}
