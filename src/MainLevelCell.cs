/*
 * A table row that passes each level in the list to the HandBookCell at the same index, with no
 * pay callback. The list needs at least as many entries as there are cells.
 */
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;

public class MainLevelCell : TableViewCell
{
    public List<HandBookCell> bookCells;

    private void Start()
    {
    }

    void Update()
    {
    }

    public void UpdateUI(List<Level> levels)
    {
        for (var i = 0; i < bookCells.Count; i++)
        {
            bookCells[i].UpdateUI(levels[i],null);
        }
    }
}
