using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Horizontal pager: one cell per page, cloned from the template under content and named by its
/// index, pages one template width apart.
/// </summary>
public class PageView : MonoBehaviour
{
    [Serializable]
    public class CellChangedEvent : UnityEvent<PageViewCell, int>
    {
    }

    [Serializable]
    public class IndexEvent : UnityEvent<int>
    {
    }

    public RectTransform content;
    public PageViewCell cellTemplate;
    public CellChangedEvent OnCellChanged = new CellChangedEvent();
    public IndexEvent OnHighLightChangeEnd = new IndexEvent();

    int currPage;

    float PageWidth
    {
        get { return cellTemplate.GetComponent<RectTransform>().sizeDelta.x; }
    }

    /// <summary>
    /// Existing cells are reused in order; cells beyond count are kept but deactivated.
    /// </summary>
    public void ReloadData(int count)
    {
        int total = Math.Max(count, content.childCount);
        for (int i = 0; i < total; i++)
        {
            Transform cell = i < content.childCount ? content.GetChild(i) : Instantiate(cellTemplate, content, false).transform;
            cell.name = i.ToString();
            cell.gameObject.SetActive(i < count);
            if (i < count)
            {
                cell.localPosition = new Vector3(i * PageWidth, 0, 0);
                OnCellChanged.Invoke(cell.GetComponent<PageViewCell>(), i);
            }
        }
        // Keeps the current page centred after the layout.
        content.localPosition = new Vector3(-currPage * PageWidth, content.localPosition.y, 0);
    }

    /// <summary>
    /// Centres the page at once and reports it as the highlighted one.
    /// </summary>
    public void Jump(int index)
    {
        currPage = index;
        content.localPosition = new Vector3(-index * PageWidth, content.localPosition.y, 0);
        OnHighLightChangeEnd.Invoke(index);
    }
}

public class PageViewCell : MonoBehaviour
{
}
