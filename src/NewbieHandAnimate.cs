using DG.Tweening;
using UnityEngine;

/// <summary>
/// The tutorial hand in a level: a short downward move from its resting place, looping or played
/// once and then hidden.
/// </summary>
public class NewbieHandAnimate : MonoBehaviour
{
    Tween tween;
    Vector3 origin;
    bool hasOrigin;

    public void Show(bool loop)
    {
        Hide();
        gameObject.SetActive(true);
        // The first show records the resting place, so every show starts from there.
        if (!hasOrigin)
        {
            origin = transform.localPosition;
            hasOrigin = true;
        }
        transform.localPosition = origin;
        Tween move = transform.DOLocalMoveY(origin.y - 80, 0.8f);
        if (loop)
            tween = move.SetLoops(-1);
        else
            tween = move.OnComplete(() => gameObject.SetActive(false));
    }

    public void Hide()
    {
        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
        gameObject.SetActive(false);
    }
}
