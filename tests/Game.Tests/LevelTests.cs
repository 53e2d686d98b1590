/*
 * Plays levels end to end in the built scene: chaining wins, the mail box ad, help and skip,
 * replay, the one-time rate-us prompt and the debug buttons. Go prepares a save and taps a level's
 * cell through Tap. Touch clears cubes one per frame, and Replay reopens a finished level and
 * plays it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using S = GameScene;

public class LevelTests
{
    /// <summary>
    /// Gp is the game panel, and Fr reads an item count from the save.
    /// </summary>
    internal static GamePanel Gp => PanelBase<GamePanel>.Instance;
    internal static int Fr(int id) => Caches.info.GetItemNum(id);

    // Levels 1..n finished, then level lv's cell tapped in the list.
    internal static GameControl Go(int n, int lv, Action<CacheInfo> more = null)
    {
        var c = S.Start(s =>
        {
            S.NewbieDone(s);
            // NewbieDone already finishes levels 1 to 3, so the loop starts at 4.
            for (int i = 4; i <= n; i++) s.ArchLevels.Add(i);
            more?.Invoke(s);
        });
        Tap(lv);
        return c;
    }

    internal static void Tap(int id)
    {
        var p = PanelBase<MainLevelPanel>.Instance;
        // Presses the cell in whichever row holds the id, skipping rows whose level list is not
        // three long. If no row matches, only the frame runs.
        for (int r = 0; r < p.showingLevels.Count; r++)
        {
            int i = p.showingLevels[r].FindIndex(l => l != null && l.Id == id);
            if (i >= 0 && p.showingLevels[r].Count == 3) S.Press(((MainLevelCell)p.table.GetCellAtRow(r)).bookCells[i].bg);
        }
        S.Run(S.Frame);
    }

    internal static void Replay(int id)
    {
        Tap(id);
        S.Press(S.Child(PanelBase<ReplayPanel>.Instance, "ReplayBtn"));
        S.Play(GameControl.Instance);
    }

    static void Touch(GameControl c, int n)
    {
        // One frame after each touch lets the level react between cubes, unlike ClearCubes.
        for (; n > 0; n--)
        {
            Host.TouchCube(c);
            S.Run(S.Frame);
        }
    }

    [Fact]
    public void ALevelTurnsInIsClearedAndChainsAFirstWinIntoTheNextLevelOrTheSettlePanelOnADrop()
    {
        // A first win chains straight into level 2 without the settle panel. After levels 2 and 3
        // the settle panel shows, with three of item 101 held.
        var c = S.Start();
        Assert.Equal(GameState.Ready, c.GameState);
        S.Play(c);
        Assert.NotNull(c.lastPassEffect);
        Assert.Equal(2, c.theLevel.Id);
        Assert.Contains(1, Caches.info.ArchLevels);
        Assert.False(S.Showing<SettlePanel>());
        S.Play(c);
        S.Play(c);
        Assert.True(S.Showing<SettlePanel>());
        Assert.Equal(3, c.theLevel.Id);
        Assert.Equal(3, Fr(101));
    }

    [Fact]
    public void MailBoxShows3sAfterStartAndItsRewardedAdCreditsFlyingFragments()
    {
        var c = Go(5, 6);
        S.UntilStart(c);
        // The box button is still hidden 2.8 s after start and shows by 3.1 s.
        S.Run(2.8f);
        Assert.False(Gp.boxBtn.gameObject.activeSelf);
        S.Run(0.3f);
        S.Press(Gp.boxBtn);
        var box = PanelBase<BoxPanel>.Instance;
        S.Press(box.boxBtn);
        Assert.Contains("box1", PanelBase<AdsPanel>.Instance.title.text);
        S.AnswerAd("completed");
        // A completed ad credits item 102 at once. The fragment shows after about a second, and
        // the panel closes in three more.
        Assert.Equal(1, Fr(102));
        Assert.False(Gp.boxBtn.gameObject.activeSelf);
        S.Run(1.2f);
        Assert.True(S.Child(box, "Frags").GetChild(1).gameObject.activeSelf);
        S.Run(3);
        Assert.False(S.Showing<BoxPanel>());
    }

    [Fact]
    public void HelpIsFreeOnceThenARewardedAdAndSkipFinishesTheLevel()
    {
        var c = Go(3, 4);
        S.UntilStart(c);
        Touch(c, 1);
        // The first help is free, and the next needs a completed ad before its two balls appear.
        Assert.True(Gp.helpBtn.IsFree);
        S.Press(Gp.helpBtn);
        Assert.Equal(2, c.fbx.helpBalls.Count);
        S.Run(5.1f);
        Assert.Contains(c.fbx.ball.Cube.transform.Cast<Transform>(), t => t.Find("eff_Tips"));
        Touch(c, 2);
        // Skip shows about five seconds after the last touch and finishes level 4.
        S.Run(4.8f);
        Assert.False(Gp.skipBtn.gameObject.activeSelf);
        S.Run(0.3f);
        S.Press(Gp.skipBtn);
        S.Run(3);
        Assert.Equal(5, c.theLevel.Id);
        S.UntilStart(c);
        Touch(c, 1);
        S.Press(Gp.helpBtn);
        Assert.Empty(c.fbx.helpBalls);
        S.AnswerAd("completed");
        Assert.Equal(2, c.fbx.helpBalls.Count);
    }

    [Fact]
    public void AFinishedLevelsCellOpensReplayWhichRestartsItAsAReChallenge()
    {
        var c = Go(4, 2);
        var r = PanelBase<ReplayPanel>.Instance;
        Assert.True(S.Showing<ReplayPanel>());
        Assert.NotNull(r.root.GetChild(0).GetComponent<FbxObject>());
        S.Press(S.Child(r, "ReplayBtn"));
        // Replaying hides both panels, and a won replay keeps level 2 instead of chaining on.
        Assert.False(S.Showing<MainLevelPanel>() || S.Showing<ReplayPanel>());
        S.Play(c);
        Assert.Equal(2, c.theLevel.Id);
        S.Press(PanelBase<SettlePanel>.Instance.finishedBtn);
        S.AnswerAd("closed");
        Assert.True(S.Showing<MainLevelPanel>());
    }

    [Fact]
    public void RateUsShowsOnTheFirstReachOfLevel8Only()
    {
        // Only the first reach of level 8 shows rate-us. Go(8,8) runs Reset, which clears
        // GamePanel's hasShowRateus, so the missing prompt there comes from 8 being finished.
        var c = Go(7, 8);
        S.UntilStart(c);
        Assert.True(S.Showing<RateusPanel>());
        S.Press(S.Child(PanelBase<RateusPanel>.Instance, "RateBtn"));
        Assert.False(S.Showing<RateusPanel>());
        S.Press(Gp.homeBtn);
        Replay(7);
        S.Press(PanelBase<SettlePanel>.Instance.finishedBtn);
        S.AnswerAd("closed");
        Tap(8);
        S.UntilStart(c);
        Assert.Equal(8, c.theLevel.Id);
        Assert.False(S.Showing<RateusPanel>());
        c = Go(8, 8);
        S.Press(S.Child(PanelBase<ReplayPanel>.Instance, "ReplayBtn"));
        S.UntilStart(c);
        Assert.False(S.Showing<RateusPanel>());
        c = S.Start();
        S.UntilStart(c);
        Assert.False(S.Showing<RateusPanel>());
    }

    [Fact]
    public void DebugButtonsGoBackFinishAndResetOnlyInTheDebugPackage()
    {
        var c = S.Start();
        // Setting packageType before the turn-in is enough for the clear debug buttons to act.
        c.packageType = PackageType.DebugRes;
        S.UntilStart(c);
        Assert.Equal(Color.clear, S.Child(Gp, "DbgNext").GetComponent<Image>().color);
        S.Press(S.Child(Gp, "DbgNext"));
        S.Run(3);
        Assert.Equal(2, c.theLevel.Id);
        S.UntilStart(c);
        S.Press(S.Child(Gp, "DbgBack"));
        Assert.Equal(1, c.theLevel.Id);
        S.UntilStart(c);
        S.Press(S.Child(Gp, "DbgReset"));
        Assert.Empty(Caches.info.ArchLevels);
        Assert.Equal(1, c.theLevel.Id);
        // A new scene has no DbgNext under the game panel.
        S.Start();
        S.Run(S.Frame);
        Assert.Null(S.Child(Gp, "DbgNext"));
    }
}
