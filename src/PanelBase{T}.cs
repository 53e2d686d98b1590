/*
 * Keeps one panel of each type, built on first use from the prefab UI/Prefabs/<type name> under
 * the scene object named Canvas. Show and Hide run through the panel's hooks and the panel stack.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelBase<T> : PanelBase where T : PanelBase<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (RootCanvas == null)
                RootCanvas = GameObject.Find("Canvas").transform;

            // A destroyed panel, or one left without a parent, is rebuilt from the prefab.
            if (instance == null || instance.transform.parent == null)
            {
                var obj = (GameObject)Reses.Instantiate("UI/Prefabs/" + typeof(T).Name);
                var panel = obj.GetComponent<T>(); 
                panel.transform.SetParent(RootCanvas, false);
                obj.SetActive(false);
                instance = panel;
            }

            return instance;
        }
    }

    public PanelBase()
    {
        // Any panel that gets created, the prefab copy included, becomes the current instance.
        instance = this as T;
    }

    public override void Show()
    {
        if (transform.parent != RootCanvas)
        {
            transform.SetParent(RootCanvas, false);
        }

        IsVisible = true;

        OnShow();

        PushPanel(this);
    }

    public override void Hide()
    {
        // Clearing the reference first makes the next Instance read build a new copy.
        if (isAutoDestroy && instance == this)
        {
            instance = null;
        }

        IsVisible = false;

        OnHide();

        PopPanel(this);

        if (isAutoDestroy)
        {
            GameObject.Destroy(gameObject);
        }
    }

    public virtual void OnCloseClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        OnClose();
        Hide();
    }
}
