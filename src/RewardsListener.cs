/*
 * Relays Upsight rewards and purchases to subscribers through two events. The overloaded OnReceive
 * picks the event by argument type and does nothing when no one has subscribed.
 */
using System;
using UnityEngine;

public class RewardsListener
{
    public event Action<UpsightReward> OnReward;
    public event Action<UpsightPurchase> OnPurchase;

    public void OnReceive(UpsightReward reward)
    {
        if (OnReward != null)
        {
            OnReward(reward);
        }
    }
    public void OnReceive(UpsightPurchase purchase)
    {
        if (OnPurchase != null)
        {
            OnPurchase(purchase);
        }
    }
}
