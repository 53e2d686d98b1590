// Plain stand-in for the Tacticsoft TableView list control: every row is built at once, no scrolling.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Tacticsoft
{
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);
        float GetHeightForRowInTableView(TableView tableView, int row);
        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }
}

public class TableViewCell : MonoBehaviour { }

// Cells sit under content, named by their row, stacked top-down by their heights.
public class TableView : MonoBehaviour
{
    [Serializable] public class CellChangedEvent : UnityEvent<TableViewCell, int> { }

    public RectTransform content;
    public TableViewCell cellTemplate;
    public CellChangedEvent OnCellChanged = new CellChangedEvent();
    [NonSerialized] public Tacticsoft.ITableViewDataSource dataSource;

    readonly List<TableViewCell> m_Cells = new List<TableViewCell>();   // in row order (row-count mode: every clone)
    readonly List<TableViewCell> m_Pool = new List<TableViewCell>();
    readonly List<float> m_Heights = new List<float>();

    void Awake() => HideTemplate();

    // Data source mode: the previous cells become reusable, then each row asks for its cell.
    public void ReloadData()
    {
        m_Pool.AddRange(m_Cells);
        m_Cells.Clear();
        m_Heights.Clear();
        int rows = dataSource.GetNumberOfRowsForTableView(this);
        for (int row = 0; row < rows; row++)
        {
            var cell = dataSource.GetCellForRowInTableView(this, row);
            m_Pool.Remove(cell);
            m_Cells.Add(cell);
            Place(cell, row, dataSource.GetHeightForRowInTableView(this, row));
        }
        foreach (var c in m_Pool) if (c != null) c.gameObject.SetActive(false);
    }

    public T GetReusableCell<T>() where T : TableViewCell
    {
        m_Pool.RemoveAll(c => c == null);
        foreach (var c in m_Pool)
        {
            if (c is T t)
            {
                m_Pool.Remove(c);
                return t;
            }
        }
        return null;
    }

    // Row-count mode: a clone of cellTemplate per row, then OnCellChanged(cell, row).
    public void ReloadData(int rows)
    {
        HideTemplate();
        m_Cells.RemoveAll(c => c == null);
        m_Heights.Clear();
        float h = cellTemplate.transform is RectTransform rt ? rt.rect.height : 0f;
        for (int row = 0; row < rows; row++)
        {
            if (row == m_Cells.Count) m_Cells.Add(Instantiate(cellTemplate, content, false));
            Place(m_Cells[row], row, h);
            OnCellChanged.Invoke(m_Cells[row], row);
        }
        for (int i = rows; i < m_Cells.Count; i++) m_Cells[i].gameObject.SetActive(false);
    }

    // Moves content up so that the row's top is at the top.
    public void Jump(int row)
    {
        float y = 0;
        for (int i = 0; i < row && i < m_Heights.Count; i++) y += m_Heights[i];
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, y);
    }

    public TableViewCell GetCellAtRow(int row)
    {
        foreach (Transform t in content)
        {
            if (t.gameObject.activeSelf && t.name == row.ToString() && t.GetComponent<TableViewCell>() is TableViewCell c) return c;
        }
        return null;
    }

    void Place(TableViewCell cell, int row, float height)
    {
        float top = 0;
        foreach (var h in m_Heights) top += h;
        m_Heights.Add(height);
        var t = cell.transform;
        t.SetParent(content, false);
        t.SetAsLastSibling();
        float pivotY = t is RectTransform rt ? rt.pivot.y : 0.5f;
        t.localPosition = new Vector3(0, -top - height * (1 - pivotY), 0);
        cell.name = row.ToString();
        cell.gameObject.SetActive(true);
    }

    // A template that is part of this view (not a prefab asset) is kept inactive.
    void HideTemplate()
    {
        if (cellTemplate != null && Top(cellTemplate.transform) == Top(transform)) cellTemplate.gameObject.SetActive(false);
    }

    static Transform Top(Transform t)
    {
        while (t.parent != null) t = t.parent;
        return t;
    }
}
