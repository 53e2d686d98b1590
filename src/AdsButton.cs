/*
 * Turns a Unity Button into an ad gate: a click plays an ad at the adSite placement before the
 * button's own click action runs. InitArgs saves the Button's original onClick event and puts in
 * its place a handler that calls OnPlayAds. The saved event, the "release", is invoked either at
 * once (free, VIP, no site, or interstitial not ready) or later from AdsManager callbacks.
 * Callbacks are accepted only while _isDisplaying is set and the param contains adSite.
 * OnAdsListener reports outcomes to listeners, and the IsEnable and IsFree setters redraw the
 * button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AdsButton : MonoBehaviour, IAdsListener
{

    /// <summary>
    /// Incentive buttons release the original action only after the ad plays to the end. Other
    /// types also release when the ad is closed early or fails to show.
    /// </summary>
    public AdType adType = AdType.Incentive;
    public string adSite = "";
    /// <summary>
    /// Reset to true on every OnEnable; for Incentive buttons OnPlayAds sets it to the ad's
    /// readiness.
    /// </summary>
    private bool _isEnable = true;
    public bool IsEnable
    {
        get
        {
            return _isEnable;
        }
        set
        {
            _isEnable = value;
            // UpdateUI calls InitArgs itself, so setting this before Awake still hooks the button
            // first.
            UpdateUI();
        }
    }
    /// <summary>
    /// When this is null, empty or whitespace, UpdateUI leaves the icon and text alone whatever
    /// IsFree is.
    /// </summary>
    public string freeTitle;
    /// <summary>
    /// When null, the disabled state keeps the normal sprite and uses R.MAT_GRAY instead.
    /// </summary>
    public Sprite disableSprite;

    private Sprite normalSprite;
    private Image adIcon;
    private Text adTxt;
    private string adTitle;
    /// <summary>
    /// Original local position of the text child; the free layout keeps only its y and sets x and z
    /// to 0.
    /// </summary>
    private Vector3 adTxtOffset;

    private Button baseButton;
    /// <summary>
    /// The Button's original onClick event with its listeners, moved here so that they run only
    /// when this component invokes it.
    /// </summary>
    private Button.ButtonClickedEvent onBaseButtonEvent;

    /// <summary>
    /// True only from DisplayAtPosition until the ad closes or fails; IsVaildParams ignores
    /// callbacks while it is false.
    /// </summary>
    private bool _isDisplaying = false;
    /// <summary>
    /// Set by OnAdPlayCompleted; OnAdClosed uses it to choose between CompletedClosed and Closed.
    /// </summary>
    private bool _isFinished = false;

    [System.Serializable]
    public class AdsButtonEvent : UnityEvent<AdEvent>
    {
    }

    public AdsButtonEvent OnAdsListener = new AdsButtonEvent();
    private bool _isFree;
    public bool IsFree
    {
        get { return _isFree; }
        set { _isFree = value; UpdateUI(); }
    }

    private void Awake()
    {
        InitArgs();
        // Asks AdsManager to prepare an ad for this placement as soon as the object wakes.
        AdsManager.ReadyAtPostion(adSite);
    }

    void InitArgs()
    {
        // The null check hooks the button only once. Without it, a second call would save the
        // replacement event and lose the original listeners.
        if (baseButton == null)
        {
            baseButton = GetComponent<Button>();
            if (baseButton == null)
            {
                return;
            }
            // Captured before any override, so UpdateUI can return to the original look.
            normalSprite = baseButton.image.sprite;
            // hook baseButton
            onBaseButtonEvent = baseButton.onClick;
            // Replacing onClick, rather than adding a listener, is what keeps the original action
            // from firing on a plain click.
            baseButton.onClick = new Button.ButtonClickedEvent();
            baseButton.onClick.AddListener(OnBaseButtonClicked);
        }
        if (adIcon == null)
        {
            // Scans direct children only, and each child matches only its first test. An Image
            // makes a child the icon, a LocalizationText takes its KeyString as the title, and a
            // plain Text takes its current text. If no Image child is found, the scan repeats on
            // the next call.
            foreach (Transform child in baseButton.transform)
            {
                if (child.GetComponent<Image>() != null)
                {
                    adIcon = child.GetComponent<Image>();
                    continue;
                }
                if (child.GetComponent<LocalizationText>() != null)
                {
                    var local = child.GetComponent<LocalizationText>();
                    adTxt = local; adTxtOffset = child.localPosition;
                    adTitle = local.KeyString;
                    continue;
                }
                if (child.GetComponent<Text>() != null)
                {
                    adTxt = child.GetComponent<Text>();
                    adTxtOffset = child.localPosition;
                    adTitle = adTxt.text;
                    continue;
                }
            }
        }
    }

    public string AdSite
    {
        get
        {
            return adSite;
        }
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnEnable()
    {
        Debug.Log($"AdsButton: OnEnable {adSite}");
        // A listener is registered only while the object is enabled, so ad callbacks reach
        // disabled buttons only through OnDestroy's window.
        AdsManager.AddListeners(this);
        AdsManager.ReadyAtPostion(adSite);
        _isFinished = false;
        _isDisplaying = false;
        // Resets the state left over from an earlier ad and redraws the button as enabled.
        IsEnable = true;
    }

    private void OnDisable()
    {
        Debug.Log($"AdsButton: OnDisable {adSite}");
        // The flags are cleared as well, so that an ad still showing when the object was disabled
        // cannot release the action after it is enabled again.
        AdsManager.RemoveListeners(this);
        _isFinished = false;
        _isDisplaying = false;
    }

    private void OnDestroy()
    {
        Debug.Log($"AdsButton: OnDestroy {adSite}");
        AdsManager.RemoveListeners(this);
    }

    // 原先按钮的点击回调函数
    void OnBaseButtonClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        OnPlayAds();
    }

    /// <summary>
    /// 激励视频：只有在条件允许的情况下，自动监听后续回调，
    /// 平台未准备就绪（包括资源没有准备好）的情况下，触发回调
    /// 插屏视频：即使没有准备好，也会触发，受控制器独立决定。
    /// 其他情况，直接触发回调。
    /// </summary>
    public void OnPlayAds()
    {
        _isFinished = false;
        _isDisplaying = false;
        // Readiness is read once and used both for the interstitial shortcut and for the Incentive
        // enabled state.
        var isReady = AdsManager.AvailableAtPosition(adSite);
        // Releases at once for a VIP interstitial, a free button, a blank site, or an interstitial
        // that is not ready. For example, an Incentive button that is not free, has site "shop"
        // and is not ready goes to the else branch: it is greyed and nothing is invoked.
        if ((adType == AdType.Interstitial && GameControl.IsVip) || IsFree || string.IsNullOrWhiteSpace(adSite) || (adType == AdType.Interstitial && !isReady))
        {
            // 【没有激励视频、是VIP或者提示】：数据统计统一在OnBaseButtonClicked后进行统计。
            // 激励视频没有准备好：由方法内部判定是否触发点击。
            onBaseButtonEvent?.Invoke();
            // A free Incentive button acts as if the ad was watched, raising Completed and then
            // CompletedClosed at once.
            if (adType == AdType.Incentive && IsFree)
            {
                OnAdsListener.Invoke(AdEvent.Completed);
                OnAdsListener.Invoke(AdEvent.CompletedClosed);
            }
        }
        else
        {
            if (adType == AdType.Incentive)
            {
                IsEnable = isReady;
            }
            if (isReady)
            {
                // The flag is set before DisplayAtPosition, so callbacks raised during that call
                // already pass IsVaildParams.
                _isDisplaying = true;
                AdsManager.DisplayAtPosition(adSite, null);
            }
        }
    }

    private void UpdateUI()
    {
        InitArgs();
        Debug.Log($"AdsButton::UpdateUI: IsEnable: {IsEnable} IsFree: {IsFree}");

        // Three looks: enabled uses the normal sprite; disabled uses disableSprite if there is
        // one, otherwise the normal sprite with the grey material.
        if (IsEnable)
        {
            baseButton.image.overrideSprite = normalSprite;
            baseButton.image.material = baseButton.image.defaultMaterial;
        }
        else if (disableSprite != null)
        {
            baseButton.image.overrideSprite = disableSprite;
            baseButton.image.material = baseButton.image.defaultMaterial;
        }
        else
        {
            baseButton.image.overrideSprite = normalSprite;
            baseButton.image.material = R.MAT_GRAY;
        }
        // The free layout swap needs an icon, a text and a non-blank freeTitle; if any is missing,
        // only the sprite state above changes.
        if (adIcon != null && adTxt != null && !string.IsNullOrWhiteSpace(freeTitle))
        {
            if (IsFree)
            {
                adIcon.gameObject.SetActive(false);
                adTxt.transform.localPosition = new Vector3(0, adTxtOffset.y, 0);
                adTxt.text = freeTitle;
            }
            else
            {
                adIcon.gameObject.SetActive(true);
                adTxt.transform.localPosition = adTxtOffset;
                adTxt.text = adTitle;
            }
        }
    }
    private bool IsVaildParams(string param)
    {
        // A case-insensitive substring match, so a param of "Reward_Shop" is accepted for an
        // adSite of "shop". Matching also requires that this button started the display.
        if (_isDisplaying && param.IndexOf(adSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return true;
        }
        return false;
    }
    #region IAdsListener
    public void OnAdAvailable(string param)
    {
    }

    public void OnAdClicked(string param)
    {
    }

    public void OnAdImpressed(string param)
    {
    }

    public void OnAdShowFailed(string param)
    {
        if (!IsVaildParams(param))
        {
            return;
        }
        _isFinished = false;
        _isDisplaying = false;
        // On a failed show, non-Incentive buttons still release the action; Incentive buttons only
        // report Faild.
        if (adType != AdType.Incentive)
        {
            onBaseButtonEvent?.Invoke();
        }
        OnAdsListener.Invoke(AdEvent.Faild);
    }

    public void OnAdClosed(string param)
    {
        if (!IsVaildParams(param))
        {
            return;
        }
        // After a completed ad the release already happened in OnAdPlayCompleted, so closing
        // releases only when the ad was not finished and the button is not Incentive.
        if (!_isFinished && adType != AdType.Incentive)// 激励视频必须完整播放才能转换为释放
        {
            onBaseButtonEvent?.Invoke();
        }
        if (_isFinished)
        {
            OnAdsListener.Invoke(AdEvent.CompletedClosed);
        }
        else
        {
            OnAdsListener.Invoke(AdEvent.Closed);
        }
        // Clearing both flags makes any further callbacks for this ad be ignored.
        _isFinished = false;
        _isDisplaying = false;
    }

    public void OnAdPlayCompleted(string param)
    {
        if (!IsVaildParams(param))
        {
            return;
        }
        // _isDisplaying stays true here so that the later close callback is still accepted and
        // reports CompletedClosed.
        _isFinished = true;
        // Completion releases the original action for every ad type.
        onBaseButtonEvent?.Invoke();
        OnAdsListener.Invoke(AdEvent.Completed);
    }
    #endregion
}
