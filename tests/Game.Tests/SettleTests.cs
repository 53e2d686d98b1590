/*
 * Checks how a finished level is settled: fragment drops, doubling or skipping them through ads,
 * and moving on to the next level. Scene tests start through LevelTests.Go, play with S.Play and
 * check counts through Fr; the others call Settles directly after S.Start, sampling random rules
 * many times to bound their rates.
 */
using Xunit;
using S = GameScene;
using static LevelTests;

public class SettleTests
{
    static SettlePanel Sp => PanelBase<SettlePanel>.Instance;

    [Fact]
    public void AFirstDropsDoubleThroughARewardedAdCreditsItTwiceThenTheNextLevelStarts()
    {
        var c = Go(4, 5, s => s.IsFreeDoubled = true);
        S.Play(c);
        Assert.True(Sp.firstDropInfo.activeSelf);
        Assert.Equal(1, Fr(102));
        S.Press(Sp.firstDoubleBtn);
        Assert.True(S.Showing<AdsPanel>());
        S.AnswerAd("completed");
        Assert.Equal(2, Fr(102));
        // Two seconds after the double is credited, the settle panel closes and the next level
        // starts.
        S.Run(2);
        Assert.False(S.Showing<SettlePanel>());
        Assert.Equal(6, c.theLevel.Id);
    }

    [Fact]
    public void AFirstDropsPlainRewardFliesThenPlaysThePassAdAndTheNextLevelStarts()
    {
        var c = Go(6, 7, s => s.IsFreeDoubled = true);
        S.Play(c);
        S.Press(Sp.firstRewardBtn);
        // One second lets the reward fly before the pass ad shows; closing it unwatched moves on
        // and adds nothing.
        S.Run(1);
        Assert.Contains("pass", PanelBase<AdsPanel>.Instance.title.text);
        S.AnswerAd("closed");
        Assert.False(S.Showing<SettlePanel>());
        Assert.Equal(8, c.theLevel.Id);
        Assert.Equal(1, Fr(102));
    }

    [Fact]
    public void ALaterFixedDropCanBeSkippedWithoutCreditingIt()
    {
        var c = Go(8, 9, s => { s.IsFreeReceived = true; s.Fragments.AddRange(new[] { 102, 1 }); });
        S.Play(c);
        Assert.True(Sp.dropInfo.activeSelf);
        // Skipping still shows an ad; closing it moves on and the count stays at the preset one.
        S.Press(Sp.skipBtn);
        S.AnswerAd("closed");
        Assert.Equal(10, c.theLevel.Id);
        Assert.Equal(1, Fr(102));
    }

    [Fact]
    public void AReplaysRewardedAdCreditsASubHiddenFragmentOnceAndCompletingItOffersTheChallenge()
    {
        var c = Go(3, 0, s => { s.IsFreeReceived = true; s.Fragments.AddRange(new[] { 103, 1 }); });
        Replay(1);
        S.Press(Sp.rewardBtn);
        S.AnswerAd("completed");
        Assert.Equal(2, Fr(103));
        S.Run(2);
        Assert.True(S.Showing<MainLevelPanel>());
        Replay(1);
        // The second replay of level 1 shows the finished info instead of a reward, so the
        // fragment was credited once.
        Assert.True(Sp.finishedInfo.activeSelf);
        S.Press(Sp.finishedBtn);
        S.AnswerAd("closed");
        Replay(2);
        S.Press(Sp.rewardBtn);
        S.AnswerAd("completed");
        S.Run(1);
        Assert.True(Sp.challengeInfo.activeSelf);
        S.Press(S.Child(Sp, "Drop/Challenge/Btn"));
        // The list jumps to 103's row: a header of 140 and five rows of 470 above it.
        Assert.Equal(2490, PanelBase<MainLevelPanel>.Instance.table.content.anchoredPosition.y);
    }

    [Fact]
    public void SettleRecordsAFirstPlayAndDropsFixedOrRepeatFragmentsByTheRules()
    {
        S.Start(s => s.Fragments.AddRange(new[] { 104, 3, 103, 1, 105, 1 }));
        // With 104 at 3 and 103 and 105 at 1, level 3's first settle is both first play and first
        // drop, giving three of 101 and recording level 3 as archived.
        var st = Settles.Settle(Levels.GetLevel(3));
        Assert.True(st.isFirstPlay && st.isFirstDrop);
        Assert.Equal(new[] { 101, 3 }, st.drops);
        Assert.Equal(3, Fr(101));
        Assert.Contains(3, Caches.info.ArchLevels);
        // Level 12's first settle drops nothing and every later one drops one 105, twenty runs
        // checking the result never varies, until 12 is listed as a repeat level.
        Assert.Empty(Settles.Settle(Levels.GetLevel(12)).drops);
        for (int i = 0; i < 20; i++)
        {
            st = Settles.Settle(Levels.GetLevel(12));
            Assert.False(st.isFirstPlay);
            Assert.Equal(new[] { 105, 1 }, st.drops);
        }
        Caches.info.RepeatLevels.Add(12);
        Assert.Empty(Settles.Settle(Levels.GetLevel(12)).drops);
    }

    [Fact]
    public void SettleMailWalksItsWeights()
    {
        S.Start(s => s.Fragments.AddRange(new[] { 104, 1 }));
        Assert.Equal(new[] { 102, 1 }, Settles.SettleMail(Levels.GetLevel(6)).drops);
        int none = 0, two = 0;
        for (int i = 0; i < 1000; i++)
        {
            // Over 1000 mails for level 20, about half return null and about 15% drop two
            // fragments, four entries as id and count; the ranges allow for random spread.
            var st = Settles.SettleMail(Levels.GetLevel(20));
            if (st == null) none++;
            else if (st.drops.Count == 4) two++;
        }
        Assert.InRange(none, 450, 550);
        Assert.InRange(two, 120, 180);
    }

    [Fact]
    public void SettleTimesStopsAtTheFirstEmptyRollAndKeepsFragmentsWithinMax()
    {
        S.Start(s => s.Fragments.AddRange(new[] { 103, 2, 105, 1 }));
        var st = Settles.Settle(10);
        // Sorting makes the comparison independent of the order drops were appended.
        st.drops.Sort();
        Assert.Equal(new[] { 1, 1, 1, 103, 105, 105 }, st.drops);
        Assert.Equal(4, Settles.Settle(10, 50).drops.Count);
    }

    [Fact]
    public void ReadyNextLevelSettlesAChosenHiddenLevelAndFillsTheThemesFragmentsAfterItsLastLevel()
    {
        var c = Go(9, 101, s => s.Fragments.AddRange(new[] { 101, 3, 102, 2 }));
        S.Play(c);
        Assert.Equal(101, c.theLevel.Id);
        S.Press(Sp.finishedBtn);
        S.AnswerAd("closed");
        Assert.True(S.Showing<MainLevelPanel>());
        Tap(10);
        S.Play(c);
        Assert.True(S.Showing<SettlePanel>());
        // After the theme's last level, fragments 101 to 104 read 3, 2, 1 and 0.
        Assert.Equal(new[] { 3, 2, 1, 0 }, new[] { Fr(101), Fr(102), Fr(103), Fr(104) });
    }
}
