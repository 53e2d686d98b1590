/*
 * Shows the achievement list and the current trophy. AchievePanel.UpdateUI sums the scores of
 * finished achievements and derives the trophy, count text and progress bar from that total. It
 * then sorts a copy of all achievements and reloads the table, whose OnCellChanged callback passes
 * each row's achievement to AchieveCell.UpdateUI. Claiming a reward in a cell saves its id and
 * calls the panel's UpdateUI again, which re-sorts and redraws every row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchieveCell : TableViewCell {
    public Text info;
    public GameObject itemInfo;
    public Image stateBg;
    public Image checkImg;
    public Text ptsTxt;
    /// <summary>
    /// Achievement drawn by the last UpdateUI call; both click handlers read it, so UpdateUI must
    /// run before any click.
    /// </summary>
    Achievement theAch;

    // Use this for initialization
    void Start () {
        // Each child of itemInfo is a level slot with its button on the first child; i is copied
        // because a for loop variable is shared by every lambda, which would otherwise all pass
        // childCount.
        for (int idx = 0; idx < itemInfo.transform.childCount; idx++) {
            int i = idx;
            Button btn = itemInfo.transform.GetChild(idx).GetChild(0).GetComponent<Button>();
            btn.onClick.AddListener(() => OnLevelClicked(i));
        }

    }

    // Update is called once per frame
    void Update () {

    }
    
    public void UpdateUI(Achievement ach) {
        theAch = ach;
        info.text = ach.Name;
        for (int i = 0; i < itemInfo.transform.childCount; i++) {
            Transform tf = itemInfo.transform.GetChild(i);
            tf.gameObject.SetActive(i < ach.parts.Count);
            if (i >= ach.parts.Count) { continue; }
            Level l = Levels.GetLevel(ach.parts[i]);
            if (l != null) {
                Image icon = tf.GetChild(0).GetComponent<Image>();
                icon.overrideSprite = l.Icon;
                icon.material = l.IsFinished ? icon.defaultMaterial : R.MAT_COLORED;
            }
        }

        // Finished shows the check and hides the points; receivable shows the IDS_Get text at size
        // 40; otherwise the reward appears as "+Score" at size 66.
        if (ach.IsFinished) {
            checkImg.gameObject.SetActive(true);
            stateBg.overrideSprite = Reses.Load("UI/di2_chengjiu1");
            checkImg.gameObject.SetActive(true);
            ptsTxt.gameObject.SetActive(false);
        } else if (ach.IsCanReceived) {
            ptsTxt.gameObject.SetActive(true);
            ptsTxt.text = Localization.Get("IDS_Get");
            ptsTxt.fontSize = 40;
            ptsTxt.color = new Color(0x95 / 255f, 0x6E / 255f, 0x2C / 255f);
            checkImg.gameObject.SetActive(false);
            stateBg.overrideSprite = Reses.Load("UI/di2_chengjiu2");
        } else {
            ptsTxt.gameObject.SetActive(true);
            ptsTxt.text = "+" + ach.Score; 
            ptsTxt.color = new Color(0x55 / 255f, 0x4A / 255f, 0x7B / 255f);
            ptsTxt.fontSize = 66;
            checkImg.gameObject.SetActive(false);
            stateBg.overrideSprite = Reses.Load("UI/di2_chengjiu3");

        }
    }

    public void OnRewardClicked() {
        AudioManager.PlayEffect("Sound/sound001");
        // Only a receivable achievement reacts; after saving, the panel redraw re-sorts the list,
        // so this cell may then show another achievement.
        if (theAch.IsCanReceived) {
            Caches.info.Achievements.AddOnly(theAch.Id);
            Caches.Save();
            PanelBase<AchievePanel>.Instance.UpdateUI();
        }
    }

    public void OnLevelClicked(int idx) {
        AudioManager.PlayEffect("Sound/sound001");
        Level l = Levels.GetLevel(theAch.parts[idx]);
        if (l != null) {
            PanelBase<TipsPanel>.Instance.Show(l.TipString, itemInfo.transform.GetChild(idx).gameObject);
        }
    }
}

public class AchievePanel : PanelBase<AchievePanel> {
    public Image icon;
    public Text title;
    public Image progress;
    public Text ptsTxt;
    public Text maxPtsTxt;
    public TableView tableView;
    public Animator replaceAnimator;
    List<Achievement> showingAchs;
    Trophy lastTrophy = null;

    // Use this for initialization
    void Start () {
        replaceAnimator.enabled = false;
    }

    // Update is called once per frame
    void Update () {
    }

    protected override void OnShow() {
        UpdateUI();
    }

    public void UpdateUI() {
        int score = 0;
        foreach (Achievement ach in Achievements.All) {
            if (ach.IsFinished) {
                score += ach.Score;
            }
        }

        // Takes the first trophy scoring above the total, or the last one if none does, with min
        // the score of the trophy before it. Trophy scores 0, 100, 300 and a total of 150 give the
        // 300 trophy and min 100.
        int min = 0;
        Trophy trophy = null;
        foreach (Trophy t in Trophys.All) {
            trophy = t;
            if (t.Score > score) { break; }
            min = t.Score;
        }

        // On a trophy change the animator is reset by toggling it, the effect is attached to the
        // icon, and UpdateUI reruns after 0.25, when lastTrophy already matches and this branch
        // sets the new title and icon.
        if (lastTrophy == null || trophy == lastTrophy) {
            lastTrophy = trophy;
            title.text = trophy.Name;
            icon.overrideSprite = trophy.Icon;
        } else {
            lastTrophy = trophy;
            replaceAnimator.enabled = false;
            replaceAnimator.enabled = true;
            replaceAnimator.Play(0);
            GameObject effect = Reses.Instantiate("effect/Prefabs/eff_replace_jiangpai");
            effect.transform.SetParent(icon.transform, false);
            this.Invoke(0.25f, () => { UpdateUI(); });
        }

        ptsTxt.text = string.Format("{0}/{1}", score, trophy.Score);
        // (150 - 100) / (300 - 100) = 0.25 in that example; Max(1, ...) avoids dividing by zero
        // once the total passes the last trophy and min equals its score.
        progress.fillAmount = (score - min) * 1f / Mathf.Max(1, trophy.Score - min);

        showingAchs = new List<Achievement>(Achievements.All);
        // Unfinished before finished (false sorts first), then receivable first, then by Id, so
        // claimable rewards rise to the top and finished ones sink.
        showingAchs.Sort((a1, a2) => {
            if (a1.IsFinished != a2.IsFinished) {
                return a1.IsFinished.CompareTo(a2.IsFinished);
            } else if (a1.IsCanReceived != a2.IsCanReceived) {
                return a2.IsCanReceived.CompareTo(a1.IsCanReceived);
            } else {
                return a1.Id.CompareTo(a2.Id);
            }
        });
        tableView.ReloadData(showingAchs.Count);
    }

    /// <summary>
    /// idx indexes showingAchs, so UpdateUI must build the list before ReloadData requests rows.
    /// </summary>
    public void OnCellChanged(TableViewCell cell, int idx) {
        if (cell is AchieveCell) {
            (cell as AchieveCell).UpdateUI(showingAchs[idx]);
        }
    }
}
