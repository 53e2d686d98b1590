/*
 * Builds and drives the level-selection list. UpdateTable flattens every theme that is not
 * IsNeedPay into showingLevels, a list of rows where a one-element row is a theme header and a
 * three-element row holds level slots (null marks an empty or locked slot). The panel then serves
 * those rows to the TableView as its data source. UpdateUI refreshes the red-dot badges, the VIP
 * button and the offline-box button, and then rebuilds the table; it runs on enter, on Show, when
 * the box countdown expires and after a box is claimed. Update ticks the box countdown, and the
 * newbie tip panels read showingLevels and table directly.
 */
using System;
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class MainLevelPanel : PanelBase<MainLevelPanel>, ITableViewDataSource
{
    public TableView table;
    public Button payBtn;
    public Button achBtn;
    public Button vipBtn;
    public Button boxBtn;
    public Image achNew;
    public Image vipNew;
    public Image vipFlag;
    public Text boxTimer;
    public Animator boxAnimator;
    public List<GameObject> effObjs;
    public GameObject boxEffect;

    /// <summary>
    /// Timestamp, in seconds as compared with TimeUtils.ToTimeStamp, at which the next offline box
    /// becomes available; 0 means no countdown is running.
    /// </summary>
    long nextBoxTime;

    /// <summary>
    /// Row shape rule: Count 1 is a header row whose only element is the theme's first level,
    /// otherwise the row has exactly three slots. GetCellForRowInTableView and
    /// GetHeightForRowInTableView both branch on this.
    /// </summary>
    public List<List<Level>> showingLevels = new List<List<Level>>();

    void Start()
    {
    }

    void Update()
    {
        if (nextBoxTime > 0)
        {
            // Example: 125 seconds remaining shows as 2:05. Once the time runs out, UpdateUI
            // re-reads the box state, which replaces nextBoxTime while the box button is shown.
            var time = nextBoxTime - TimeUtils.ToTimeStamp(System.DateTime.Now);
            if (time > 0)
            {
                var min = time / 60;
                var sec = time % 60;
                boxTimer.text = string.Format("{0}:{1:D2}", min, sec);
            }
            else
            {
                UpdateUI();
            }
        }
    }

    /// <summary>
    /// With level &gt; 0 it scrolls to the row containing that level id; with level 0 it scrolls to
    /// the first row containing an opened level. Header rows are skipped, and if nothing matches
    /// the table is not scrolled.
    /// </summary>
    public void Show(int level)
    {
        Show();
        UpdateUI();

        int row = -1;
        for(int i = 0; i < showingLevels.Count; i++)
        {
            if(showingLevels[i].Count != 1)
            {
                foreach (Level item in showingLevels[i])
                {
                    if (item != null && level > 0 && item.Id == level)
                    {
                        row = i;
                        break;
                    }
                    else if (item != null && level == 0 && item.IsOpened)
                    {
                        row = i;
                        break;
                    }  
                }

                // The inner break only leaves the foreach; this stops the row scan at the first
                // match.
                if (row != -1)
                    break;
            } 
        }
        if (row != -1)
            table.Jump(row);
    }

    public void UpdateUI()
    {
        // The VIP badge shows until the player has opened the no-ads panel once, because
        // OnNoadsClicked sets IsVipRedTip.
        vipNew.gameObject.SetActive(!Caches.info.IsVipRedTip);

        achNew.gameObject.SetActive(false);
        // The achievement badge shows if any fully completed achievement (CurrParts equal to the
        // parts count) is not yet in AchRedTip; OnAchievementClicked records them there.
        foreach (var ach in Achievements.All)
        {
            if(ach.CurrParts == ach.parts.Count)
            {
                if (Caches.info.AchRedTip.Contains(ach.Id))
                    continue;

                achNew.gameObject.SetActive(true);
                break;
            }
        }

        var isVip = GameControl.IsVip;
        vipBtn.gameObject.SetActive(!isVip && GameControl.IsEnableVip);
        boxBtn.gameObject.SetActive(!isVip);
        vipFlag.gameObject.SetActive(isVip && GameControl.IsEnableVip);
        // Box state is refreshed only while the box button is visible, that is, for non-VIP
        // players. There are three cases: a ready box animates and readies the box2 ad position; a
        // positive NextOffLineBox starts the countdown; otherwise the button stays idle.
        if (boxBtn.gameObject.activeSelf)
        {
            nextBoxTime = 0;
            boxTimer.transform.parent.gameObject.SetActive(false);
            if (Settles.HasOffLineBox())
            {
                boxAnimator.enabled = true;
                boxEffect.SetActive(true);
                AdsManager.ReadyAtPostion("box2");
            }
            else if (Settles.NextOffLineBox() > 0)
            {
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

        UpdateTable();
    }
    public void UpdateTable()
    {
        showingLevels.Clear();
        
        // Setting dataSource before the ReloadData call at the end makes the table query this
        // panel for the rows just built.
        table.dataSource = this;
        foreach (var theme in Themes.All)
        {
            if (theme.IsNeedPay)
                continue;

            // The header row holds only the theme's first level, which GetCellForRowInTableView
            // uses to reach its Theme.
            List<Level> list = new List<Level>();
            list.Add(theme.Levels.Front());
            showingLevels.Add(list);

            List<Level> levels = theme.Levels;
            List<Level> llist = new List<Level>();
            // Free levels are added one by one. A paid level whose group is bought pulls in the
            // rest of its group. An unpaid one is followed by two nulls and the rest of its group
            // is skipped, so a locked group takes exactly three slots. Example: [A, B, P1, P2, P3]
            // with P unpaid gives [A, B, P1, null, null].
            for (int i = 0; i < levels.Count;)
            {
                Level level = levels[i++];
                llist.Add(level);
                if (level.IsPay)
                {
                    if (level.IsPayed)
                    {
                        while (i < levels.Count && levels[i].Group == level.Group)
                        {
                            llist.Add(levels[i]);
                            i++;
                        }
                    }
                    else
                    {
                        llist.Add(null);
                        llist.Add(null);

                        while (i < levels.Count && levels[i].Group == level.Group)
                            i++;
                    }
                }
            }

            // Splits the slots into rows of three; for example, 7 entries become rows of 3 and 3,
            // plus a final row padded with two nulls.
            List<Level> tlist = new List<Level>();
            foreach (var item in llist)
            {
                tlist.Add(item);
                if (tlist.Count == 3)
                {
                    showingLevels.Add(tlist);
                    tlist = new List<Level>();
                }
            }

            if (tlist.Count > 0)
            {
                for (int i = tlist.Count; i < 3; i++)
                    tlist.Add(null);
                showingLevels.Add(tlist);
            }
        }
        table.ReloadData();
    }

    /// <summary>
    /// Row shape picks the cell type: header rows get a MainLevelSection and other rows get a
    /// MainLevelCell. Cells are reused from the table's pool, or else instantiated from a prefab.
    /// </summary>
    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        var levels = showingLevels[row];
        if(levels.Count == 1)
        {
            var sec = table.GetReusableCell<MainLevelSection>();
            if(sec == null)
            {
                sec = Reses.Instantiate<MainLevelSection>("UI/Prefabs/MainLevelSection");
            }
            sec.UpdateUI(levels.Front().Theme);
            return sec;
        }
        else
        {
            var cell = table.GetReusableCell<MainLevelCell>();
            if (cell == null)
            {
                cell = Reses.Instantiate<MainLevelCell>("UI/Prefabs/MainLevelCell");
            }
            cell.UpdateUI(levels);
            return cell;
        }
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        // These heights must match the cell types chosen above: 140 for headers and 470 for level
        // rows.
        return showingLevels[row].Count == 1 ? 140 : 470;
    }

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        return showingLevels.Count;
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        if (effObjs != null)
        {
            foreach (var obj in effObjs)
                obj.SetActive(true);
        }

        // UpdateUI runs before the tip so NewbieTip2Panel finds showingLevels and the table
        // already filled. The saved IsNewbie2 flag makes the tip appear only once, after the first
        // newbie step.
        UpdateUI();

        if (Caches.info.IsNewbie1 && !Caches.info.IsNewbie2)
        {
            NewbieTip2Panel.Instance.Show();
            Caches.info.IsNewbie2 = true;
            Caches.Save();
        }
    }

    protected override void OnExit()
    {
        if (effObjs != null)
        {
            foreach (var obj in effObjs)
                obj.SetActive(false);
        }
    }

    /// <summary>
    /// Marks every currently complete achievement as seen, so later UpdateUI calls keep the badge
    /// off, then saves and opens the achievement list.
    /// </summary>
    public void OnAchievementClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        achNew.gameObject.SetActive(false);
        foreach (var ach in Achievements.All)
        {
            if (ach.CurrParts == ach.parts.Count)
            {
                Caches.info.AchRedTip.AddOnly(ach.Id);
            }
        }
        Caches.Save();
        AchievePanel.Instance.Show();
    }

    public void OnNoadsClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        NoAdsPanel.Instance.Show();

        if(!Caches.info.IsVipRedTip)
        {
            vipNew.gameObject.SetActive(false);
            Caches.info.IsVipRedTip = true;
            Caches.Save();
        }
    }

    /// <summary>
    /// Without a ready box it only shows a tip anchored to the button. Otherwise BoxPanel shows the
    /// reward from Settles.Settle, and its callback records the claim time in LastBoxTime and
    /// refreshes the UI so the next countdown starts.
    /// </summary>
    public void OnOffLineBoxClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        if(!Settles.HasOffLineBox())
        {
            TipsPanel.Instance.Show(Reses.LocalString("IDS_NoBoxTips"), boxBtn.gameObject);
            return;
        }

        BoxPanel.Instance.Show(BoxType.OnLine, "box2", Settles.Settle(1, 100, 0), () => 
        {
            Caches.info.LastBoxTime.Add(TimeUtils.ToTimeStamp(System.DateTime.Now));
            Caches.Save();
            UpdateUI();
        });
    }

    public void OnPayLevelClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        FunnyLevelPanel.Instance.Show(0);
    }
}
