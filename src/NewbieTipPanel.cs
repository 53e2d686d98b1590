/*
 * Tip that marks a newly unlocked hidden level. OnShow finds the first hidden, unfinished,
 * unlocked level in MainLevelPanel.showingLevels and scrolls the table to its row. After 0.1
 * seconds it plays the Spine Unlock animation over that book cell's icon. When the animation
 * completes, OnSpineCompleteEvent hides it and, 0.4 seconds later, points a hand at the cell and
 * overlays a refreshed copy of it.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class NewbieTipPanel : PanelBase<NewbieTipPanel>
{
    public Image hand;
    public GameObject handEffect;
    public SkeletonGraphic spIcon;

    bool isWaitTouch = false;
    Tween handTween;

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
                if(level != null && level.IsHidden && !level.IsFinished && level.IsUnlocked)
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

        this.Invoke(0.1f, () => 
        {
            var cell = MainLevelPanel.Instance.table.GetCellAtRow(rowIdx) as MainLevelCell;
            if (cell != null)
            {
                var bookCell = cell.bookCells[colIdx];

                spIcon.transform.parent.gameObject.SetActive(true);
                spIcon.skeletonDataAsset = Reses.Instantiate("Spine/Lock_SkeletonData");
                spIcon.Initialize(true);
                // The handler is subscribed before the animation starts. The Unlock animation
                // plays once (loop false) on track 0, so the hand step follows its completion.
                spIcon.AnimationState.Complete += OnSpineCompleteEvent;
                spIcon.AnimationState.SetAnimation(0, "Unlock", false);
                spIcon.transform.parent.position = bookCell.icon.transform.position;
                // Places the animation 15 units above the icon.
                spIcon.transform.parent.localPosition += new Vector3(0, 15, 0);
            }
        });
    }

    void OnSpineCompleteEvent(Spine.TrackEntry trackEntry)
    {
        // Completion events of other animations are ignored.
        if (trackEntry.Animation.Name == "Unlock")
        {
            spIcon.transform.parent.gameObject.SetActive(false);

            this.Invoke(0.4f, () =>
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

                    // The copy keeps its world position under this panel, and as first sibling it
                    // draws under the hand. It is refreshed with the same level and no callback,
                    // while the original cell is flattened to 1% height so only the copy shows.
                    var newCell = Instantiate(bookCell, transform, true);
                    newCell.transform.SetAsFirstSibling();
                    newCell.UpdateUI(bookCell.theLevel, null);
                    bookCell.transform.localScale = new Vector3(1, 0.01f, 1);
                }
            });
        }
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
