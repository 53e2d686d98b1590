/*
 * Lists the levels of the first theme that needs payment. OnShow rebuilds the view through
 * UpdateUI. While the theme is locked, the panel shows price and description from the theme's
 * first level. Otherwise it fills showingLevels and reloads the table, which calls UpdateCell for
 * each row. Show(levelId) scrolls to that level, or to the first opened level when given 0. A
 * completed pay ad records the purchase and rebuilds the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class FunnyLevelPanel : PanelBase<FunnyLevelPanel> {
	public Text title;
	public Text desc;
	public Text price;
	public GameObject payInfo;
	public GameObject tableInfo;
	public TableView table;

	List<Level> showingLevels;
	Theme theTheme;

	void Start () {
	}
	
	void Update () {
	}
	
	protected override void OnShow () {
		base.OnShow();
		this.UpdateUI();
	}

	/// <summary>
	/// Show() runs OnShow first, so the list is rebuilt before the search. Null placeholder rows
	/// are skipped, and when nothing matches the table is not moved.
	/// </summary>
	public void Show(int levelId) {

		Show();
		if (showingLevels == null || showingLevels.Count == 0) {
			return;
		}

        int idx = -1;
        if (levelId == 0) {
            for (int i = 0; i < showingLevels.Count; i++) {
				if (showingLevels[i] == null) {
					continue;
				}
                if (showingLevels[i].IsOpened) {
                    idx = i;
                    break;
                }
            }
        } else {
            for (int i = 0; i < showingLevels.Count; i++) {
				if (showingLevels[i] == null) {
					continue;
				}
                if (showingLevels[i].Id == levelId) {
                    idx = i;
                    break;
                }
            }
        }
		if (idx != -1) {
			table.Jump(idx);
		}
    }

	public void UpdateUI() {

		// The found theme is also kept in the field, which OnPayClicked reads.
		Theme theTheme = this.theTheme = Themes.All.Find(it=>it.IsNeedPay);
		title.text = theTheme.Name;
		tableInfo.SetActive(false);
		payInfo.SetActive(false);
		if (!theTheme.IsUnlocked) { 
			payInfo.SetActive(true);
			Level level = theTheme.Levels[0];
			desc.text = level.Pay.Desc;
			price.text = level.Pay.PriceString;
		} else {

			tableInfo.SetActive(true);
			List<Level> levels = theTheme.Levels;

			// A pay level heads its group. If it is paid, the following levels with the same Group
			// are listed. If it is unpaid, those levels are skipped and two null rows stand in.
			// For example, unpaid pay level A plus B and C in its group, then D, gives [A, null,
			// null, D].
			List<Level> showingLevels = new List<Level>();
			int idx = 0;
			while (idx < levels.Count) {
				Level level = levels[idx++];
				showingLevels.Add(level);

				if (level.IsPay) {
					if (level.IsPayed) {
						while (idx < levels.Count && levels[idx].Group == level.Group) {
							showingLevels.Add(levels[idx]);
							idx++;
						}
					} else {
						showingLevels.Add(null);
						showingLevels.Add(null);
						while (idx < levels.Count && levels[idx].Group == level.Group) {
							idx++;
						}
					}
				}

			}
			this.showingLevels = showingLevels;
			table.ReloadData(showingLevels.Count);
		}
	}

	public void UpdateCell(TableViewCell cell, int index) {
		HandBookCell hb = cell as HandBookCell;
		if (hb != null) {
			// Placeholder rows pass a null level to the cell.
			hb.UpdateUI(this.showingLevels[index], null);
		}
	}

	public void OnPayClicked(AdEvent e) {
		AudioManager.PlayEffect("Sound/sound001");
		if (e == AdEvent.Completed) {
			Caches.info.AddVideo(ListHelper.Front(this.theTheme.Levels));
			UpdateUI();
		}
	}

	public override void OnCloseClicked() {
		base.OnCloseClicked();
		// Closing this panel returns to the main level panel with id 0.
		PanelBase<MainLevelPanel>.Instance.Show(0);
	}
}
