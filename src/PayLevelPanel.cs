/*
 * Lists one entry per unpaid paid-level group across all themes, with themes that need purchase
 * first and the rest by theme Index. The entries are shown in a TableView whose cells are filled
 * through OnCellChanged. When a cell reports its level paid, the panel closes and opens the
 * handbook at that level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PayLevelPanel : PanelBase<PayLevelPanel>
{
    public TableView tableView;
    public Text title;

    List<Level> payLevels = new List<Level>();
    void Start()
    {

    }

    void OnDestroy()
    {

    }

    void Update()
    {

    }

    protected override void OnShow()
    {
        base.OnShow();

        payLevels.Clear();
        for (int i = 0; i < Themes.Count; i++)
        {
            List<Level> levels = Themes.GetThemeByIdx(i).Levels;
            // Only the first level of each unpaid paid group is kept, and the rest of the group is
            // skipped either way.
            for (int j = 0; j < levels.Count;)
            {
                Level level = levels[j++];
                if (level.IsPay)
                {
                    if (level.IsPayed)
                    {
                        while (j < levels.Count && levels[j].Group == level.Group)
                            j++;
                    }
                    else
                    {
                        payLevels.Add(level);

                        while (j < levels.Count && levels[j].Group == level.Group)
                            j++;
                    }
                }
            }
        }

        payLevels.Sort((a, b) =>
        {
            var aTheme = Themes.GetTheme(a.ThemeId);
            var bTheme = Themes.GetTheme(b.ThemeId);
            if(aTheme.IsNeedPay != bTheme.IsNeedPay)
            {
                // Reversed comparison: if a needs purchase and b does not, this returns -1, so a
                // sorts first.
                return bTheme.IsNeedPay.CompareTo(aTheme.IsNeedPay);
            }
            return aTheme.Index.CompareTo(bTheme.Index);
        });

        tableView.ReloadData(payLevels.Count);
    }

    public void OnCellChanged(TableViewCell cell, int idx)
    {
        var levelCell = cell as HandBookCell;
        if (levelCell != null)
        {
            levelCell.UpdateUI(payLevels[idx], OnLevelPayed);
        }
    }

    void OnLevelPayed(Level level)
    {
        // Acts only once the level reports as paid.
        if (level.IsPayed)
        {
            Hide();
            HandBookPanel.Instance.Show(level.ThemeId, level.Id, false);
        }
    }
}
