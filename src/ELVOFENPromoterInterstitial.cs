/// <summary>
/// Interstitial whose ad query is built for the ad Type set on this component.
/// </summary>
public class ELVOFENPromoterInterstitial : Interstitial
{
    public ELVOFENPromoterBinding.AdType Type;

    protected override void CreateAdQuery()
    {
        _query = new ELVOFENPromoterAdQuery(Type);
    }
}
