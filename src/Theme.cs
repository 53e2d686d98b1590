/*
 * Groups levels into themes loaded from the "theme" config, with each theme's levels and their
 * order taken from the "sort" config. Themes.Load must run after Levels.Load, because sort rows
 * are resolved through Levels.GetLevel. A paid theme unlocks through its first level's payment
 * state. Other themes unlock by a shared count of finished levels across all themes that are not
 * paid, cached in static fields and recounted only when the ArchLevels count changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 主题包：拥有一组关卡信息，根据已通关的关卡数量或付费解锁。
/// </summary>
public class Theme
{
    public int Id { get; set; }

    /// <summary>
    /// 主题的顺序编号
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// 主题名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 背景图片
    /// </summary>
    public Res Bg { get; set; }

    /// <summary>
    /// 主题图标
    /// </summary>
    public Res Icon { get; set; }

    /// <summary>
    /// 主题图标
    /// </summary>
    public Res SpIcon { get; set; }

    /// <summary>
    /// 场景图片
    /// </summary>
    public Res SceneBg { get; set; }

    /// <summary>
    /// Set from the "parts" column with the "UI/" prefix.
    /// </summary>
    public Res ScenePart { get; set; }

    /// <summary>
    /// 路径颜色
    /// </summary>
    public Color PathColor { get; set; }

    /// <summary>
    /// 解锁需要的关卡个数
    /// </summary>
    public int UnlockNeedNum { get; set; }
    /// <summary>
    /// 解锁需要的关卡数量对应的当前关卡数量
    /// </summary>
    public int Num { get { return _num; } }
    /// <summary>
    /// 是否需要付费解锁
    /// </summary>
    public bool IsNeedPay { get; set; }

    /// <summary>
    /// 解锁需要的关卡数量是否达到
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (IsNeedPay)
            {
                // Paid themes read their first level, so they expect Levels to hold at least one
                // level.
                return Levels[0].IsPayed;
            }
            // Num is the same shared count for every theme. For example, with UnlockNeedNum 10 and
            // 12 finished levels in themes that are not paid, any such theme with that requirement
            // is unlocked. A PreId of 0 or VIP also unlocks it.
            return UnlockNeedNum == 0 || PreId == 0 || Num >= UnlockNeedNum || GameControl.IsVip;
        }
    }

    /// <summary>
    /// 解锁这一套关卡需要，上一个主题包几关未完成
    /// </summary>
    public int PreId { get; set; }

    /// <summary>
    /// 解锁langstate从这里拿
    /// </summary>
    public string LockDesc
    {
        get
        {
            if (IsNeedPay)
            {
                return Levels[0].Pay.Desc;
            }
            if (!IsUnlocked)
            {
                // Fills the text with the required count and the localized name of the theme that
                // PreId points to.
                return string.Format(Localization.Get("IDS_unlocklevel"), UnlockNeedNum, Reses.LocalString(Themes.GetTheme(PreId).Name));
            }
            return "";
        }
    }

    /// <summary>
    /// 特皆主题价格
    /// </summary>
    public string PriceString
    {
        get
        {
            // Reads the first level's pay data, so this has the same need for at least one level
            // as IsUnlocked.
            return Levels[0].Pay.PriceString;
        }
    }

    /// <summary>
    /// 包含的关卡，顺序就是游戏中的游戏顺序
    /// </summary>
    public List<Level> Levels = new List<Level>();

    /// <summary>
    /// Both start at 0, and the count is rebuilt only when ArchLevels.Count differs from the value
    /// seen at the last rebuild.
    /// </summary>
    static int _lastArch;
    static int _archNum;
    static int _num
    {
        get
        {
            if (_lastArch != Caches.info.ArchLevels.Count)
            {
                int archLevel = 0;
                foreach (Theme theme in Themes.All)
                {
                    if (theme.IsNeedPay)
                    {
                        continue;
                    }
                    foreach (Level level in theme.Levels)
                    {
                        // Counts levels through IsFinished in every theme that is not paid; a
                        // level listed in two themes counts twice.
                        if (level.IsFinished)
                        {
                            archLevel++;
                        }
                    }
                }
                _lastArch = Caches.info.ArchLevels.Count;
                _archNum = archLevel;
            }
            return _archNum;
        }
    }
}

public static class Themes
{
    public static List<Theme> All = new List<Theme>();
    public static int Count { get { return All.Count; } }

    public static Theme GetTheme(int id)
    {
        // A linear search that returns null when no theme has the id.
        return All.Find(obj => obj.Id == id);
    }

    public static Theme GetThemeByIdx(int index)
    {
        if (index < 0 || index >= All.Count)
        {
            return null;
        }
        return All[index];
    }
    public static void Load()
    {
        int ti = 0;
        foreach (SafeDictionary<string, string> row in new ConfigReader("theme"))
        {
            Theme theme = new Theme
            {
                Id = row["id"],
                PreId = row["preid"],
                Index = ti++,
                Name = row["name"],
                Icon = "UI/" + (string)row["icon"],
                SpIcon = row["spicon"].IsEmpty ? "" : "Spine/" + (string)row["spicon"] + "_SkeletonData",
                Bg = "UI/" + (string)row["background"],
                SceneBg = "UI/" + (string)row["scene"],
                ScenePart = "UI/" + (string)row["parts"],
                PathColor = row["pathcolour"],
                UnlockNeedNum = row["unlock"],
                IsNeedPay = row["pay"]
            };
            All.Add(theme);
        }

        foreach (SafeDictionary<string, string> row in new ConfigReader("sort"))
        {
            int id = row["id"];
            int themeId = row["theme"];
            var level = Levels.GetLevel(id);
            var theme = GetTheme(themeId);
            // Sort rows naming an unknown level or theme are skipped. The order of the rows sets
            // the play order within a theme.
            if (level != null && theme != null)
            {
                theme.Levels.Add(Levels.GetLevel(id));
            }
        }
    }
}
