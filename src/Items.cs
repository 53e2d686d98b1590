using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fragment item; each belongs to the level whose FragmentId is its id.
/// </summary>
public class Item
{
    public int Id { get; set; }

    public int Max { get; set; }

    public Res Icon { get; set; }

    public Level Level
    {
        get
        {
            foreach (var level in Levels.All.Values)
            {
                if (level.FragmentId == Id)
                {
                    return level;
                }
            }
            return null;
        }
    }

    public int Num { get { return Caches.info.GetItemNum(Id); } }

    /// <summary>
    /// Collected share, 0 to 1.
    /// </summary>
    public float Progress { get { return Max > 0 ? Mathf.Clamp01(Num * 1f / Max) : 0; } }

    /// <summary>
    /// "collected/max", such as "2/3".
    /// </summary>
    public string ProgressString { get { return $"{Num}/{Max}"; } }
}

/// <summary>
/// Item table keyed by id; Load only appends, so a duplicate id throws.
/// </summary>
public static class Items
{
    public static Dictionary<int, Item> All = new Dictionary<int, Item>();

    public static Item GetItem(int id)
    {
        All.TryGetValue(id, out var item);
        return item;
    }

    public static void Load()
    {
        foreach (SafeDictionary<string, string> row in new ConfigReader("item"))
        {
            var item = new Item
            {
                Id = row["id"],
                Max = row["max"],
                Icon = "UI/" + (string)row["icon"]
            };
            All.Add(item.Id, item);
        }
    }
}
