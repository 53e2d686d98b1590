/*
 * Settings popup that opens with a vertical stretch and closes itself after five seconds without
 * use. Show sets the height scale to zero and starts showTick, which Update advances each frame.
 * lastTick holds the time of the last interaction; the sound, restore, game centre and privacy
 * handlers refresh it to extend the timeout. Purchases trigger UpdateUI through a subscription
 * that OnDestroy removes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingPanel : MonoBehaviour
{
    public GameObject root;
    public Button sound;
    public Button recoveryAds;
    public Button gameCenter;
    public Button gdrp;

    /// <summary>
    /// Zero means hidden or never shown, which disables the auto-hide check.
    /// </summary>
    private float lastTick;

    private float overshootTime = 0.15F;
    private float settleTime = 0.1F;
    /// <summary>
    /// Negative means no open animation is running.
    /// </summary>
    private float showTick = -1.0F;

    void Start()
    {
        lastTick = 0;
        root.SetActive(false);
        gdrp.gameObject.SetActive(GameControl.IsEnableGDRP);
        recoveryAds.gameObject.SetActive(false);
        gameCenter.gameObject.SetActive(false);
        IAPManager.Instance.OnIapPurchased += OnIapPurchased;
    }

    void OnDestroy()
    {
        IAPManager.Instance.OnIapPurchased -= OnIapPurchased;
    }

    void OnIapPurchased(IapId id)
    {
        UpdateUI();
    }

    void Update()
    {
        // Example: shown at Time.time 10, the panel hides on the first frame after 15 unless a
        // button click moves lastTick forward.
        if (lastTick > 0 && Time.time > lastTick + 5.0F) Hide();

        if (showTick >= 0)
        {
            showTick += Time.deltaTime;
            // The vertical scale overshoots to 1.2 in overshootTime (0.15s) and eases back to 1 in
            // settleTime (0.1s); Sqrt makes each half fast at first.
            if (showTick < overshootTime)
            {
                // Example: showTick 0.0375 gives f 0.25, Sqrt 0.5 and a y scale of 0.6.
                float f = showTick / overshootTime;
                root.transform.localScale = new Vector3(1, Mathf.Lerp(0, 1.2F, Mathf.Sqrt(f)), 1);
            }
            else if (showTick < overshootTime + settleTime)
            {
                float f = (showTick - overshootTime) / settleTime;
                root.transform.localScale = new Vector3(1, Mathf.Lerp(1.2F, 1, Mathf.Sqrt(f)), 1);
            }
            else
            {
                showTick = -1;
            }   
        }

    }

    public void Show()
    {
        root.SetActive(true);
        UpdateUI();

        lastTick = Time.time;
        showTick = 0.0F;
        root.transform.localScale = new Vector3(1, 0, 1);
    }

    public void Hide()
    {
        root.SetActive(false);
        lastTick = 0.0F;
        showTick = -1.0F;
    }

    private void UpdateUI()
    {
        // The Sound preference defaults to 1 when unset, which shows btn_music1.
        if (PlayerPrefs.GetInt("Sound", 1) == 1)
        {
            sound.image.overrideSprite = Resources.Load<Sprite>("UI/btn_music1");
        }
        else
        {
            sound.image.overrideSprite = Resources.Load<Sprite>("UI/btn_music2");
        }
    }

    public void OnSettingClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        if (root.activeSelf) Hide();
        else Show();
    }

    public void OnSoundClicked()
    {
        lastTick = Time.time;
        AudioManager.PlayEffect("Sound/sound001");
        // Flips the volume between 1 and 0, for example 1 becomes 0.
        int newVolume = 1 - AudioManager.PrefsVolume;
        AudioManager.PrefsVolume = newVolume;
        AudioManager.Volume = newVolume;
        UpdateUI();
    }

    public void OnRecoverAdsClicked()
    {
        lastTick = Time.time;
        AudioManager.PlayEffect("Sound/sound001");
        IAPManager.Instance.RestorePurchases();
    }

    public void OnGameCenterClicked()
    {
        lastTick = Time.time;
        AudioManager.PlayEffect("Sound/sound001");
       
        GameCenterManager.GetInstance().ShowAchievements();
    }

    public void OnGdrpClicked()
    {
        lastTick = Time.time;
        AudioManager.PlayEffect("Sound/sound001");
        Application.OpenURL("https://selrito.com/privacy");
    }

    public void OnNoadsClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        NoAdsPanel.Instance.Show();
    }
}
