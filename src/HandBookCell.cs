/*
 * A handbook grid cell that shows one level in one of two layouts. Paid-for or free levels get the
 * level layout: a background for the level type, then an icon, title and fragment widgets picked
 * by finished, opened and unlocked state. Levels not yet paid get the pay layout, with price,
 * description and a pay button. UpdateUI stores the level and the pay callback. The click handlers
 * read them back, and the ad handlers call UpdateUI again after changing cached data so the cell
 * redraws itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandBookCell : TableViewCell
{
    public GameObject lvInfo;
    public Text title;
    public Image bg;
    public Image icon;
    public GameObject choosed;

    public GameObject fragInfo;
    public Image fragIcon;
    public Image fragProgress;
    public Text fragNum;
    public Image fragFinished;
    public AdsButton fragGetBtn;
    public Button fragPlayBtn;

    public GameObject payInfo;
    public Image payBg;
    public Text payTitle;
    public Text payDesc;
    public Text payPrice;
    public Text payFragNum;
    public Button payBtn;
    public Text payUnlockDesc;
    public Image payUnlockBg;

    /// <summary>
    /// The level last passed to UpdateUI. The click handlers read it without a null check, so they
    /// expect UpdateUI to have been given a real level.
    /// </summary>
    public Level theLevel;
    /// <summary>
    /// Callback passed in by the owner of the cell. OnPayClicked calls it after a successful paid
    /// unlock, and it is passed back into every internal UpdateUI refresh so it is kept.
    /// </summary>
    private System.Action<Level> onPayClicked;

    private void Start()
    {
    }

    void Update()
    {
    }

    public void UpdateUI(Level level, System.Action<Level> onPayClicked)
    {
        
        // Both layouts are hidden first, so a null level leaves an empty cell. Each branch below
        // turns on only the layout it needs.
        theLevel = level;
        lvInfo.SetActive(false);
        payInfo.SetActive(false);

        this.onPayClicked = onPayClicked;
        
        if (level == null)
            return;

        if (theLevel.IsPayed)
        {
            lvInfo.SetActive(true);
            title.text = level.Title;
            fragInfo.SetActive(false);

            // Icon and title start hidden. Only the branches below that want them turn them back
            // on, so a paid level that is neither normal, hidden nor pay shows only its background
            // and marker.
            icon.gameObject.SetActive(false);
            title.gameObject.SetActive(false);

            bg.overrideSprite = Reses.Load(string.Format("UI/hb_new_di{0}", (int)level.Type));
            choosed.gameObject.SetActive(theLevel.IsOpened);//注意完成和打开的差别

            // A finished level shows its icon with the default material. An opened but unfinished
            // level shows the same icon with the coloured material.
            if (theLevel.IsFinished || theLevel.IsOpened)//如果完成了或者开启了显示下面的信息
            {
                icon.overrideSprite = level.Icon;//设置图片
                icon.material = theLevel.IsFinished ? icon.defaultMaterial : R.MAT_COLORED;
            }
            else
            {
                icon.overrideSprite = Reses.Load(string.Format("UI/hb_wenhao_{0}", (int)level.Type));//没有开启的时候是问号
                icon.material = icon.defaultMaterial;
            }

            if (level.IsNormal)
            {
                icon.gameObject.SetActive(true);
                title.gameObject.SetActive(true);

                // Overrides the icon chosen above. Even a finished level shows the question mark
                // while its theme is locked, and the fragment section is skipped.
                if (!level.Theme.IsUnlocked)
                {
                    icon.overrideSprite = Reses.Load("UI/hb_wenhao_2");
                    return;
                }
            }
            else if (level.IsHidden || level.IsPay)
            {
                // Every child of fragInfo is hidden so that each state below can switch on just
                // its own widgets.
                foreach (Transform child in fragInfo.transform)
                {
                    child.gameObject.SetActive(false);
                }

                var num = level.Fragment.Num;
                fragProgress.fillAmount = level.Fragment.Progress;

                if (level.IsFinished)
                {
                    icon.gameObject.SetActive(true);
                    title.gameObject.SetActive(true);
                }
                else if (level.IsUnlocked)
                {// 已解锁
                    fragInfo.SetActive(true);
                    fragIcon.gameObject.SetActive(true);
                    fragIcon.overrideSprite = level.Fragment.Icon;

                    fragFinished.gameObject.SetActive(true);
                    fragPlayBtn.gameObject.SetActive(true);
                }
                else
                {// 未解锁
                    // With no fragments collected, the cell shows the plain question-mark icon and
                    // title and no fragment widgets.
                    if (num == 0)
                    {
                        icon.gameObject.SetActive(true);
                        icon.material = icon.defaultMaterial;
                        title.gameObject.SetActive(true);
                    }
                    else if (num == level.Fragment.Max -1)
                    {
                        fragInfo.SetActive(true);
                        fragIcon.gameObject.SetActive(true);
                        fragIcon.overrideSprite = level.Fragment.Icon;

                        fragNum.gameObject.SetActive(true);
                        fragNum.text = level.Fragment.ProgressString;

                        fragGetBtn.gameObject.SetActive(true);
                        fragProgress.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        fragInfo.SetActive(true);
                        fragIcon.gameObject.SetActive(true);
                        fragIcon.overrideSprite = level.Fragment.Icon;

                        fragNum.gameObject.SetActive(true);
                        fragNum.text = level.Fragment.ProgressString;

                        title.gameObject.SetActive(true);
                        fragProgress.transform.parent.gameObject.SetActive(true);
                    }

                }
            }
        }
        else
        {
            payInfo.SetActive(true);
            payBg.overrideSprite = level.Pay.Bg;

            payTitle.text = level.Pay.Title;
            payDesc.text = level.Pay.Desc;
            payTitle.color = payDesc.color = level.Pay.Color;
            payPrice.text = level.Pay.PriceString;
            payFragNum.text = "+" + level.Pay.FragNum;
            payUnlockDesc.text = "";
            payUnlockBg.gameObject.SetActive(false);

            var theme = Themes.GetTheme(level.ThemeId);
            // The pay button is offered when the level's theme is unlocked or is itself a paid
            // theme. Otherwise a localized hint naming the theme is shown. The format gets 0 as
            // its first argument and the theme name as its second.
            var isUnlocked = theme.IsUnlocked || theme.IsNeedPay;
            payBtn.gameObject.SetActive(isUnlocked);
            if (!isUnlocked)
            {
                payUnlockDesc.text = string.Format(Reses.LocalString("IDS_PayLevelUnlockDesc"), 0,
                    Reses.LocalString(theme.Name));
                payUnlockBg.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Click routing. A finished level opens the replay panel. An opened level, or any level in
    /// debug-resource mode, is played. A locked level shows a tip.
    /// </summary>
    public void OnCellClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnCellClicked" + theLevel.Id + " " + theLevel.IsOpened + " " + theLevel.IsFinished);

        if (theLevel.IsFinished)
        {//完成的关卡，点击回放
            PanelBase<ReplayPanel>.Instance.Show(theLevel);
        }
        else
        {
            if (theLevel.IsOpened || GameControl.IsDebugRes)
            {//没完成，可玩的点击打开
                PlayLevel();
            }
            else
            {//还没解锁对应的界面提示
                if (!theLevel.Theme.IsUnlocked)
                {
                    // Levels still needed to unlock the theme. For example, UnlockNeedNum 10 and
                    // Num 7 put 3 into the localized tip. An unlocked theme shows a tip only for
                    // hidden levels, and other locked levels do nothing.
                    var count = theLevel.Theme.UnlockNeedNum - theLevel.Theme.Num;
                    PanelBase<TipsPanel>.Instance.Show(string.Format(Reses.LocalString("IDS_LockedLevelTip"), count), gameObject);
                }
                else
                {//解锁了没收集到的对应的界面提示
                    if (theLevel.IsHidden)
                    {
                        PanelBase<TipsPanel>.Instance.Show(theLevel.TipString, gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Selects the level and marks that the game was not entered from home. It then pops the panel
    /// stack so the game view is on top.
    /// </summary>
    private void PlayLevel()//玩游戏的函数
    {
        GameControl.Instance.ChooseLevel(theLevel.Id, false);
        GameControl.Instance.isBackHome = false;
        PanelBase.PopToEnd();//回到对应的游戏界面
    }

    /// <summary>
    /// A completed ad adds one temporary fragment for this level. When the completed ad is closed,
    /// the temporary fragments are cleared and the cell redraws.
    /// </summary>
    public void OnGetClicked(AdEvent e)
    {
        Debug.Log("OnGetClicked " + theLevel.Id + " " + e);
        if (e == AdEvent.Completed)
        {
            Caches.info.AddTempFragment(theLevel.FragmentId, 1);
        }
        else if (e == AdEvent.CompletedClosed)
        {
            Caches.info.ClearTemps();
            UpdateUI(theLevel,onPayClicked);
        }
    }

    /// <summary>
    /// Works like PlayLevel but leaves GameControl.isBackHome unchanged.
    /// </summary>
    public void OnPlayClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnPlayClicked" + theLevel.Id + " " + theLevel.IsOpened + " " + theLevel.IsFinished);
        GameControl.Instance.ChooseLevel(theLevel.Id, false);
        PanelBase.PopToEnd();
    }
    
    /// <summary>
    /// Only a completed ad counts. It is recorded against the level, the cell redraws, and then the
    /// owner's callback runs with the updated level.
    /// </summary>
    public void OnPayClicked(AdEvent e)
    {
        Debug.Log("OnGetClicked " + theLevel.Id + " " + e);
        if (e != AdEvent.Completed)
            return;

        Caches.info.AddVideo(theLevel);
        
        UpdateUI(theLevel,onPayClicked);
        onPayClicked?.Invoke(theLevel);
        // Once the recorded videos make the level paid, the parent table is asked to rebuild,
        // because the cell's layout type has changed.
        if (theLevel.IsPayed)
            SendMessageUpwards("UpdateTable");//向上调用TableView控件的UpdateTable
    }
}
