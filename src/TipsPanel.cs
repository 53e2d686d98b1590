/*
 * Tooltip that places its box beside a given UI object, or centres it when none is given, then
 * scales it in and hides it after about two seconds. Show kills any running tween first, so a new
 * tip restarts the timer. The tween field lets OnClicked cancel it before hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class TipsPanel : PanelBase<TipsPanel>
{
    public RectTransform root;
    public Text content;

    private Tween tween;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Show(string msg, GameObject go)
    {
        base.Show();

        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }

        root.localScale = Vector3.zero;
        content.text = msg;

        if (go != null)
        {
            RectTransform trans = go.GetComponent<RectTransform>();
            Vector3 pos = Camera.main.WorldToScreenPoint(go.transform.position);
            // Targets in the lower 80% of the screen get the box above their top edge; higher
            // targets get it below their bottom edge, shifted down by the box height.
            if (pos.y < Screen.height * 0.8F) pos.y += (1 - trans.pivot.y) * trans.rect.height * trans.localScale.y;
            else pos.y -= (trans.pivot.y * trans.rect.height * trans.localScale.y + root.rect.height);
            
            // Horizontal thirds choose the pivot; for example, on a 1080-wide screen a target at x
            // 200 gives a ratio of 0.185 and the left-edge layout.
            float xRatio = pos.x / Screen.width;
            float width = root.rect.width;

            if (xRatio < 0.33)
            {
                root.pivot = new Vector2(0, 0);
                // pos.y - Screen.height / 2 turns the screen y into an offset from the middle of
                // the screen.
                root.anchoredPosition = new Vector2(-width / 2, pos.y - Screen.height / 2);
            }
            else if (xRatio < 0.66)
            {
                root.pivot = new Vector2(0.5F, 0);
                root.anchoredPosition = new Vector2(0, pos.y - Screen.height / 2);
            }
            else
            {
                root.pivot = new Vector2(1, 0);
                root.anchoredPosition = new Vector2(width / 2, pos.y - Screen.height / 2);
            }
        }
        else
        {
            root.pivot = new Vector2(0.5F, 0.5F);
            root.anchoredPosition = new Vector2(0, 0);
        }

        // The second step scales from 1 to 1 over 2s, acting only as a hold timer that ends in
        // Hide.
        tween = DOTween.Sequence()
            .Append(root.DOScale(1, 0.15F).SetEase(Ease.OutBack))
            .Append(root.DOScale(1, 2.0F).OnComplete(Hide));
    }

    public void OnClicked()
    {
        if(tween != null)
        {
            tween.Kill();
            tween = null;
        }
        Hide();
    }
}
