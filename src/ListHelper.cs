using System.Collections.Generic;

/// <summary>
/// List shortcuts that give default instead of throwing.
/// </summary>
public static class ListHelper
{
    /// <summary>
    /// First element, or default when empty.
    /// </summary>
    public static T Front<T>(this List<T> list)
    {
        return Get(list, 0);
    }

    /// <summary>
    /// Last element, or default when empty.
    /// </summary>
    public static T Back<T>(this List<T> list)
    {
        return list == null ? default : Get(list, list.Count - 1);
    }

    /// <summary>
    /// Adds the item unless the list already holds it.
    /// </summary>
    public static void AddOnly<T>(this List<T> list, T item)
    {
        if (!list.Contains(item))
        {
            list.Add(item);
        }
    }

    /// <summary>
    /// The element at index, or default when out of range.
    /// </summary>
    public static T Get<T>(this List<T> list, int index)
    {
        if (list == null || index < 0 || index >= list.Count)
        {
            return default;
        }
        return list[index];
    }
}
