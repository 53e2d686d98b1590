/*
 * Checks the list panels built on TableView: the level list with theme sections and rows of three,
 * the offline box on the list and on home, paid groups and the paid theme, the home carousel and
 * handbook, achievements and the newbie tutorials. Helpers read cells by row and column and
 * complete each rewarded ad, so paying by video is a loop of presses.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ListTests
{
    /// <summary>
    /// A MainLevelCell row gives its HandBookCell in column col. Any other row must itself be a
    /// HandBookCell, or the cast throws.
    /// </summary>
    static HandBookCell Book(TableView t, int row, int col = 0) =>
        t.GetCellAtRow(row) is MainLevelCell c ? c.bookCells[col] : (HandBookCell)t.GetCellAtRow(row);

    static bool On(Component c) => c.gameObject.activeSelf;

    static void Ad(Component button)
    {
        GameScene.Press(button);
        GameScene.AnswerAd("completed");
    }

    /// <summary>
    /// Pays by video: presses the cell's Pay/Btn once per video and completes each ad.
    /// </summary>
    static void Pay(Component cell, int videos)
    {
        for (int i = 0; i < videos; i++) Ad(GameScene.Child(cell, "Pay/Btn"));
    }

    /// <summary>
    /// Shared by the list and home: the box panel's ad site is box2, completing it records one box
    /// time, and a second later the effect is off and the timer counts down.
    /// </summary>
    static void OpenBox(Button box, GameObject effect, Text timer)
    {
        Assert.True(effect.activeSelf);
        GameScene.Press(box);
        Assert.Equal("box2", BoxPanel.Instance.boxBtn.adSite);
        Ad(BoxPanel.Instance.boxBtn);
        Assert.Single(Caches.info.LastBoxTime);
        GameScene.Run(1);
        Assert.False(effect.activeSelf);
        // The seconds shown depend on how much of the run's second has passed, so both 29:xx and
        // 30:00 are accepted.
        Assert.Matches("^(29:[0-5][0-9]|30:00)$", timer.text);
    }

    /// <summary>
    /// With no box left, neither the effect nor the timer shows, and pressing the box gives a tip
    /// instead of the box panel.
    /// </summary>
    static void NoBox(Button box, GameObject effect, Text timer)
    {
        Assert.False(effect.activeSelf || On(timer.transform.parent));
        GameScene.Press(box);
        Assert.True(GameScene.Showing<TipsPanel>() && !GameScene.Showing<BoxPanel>());
    }

    [Fact]
    public void OfflineBoxOpensAfterTheRewardedAdThenCountsDownAndStopsAfterThreeToday()
    {
        Action<CacheInfo> due = s => { GameScene.NewbieDone(s); s.Fragments.AddRange(new[] { 101, 1 }); };
        GameScene.Start(due);
        var list = MainLevelPanel.Instance;
        OpenBox(list.boxBtn, list.boxEffect, list.boxTimer);
        GameScene.Start(due);
        HomePanel.Instance.Show(0);
        var home = HomePanel.Instance;
        OpenBox(home.boxBtn, home.boxEffect, home.boxTimer);

        long now = TimeUtils.ToTimeStamp(DateTime.Now);
        // Three box times stamped now use up today's boxes in both places.
        GameScene.Start(s => { due(s); s.LastBoxTime.AddRange(new[] { now, now, now }); });
        list = MainLevelPanel.Instance;
        NoBox(list.boxBtn, list.boxEffect, list.boxTimer);
        HomePanel.Instance.Show(0);
        home = HomePanel.Instance;
        NoBox(home.boxBtn, home.boxEffect, home.boxTimer);
    }

    [Fact]
    public void LevelListShowsThemeSectionsRowsOfThreePaidGroupsRedDotsAndItsCellsPlayReplayOrTip()
    {
        GameControl control = GameScene.Start(GameScene.NewbieDone);
        var list = MainLevelPanel.Instance;
        var t = list.table;
        var s0 = (MainLevelSection)t.GetCellAtRow(0);
        // Row 7 is the second theme's section, so rows 1 to 6 hold the first theme's cells, with
        // the paid group first at row 5.
        var s1 = (MainLevelSection)t.GetCellAtRow(7);
        Assert.Equal("Sweet Home", s0.title.text);
        Assert.False(On(s0.lockImg));
        Assert.Equal("Ocean Trip", s1.title.text);
        Assert.True(On(s1.lockImg));
        Assert.Equal("3/12", s1.num.text);
        Assert.Equal(new[] { 1, 2, 3 }, ((MainLevelCell)t.GetCellAtRow(1)).bookCells.ConvertAll(c => c.theLevel.Id));
        Assert.Equal(41, Book(t, 5).theLevel.Id);
        Assert.True(Book(t, 5).payInfo.activeSelf);
        Assert.Null(Book(t, 5, 1).theLevel);
        Assert.Equal(103, Book(t, 6).theLevel.Id);
        Assert.Equal(18, t.content.childCount);
        // A section of 140 plus one row of 470, the heights the later sum spells out, gives 610:
        // the list scrolls to the row holding current level 4.
        Assert.Equal(610, t.content.anchoredPosition.y);
        Assert.True(On(list.achNew) && On(list.vipNew) && On(list.vipBtn) && !On(list.vipFlag));

        // A locked cell gives a tip naming Secret Garden, a finished one opens replay, and the
        // current one starts level 4 and closes the list.
        GameScene.Press(GameScene.Child(Book(t, 2), "Lv/Bg"));
        Assert.Contains("Secret Garden", TipsPanel.Instance.content.text);
        GameScene.Press(GameScene.Child(Book(t, 1), "Lv/Bg"));
        Assert.True(GameScene.Showing<ReplayPanel>());
        GameScene.Press(GameScene.Child(Book(t, 2, 1), "Lv/Bg"));
        Assert.Equal(4, control.theLevel.Id);
        Assert.False(GameScene.Showing<ReplayPanel>() || GameScene.Showing<MainLevelPanel>());
        Assert.True(GameScene.Showing<GamePanel>());

        // With these entries the paid row holds 41, 42 and 103. The Vip flag replaces the Vip
        // button, and the box button and both New marks are off.
        GameScene.Start(s => { GameScene.NewbieDone(s); s.VideoWatched.AddRange(new[] { 0, 2 }); s.IApPurchases.Add("noad"); s.AchRedTip.Add(1); s.IsVipRedTip = true; });
        list = MainLevelPanel.Instance;
        list.Show(11);
        Assert.Equal(new[] { 41, 42, 103 }, ((MainLevelCell)list.table.GetCellAtRow(5)).bookCells.ConvertAll(c => c.theLevel.Id));
        // Show(11) scrolls to level 11's row: a section, five level rows and the second section
        // lie above it.
        Assert.Equal(140 + 5 * 470 + 140, list.table.content.anchoredPosition.y);
        Assert.True(On(list.vipFlag) && !On(list.vipBtn) && !On(list.boxBtn) && !On(list.achNew) && !On(list.vipNew));
    }

    [Fact]
    public void PaidThemeListOffersVideoPayThenShowsItsLevels()
    {
        GameScene.Start(GameScene.NewbieDone);
        GameScene.Press(MainLevelPanel.Instance.payBtn);
        var funny = FunnyLevelPanel.Instance;
        Assert.True(funny.payInfo.activeSelf && !funny.tableInfo.activeSelf);
        // The price counts videos watched over three. Two leave the levels hidden, and the third
        // shows 61 to 63.
        Assert.Equal("0/3", funny.price.text);
        Pay(funny, 2);
        Assert.Equal("2/3", funny.price.text);
        Assert.False(funny.tableInfo.activeSelf);
        Pay(funny, 1);
        Assert.True(funny.tableInfo.activeSelf && !funny.payInfo.activeSelf);
        Assert.Equal(new[] { 61, 62, 63 }, new[] { 0, 1, 2 }.Select(i => Book(funny.table, i).theLevel.Id));
    }

    [Fact]
    public void PaidGroupsArePaidByVideosInTheListAndFromPayLevelPanel()
    {
        GameScene.Start(GameScene.NewbieDone);
        var t = MainLevelPanel.Instance.table;
        Pay(Book(t, 5), 1);
        Assert.Null(Book(t, 5, 1).theLevel);
        Pay(Book(t, 5), 1);
        Assert.Equal(42, Book(t, 5, 1).theLevel.Id);

        PayLevelPanel.Instance.Show();
        var pays = PayLevelPanel.Instance.tableView;
        // PayLevelPanel lists each paid group's first level. Paying 61's group closes it and opens
        // the handbook on Funny Fair.
        Assert.Equal(new[] { 61, 51 }, new[] { 0, 1 }.Select(i => Book(pays, i).theLevel.Id));
        Pay(Book(pays, 0), 3);
        Assert.False(GameScene.Showing<PayLevelPanel>());
        Assert.True(GameScene.Showing<HandBookPanel>());
        Assert.Equal("Funny Fair", HandBookPanel.Instance.title.text);
        Assert.Equal(63, Book(HandBookPanel.Instance.table, 2).theLevel.Id);
    }

    [Fact]
    public void HomeCarouselShowsThemeCardsAndOpensTheHandbookWithTabsAndFragmentAds()
    {
        GameScene.Start(s => { GameScene.NewbieDone(s); s.Fragments.AddRange(new[] { 101, 2 }); });
        HomePanel.Instance.Show(0);
        GameScene.Run(GameScene.Frame);
        var cards = HomePanel.Instance.pageView.content;
        var c = new[] { 0, 1, 2 }.Select(i => cards.GetChild(i).GetComponent<HomeCell>()).ToArray();
        Assert.Equal(3, cards.childCount);
        // Card 0 shows progress at full scale while its neighbour scales to 0.98. Card 1 splits
        // unlock progress over two texts, and three videos swap paid card 2's price for its open
        // button.
        Assert.Equal("3/15", c[0].proNum.text);
        Assert.True(On(c[0].proNum.transform.parent) && !On(c[1].proNum.transform.parent));
        Assert.Equal("3/12", c[1].unlockNum.text + c[1].unlockMax.text);
        Assert.True(c[2].payInfo.activeSelf && !On(c[2].cellBtn));
        Assert.Equal("0/3", c[2].payPrice.text);
        Assert.Equal(1f, GameScene.Child(c[0], "Card").localScale.x);
        Assert.Equal(0.98f, GameScene.Child(c[1], "Card").localScale.x, 3);
        for (int i = 0; i < 3; i++) Ad(c[2].payBtn);
        Assert.True(!c[2].payInfo.activeSelf && On(c[2].cellBtn));

        GameScene.Press(c[0].cellBtn);
        GameScene.Run(GameScene.Frame);
        var book = HandBookPanel.Instance;
        // Tabs switch the handbook's theme. Back on Tab0, an ad gives row 3's hidden level a
        // fragment, taking item 101 from 2 to 3, and its play button shows.
        GameScene.Press(GameScene.Child(book, "Tabs/Tab1"));
        Assert.Equal("Sweet Home", book.title.text);
        GameScene.Press(GameScene.Child(book, "Tabs/Tab2"));
        Assert.Equal("Funny Fair", book.title.text);
        GameScene.Press(GameScene.Child(book, "Tabs/Tab0"));
        var hidden = Book(book.table, 3);
        Ad(hidden.fragGetBtn);
        Assert.Equal(3, Caches.info.GetItemNum(101));
        Assert.True(On(hidden.fragPlayBtn));
    }

    [Fact]
    public void AchievementsListReadyOnesFirstAndReceivingOneRaisesScoreAndTrophy()
    {
        // Achievement 4 is ready but not received: it gets a red dot and is listed first with Get.
        // Receiving it takes the points from 120/150 to 150/260, gives gold after 0.3 s, and moves
        // it to row 4 checked.
        GameScene.Start(s => { GameScene.NewbieDone(s); s.ArchLevels.AddRange(new[] { 11, 12, 13, 14, 15 }); s.Achievements.AddRange(new[] { 1, 3, 5 }); });
        GameScene.Press(MainLevelPanel.Instance.achBtn);
        Assert.Contains(4, Caches.info.AchRedTip);
        var ach = AchievePanel.Instance;
        Assert.Equal("120/150", ach.ptsTxt.text);
        Assert.Equal("Silver medal", ach.title.text);
        var first = (AchieveCell)ach.tableView.GetCellAtRow(0);
        Assert.Equal("Sailor", first.info.text);
        Assert.Equal("Get", first.ptsTxt.text);
        GameScene.Press(first.stateBg);
        Assert.Contains(4, Caches.info.Achievements);
        Assert.Equal("150/260", ach.ptsTxt.text);
        GameScene.Run(0.3f);
        Assert.Equal("Gold medal", ach.title.text);
        var moved = (AchieveCell)ach.tableView.GetCellAtRow(4);
        Assert.Equal("Sailor", moved.info.text);
        Assert.True(On(moved.checkImg));
    }

    [Fact]
    public void TutorialsGuideTheNewbieLevelTheFirstHiddenLevelTheListAndHome()
    {
        // The newbie level shows a hand. After the first reward, the first tip comes within a
        // second, sets IsNewbie1 and later shows its hand, and its cell starts hidden level 101,
        // which has no hand.
        GameControl control = GameScene.Start(s => { s.ArchLevels.AddRange(new[] { 1, 2 }); s.CurrLevel = 3; });
        GameScene.UntilStart(control);
        var game = GamePanel.Instance;
        Assert.True(game.newbieHand.gameObject.activeSelf);
        GameScene.ClearCubes(control);
        GameScene.Press(SettlePanel.Instance.firstRewardBtn);
        GameScene.Run(1);
        Assert.True(GameScene.Showing<NewbieTipPanel>() && Caches.info.IsNewbie1);
        GameScene.Run(3);
        var tip = NewbieTipPanel.Instance;
        Assert.True(tip.hand.gameObject.activeSelf);
        GameScene.Press(tip.transform.GetChild(0).GetComponent<HandBookCell>().bg);
        Assert.Equal(101, control.theLevel.Id);
        GameScene.UntilStart(control);
        Assert.False(game.newbieHand.gameObject.activeSelf);
        // Going home shows the second tip and sets IsNewbie2, and a tap anywhere through Input.Tap
        // closes it.
        GameScene.Press(game.homeBtn);
        Assert.True(GameScene.Showing<NewbieTip2Panel>() && Caches.info.IsNewbie2);
        GameScene.Run(0.1f);
        Assert.True(NewbieTip2Panel.Instance.hand.gameObject.activeSelf);
        Input.Tap();
        GameScene.Run(GameScene.Frame);
        Assert.False(GameScene.Showing<NewbieTip2Panel>());

        // With IsNewbieHome false, home shows its tutorial about a second after opening and
        // records it.
        GameScene.Start(s => { GameScene.NewbieDone(s); s.IsNewbieHome = false; for (int i = 4; i <= 10; i++) s.ArchLevels.Add(i); });
        HomePanel.Instance.Show(0);
        GameScene.Run(1.1f);
        Assert.True(GameScene.Showing<NewbiePanel>() && Caches.info.IsNewbieHome);
        Assert.True(NewbiePanel.Instance.hand.gameObject.activeSelf);
    }
}
