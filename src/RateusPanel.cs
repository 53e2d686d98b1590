/*
 * Prompt that plays the button sound, asks AdsManager to show the rating flow and closes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateusPanel : PanelBase<RateusPanel>
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}

	public void OnRateusClicked()
	{
		AudioManager.PlayEffect("Sound/sound001");

		AdsManager.ShowRateus();

		Hide();
	}
}
