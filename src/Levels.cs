/*
 * Loads level rows from the "level1" config into a lookup by id and three ordered lists by type,
 * and picks which level comes after a given one. Load must run before the lookups. Index is a
 * level's position in its own type list, and PreId links it to the level just before it in the
 * same theme (normal) or group (pay). Next sends each level type to NextNormal or NextPay, which
 * scan forward for the first unfinished match.
 */
using System.Collections.Generic;
using UnityEngine;


public static class Levels
{

    /// <summary>
    /// Holds every loaded row, including types outside the three lists; Load uses Add, so a
    /// repeated id throws.
    /// </summary>
    public static Dictionary<int, Level> All = new Dictionary<int, Level>();
    public static List<Level> Normals = new List<Level>();
    public static List<Level> Hiddens = new List<Level>();
    public static List<Level> Pays = new List<Level>();

    /// <summary>
    /// 结束id：不在任何关卡的范围之中，一般设置为0 
    /// </summary>
    public static readonly int End = 0;

    /// <summary>
    /// 新手关号 
    /// </summary>
    public static readonly int NewbieLevel = 3;

    /// <summary>
    /// 评测关
    /// </summary>
    public static readonly int RateusLevel = 8;



    public static Level GetLevel(int id)
    {
        All.TryGetValue(id, out var item);
        return item;
    }


    /// <summary>
    /// Routing: an unknown id gets the first unfinished normal level of any theme. A normal level
    /// gets a later one in its theme, and a hidden level gets the first unfinished normal in its
    /// theme. A pay level gets the next in its group, and any other type gets End.
    /// </summary>
    public static int Next(int id)
    {
        var level = GetLevel(id);
        if (level == null)
        {
            return NextNormal();
        }
        else if (level.IsNormal)
        {
            return NextNormal(level.Index);
        }
        else if (level.IsHidden)
        {
            return NextNormal(-1, level.ThemeId);
        }
        else if (level.IsPay)
        {
            return NextPay(level.Index);
        }
        else
        {
            return End;
        }
    }

    /// <summary>
    /// 下一个通常关：找出同主题下一个未通关的通常关，如果都完成了，返回结束。
    /// </summary>
    public static int NextNormal(int index = -1, int themeId = -1)
    {
        // Scans only forward from index + 1, never wrapping back. For example, at index 4 in theme
        // 2 it checks positions 5 onward and returns the first unfinished theme-2 level, or End if
        // there is none.
        for (int i = Mathf.Max(0, index + 1); i < Normals.Count; i++)
        {
            // When index is given, it must be a valid position in Normals, since its theme is read
            // from Normals[index].
            if (index >= 0 && Normals[i].ThemeId != Normals[index].ThemeId)
            {
                continue;
            }
            if (themeId >= 0 && Normals[i].ThemeId != themeId)
            {
                continue;
            }
            if (Normals[i].IsFinished)
            {
                continue;
            }
            return Normals[i].Id;
        }
        return End;
    }

    /// <summary>
    /// 下一个付费关：找出【相同系列关】下一个未通关的关卡。
    /// 如果找不到，返回同主题下一个未通关的通常关。
    /// </summary>
    public static int NextPay(int index)
    {
        // 找出同系列下一个未通关关卡
        for (int i = Mathf.Max(0, index + 1); i < Pays.Count; i++)
        {
            // Keeps searching past other groups, so pay levels of one group do not need to be next
            // to each other.
            if (Pays[i].IsPay && Pays[i].Group == Pays[index].Group && !Pays[i].IsFinished)
            {
                return Pays[i].Id;
            }
        }
        // When no later unfinished level is in the group, it falls back to the pay level's theme.
        return NextNormal(-1, Pays[index].ThemeId);
    }

    public static void Load()
    {
        int ni = 0, hi = 0, pi = 0;
        foreach (SafeDictionary<string, string> row in new ConfigReader("level1"))
        {
            Level level = new Level
            {
                Id = row["id"],
                Index = -1,
                PreId = 0,
                ThemeId = row["theme"],
                Type = row["leveltype"],
                Group = row["group"],
                Title = row["topicname"],
                FragmentId = row["fragmentid"],
                PayId = row["special"],
                DropRate = row["prob"],
                DropId = row["dropid"],
                DropNum = row["num"],
                MailRate = row["mailprob"],
                MailDropId = row["maildropid"],
                MailDropNum = row["mailnum"],
                Icon = "UI/" + (string)row["icon"],
                File = row["model"],
                Color = row["colour"],
                Angle = row["angle"],
                Position = row["position"],
                BrushWidth = row["brushsize"],
                HelpTime = row["helptime"],
                HelpBallNum = row["ball"],
                Score = row["score"],
                IsShowDouble = row["double"],
                IsShowAd = row["ad"],
                Mass = row["mass"],
                Drag = row["drag"],
                Force = row["force"],
            };
            // A hidden level with no fragment id uses its own id as its fragment id.
            if (level.IsHidden && level.FragmentId == 0)
            {
                level.FragmentId = level.Id;
            }
            All.Add(level.Id, level);
            // Types outside this switch stay in All only, with Index -1 and PreId 0.
            switch (level.Type)
            {
                case LevelType.Normal:
                    // PreId is set only when the previous normal row has the same theme. For
                    // example, rows with themes 1, 1, 2: the second gets the first's id, and the
                    // third keeps 0.
                    if (ni > 0 && level.ThemeId == Normals[ni - 1].ThemeId)
                    {
                        level.PreId = Normals[ni - 1].Id;
                    }
                    level.Index = ni++;
                    Normals.Add(level);
                    break;
                case LevelType.Hidden:
                case LevelType.SubHidden:
                    level.Index = hi++;
                    Hiddens.Add(level);
                    break;
                case LevelType.Pay:
                    if (pi > 0 && Pays[pi - 1].Group == level.Group)
                    {
                        level.PreId = Pays[pi - 1].Id;
                        // Later pay levels in a run of the same group take IapId and Price from
                        // their predecessor, so the whole run carries the first level's values.
                        level.Pay.IapId = Pays[pi - 1].Pay.IapId;
                        level.Pay.Price = Pays[pi - 1].Pay.Price;
                    }
                    level.Index = pi++;
                    Pays.Add(level);
                    break;
            }
        }
    }

}
