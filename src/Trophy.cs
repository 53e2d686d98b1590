/*
 * Loads the "trophy" config rows into Trophys.All as Trophy records, in row order.
 */
using UnityEngine;

public class Trophy
{
    public int Id { get; set; }

    public string Name { get; set; }

    public Res Icon { get; set; }

    public int Score { get; set; }

}

public static class Trophys
{

    public static void Load()
    {
        foreach (SafeDictionary<string, string> row in new ConfigReader("trophy"))
        {
            var trophy = new Trophy
            {
                Id = row["id"],
                Name = row["name"],
                Icon = "UI/" + (string)row["icon"],
                Score = row["socre"]
            };
            // Nothing is checked for duplicates, so calling Load again appends every row a second
            // time.
            All.Add(trophy);
        }
    }
    public static System.Collections.Generic.List<Trophy> All = new System.Collections.Generic.List<Trophy>();
}
