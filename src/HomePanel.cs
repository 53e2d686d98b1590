/*
 * The home screen. It pages through themes, shows or hides the VIP, pay and offline-box buttons
 * and the red dots, and runs the box countdown. Show chooses which theme to jump to. UpdatUI
 * rebuilds the pages and all button state, and it runs on show, on enter, after a purchase and
 * when the box timer runs out. OnEnter can also start the newbie guide once, and OnExit hides the
 * extra effect objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomePanel : PanelBase<HomePanel>
{
    public PageView pageView;

    //主题信息
    private int theTheme = 1;

    //两个按钮
    public Button payBtn;
    public Button achBtn;

    //新增两个按钮
    public Button vipBtn;
    public Button boxBtn;
    
    //新增两个红点
    public Image achNew;
    public Image vipNew;

    public Image vipFlag;
    public Text boxTimer;
    public Animator boxAnimator;
    public GameObject boxEffect;

    /// <summary>
    /// When above 0, Update counts down to this timestamp. UpdatUI resets it each time the box
    /// button is visible.
    /// </summary>
    private long nextBoxTime;

    private void Start()
    {
        // The purchase subscription made here is removed in OnDestroy, so a destroyed panel is not
        // called back by the singleton IAP manager.
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased += OnIapPurchased;
    }

    private void OnDestroy()
    {
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased -= OnIapPurchased;
    }

    private void OnIapPurchased(IapId iapId)
    {
        UpdatUI();
    }

    private void Awake()//初始化操作
    {
        pageView.OnCellChanged.AddListener(OnCellChanged);
        boxAnimator.enabled = false;//动态箱子的动画关掉
    }

    private void Update()
    {
        if (nextBoxTime > 0)
        {
            // The remaining time is shown as minutes and seconds, so the timestamps are treated as
            // seconds. For example, 125 is shown as "2:05". Once the time is up, UpdatUI
            // recomputes the box state.
            var interval = nextBoxTime - TimeUtils.ToTimeStamp(DateTime.Now);
            if (interval > 0)
            {
                var min = interval / 60;
                var second = interval % 60;
                boxTimer.text = $"{min}:{second:D2}";
            }
            else
            {
                UpdatUI();
            }
        }
    }
    
    
    public List<GameObject> effObjs;//保存的是gameobject对象
    
    protected override void OnShow()
    {
        UpdatUI();
    }
    
    /*
     * 显示主题界面
     */
    public void Show(int themeId)//默认backhome的时候为0
    {
        base.Show();

        // With no theme given, a VIP player goes to the theme of the current level when that level
        // exists.
        if (themeId == 0 && GameControl.IsVip)
        {
            var currLevel = Levels.GetLevel(Caches.info.CurrLevel);
            if (currLevel != null)
            {
                themeId = currLevel.ThemeId;
            }
        }

        if (themeId == 0)
        {
            // The loop does not stop at the first match, so it selects the last unlocked theme
            // that is not a paid theme.
            for (int i = 0; i < Themes.Count; i++)
            {
                var theme = Themes.GetThemeByIdx(i);
                if (theme.IsUnlocked && !theme.IsNeedPay)
                {
                    themeId = theme.Id;
                }
            }
        }

        theTheme = themeId;
        pageView.Jump(Themes.GetTheme(themeId).Index);
    }

    /*
     * 用于更新界面，自定义红点消失规则
     */
    public void UpdatUI()
    {
        pageView.ReloadData(Themes.Count);//重新加载所有的内容
        // The VIP red dot stays until IsVipRedTip is set in OnNoadsClicked. The achievement dot is
        // shown if any completed achievement has not yet been marked as seen.
        vipNew.gameObject.SetActive(!Caches.info.IsVipRedTip);
        achNew.gameObject.SetActive(false);
        foreach (var ach in Achievements.All)
        {
            if (ach.CurrParts == ach.parts.Count && !Caches.info.AchRedTip.Contains(ach.Id))
            {
                achNew.gameObject.SetActive(true);
                break;
            }
        }

        var isVip = GameControl.IsVip;
        payBtn.gameObject.SetActive(!isVip);
        vipBtn.gameObject.SetActive(!isVip && GameControl.IsEnableVip);

        boxBtn.gameObject.SetActive(!isVip);
        vipFlag.gameObject.SetActive(isVip && GameControl.IsEnableVip);
        
        //*****动态箱子有没有
        if (boxBtn.gameObject.activeSelf)
        {//显示动态箱子
            nextBoxTime = 0;
            boxTimer.transform.parent.gameObject.SetActive(false);

            // An available offline box animates, shows its effect and prepares the "box2" ad. A
            // future box time shows the countdown. Otherwise the box is shown still.
            if (Settles.HasOffLineBox())
            {//动态箱子出现里面有硬币
                boxAnimator.enabled = true;
                boxEffect.SetActive(true);
                
                AdsManager.ReadyAtPostion("box2");
            }
            else if (Settles.NextOffLineBox() > 0)//下次的离线箱子关联到有时间
            {//动态箱子出现里面没硬币
                boxTimer.transform.parent.gameObject.SetActive(true);
                nextBoxTime = Settles.NextOffLineBox();
                boxAnimator.enabled = false;
                boxEffect.SetActive(false);
            }
            else
            {
                boxAnimator.enabled = false;
                boxEffect.SetActive(false);
            }
        }
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        if (effObjs != null)
        {
            foreach (var go in effObjs)
            {
                go.SetActive(true);
            }
        }

        UpdatUI();
        //上来要判断新手状态，第一次上来有一个导航
        if (!Caches.info.IsNewbieHome)
        {//如果没有新手导航界面
            Theme theme = Themes.GetThemeByIdx(0);
            Theme secondTheme = Themes.GetThemeByIdx(1);
            // The guide starts only when it has not been shown before, NextNormal from the first
            // theme's first level returns Levels.End, and the second theme is still locked. The
            // flag is saved before the delayed jump, so the guide is started once.
            if (Levels.NextNormal(theme.Levels.Front().Index, theme.Id) == Levels.End && !secondTheme.IsUnlocked)
            {
                Caches.info.IsNewbieHome = true;
                Caches.Save();
                this.Invoke(0.01f,()=>{ pageView.Jump(secondTheme.Index);
                    PanelBase<NewbiePanel>.Instance.Show();
                });
            }
        }

        
    }

    protected override void OnExit()
    {
        if (effObjs != null)
        {
            foreach (var go in effObjs)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Page-view cells are bound to themes by page index. Cells that are not HomeCell are ignored.
    /// </summary>
    public void OnCellChanged(PageViewCell cell, int index)
    {
        if (cell is HomeCell)
        {
            (cell as HomeCell).UpdateUI(Themes.GetThemeByIdx(index));
        }
    }
    
    
    public void OnAchievementClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        achNew.gameObject.SetActive(false);
        foreach (var ach in Achievements.All)
        {
            // All currently completed achievements are marked as seen before the panel opens,
            // which clears the red dot until another one completes.
            if (ach.CurrParts == ach.parts.Count)
            {
                Caches.info.AchRedTip.AddOnly(ach.Id);
            }
        }

        Caches.Save();
        PanelBase<AchievePanel>.Instance.Show();
    }

    /*
     * 第二个按钮
     */
    public void OnNoadsClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        PanelBase<NoAdsPanel>.Instance.Show();

        if (!Caches.info.IsVipRedTip)
        {
            vipNew.gameObject.SetActive(false);
            Caches.info.IsVipRedTip = true;
            Caches.Save();
        }
    }

    /*
     * 动态箱子按钮的界面弹出面板
     */
    public void OnOffLineBoxClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        
        
        if (!Settles.HasOffLineBox())
        {
            PanelBase<TipsPanel>.Instance.Show(Reses.LocalString("IDS_NoBoxTips"), boxBtn.gameObject);
        }
        else
        {
            // The callback adds the claim time to the saved box history and redraws, which starts
            // the next countdown.
            PanelBase<BoxPanel>.Instance.Show(BoxType.OnLine, "box2", Settles.Settle(1, 100, 0), () =>
                {
                    Caches.info.LastBoxTime.Add(TimeUtils.ToTimeStamp(DateTime.Now));
                    Caches.Save();
                    UpdatUI();
                });
        }
    }

    /*
     * 付费关卡按钮
     */
    public void OnPayLevelClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        PanelBase<MainLevelPanel>.Instance.Show(0);
    }
}
