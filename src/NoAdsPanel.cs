/*
 * Purchase dialog for the no-ads product. Start shows the localized price and subscribes to
 * purchase events, OnDestroy unsubscribes, and the panel hides itself once that product's purchase
 * is reported.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NoAdsPanel : PanelBase<NoAdsPanel>
{
	public Text price;
	void Start()
	{
		IAPManager.Instance.OnIapPurchased += OnIapPurchased;
		price.text = string.Format(Reses.LocalString("IDS_NoAdsBuyOnly"), IapIds.NoAds.Price);
	}

	void OnDestroy()
	{
		IAPManager.Instance.OnIapPurchased -= OnIapPurchased;
	}
	
	void OnIapPurchased(IapId iapId)
	{
		if(iapId.Equals(IapIds.NoAds))
		{
			Hide();
		}
	}

	void Update()
	{
	}

	public void OnPayClicked()
	{
		AudioManager.PlayEffect("Sound/sound001");
		IAPManager.Instance.BuyProductID(IapIds.NoAds);
	}
}
