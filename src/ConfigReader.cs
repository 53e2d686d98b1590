/*
 * Turns a tab-separated config asset into rows that loaders index by column name, with each cell
 * converting implicitly to the field type it is assigned to. Every enumeration loads and splits
 * the asset again. Rows are keyed by the trimmed header names, and the SafeDictionary indexer
 * wraps each cell's text in a ConfigCell, which parses it with invariant culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Rows of Resources/Config/name.txt: tab-separated text whose first line names the columns.
/// Blank lines are skipped; a missing file gives no rows.
/// </summary>
public class ConfigReader : IEnumerable<SafeDictionary<string, string>>
{
    private readonly string name;

    public ConfigReader(string name)
    {
        this.name = name;
    }

    public IEnumerator<SafeDictionary<string, string>> GetEnumerator()
    {
        var asset = Resources.Load<TextAsset>("Config/" + name);
        if (asset == null)
        {
            yield break;
        }
        string[] lines = asset.text.Replace("\r", "").Split('\n');
        string[] columns = lines[0].Split('\t');
        for (int i = 1; i < lines.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(lines[i]))
            {
                continue;
            }
            string[] cells = lines[i].Split('\t');
            // The new indexer is read-only and hides the base one, so cells are stored through a
            // cast to Dictionary; if a header name repeats, the last cell wins.
            var row = new SafeDictionary<string, string>();
            // A row shorter than the header keeps only its leading columns, so "5\tBall" under
            // "id\tname\tscore" has no score, which then reads as 0; cells past the header are
            // dropped.
            for (int c = 0; c < columns.Length && c < cells.Length; c++)
            {
                ((Dictionary<string, string>)row)[columns[c].Trim()] = cells[c].Trim();
            }
            yield return row;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

/// <summary>
/// A dictionary whose indexer never throws: a missing key reads as an empty ConfigCell.
/// </summary>
public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public new ConfigCell this[TKey key]
    {
        get
        {
            // For a missing key the value stays default, and Convert.ToString turns null into an
            // empty string.
            TryGetValue(key, out var value);
            return new ConfigCell(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}

/// <summary>
/// One table cell, converted to what a loader assigns. Formats: int[] and Vector3 "1,2,3";
/// Color "#RRGGBB" or "#RRGGBBAA" (empty: white); bool "1"/"true"; LevelType by name or number.
/// Empty converts to 0, false, "", an empty array, Normal or a null IapId.
/// </summary>
public struct ConfigCell
{
    private readonly string value;

    public ConfigCell(string value)
    {
        this.value = value ?? "";
    }

    public bool IsEmpty { get { return string.IsNullOrEmpty(value); } }

    public static implicit operator string(ConfigCell cell)
    {
        return cell.value ?? "";
    }

    public static implicit operator int(ConfigCell cell)
    {
        // A failed parse leaves v at 0, so "", "abc" and "1.5" all read as 0.
        int.TryParse(cell.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v);
        return v;
    }

    public static implicit operator float(ConfigCell cell)
    {
        // Invariant culture reads "1.5" as 1.5 whatever the device locale is.
        float.TryParse(cell.value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v);
        return v;
    }

    public static implicit operator bool(ConfigCell cell)
    {
        // Anything else is false, such as "0", "yes" or "2".
        return cell.value == "1" || string.Equals(cell.value, "true", StringComparison.OrdinalIgnoreCase);
    }

    public static implicit operator int[](ConfigCell cell)
    {
        if (cell.IsEmpty)
        {
            return new int[0];
        }
        string[] parts = cell.value.Split(',');
        int[] result = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            // Each part goes through the int conversion, so "1, x,3" gives [1,0,3].
            result[i] = new ConfigCell(parts[i].Trim());
        }
        return result;
    }

    public static implicit operator Vector3(ConfigCell cell)
    {
        string[] parts = cell.IsEmpty ? new string[0] : cell.value.Split(',');
        // Missing components are 0, so "1,2" gives (1,2,0).
        float x = parts.Length > 0 ? new ConfigCell(parts[0].Trim()) : 0f;
        float y = parts.Length > 1 ? new ConfigCell(parts[1].Trim()) : 0f;
        float z = parts.Length > 2 ? new ConfigCell(parts[2].Trim()) : 0f;
        return new Vector3(x, y, z);
    }

    public static implicit operator Color(ConfigCell cell)
    {
        string hex = cell.IsEmpty ? "FFFFFF" : cell.value.TrimStart('#');
        // Six digits get an opaque alpha: "#FF8000" becomes 0xFF8000FF, which is red 1, green
        // 128/255, blue 0, alpha 1. Text that is not hex throws here instead of defaulting.
        uint rgba = Convert.ToUInt32(hex.Length == 6 ? hex + "FF" : hex, 16);
        return new Color((rgba >> 24) / 255f, (rgba >> 16 & 0xFF) / 255f, (rgba >> 8 & 0xFF) / 255f, (rgba & 0xFF) / 255f);
    }

    public static implicit operator LevelType(ConfigCell cell)
    {
        // Names match without regard to case, so "hidden" gives Hidden; a failed parse leaves
        // Normal.
        Enum.TryParse(cell.value, true, out LevelType type);
        return type;
    }

    public static implicit operator IapId(ConfigCell cell)
    {
        return cell.IsEmpty ? null : new IapId { Id = cell.value };
    }
}
