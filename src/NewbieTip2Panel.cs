/*
 * Second tutorial tip, shown once from MainLevelPanel.OnEnter. It finds the first opened,
 * unfinished, non-hidden level in MainLevelPanel.showingLevels and scrolls the table to that row.
 * Shortly after, it points a hand at that level's book cell, lets clicks pass through, and hides
 * on the next press.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewbieTip2Panel : PanelBase<NewbieTip2Panel>
{
    public Image hand;
    public GameObject handEffect;

    bool isWaitTouch = false;
    Tween handTween;

    /// <summary>
    /// Row and slot in showingLevels of the target level; they stay -1 if no level matches.
    /// </summary>
    int rowIdx = -1;
    int colIdx = -1;
    void Start()
    {
        hand.gameObject.SetActive(false);
        handEffect.SetActive(false);
    }

    void Update()
    {
        if(isWaitTouch && Input.GetMouseButtonDown(0))
        {
            Hide();
        }
    }

    protected override void OnShow()
    {
        for (int i = 0; i < MainLevelPanel.Instance.showingLevels.Count; i++)
        {
            var levels = MainLevelPanel.Instance.showingLevels[i];
            if(levels.Count == 0)
                continue;

            for (int j = 0; j < levels.Count; j++)
            {
                var level = levels[j];
                if(level != null && !level.IsHidden && !level.IsFinished && level.IsOpened)
                {
                    rowIdx = i;
                    colIdx = j;

                    MainLevelPanel.Instance.table.Jump(rowIdx);
                    break;
                }
            }

            if(rowIdx >= 0)
                break;
        }

        // Delayed so the row jumped to has a live cell whose position can be read. The hand sits
        // at (95, -100) from the book cell, which is picked by the slot index.
        this.Invoke(0.01f, () => 
        {
            var cell = MainLevelPanel.Instance.table.GetCellAtRow(rowIdx) as MainLevelCell;
            if (cell != null)
            {
                var bookCell = cell.bookCells[colIdx];

                StopHandTween();
                hand.gameObject.SetActive(true);
                handEffect.gameObject.SetActive(true);
                hand.transform.position = bookCell.transform.position;
                hand.transform.localPosition += new Vector3(95, -100, 0);
                handEffect.transform.localPosition = hand.transform.localPosition + new Vector3(-105, 110, -27);
            }

            GetComponent<Image>().raycastTarget = false;

            isWaitTouch = true;
        });
    }

    void StopHandTween()
    {
        if(handTween != null)
        {
            handTween.Kill();
            handTween = null;
        }
        hand.transform.DOKill();
    }
}
