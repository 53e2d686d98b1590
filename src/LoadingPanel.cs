/*
 * A loading overlay with an image that spins constantly. A close button appears after 5 seconds.
 * Show resets the spinner, timer and button and stores an optional callback. OnClose plays a sound
 * and calls that callback. OnHide drops the callback, so a normal hide ends the panel without
 * calling it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : PanelBase<LoadingPanel>
{
    public Image image;
    
    //速度为每秒
    private const float speed = 500;
    public Button closeBtn;
    private System.Action forceClosed;

    private void Start()
    {
    }
    public void Show(System.Action onForceClosed = null)
    {
        base.Show();
        forceClosed = onForceClosed;
        gameObject.SetActive(true);
        closeBtn.gameObject.SetActive(false);
        image.transform.localEulerAngles = Vector3.zero;
        currTick = 0;
    }

    protected override void OnHide()
    {
        forceClosed = null;
    }

    protected override void OnClose()
    {
        AudioManager.PlayEffect("Sound/sound001");
        forceClosed?.Invoke();
    }

    private float currTick;

    //实现不停旋转的图片
    void Update()
    {
        // Turns 500 degrees per second, in the negative z direction, independent of frame rate.
        image.transform.localEulerAngles += new Vector3(0, 0, -Time.deltaTime * speed);
        currTick += Time.deltaTime;
        // The close button appears after more than 5 seconds and is shown only once, since it
        // stays active.
        if (currTick > 5 && !closeBtn.gameObject.activeSelf)
        {
            closeBtn.gameObject.SetActive(true);
        }
    }

}
