// Stand-in for the publisher's (ELVOFEN) cross-promotion interstitials. No ad is served here: an ad
// asked for is dismissed at once, so nothing is left waiting.
using UnityEngine;

/// <summary>
/// Shows the publisher's promotion ads.
/// </summary>
public class ELVOFENPromoterBinding
{
	/// <summary>Which promotion: the boot sponsor screen or an interstitial.</summary>
	public enum AdType
	{
		Sponsor,
		Interstitial
	}

	private static ELVOFENPromoterBinding s_instance;

	/// <summary>True while an ad is on screen.</summary>
	public bool isWaitingELVOFEN;

	public static ELVOFENPromoterBinding Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new ELVOFENPromoterBinding();
			return s_instance;
		}
	}

	/// <summary>
	/// Shows an ad of that type: there is none, so it is over at once.
	/// </summary>
	public void ShowAd(AdType type)
	{
		isWaitingELVOFEN = false;
		Debug.Log("ELVOFENPromoter stand-in: " + type + " ad dismissed (no ad served)");
	}
}
