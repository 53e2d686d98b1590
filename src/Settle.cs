/*
 * Works out rewards for a finished level, for a mail reward, and for offline boxes. A Settle holds
 * drops as a flat list of item id and count pairs. Drop makes either a fixed drop, or a random
 * fragment chosen by RandomDrop from hidden and pay levels that are not yet unlocked.
 * Settle(times, ...) repeats Drop, passing on what has already dropped so the counts add up. The
 * offline box methods keep at most three box timestamps per local day in Caches.info.LastBoxTime,
 * spaced 1800 seconds apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class Settle
{
    /// <summary>
    /// 是否首次玩本关：首次玩本关的时候，可能触发一次神秘宝箱
    /// </summary>
    public bool isFirstPlay = false;

    /// <summary>
    /// 是否首次获得这个碎片：首次获得碎片，跳过其他弹窗，情显示此弹窗
    /// </summary>
    public bool isFirstDrop = false;

    public DropType type;

    /// <summary>
    /// Pairs laid out as [id, count, id, count, ...].
    /// </summary>
    public List<int> drops = new List<int>();
}
public static class Settles
{
    /// <summary>
    ///完成关卡，进行结算
    /// </summary>
    public static Settle Settle(Level level)
    {
        var rate = level.DropRate;
        var dropId = level.DropId;
        // A count below 1 in config is raised to 1.
        var dropNum = Mathf.Max(1, level.DropNum);
        // Decided before the level is recorded in ArchLevels.
        var isFirstPlay = !level.IsFinished;
        if (isFirstPlay)
        {
            Caches.info.ArchLevels.AddOnly(level.Id);
            Caches.Save();
        }
        else
        {
            // 重复关掉落规则：掉落可用掉落
            if (!Caches.info.RepeatLevels.Contains(level.Id))
            {
                // Encodes the theme into a negative id, for example theme 3 gives -1003;
                // RandomDrop turns it back into 3. Rate 100 makes the roll always hit.
                dropId = -level.ThemeId - 1000;
                rate = 100;
            }
            else
            {
                // Levels listed in RepeatLevels give nothing when replayed.
                dropId = 0;
                rate = 0;
            }
        }
        var result = Drop(rate, dropId, dropNum);
        result.isFirstPlay = isFirstPlay;
        // The first item in the list counts as a first drop when the player holds none of it yet.
        if (result.drops.Count > 0 && Caches.info.GetItemNum(result.drops.Front()) == 0)
        {
            // 首次获得的一定是碎片
            result.isFirstDrop = true;
            Caches.info.AddTempFragment(result.drops);
            Caches.info.ClearTemps();
        }
        Debug.Log($"Settle: {level.Id} :{JsonUtility.ToJson(result).Replace("\n", "").Replace(" ", "")}");
        return result;
    }

    public static bool IsHit(this int rate)
    {
        // Random.Range(0, 100) returns 0 to 99 and a hit means rate > value, so a rate of 30 hits
        // on 0 to 29, which is 30%. A rate of 0 or less never hits.
        if (rate >= 100)
        {
            return true;
        }
        return rate.IsHit(Random.Range(0, 100));
    }

    public static bool IsHit(this int rate, int value)
    {
        return rate > value;
    }

    public static Settle SettleMail(Level level)
    {
        if (!level.MailRate.IsHit())
        {
            return null;
        }
        var random = Random.Range(0, 100);
        var mailDropNum = 0;
        // MailDropNum holds weight and count pairs. For example, with [50,1,30,2,20,3] and a roll
        // of 65: 50 does not beat 65, leaving 15, and then 30 beats 15, so the count is 2. If no
        // weight beats the roll, the count stays 0 and an empty Settle is returned.
        for (var i = 0; i < level.MailDropNum.Length; i += 2)
        {
            if (level.MailDropNum[i].IsHit(random))
            {
                mailDropNum = level.MailDropNum[i + 1];
                break;
            }
            random -= level.MailDropNum[i];
        }
        return Settle(mailDropNum, 100, level.MailDropId);
    }

    /// <summary>
    /// 掉落：
    /// 1、通常掉落：一个固定碎片
    /// 2、重复掉落：一个没有达成掉落的碎片
    /// </summary>
    static Settle Drop(int rate, int dropId, int dropNum, Settle hasDroped = null)
    {
        var result = new Settle();
        if (!rate.IsHit())
        {
            return result;
        }
        // A positive id drops only if its item's level exists and is both unfinished and locked;
        // otherwise the result stays of type None.
        if (dropId > 0)
        {
            var item = Items.GetItem(dropId);
            if (item.Level != null && !item.Level.IsFinished && !item.Level.IsUnlocked)
            {
                result.type = DropType.Fixed;
                result.drops.Add(dropId);
                result.drops.Add(dropNum);
            }
        }
        else
        {
            var randomDropId = RandomDrop(hasDroped, dropId);
            if (randomDropId > 0)
            {
                result.type = DropType.Random;
                result.drops.Add(randomDropId);
                result.drops.Add(dropNum);
            }
        }

        return result;
    }

    static int RandomDrop(Settle hasDroped, int dropId)
    {
        List<int> noActives = new List<int>();
        List<int> actives = new List<int>();
        int hasThemeId = 0;
        if (dropId <= -1000)
        {
            // For example, -1003 gives theme 3, and dropId becomes 0, so the SubHidden filter
            // below is not applied to these ids.
            hasThemeId = -(dropId + 1000);
            dropId = 0;
        }
        Dictionary<int, int> dicDrop = new Dictionary<int, int>();
        if (hasDroped != null)
        {
            for (int i = 0; i < hasDroped.drops.Count; i += 2)
            {
                if (!dicDrop.ContainsKey(hasDroped.drops[i]))
                {
                    dicDrop.Add(hasDroped.drops[i], 0);
                }
                dicDrop[hasDroped.drops[i]] += hasDroped.drops[i + 1];
            }
        }
        foreach (var level in Levels.Hiddens)
        {
            // Reached only with dropId between -999 and -1, because ids of -1000 and below were
            // reset to 0.
            if (dropId < 0 && level.Type != LevelType.SubHidden)
            {
                // 重复掉落只掉落subHidden类型
                continue;
            }
            var num = level.Fragment.Num;
            // Adds counts already dropped in this batch. For example, with Num 4, Max 5 and one
            // already picked, the total of 5 excludes the fragment.
            if (dicDrop.ContainsKey(level.FragmentId))
            {
                num += dicDrop[level.FragmentId];
            }
            // Only fragments the player has started (at least one) and not yet completed are
            // candidates.
            if (num <= 0 || num >= level.Fragment.Max)
            {
                continue;
            }
            if (!level.IsUnlocked && !level.IsFinished)
            {
                noActives.Add(level.FragmentId);
                if (level.ThemeId == hasThemeId)
                {
                    actives.Add(level.FragmentId);
                }
            }
        }
        foreach (var level in Levels.Pays)
        {
            var num = level.Fragment.Num;
            if (dicDrop.ContainsKey(level.FragmentId))
            {
                num += dicDrop[level.FragmentId];
            }
            if (num <= 0 || num >= level.Fragment.Max)
            {
                continue;
            }
            if (!level.IsUnlocked && !level.IsFinished)
            {
                noActives.Add(level.FragmentId);
                if (level.ThemeId == hasThemeId)
                {
                    actives.Add(level.FragmentId);
                }
            }
        }
        // Candidates in the encoded theme are preferred; otherwise any candidate is picked at
        // random, and 0 means nothing is available.
        if (actives.Count > 0)
        {
            return actives[Random.Range(0, actives.Count)];
        }
        if (noActives.Count > 0)
        {
            return noActives[Random.Range(0, noActives.Count)];
        }
        return 0;
    }

    public static bool HasOffLineBox()
    {
        if (Caches.info.LastBoxTime.Count > 0)
        {
            System.DateTime dateTime = TimeUtils.FromTimeStamp(Caches.info.LastBoxTime.Back()).ToLocalTime();
            Debug.Log($"Box Date: {dateTime.Date} -- {System.DateTime.Now.ToLocalTime().Date}");
            // A last box from an earlier local date clears the list, so the limit of three resets
            // each day.
            if (!dateTime.Date.Equals(System.DateTime.Now.ToLocalTime().Date))
            {
                Caches.info.LastBoxTime.Clear();
            }
        }
        if (Caches.info.LastBoxTime.Count >= 3)
        {
            return false;
        }
        // No box is offered when no fragment could drop.
        var result = RandomDrop(null, 0);
        if (result == 0)
        {
            return false;
        }
        long lastTime = 0;
        if (Caches.info.LastBoxTime.Count > 0)
        {
            lastTime = Caches.info.LastBoxTime.Back();
        }
        var now = TimeUtils.ToTimeStamp(System.DateTime.Now);
        // With no earlier box, lastTime is 0, so this is true. For example, with the last box at
        // 1000 and now at 2900, the gap of 1900 exceeds 1800.
        return now - lastTime > 1800; // 离开游戏半个小时
    }

    /// <summary>
    /// Returns the timestamp when the next box opens, or 0 when three boxes are taken or no
    /// fragment can drop. Unlike HasOffLineBox, it does not clear the list of earlier days.
    /// </summary>
    public static long NextOffLineBox()
    {
        if (Caches.info.LastBoxTime.Count >= 3)
        {
            return 0;
        }
        var result = RandomDrop(null, 0);
        if (result == 0)
        {
            return 0;
        }
        long lastTime = 0;
        if (Caches.info.LastBoxTime.Count > 0)
        {
            lastTime = Caches.info.LastBoxTime.Back();
        }
        return lastTime + 1800; // 离开游戏半个小时 
    }

    /// <summary>
    /// 随机n次掉落，掉落的信息合并到一起
    /// </summary>
    public static Settle Settle(int times, int rate = 100, int dropId = 0)
    {
        var output = new Settle();
        for (var i = 0; i < times; i++)
        {
            // Passing output lets each roll see the fragments picked earlier. The loop stops at
            // the first roll that drops nothing, so three rolls give at most six entries.
            var settle = Drop(rate, dropId, 1, output);
            if (settle.type == DropType.None)
            {
                break;
            }
            // The type of the merged result is that of the last roll that dropped something.
            output.type = settle.type;
            output.drops.AddRange(settle.drops);
        }
        return output;
    }
}
