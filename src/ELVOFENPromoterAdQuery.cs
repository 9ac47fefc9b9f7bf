/*
 * Shows a promoter ad on construction; IsDone stays false while the binding is waiting.
 */
using UnityEngine;

public class ELVOFENPromoterAdQuery : AdQuery
{
    public ELVOFENPromoterAdQuery(ELVOFENPromoterBinding.AdType type)
    {
        ELVOFENPromoterBinding.Instance.ShowAd(type);
    }

    public override bool IsDone 
    {
        get { return !ELVOFENPromoterBinding.Instance.isWaitingELVOFEN; }
    }
}
