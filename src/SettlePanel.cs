using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

/// <summary>
/// End-of-level reward screen. Show picks one of three layouts from the Settle: a finished view
/// when nothing dropped, a first-drop view or a fragment progress view. AdsButton IsFree flags
/// decide which buttons need an ad. On an ad's Completed event the drops are added as temporary
/// fragments and any free use is recorded; CompletedClosed runs the animation. The Show callback
/// runs when the panel closes normally. On the newbie level's first play, or when a fragment
/// finishes a level, other panels open instead.
/// </summary>
public class SettlePanel : PanelBase<SettlePanel>
{
    public Text title;
    public GameObject firstDropInfo;
    public Image firstFragIcon;
    public Button firstRewardBtn;
    public Text firstRewardTxt;
    public AdsButton firstDoubleBtn;
    public AdsButton firstOkBtn;
    public GameObject firstNew;
    public GameObject dropInfo;
    public Image fragBg;
    public Image fragIcon;
    public Image fragProg;
    public Text fragNum;
    public GameObject fragFinished;
    public GameObject rewardInfo;
    public AdsButton rewardBtn;
    public AdsButton skipBtn;    
    public Text skipTxt;
    public GameObject challengeInfo;
    public GameObject finishedInfo;
    public AdsButton finishedBtn;

    private Action callback;
    private Settle theSettle;
    private Level theLevel;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Show(Level level, Settle settle, Action action)
    {
        base.Show();
        theLevel = level;
        theSettle = settle;
        callback = action;
        title.text = "IDS_Congratulations";
        finishedInfo.SetActive(settle.type == DropType.None);
        finishedBtn.IsFree = settle.isFirstPlay && !level.IsShowAd;
        firstDropInfo.SetActive(settle.type != DropType.None && settle.isFirstDrop);
        dropInfo.SetActive(settle.type != DropType.None && !settle.isFirstDrop);
        skipBtn.IsFree = !level.IsShowAd;

        // Without a drop only the finished view is set up; the code below expects drops to be
        // non-empty and uses the level of its front item.
        if (settle.type == DropType.None) return;

        Level l = Items.GetItem(settle.drops.Front()).Level;
        title.text = string.Format(Reses.LocalString("IDS_TitleGet"), Reses.LocalString(l.Title));        

        if (settle.isFirstDrop)
        {
            firstFragIcon.gameObject.SetActive(true);
            firstFragIcon.overrideSprite = l.Fragment.Icon;
            firstDoubleBtn.gameObject.SetActive(theLevel.IsShowDouble);
            firstDoubleBtn.IsFree = !Caches.info.IsFreeDoubled;
            // The plain reward button shows whenever the double button is hidden or needs an ad;
            // for example, with the double button shown and free, only the double button is
            // visible.
            firstRewardBtn.gameObject.SetActive(!firstDoubleBtn.gameObject.activeSelf || !firstDoubleBtn.IsFree);
            // With doubling shown, the reward button's background becomes fully transparent and
            // its text a half-transparent light colour; otherwise the background is opaque white
            // and the text dark.
            firstRewardBtn.image.color = theLevel.IsShowDouble ? new Color(1, 1, 1, 0) : Color.white;
            firstRewardTxt.color = theLevel.IsShowDouble ? new Color(246f/255, 232f/255, 1, 0.5f) : new Color(81f/255, 72f/255, 119f/255);

            if (theLevel.IsShowDouble) title.text = string.Format(Reses.LocalString("IDS_TitleDoubleGet"), Reses.LocalString(l.Title));
        }
        else
        {
            rewardInfo.SetActive(true);
            challengeInfo.SetActive(false);
            fragIcon.overrideSprite = l.Fragment.Icon;
            fragNum.gameObject.SetActive(true);
            fragNum.text = l.Fragment.ProgressString;
            fragProg.fillAmount = l.Fragment.Progress;
            fragFinished.SetActive(false);
            rewardBtn.IsFree = !Caches.info.IsFreeReceived;
            // Skip appears only when the reward costs an ad.
            skipBtn.gameObject.SetActive(!rewardBtn.IsFree);
            skipTxt.text = settle.isFirstPlay ? "IDS_Next" : "IDS_No";
        }
    }

    public void OnFirstRewardClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        OnFirstRewardFinish(1, 0);
    }

    public void OnFirstDoubleEvent(AdEvent e)
    {       
        if (e == AdEvent.Completed)
        {
            // The drops go in as temporary fragments; OnFirstRewardFinish clears the temps when
            // its animation starts.
            Caches.info.AddTempFragment(theSettle.drops);
            if (firstDoubleBtn.IsFree)
            {              
                Caches.info.IsFreeDoubled = true;
                Caches.Save();
            }
        }
        else if (e == AdEvent.CompletedClosed) OnFirstRewardFinish(2, 0.55F);
    }

    /// <summary>
    /// Flies num copies of the fragment icon to the home button, each starting 0.25s after the
    /// previous. Example: num 2 with delay 0.55 starts copies at 0.55s and 0.8s. Jump power is 3 -
    /// idx, so the first copy arcs higher. Only the last copy's completion decides what happens
    /// next.
    /// </summary>
    public void OnFirstRewardFinish(int num, float delay)
    {
        Caches.info.ClearTemps();
        for (int i = 0; i < num; ++i)
        {
            // A for-loop variable is shared across iterations, so this copy gives each closure its
            // own index.
            int idx = i;
            this.Invoke(delay + i * 0.25F, () => {
                firstFragIcon.gameObject.SetActive(false);
                firstNew.SetActive(false);
                // Each flying copy is a clone with its Animator removed, so only the tweens move
                // it.
                GameObject go = Instantiate(firstFragIcon.gameObject, transform, false);
                go.SetActive(true);
                go.GetComponent<Image>().overrideSprite = firstFragIcon.overrideSprite;
                Destroy(go.GetComponent<Animator>());
                DOTween.Sequence().Append(go.transform.DOJump(PanelBase<GamePanel>.Instance.homeBtn.transform.position, 3 - idx, 1, 0.65F))
                    .Join(go.transform.DOScale(0.1F, 0.65F))
                    .OnComplete(() =>
                {
                    Destroy(go);
                    if (idx == num - 1)
                    {
                        // A single reward on a level that shows ads plays firstOkBtn's ad instead
                        // of closing.
                        if (num == 1 && theLevel.IsShowAd) firstOkBtn.OnPlayAds();
                        else
                        {
                            Hide();
                            // The newbie level's first play opens the level panel and tips and
                            // saves IsNewbie1 instead of running the callback.
                            if (theLevel.Id == Levels.NewbieLevel && theSettle.isFirstPlay)
                            {
                                MainLevelPanel.Instance.Show(0);
                                NewbieTipPanel.Instance.Show();
                                Caches.info.IsNewbie1 = true;
                                Caches.Save();
                            }
                            else callback?.Invoke();
                        }
                    }
                });
            });
        }
        // Both buttons hide at once, before any delayed icon starts.
        firstRewardBtn.gameObject.SetActive(false);
        firstDoubleBtn.gameObject.SetActive(false);
    }

    public void OnRewardClicked()
    {   
    }

    public void OnRewardButtonEvent(AdEvent e)
    {   
        if (e == AdEvent.Completed)
        {
            Caches.info.AddTempFragment(theSettle.drops);
            if (rewardBtn.IsFree)
            {
                Caches.info.IsFreeReceived = true;
                Caches.Save();
            }
            // Repeat plays record the level in RepeatLevels.
            if (!theSettle.isFirstPlay)
            {
                Caches.info.RepeatLevels.AddOnly(theLevel.Id);
                Caches.Save();
            }
        }
        else if (e == AdEvent.CompletedClosed)
        {
            Caches.info.ClearTemps();
            rewardInfo.SetActive(false);
            Level l = Items.GetItem(theSettle.drops.Front()).Level;
            skipBtn.gameObject.SetActive(false);

            // After 0.55s the bar fills to the new progress over 0.35s. If the level is now
            // unlocked, the panel switches to the challenge view and stays open; otherwise it
            // closes 0.75s later and runs the callback.
            this.Invoke(0.55F, () => {
                fragProg.DOFillAmount(l.Fragment.Progress, 0.35F).OnComplete(() => {
                    fragNum.text = l.Fragment.ProgressString;
                    if (l.IsUnlocked)
                    {
                        fragNum.gameObject.SetActive(false);
                        fragFinished.SetActive(true);
                        rewardInfo.SetActive(false);
                        challengeInfo.SetActive(true);
                        title.text = "IDS_TitleFragFinish";
                    }
                    else this.Invoke(0.75F, () => { Hide(); callback?.Invoke(); });
                });              
            });
        }
    }

    public void OnChallengeClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        Hide();
        Level l = Items.GetItem(theSettle.drops.Front()).Level;
        // Levels whose theme needs payment open FunnyLevelPanel; the others open MainLevelPanel.
        if (l.Theme.IsNeedPay) FunnyLevelPanel.Instance.Show(l.Id);
        else MainLevelPanel.Instance.Show(l.Id);
    }

    public void OnOKClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        Hide();
        callback?.Invoke();
    }
}
