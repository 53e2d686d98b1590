/*
 * A home page-view card for one theme. UpdateUI picks the background, a Spine animation or a
 * static icon, the progress text and the unlock or pay hints from the theme's locked and paid
 * state. It also decides whether the tap button or the pay button is shown. The theme is kept so
 * the tap and ad handlers can open the handbook or record an ad view and then redraw the card.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class HomeCell : PageViewCell
{

    public Image bg;
    public Image icon;
    public SkeletonGraphic spIcon;
    public Text title;
    public Text proNum;

    public GameObject payInfo;
    public Text payPrice;
    public Text unlockDesc;
    public Text unlockNum;
    public Text unlockMax;

    /// <summary>
    /// Set by UpdateUI. Both click handlers read it without a null check.
    /// </summary>
    private Theme theTheme;//保存当前主题数据

    public Button cellBtn;
    public Button payBtn;

    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    void Update()
    {
    }

    public void UpdateUI(Theme theme)
    {
        theTheme = theme;
        
        var isLocked = !theme.IsUnlocked;
        title.text = theme.Name;
        // A locked theme that can be unlocked by playing shows a generic card background. A paid
        // theme shows its own background even while locked.
        bg.overrideSprite = isLocked && !theme.IsNeedPay ? Reses.Load("UI/card_h") : theme.Bg;

        unlockDesc.text = "";
        unlockNum.text = "";
        unlockMax.text = "";

        // The animated Spine icon is used only for unlocked themes that have skeleton data. It is
        // reinitialized and loops the "standby" animation on track 0.
        if (!isLocked && !theme.SpIcon.IsEmpty)
        {
            icon.gameObject.SetActive(false);
            spIcon.gameObject.SetActive(true);
            spIcon.skeletonDataAsset = theme.SpIcon;
            spIcon.Initialize(true);
            spIcon.AnimationState.SetAnimation(0, "standby", true);
        }
        else
        {
            icon.gameObject.SetActive(true);
            spIcon.gameObject.SetActive(false);
            icon.overrideSprite = theme.Icon;
        }

        payInfo.gameObject.SetActive(isLocked && theme.IsNeedPay);
        icon.material = icon.defaultMaterial;
        proNum.transform.parent.gameObject.SetActive(!isLocked);
        // Progress text such as "3/12" for 3 counted levels out of 12. Its parent is visible only
        // when the theme is unlocked.
        proNum.text = $"{theme.Num}/{theme.Levels.Count}";
        //设置按钮显示
        cellBtn.gameObject.SetActive(true);
        payBtn.gameObject.SetActive(false);
        
        if (isLocked)
        {
            if (theme.IsNeedPay)//主题需要付费，主题的第一个关卡是付费解锁的关卡
            {
                // A paid theme's price and description come from its first level, and the pay
                // button replaces the normal tap button.
                var level = theme.Levels[0];
                payPrice.text = level.Pay.PriceString;
                unlockDesc.text = level.Pay.Desc;

                cellBtn.gameObject.SetActive(false);
                payBtn.gameObject.SetActive(true);

            }
            else
            {
                icon.material = R.MAT_GRAY;

                var preTheme = Themes.GetTheme(theme.PreId);
                // The unlock requirement appears only once the previous theme is unlocked, as the
                // previous theme's Num over UnlockNeedNum, e.g. "7" and "/10".
                if (preTheme.IsUnlocked)
                {
                    unlockDesc.text = theme.LockDesc;
                    unlockNum.text = preTheme.Num.ToString();
                    unlockMax.text = "/" + theme.UnlockNeedNum;
                }
            }
        }
        else
        {
            // In an unlocked theme, unlockDesc is set to the key string "IDS_GoPayHidden" if any
            // hidden or pay level is unlocked but unfinished.
            foreach (var level in theme.Levels)
            {
                if (level.IsHidden || level.IsPay)
                {
                    if (level.IsUnlocked && !level.IsFinished)
                    {
                        unlockDesc.text = "IDS_GoPayHidden";
                    }
                }
            }
        }
    }

    /// <summary>
    /// A locked theme opens the handbook only in debug-resource mode or in the editor.
    /// OnHomeCellClicked is raised in every case.
    /// </summary>
    public void OnCellClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        if (!theTheme.IsUnlocked)
        {
            if (GameControl.IsDebugRes || Application.isEditor)
            {
                PanelBase<HandBookPanel>.Instance.Show(theTheme.Id, 0);
            }
        }
        else
        {
            PanelBase<HandBookPanel>.Instance.Show(theTheme.Id, 0);
        }
        OnHomeCellClicked?.Invoke();
    }

    /// <summary>
    /// The click sound plays before the event check, so it also plays for ad events other than
    /// Completed. Only a completed ad is recorded, against the theme's first level, and the card
    /// then redraws.
    /// </summary>
    public void OnPayClicked(AdEvent e)
    {
        AudioManager.PlayEffect("Sound/sound001");
        if (e != AdEvent.Completed) return;

        Caches.info.AddVideo(theTheme.Levels.Front());
        UpdateUI(theTheme);
    }

    public System.Action OnHomeCellClicked;
}
