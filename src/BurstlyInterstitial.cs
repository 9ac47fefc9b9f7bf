/*
 * An interstitial whose ad query targets the zone chosen in the inspector through Zone.
 */
using UnityEngine;

public class BurstlyInterstitial : Interstitial
{
    public BurstlyIds.ZoneIdTypes Zone;

    protected override void CreateAdQuery()
    {
        _query = new BurstlyAdQuery(Zone);
    }
}
