/*
 * Keeps panels as children of RootCanvas ordered by zOrder and treats that sibling order as a
 * stack. PushPanel inserts a panel after every visible panel of equal or lower zOrder. A dialog
 * always enters on push; a full-screen panel exits the one below it and enters only when no
 * higher-zOrder panel is visible. PopPanel reverses these steps. Enter and Exit use isRunning so
 * OnEnter and OnExit fire once per transition.
 */
using UnityEngine;

public class PanelBase : MonoBehaviour
{
    public static Transform RootCanvas;

    [SerializeField]
    protected bool isDialog = false;
    [SerializeField]
    protected bool isRunning = false;
    [SerializeField]
    protected bool isAutoDestroy = true;

    [SerializeField]
    protected int zOrder;

    /// <summary>
    /// 把窗口压入栈中
    /// </summary>
    /// <param name="panel">窗口</param>
    protected static void PushPanel(PanelBase panel)
    {
        int last, next, zIndex;
        SearchPanel(panel, out last, out next, out zIndex);
        panel.transform.SetSiblingIndex(zIndex);
        // Dialogs overlay without exiting anything beneath them.
        if (panel.isDialog)
        {
            panel.Enter();
        }
        else
        {
            // A non-dialog panel with a higher zOrder is visible, so neither this panel nor the
            // one below changes. Example: pushing a zOrder 1 panel under a visible zOrder 2 panel
            // leaves it not running.
            if (next == -1)
            {
                if (last >= 0)
                    GetPanel(last).Exit();
            }
            if (next == -1)    // 没有上一个界面
            {
                panel.Enter();
            }
        }
    }

    /// <summary>
    /// 将窗口弹出
    /// </summary>
    /// <param name="panel">窗口</param>
    protected static void PopPanel(PanelBase panel)
    {
        // Moved to the top of the sibling order first. A full-screen panel exits and re-enters the
        // one below only when no higher non-dialog panel is visible.
        panel.transform.SetAsLastSibling();
        if (panel.isDialog)
        {
            panel.Exit();
        }
        else
        {
            int last, next, zIndex;
            SearchPanel(panel, out last, out next, out zIndex);
            if (next == -1)
            {
                panel.Exit();
                if (last >= 0)
                    GetPanel(last).Enter();
            }
        }
    }

    public static void PopToEnd()
    {
        // Hides panels from the topmost child down; the loop stops before index 0, so the bottom
        // panel stays.
        for (int i = RootCanvas.transform.childCount - 1; i > 0; i--)
        {
            GetPanel(i).Hide();
        }
    }

    /// <summary>
    /// 根据索引获取界面
    /// </summary>
    /// <returns>The panel at the index.</returns>
    protected static PanelBase GetPanel(int index)
    {
        if (index >= 0)
        {
            // SearchPanel dereferences the result, so every child of RootCanvas is expected to
            // carry a PanelBase.
            return RootCanvas.GetChild(index).GetComponent<PanelBase>();
        }
        return null;
    }

    /// <summary>
    /// 根据窗口的z-order查找相邻窗口
    /// </summary>
    /// <param name="panel">当前窗口</param>
    /// <param name="last">上一个窗口</param>
    /// <param name="next">下一个窗口</param>
    protected static void SearchPanel(PanelBase panel, out int last, out int next, out int zIndex)
    {
        last = -1;
        next = -1;
        zIndex = 0;
        // First pass: zIndex becomes one past the last visible panel whose zOrder is not above
        // this one's, and it stops at the first higher one. Example: visible zOrders 0, 0, 2 at
        // indices 0 to 2 with panel zOrder 1 give zIndex 2.
        for (int i = 0; i < RootCanvas.childCount; i++)
        {
            PanelBase p = GetPanel(i);
            if (!p.IsVisible || p == panel)
                continue;
            if (p.zOrder <= panel.zOrder)
            {
                zIndex = i + 1;
            }
            else if (p.zOrder > panel.zOrder)
            {
                break;
            }
        }
        // The second pass skips dialogs. last is the highest-index full-screen panel of lower or
        // equal zOrder, next is the first higher one, and either stays -1 if absent.
        for (int i = 0; i < RootCanvas.childCount; i++)
        {
            PanelBase p = GetPanel(i);
            if (!p.IsVisible || p == panel || p.isDialog)
                continue;
            if (p.zOrder <= panel.zOrder)
            {
                last = i;
            }
            else if (p.zOrder > panel.zOrder)
            {
                next = i;
                break;
            }
        }
    }

    public bool IsVisible
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public bool IsRunning
    {
        get
        {
            return isRunning;
        }
        set
        {
            isRunning = value;
        }
    }

    /// <summary>
    /// 进入面板
    /// </summary>
    protected void Enter()
    {
        // The guard makes a repeated Enter a no-op, just as the isRunning check below does for
        // Exit.
        if (!isRunning)
        {
            IsRunning = true;
            OnEnter();
        }
    }

    /// <summary>
    /// 退出面板
    /// </summary>
    protected void Exit()
    {
        if (isRunning)
        {
            IsRunning = false;
            OnExit();
        }
    }

    /// <summary>
    /// 显示面板
    /// </summary>
    public virtual void Show()
    {
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    public virtual void Hide()
    {
    }


    /// <summary>
    /// 进入面板实现
    /// </summary>
    protected virtual void OnEnter()
    {
    }

    /// <summary>
    /// 退出面板实现
    /// </summary>
    protected virtual void OnExit()
    {
    }

    /// <summary>
    /// 显示面板时实现
    /// </summary>
    protected virtual void OnShow()
    {
    }

    /// <summary>
    /// 关闭面板时实现
    /// </summary>
    protected virtual void OnHide()
    {
    }

    protected virtual void OnClose()
    {
    }
}
