using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved progress, written by Caches.Save as JSON.
/// </summary>
[Serializable]
public class CacheInfo
{
    /// <summary>
    /// Finished level ids.
    /// </summary>
    public List<int> ArchLevels = new List<int>();
    public int CurrLevel = 1;
    public List<IapId> IApPurchases = new List<IapId>();
    public bool IsFreeHelped;
    /// <summary>
    /// Levels whose replay already paid out a repeat drop.
    /// </summary>
    public List<int> RepeatLevels = new List<int>();
    /// <summary>
    /// Completed achievements already seen (red dot off).
    /// </summary>
    public List<int> AchRedTip = new List<int>();
    public bool IsVipRedTip;
    /// <summary>
    /// Times (Unix seconds) of today's offline boxes.
    /// </summary>
    public List<long> LastBoxTime = new List<long>();
    public bool IsNewbieHome;
    public bool IsNewbie1;
    public bool IsNewbie2;
    /// <summary>
    /// Achievements whose reward was received.
    /// </summary>
    public List<int> Achievements = new List<int>();
    public bool IsFreeDoubled;
    public bool IsFreeReceived;
    /// <summary>
    /// Videos watched, indexed by PayConfig id.
    /// </summary>
    public List<int> VideoWatched = new List<int>();
    /// <summary>
    /// Fragments collected, as item id then count pairs.
    /// </summary>
    public List<int> Fragments = new List<int>();

    /// <summary>
    /// Fragments were just received and not yet saved; ClearTemps saves them.
    /// </summary>
    [NonSerialized]
    bool hasTemps;

    /// <summary>
    /// Index of the item's id in Fragments, or -1.
    /// </summary>
    int FindFragment(int id)
    {
        for (int i = 0; i + 1 < Fragments.Count; i += 2)
        {
            if (Fragments[i] == id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Collected count, at most the item's Max. A paid group's levels count their PayConfig's
    /// FragNum as collected, whether paid by videos or in the store.
    /// </summary>
    public int GetItemNum(int id)
    {
        int num = 0;
        int i = FindFragment(id);
        if (i >= 0)
        {
            num = Fragments[i + 1];
        }
        var item = Items.GetItem(id);
        if (item == null)
        {
            return num;
        }
        var level = item.Level;
        if (level != null && level.IsPay && level.IsPayed)
        {
            num += level.Pay.FragNum;
        }
        return Mathf.Min(num, item.Max);
    }

    /// <summary>
    /// Credits drops (id then count pairs) at once.
    /// </summary>
    public void AddTempFragment(List<int> drops)
    {
        for (int i = 0; i + 1 < drops.Count; i += 2)
        {
            AddTempFragment(drops[i], drops[i + 1]);
        }
    }

    /// <summary>
    /// Credits num fragments of item id at once and marks them just received.
    /// </summary>
    public void AddTempFragment(int id, int num)
    {
        int i = FindFragment(id);
        if (i < 0)
        {
            Fragments.Add(id);
            Fragments.Add(0);
            i = Fragments.Count - 2;
        }
        Fragments[i + 1] += num;
        hasTemps = true;
    }

    /// <summary>
    /// Ends the just-received mark and saves the fragments.
    /// </summary>
    public void ClearTemps()
    {
        if (hasTemps)
        {
            hasTemps = false;
            Caches.Save();
        }
    }

    /// <summary>
    /// One watched video toward the level's PayConfig; reaching its Price pays the group (see
    /// Level.IsPayed) and so counts its FragNum fragments. Store-priced offers take no videos.
    /// </summary>
    public void AddVideo(Level level)
    {
        var pay = level.Pay;
        if (pay == null || pay.Price <= 0 || level.IsPayed)
        {
            return;
        }
        while (VideoWatched.Count <= pay.Id)
        {
            VideoWatched.Add(0);
        }
        VideoWatched[pay.Id]++;
        Caches.Save();
    }
}

/// <summary>
/// Holds the progress; Load and Save go through PlayerPrefs.
/// </summary>
public static class Caches
{
    const string Key = "Caches";

    public static CacheInfo info;

    public static void Load()
    {
        var json = PlayerPrefs.GetString(Key, "");
        info = string.IsNullOrEmpty(json) ? new CacheInfo() : JsonUtility.FromJson<CacheInfo>(json) ?? new CacheInfo();
    }

    public static void Save()
    {
        PlayerPrefs.SetString(Key, JsonUtility.ToJson(info));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// After the theme's last normal level: each of its hidden levels with no fragment yet gets its
    /// first one, so repeat and box drops can reach it.
    /// </summary>
    public static void CheckThemeFragments(int themeId)
    {
        foreach (var level in Levels.Hiddens)
        {
            if (level.ThemeId == themeId && level.Fragment != null && level.Fragment.Num == 0 && !level.IsFinished)
            {
                info.AddTempFragment(level.FragmentId, 1);
            }
        }
        info.ClearTemps();
    }
}
