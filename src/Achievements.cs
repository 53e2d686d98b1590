using System.Collections.Generic;

/// <summary>
/// An achievement: finish every level in parts, then receive Score once.
/// </summary>
public class Achievement
{
    public int Id { get; set; }

    public string Name { get; set; }

    public int Score { get; set; }

    /// <summary>
    /// Level ids to finish.
    /// </summary>
    public List<int> parts = new List<int>();

    public int CurrParts
    {
        get
        {
            int count = 0;
            foreach (int id in parts)
            {
                if (Caches.info.ArchLevels.Contains(id))
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// The reward was received.
    /// </summary>
    public bool IsFinished { get { return Caches.info.Achievements.Contains(Id); } }

    public bool IsCanReceived { get { return !IsFinished && CurrParts == parts.Count; } }
}

/// <summary>
/// Achievement table, kept in file order.
/// </summary>
public static class Achievements
{
    public static List<Achievement> All = new List<Achievement>();

    public static void Load()
    {
        foreach (SafeDictionary<string, string> row in new ConfigReader("achievement"))
        {
            var ach = new Achievement
            {
                Id = row["id"],
                Name = row["name"],
                Score = row["score"],
                parts = new List<int>((int[])row["parts"])
            };
            All.Add(ach);
        }
    }
}
