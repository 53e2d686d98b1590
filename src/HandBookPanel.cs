/*
 * Shows one theme's levels in a scrolling table, with a row of tabs for switching between themes.
 * Start gives each tab its sprite and click handler and subscribes to purchase events. OnDestroy
 * removes that subscription. UpdateUI rebuilds themeLevels from the current theme, styles the tabs
 * and reloads the table. OnCellChanged then hands each row's entry to its cell. Show(themeId, ...)
 * sets currTheme before the base Show and then scrolls to the requested level if it is in
 * themeLevels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HandBookPanel : PanelBase<HandBookPanel>
{
    public Text title;
    public Text themeNum;
    public Image bg;
    public TableView table;
    public Transform tabContent;
    public Button setBtn;
    public Button backBtn;

    public List<Level> themeLevels;
    /// <summary>
    /// Holds a theme Id, not a tab index; tabs map index to theme through Themes.GetThemeByIdx.
    /// </summary>
    int currTheme = 1;

    private void Start()
    {
        for (int i = 0; i < tabContent.childCount; i++)
        {
            var btn = tabContent.GetChild(i).GetComponent<Button>();
            btn.image.overrideSprite = Reses.Load("UI/dbtn_" + Themes.GetThemeByIdx(i).Id);
            // Copy of i so each listener captures its own tab index rather than the shared loop
            // variable.
            int idx = i;
            btn.onClick.AddListener(() => { OnBookTabClicked(idx); });
        }

        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased += OnIapPurchased;
    }

    private void OnDestroy()
    {
        // Removes the handler so the singleton stops calling into this destroyed panel.
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased -= OnIapPurchased;
    }

    private void Update()
    {

    }

    void OnIapPurchased(IapId id)
    {
        UpdateUI();
    }

    protected override void OnShow()
    {
        UpdateUI();
    }

    public void Show(int themeId, int lookAtLevelId, bool backGame = false)
    {
        currTheme = themeId;
        backBtn.gameObject.SetActive(backGame);
        setBtn.gameObject.SetActive(!backGame);

        Show();

        if (themeLevels == null || themeLevels.Count == 0)
            return;

        // Zero means no level was given, so the next normal level is targeted instead.
        if (lookAtLevelId == 0)
        {
            lookAtLevelId = Levels.NextNormal(-1, -1);
        }

        int index = -1;
        for (int i = 0; i < themeLevels.Count; i++) {
            if (themeLevels[i] != null && themeLevels[i].Id == lookAtLevelId)
            {
                index = i;
                break;
            }
        }
        // Stays -1 when the level is absent, for example when it is hidden inside an unpaid group,
        // and then no jump happens.
        if (index != -1)
        {
            table.Jump(index);
        }
    }

    public void UpdateUI()
    {
        Theme theme = Themes.GetTheme(currTheme);
        if (theme == null)
        {
            return;
        }

        bg.overrideSprite =  theme.SceneBg;
        title.text = theme.Name;
        themeNum.text = string.Format("{0}/{1}", theme.Num, theme.Levels.Count);

        // Example with A (pay, group 2), B and C (group 2), D (group 3): if A is paid the list is
        // [A, B, C, D]; if unpaid it is [A, null, null, D].
        themeLevels = new List<Level>();
        List<Level> levels = Themes.GetTheme(currTheme).Levels;
        // i is advanced inside the body, not in the loop header.
        for (int i = 0; i < levels.Count;)
        {
            Level level = levels[i++];
            themeLevels.Add(level);
            if (level.IsPay)
            {
                if (level.IsPayed)
                {
                    // Only the consecutive run of levels sharing the pay level's Group is taken;
                    // the run ends at the first different Group.
                    while (i < levels.Count && levels[i].Group == level.Group)
                    {
                        themeLevels.Add(levels[i]);
                        i++;
                    }
                }
                else
                {
                    themeLevels.Add(null);
                    themeLevels.Add(null);
                    while (i < levels.Count && levels[i].Group == level.Group)
                    {
                        i++;
                    }
                }
            }
        }

        for (int i = 0; i < tabContent.childCount; i++)
        {
            Theme th = Themes.GetThemeByIdx(i);
            if (th.Id == currTheme)
            {
                Vector3 v = tabContent.GetChild(i).GetComponent<RectTransform>().anchoredPosition;
                // The selected tab sits at y -20 and the others at -50; locked themes are drawn
                // with the gray material.
                v.y = -20;
                tabContent.GetChild(i).GetComponent<RectTransform>().anchoredPosition = v;
            }
            else
            {
                Vector3 v = tabContent.GetChild(i).GetComponent<RectTransform>().anchoredPosition;
                v.y = -50;
                tabContent.GetChild(i).GetComponent<RectTransform>().anchoredPosition = v;
            }
            var im = tabContent.GetChild(i).GetComponent<Image>();
            im.material = th.IsUnlocked ? im.defaultMaterial : R.MAT_GRAY;
        }

        // The row count includes the null placeholders.
        table.ReloadData(themeLevels.Count);
    }

    public override void OnCloseClicked()
    {
        base.OnCloseClicked();
    }

    public void OnHomeClicked()
    {
        base.OnCloseClicked();
        HomePanel.Instance.Show(currTheme);
    }

    public void OnCellChanged(TableViewCell cell, int index)
    {
        if (cell is HandBookCell)
        {
            (cell as HandBookCell).UpdateUI(themeLevels[index], (Level level) => { if (level.IsPayed) UpdateUI(); });
        }
    }

    public void OnBookTabClicked(int idx)
    {
        AudioManager.PlayEffect("Sound/sound001");
        Theme th = Themes.GetThemeByIdx(idx);
        // A locked tab still plays the click sound but does not switch themes.
        if (!th.IsUnlocked)
            return;
        currTheme = th.Id;
        UpdateUI();
    }
}
