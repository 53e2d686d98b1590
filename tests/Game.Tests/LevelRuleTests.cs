/*
 * Checks the level rules on the loaded tables: what Next picks after a level, theme unlocks,
 * per-level state flags, resuming a saved game and the daily offline boxes. Each test starts from
 * a prepared save, then edits Caches.info directly, so the rules read the live save with no
 * restart.
 */
using Xunit;

public class LevelRuleTests
{
    /// <summary>
    /// Appends levels to the save's finished list without checking for duplicates.
    /// </summary>
    static void Finish(params int[] ids) => Caches.info.ArchLevels.AddRange(ids);

    static Level L(int id) => Levels.GetLevel(id);

    [Fact]
    public void NextKeepsNormalsInTheirThemeResumesHiddenAndContinuesPayGroups()
    {
        GameScene.Start(s => s.ArchLevels.Add(2));
        // With only level 2 done, normals skip done levels within their theme, 10 gives End at its
        // theme's end, and pay groups run on (41 to 42, 61 to 62).
        Assert.Equal(1, Levels.Next(0));
        Assert.Equal(3, Levels.Next(1));
        Assert.Equal(Levels.End, Levels.Next(10));
        Assert.Equal(1, Levels.Next(101));
        Assert.Equal(11, Levels.Next(104));
        Assert.Equal(42, Levels.Next(41));
        Assert.Equal(1, Levels.Next(42));
        Assert.Equal(62, Levels.Next(61));
        Finish(1, 3, 4, 5, 6, 7, 8, 9, 10, 42);
        // With theme 1's normals and 42 done, 0 and 105 move to 11, while 101, 41 and 63 give End.
        Assert.Equal(11, Levels.Next(0));
        Assert.Equal(11, Levels.Next(105));
        Assert.Equal(Levels.End, Levels.Next(101));
        Assert.Equal(Levels.End, Levels.Next(41));
        Assert.Equal(Levels.End, Levels.Next(63));
        for (int i = 11; i <= 33; i++) Finish(i);
        // With 11 to 33 done too, no normal is left.
        Assert.Equal(Levels.End, Levels.Next(0));
    }

    [Fact]
    public void ThemesUnlockByLevelsDoneAcrossFreeThemesByVipOrByPayingTheirFirstLevel()
    {
        GameScene.Start(s => { for (int i = 1; i <= 10; i++) s.ArchLevels.Add(i); s.ArchLevels.Add(61); });
        Theme free = Themes.GetTheme(2), paid = Themes.GetTheme(3);
        Assert.True(Themes.GetTheme(1).IsUnlocked);
        Assert.False(free.IsUnlocked);
        // Finishing hidden level 101 leaves theme 2 locked, while finishing 41 opens it.
        Finish(101);
        Assert.False(free.IsUnlocked);
        Finish(41);
        Assert.True(free.IsUnlocked);
        Assert.False(paid.IsUnlocked);
        Caches.info.VideoWatched.AddRange(new[] { 0, 0, 0, 3 });
        Assert.True(paid.IsUnlocked);

        // The noad purchase alone opens free theme 2 but not paid theme 3.
        GameScene.Start(s => s.IApPurchases.Add("noad"));
        Assert.True(Themes.GetTheme(2).IsUnlocked);
        Assert.False(Themes.GetTheme(3).IsUnlocked);
    }

    [Fact]
    public void LevelStatesFollowProgressFragmentsAndPayment()
    {
        GameScene.Start(s =>
        {
            GameScene.NewbieDone(s);
            s.Fragments.AddRange(new[] { 101, 3, 102, 2, 63, 1 });
            s.VideoWatched.AddRange(new[] { 0, 2, 0, 3 });
            s.IApPurchases.Add("pack1");
        });
        // IsUnlocked and IsOpened differ: current level 4 is both, while 11 is only unlocked.
        // Finishing a level clears IsOpened, as 3 and later 63 show.
        Assert.True(L(3).IsFinished && !L(3).IsOpened);
        Assert.True(L(4).IsUnlocked && L(4).IsOpened);
        Assert.False(L(5).IsUnlocked || L(5).IsOpened);
        Assert.True(L(11).IsUnlocked && !L(11).IsOpened);
        Assert.True(L(101).IsPayed && L(101).IsOpened);
        Assert.False(L(102).IsUnlocked || L(102).IsOpened);
        Assert.True(L(42).IsPayed && !L(42).IsUnlocked);
        Assert.Equal(2, L(42).Fragment.Num);
        Assert.True(L(52).IsPayed && L(52).IsUnlocked && !L(52).IsOpened);
        Assert.True(L(63).IsOpened);
        Assert.Equal(3, L(63).Fragment.Num);
        Finish(63);
        Assert.True(L(63).IsFinished && !L(63).IsOpened);

        GameScene.Start(s => { s.VideoWatched.AddRange(new[] { 0, 1, 0, 2 }); s.Fragments.AddRange(new[] { 41, 3 }); });
        Assert.True(L(41).IsUnlocked && !L(41).IsPayed && !L(41).IsOpened);
        Assert.False(L(51).IsPayed || L(61).IsPayed);
        Assert.Equal(0, L(61).Fragment.Num);
    }

    [Fact]
    public void ASecondStartContinuesFromTheSavedProgress()
    {
        GameControl control = GameScene.Start(s => { s.ArchLevels.Add(1); s.CurrLevel = 2; s.Fragments.AddRange(new[] { 101, 2 }); });
        GameScene.Play(control);
        Assert.Equal(3, control.theLevel.Id);
        // Reset clears Caches.info, so rebuilding on this folder must reload progress from the
        // save files.
        string dir = UnityEngine.Application.persistentDataPath;
        GameScene.Reset();
        control = Host.BuildScene(dir);
        GameScene.Run(GameScene.Frame);
        Assert.Equal(3, control.theLevel.Id);
        Assert.Equal(new[] { 1, 2 }, Caches.info.ArchLevels);
        Assert.Equal(2, Caches.info.GetItemNum(101));
    }

    [Fact]
    public void OfflineBoxesResetDailyWaitHalfAnHourAndNeedAFragmentToDrop()
    {
        // day is 24 hours back, so yesterday's three box times are dropped and a box is due.
        long now = TimeUtils.ToTimeStamp(System.DateTime.Now), day = now - 86400;
        GameScene.Start(s => { s.Fragments.AddRange(new[] { 101, 1 }); s.LastBoxTime.AddRange(new[] { day, day, day }); });
        Assert.True(Settles.HasOffLineBox());
        Assert.Empty(Caches.info.LastBoxTime);
        // 1801 s ago is just past the 1800 s wait, and a box opened now blocks the next until now
        // + 1800.
        Caches.info.LastBoxTime.Add(now - 1801);
        Assert.True(Settles.HasOffLineBox());
        Caches.info.LastBoxTime.Add(now);
        Assert.False(Settles.HasOffLineBox());
        Assert.Equal(now + 1800, Settles.NextOffLineBox());
        // With the count at index 1 set to 3, NextOffLineBox gives 0, and no box is due even with
        // no box times.
        Caches.info.Fragments[1] = 3;
        Assert.Equal(0, Settles.NextOffLineBox());
        Caches.info.LastBoxTime.Clear();
        Assert.False(Settles.HasOffLineBox());
    }
}
