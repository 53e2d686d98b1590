/*
 * Each frame, bends a page-view card by its horizontal distance from the screen centre. The centre
 * is mapped into the card's local space, and that x offset divided by 900 drives how far the card
 * drops, how much it tilts and how much it shrinks. The vertical start position and screen centre
 * are captured once in Start.
 */
using UnityEngine;

public class HomeCellControl : MonoBehaviour
{
    private float preAngle = 2.5f;
    private float preOffsetY = -65f;
    private float preWidth = 900f;
    //新增的效果
    private float preScale = 0.98f;

    private RectTransform rectTransform;
    private Vector2 center;
    private float startY;
    

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        center = new Vector2(Screen.width / 2, Screen.height / 2);
        startY = rectTransform.anchoredPosition.y;
    }

    private void Update()// 根据离屏幕中心的距离调整位置、角度和缩放
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, center, Camera.main, out pos);
        // Worked example: a local x of 450 gives percent 0.5. The card drops 32.5 units below
        // startY, tilts 1.25 degrees and scales to 0.98^0.5, about 0.99. The x position is always
        // reset to 0.
        var percent = pos.x / preWidth;
        rectTransform.anchoredPosition = new Vector2(0, startY + preOffsetY * Mathf.Abs(percent));
        rectTransform.localEulerAngles = new Vector3(0, 0, preAngle * percent);
        rectTransform.localScale = Vector3.one * Mathf.Pow(preScale, Mathf.Abs(percent));
    }
}
