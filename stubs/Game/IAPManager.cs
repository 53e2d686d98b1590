// Stand-in for the store (in-app purchases), not the real SDK: every purchase answers unpaid.
using System.Collections;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

public class IAPManager : Mono_Singleton_DontDestroyOnLoad<IAPManager>
{
    public event System.Action<IapId> OnIapPurchased;
    // Longer than LoadingPanel's 5 s, so its force-close button can be reached while waiting.
    const float StoreWait = 8f;
    int pending;

    public void BuyProductID(IapId id)
    {
        int ticket = ++pending;
        var loading = PanelBase<LoadingPanel>.Instance;
        loading.Show();
        StartCoroutine(Answer(id, loading, ticket));
    }

    IEnumerator Answer(IapId id, LoadingPanel loading, int ticket)
    {
        yield return new WaitForSeconds(StoreWait);
        if (ticket == pending && loading != null && loading.IsVisible) loading.Hide();
        Debug.Log($"IAPManager: purchase of {id} failed (stand-in store, unpaid)");
    }

    public void RestorePurchases()
    {
        Debug.Log("IAPManager: restore found no purchases");
    }

    // The stand-in store has no catalogue.
    public string GetPrice(IapId id)
    {
        return "$0.99";
    }

    // Tests only: the one way to record a purchase.
    internal void CompletePurchaseForTest(IapId id)
    {
        if (!Caches.info.IApPurchases.Contains(id)) Caches.info.IApPurchases.Add(id);
        Caches.Save();
        OnIapPurchased?.Invoke(id);
    }
}
