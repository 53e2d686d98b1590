/*
 * Tutorial overlay that guides the player from the home page view into the handbook. OnShow
 * disables every home cell button and flashes a hint image and the unlock description on the
 * second cell. After one second it reparents the page view into this panel and swipes a hand from
 * left to right. When the page view settles on page 0, OnHighLightChanged pins the hand and
 * re-enables only the first cell. Clicking that cell restores the page view's parent and, after a
 * short delay, points the hand at the first hidden, unfinished handbook entry that is unlocked or
 * has fragments.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewbiePanel : PanelBase<NewbiePanel>
{
    public Image hand;
    public GameObject handEffect;

    bool isWaitTouch = false;
    PageView pageView;
    /// <summary>
    /// Where the page view lived before being moved into this panel; it is restored when the guided
    /// cell is clicked.
    /// </summary>
    Transform originParent;
    Tween handTween;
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
        pageView = HomePanel.Instance.pageView;
        originParent = pageView.transform.parent;
        StopHandTween();
        // Every cell button is disabled, so the player can only swipe until the guided cell is
        // re-enabled.
        foreach (Transform item in pageView.content.transform)
        {
            item.GetComponent<HomeCell>().cellBtn.enabled = false;
        }
        var homeCell = pageView.content.transform.GetChild(1).GetComponent<HomeCell>();

        if (homeCell != null)
        {
            var go = new GameObject();
            var rect = go.AddComponent<RectTransform>();
            var img = go.AddComponent<Image>();
            img.overrideSprite = Reses.Load("UI/tishi_1");
            img.type = Image.Type.Sliced;
            // The sliced hint is 800 wide and as tall as its sprite texture, and it is parented
            // under the cell's unlock description with its local layout kept.
            rect.sizeDelta = new Vector2(800, img.overrideSprite.texture.height);
            rect.SetParent(homeCell.unlockDesc.transform, false);

            // Each sequence fades out and back in over one second and loops three times; the hint
            // object is destroyed when its loops finish.
            DOTween.Sequence().Append(img.DOFade(0, 0.5f)).Append(img.DOFade(1, 0.5f)).SetLoops(3).OnComplete(() =>
            {
                Destroy(go);
            });
            DOTween.Sequence().Append(homeCell.unlockDesc.DOFade(0, 0.5f)).Append(homeCell.unlockDesc.DOFade(1, 0.5f)).SetLoops(3);

            this.Invoke(1, () => 
            {
                // As first sibling the page view is drawn before this panel's other children, so
                // the hand, made last sibling below, appears over it.
                pageView.transform.SetParent(transform, true);
                pageView.OnHighLightChangeEnd.AddListener(OnHighLightChanged);
                pageView.transform.SetAsFirstSibling();
                hand.gameObject.SetActive(true);
                handEffect.SetActive(false);
                hand.transform.SetAsLastSibling();
                hand.transform.localPosition = new Vector3(-350, 0, 0);
                // Endless swipe from x -350 to 350, one second per loop, prompting the player to
                // page.
                handTween = hand.transform.DOLocalMoveX(350, 1).SetLoops(-1);
            });
        }
    }

    /// <summary>
    /// Kills the stored swipe tween and any other tween on the hand transform, so nothing overrides
    /// a new hand position.
    /// </summary>
    void StopHandTween()
    {
        if(handTween != null)
        {
            handTween.Kill();
            handTween = null;
        }
        hand.transform.DOKill();
    }

    void OnHighLightChanged(int index)
    {
        // Only reaching page 0 advances the tutorial. The listener removes itself and the page
        // view is disabled so the player cannot swipe away.
        if(index == 0)
        {
            pageView.OnHighLightChangeEnd.RemoveListener(OnHighLightChanged);
            pageView.enabled = false;
            StopHandTween();
            hand.transform.localPosition = Vector3.zero;
            // Keeps the effect at the same fixed offset from the hand as the other tip panels use.
            handEffect.transform.localPosition = hand.transform.localPosition + new Vector3(-105, 110, -27);
            handEffect.SetActive(true);
            var homeCell = pageView.content.transform.GetChild(0).GetComponent<HomeCell>();
            homeCell.cellBtn.enabled = true;
            homeCell.OnHomeCellClicked = () => 
            {
                // One-shot handler: it clears itself before doing anything else.
                homeCell.OnHomeCellClicked = null;

                pageView.transform.SetParent(originParent, true);
                pageView.enabled = true;

                // The handbook lookup is deferred by 0.01 seconds so it runs after the click
                // handling completes.
                this.Invoke(0.01f, () =>
                {

                    // index ends at the matching entry's position; if nothing matches, it runs
                    // past the last entry.
                    var index = 0;
                    foreach (var item in HandBookPanel.Instance.themeLevels)
                    {
                        if (item.IsHidden && !item.IsFinished)
                        {
                            if (item.IsUnlocked || item.Fragment.Num > 0)
                            {
                                HandBookPanel.Instance.table.Jump(index);
                                break;
                            }
                        }

                        index++;
                    }

                    // Visible table cells are named by their row index. The hand is placed on the
                    // cell for the chosen row, offset by (95, -310).
                    foreach (Transform item in HandBookPanel.Instance.table.content.transform)
                    {
                        if (item.gameObject.activeSelf)
                        {
                            if (int.Parse(item.name) == index)
                            {
                                StopHandTween();
                                hand.transform.position = item.position;
                                hand.transform.localPosition += new Vector3(95, -310, 0);
                                handEffect.transform.localPosition = hand.transform.localPosition + new Vector3(-105, 110, -27);
                                // Letting clicks pass through the panel's image lets the tap reach
                                // the cell while Update hides this panel on the same press.
                                GetComponent<Image>().raycastTarget = false;
                                isWaitTouch = true;
                                break;
                            }
                        }
                    }
                });
            };
        }
    }
}
