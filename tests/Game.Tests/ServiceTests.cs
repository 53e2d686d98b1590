/*
 * Drives the game scene through its services: the settings menu, the store's loading panel, VIP
 * status, the banner timer, rewarded and interstitial ads, and a cross-promotion ad fetched over
 * HTTP. Tests start a scene with GameScene.Start, advance simulated time with GameScene.Run and
 * answer ads with GameScene.AnswerAd. Log redirects Console.Out so a test can wait on lines
 * written from the game or from server threads, and Until polls such a condition while running
 * frames. Promo must come before PromoShown: the first starts the scene against an ad server URL,
 * the second plays a level that displays the ad.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests
{
    static MainLevelPanel List => PanelBase<MainLevelPanel>.Instance;

    // Captures the game's log and the ad server's console.
    sealed class Log : IDisposable
    {
        /// <summary>
        /// Saved at construction so Dispose can put it back; tests create a Log with using, so
        /// Console.Out is restored even when an assertion fails.
        /// </summary>
        readonly TextWriter old = Console.Out;
        readonly StringWriter text = new StringWriter();
        readonly TextWriter sync;
        /// <summary>
        /// The game, the ad server thread and pool threads all write through one synchronized
        /// wrapper, so concurrent lines do not interleave inside the StringWriter.
        /// </summary>
        public Log() { Console.SetOut(sync = TextWriter.Synchronized(text)); }
        /// <summary>
        /// Locks the synchronized wrapper, which TextWriter.Synchronized guards with its own
        /// instance lock, so reading the text cannot race a write in progress. The search covers
        /// everything written since construction.
        /// </summary>
        public bool Has(string s) { lock (sync) return text.ToString().Contains(s); }
        public void Dispose() { Console.SetOut(old); }
    }

    [Fact]
    public void TheListsSettingsMenuSavesSoundOpensPrivacyRestoreGameCenterNoAdsAndHidesAfterFiveSeconds()
    {
        GameScene.Start(GameScene.NewbieDone);
        Transform button = GameScene.Child(List, "Setting");
        GameScene.Run(0.1f);
        var menu = button.GetChild(0).GetComponent<SettingPanel>();
        GameScene.Press(button);
        Assert.True(menu.gameObject.activeSelf);
        GameScene.Press(menu.sound);
        // The fallback of 1 makes this fail if the key was never written, so the press must have
        // stored 0.
        Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));
        Assert.Equal(0f, AudioManager.Volume);
        Assert.Equal("btn_music2", menu.sound.image.overrideSprite.name);
        GameScene.Press(GameScene.Child(menu, "NoAds"));
        Assert.True(GameScene.Showing<NoAdsPanel>());
        GameScene.Run(4);
        // The Log wraps only these three presses, but the URL assertion after it still sees the
        // privacy page opened by the last one.
        using (var log = new Log())
        {
            GameScene.Press(menu.recoveryAds);
            GameScene.Press(menu.gameCenter);
            GameScene.Press(menu.gdrp);
            Assert.True(log.Has("restore found no purchases") && log.Has("ShowAchievements"));
        }
        Assert.Equal("https://selrito.com/privacy", Application.lastOpenedURL);
        // The menu opened about 8.5 s before this point (4 s plus 4.5 s), so it still showing
        // proves the presses above restarted its five-second countdown; one more second, 5.5 s
        // after them, hides it.
        GameScene.Run(4.5f);
        Assert.True(menu.gameObject.activeSelf);
        GameScene.Run(1);
        Assert.False(menu.gameObject.activeSelf);
    }

    [Fact]
    public void TheStoreAnswersUnpaidBehindALoadingPanelThatCanBeForceClosedAfterFiveSeconds()
    {
        GameScene.Start(GameScene.NewbieDone);
        GameScene.Press(GameScene.Child(List, "Vip"));
        Transform pay = GameScene.Child(PanelBase<NoAdsPanel>.Instance, "PayBtn");
        GameScene.Press(pay);
        LoadingPanel loading = PanelBase<LoadingPanel>.Instance;
        // Hidden at 4.9 s and shown by 5.1 s pins the close button's delay near five seconds.
        GameScene.Run(4.9f);
        Assert.True(GameScene.Showing<LoadingPanel>());
        Assert.False(loading.closeBtn.gameObject.activeSelf);
        GameScene.Run(0.2f);
        Assert.True(loading.closeBtn.gameObject.activeSelf);
        GameScene.Press(loading.closeBtn);
        Assert.False(GameScene.Showing<LoadingPanel>());
        // Pressing pay again restarts the wait: one second in, the close button is hidden again.
        GameScene.Press(pay);
        GameScene.Run(1);
        Assert.False(loading.closeBtn.gameObject.activeSelf);
        // After 8.2 s in all, the store has answered without a payment: the loading panel closes
        // by itself, NoAds stays up, and no VIP status or purchase record appears.
        GameScene.Run(7.2f);
        Assert.False(GameScene.Showing<LoadingPanel>());
        Assert.True(GameScene.Showing<NoAdsPanel>());
        Assert.False(GameControl.IsVip);
        Assert.Empty(Caches.info.IApPurchases);
    }

    [Fact]
    public void OnlyTheTestsOwnPurchaseRecordMakesThePlayerVipAndHidesTheBanner()
    {
        GameScene.Start(GameScene.NewbieDone);
        GameScene.Run(1.1f);
        Assert.True(GameScene.Showing<BannerPanel>());
        // GetMethod(string) finds only public members, so this asserts IAPManager exposes no
        // public method of that name and the purchase below does not go through one.
        Assert.Null(typeof(IAPManager).GetMethod("CompletePurchaseForTest"));
        IAPManager.Instance.CompletePurchaseForTest(IapIds.NoAds);
        Assert.True(GameControl.IsVip);
        Assert.False(GameScene.Showing<BannerPanel>());
        // 31 s runs past the 30-second reshow checked in the next test, so a VIP's banner stays
        // hidden beyond it.
        GameScene.Run(31);
        Assert.False(GameScene.Showing<BannerPanel>());
    }

    [Fact]
    public void TheBannerIsShownAgainEveryThirtySeconds()
    {
        GameScene.Start(GameScene.NewbieDone);
        GameScene.Run(1.1f);
        AdsManager.ChangeVisiblility("Banner", AdVisibility.Hidden);
        // Hidden at 1.1 s, still hidden 29.8 s later, and shown after 0.2 s more, exactly 30 s
        // after hiding.
        GameScene.Run(29.8f);
        Assert.False(GameScene.Showing<BannerPanel>());
        GameScene.Run(0.2f);
        Assert.True(GameScene.Showing<BannerPanel>());
    }

    [Fact]
    public void ARewardedAdsButtonPaysOnlyAfterTheAdCompletes()
    {
        // Fragments is filled as id and count pairs, here giving one of fragment 101.
        GameScene.Start(s => { GameScene.NewbieDone(s); s.Fragments.AddRange(new[] { 101, 1 }); });
        GameScene.Press(GameScene.Child(List, "Box"));
        BoxPanel box = PanelBase<BoxPanel>.Instance;
        var events = new List<AdEvent>();
        box.boxBtn.OnAdsListener.AddListener(events.Add);
        // Every pass asserts the count is still one before pressing, so the closed and failed ads
        // paid nothing; only the third, completed, pays.
        foreach (string how in new[] { "closed", "failed", "completed" })
        {
            Assert.Equal(1, Caches.info.GetItemNum(101));
            GameScene.Press(box.boxBtn);
            GameScene.AnswerAd(how);
        }
        // A completed ad raises two events, Completed then CompletedClosed, while closed and
        // failed raise one each.
        Assert.Equal(new[] { AdEvent.Closed, AdEvent.Faild, AdEvent.Completed, AdEvent.CompletedClosed }, events);
        Assert.Equal(2, Caches.info.GetItemNum(101));
        Assert.False(box.boxInfo.activeSelf);
    }

    static SettlePanel Replay(Action<CacheInfo> save)
    {
        // Starts from the given save, picks level 2 and plays it to its end, so the settle panel
        // is what callers get back.
        GameControl control = GameScene.Start(save);
        control.ChooseLevel(2);
        PanelBase.PopToEnd();
        GameScene.Play(control);
        return PanelBase<SettlePanel>.Instance;
    }

    [Fact]
    public void AnInterstitialRunsItsClickOnCloseEvenUnwatchedAndVipSkipsIt()
    {
        SettlePanel settle = Replay(GameScene.NewbieDone);
        GameScene.Press(settle.finishedBtn);
        // The interstitial has no completed button and can only be closed, yet closing it
        // unwatched still runs the finished button's action, leaving the settle panel for the
        // list.
        Assert.False(PanelBase<AdsPanel>.Instance.completedBtn.gameObject.activeSelf);
        Assert.True(GameScene.Showing<SettlePanel>());
        GameScene.AnswerAd("closed");
        Assert.False(GameScene.Showing<SettlePanel>());
        Assert.True(GameScene.Showing<MainLevelPanel>());
        // The "noad" purchase record makes the player VIP, so the same press goes straight to the
        // list with no ads panel.
        settle = Replay(s => { GameScene.NewbieDone(s); s.IApPurchases.Add("noad"); });
        GameScene.Press(settle.finishedBtn);
        Assert.False(GameScene.Showing<AdsPanel>());
        Assert.True(GameScene.Showing<MainLevelPanel>());
    }

    static GamePanel HelpShown(GameControl control)
    {
        // Waits for the level to start, touches the cube once and runs one frame before handing
        // back the game panel whose help button callers press.
        GameScene.UntilStart(control);
        Host.TouchCube(control);
        GameScene.Run(GameScene.Frame);
        return PanelBase<GamePanel>.Instance;
    }

    [Fact]
    public void AFreeAdsButtonPaysWithoutAnAdAndAnUnreadyRewardedAdGreysItsButton()
    {
        GameControl control = GameScene.Start();
        AdsButton help = HelpShown(control).helpBtn;
        var events = new List<AdEvent>();
        help.OnAdsListener.AddListener(events.Add);
        // With IsFreeHelped unset, help is free: the button reads "Free", and pressing it shows no
        // ads panel, adds two help balls and raises both completion events.
        Assert.Equal("Free", GameScene.Child(help, "Text").GetComponent<Text>().text);
        GameScene.Press(help);
        Assert.False(GameScene.Showing<AdsPanel>());
        Assert.Equal(2, control.fbx.helpBalls.Count);
        Assert.Equal(new[] { AdEvent.Completed, AdEvent.CompletedClosed }, events);

        control = GameScene.Start(s => s.IsFreeHelped = true);
        help = HelpShown(control).helpBtn;
        Assert.Equal("Help", GameScene.Child(help, "Text").GetComponent<Text>().text);
        // Clearing the ad manager's private static inited flag makes the rewarded ad unready, so
        // the press greys and disables the button instead of showing an ad.
        typeof(AdsManager).GetField("inited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        GameScene.Press(help);
        Assert.False(help.IsEnable);
        Assert.Equal("GrayMaterial", help.GetComponent<Image>().material.name);
        Assert.False(GameScene.Showing<AdsPanel>());
        Assert.Empty(control.fbx.helpBalls);
    }

    [Fact]
    public void AButtonLeftDisplayingByAnUnansweredAdIsNotPaidByAnotherSitesAd()
    {
        GameControl control = LevelTests.Go(5, 6, s => s.IsFreeHelped = true);
        GamePanel game = HelpShown(control);
        GameScene.Run(3);
        GameScene.Press(game.helpBtn);
        // FailedNoCallback leaves the help button waiting for an answer that never comes; the
        // completed box ad that follows must pay only the box, hiding its button, while help balls
        // stay empty.
        GameScene.Press(GameScene.Child(PanelBase<AdsPanel>.Instance, "FailedNoCallback"));
        GameScene.Press(game.boxBtn);
        GameScene.Press(PanelBase<BoxPanel>.Instance.boxBtn);
        GameScene.AnswerAd("completed");
        Assert.False(game.boxBtn.gameObject.activeSelf);
        Assert.Empty(control.fbx.helpBalls);
    }

    static int FreePort()
    {
        // Port 0 lets the system pick an unused loopback port; the listener stops at once so the
        // test's server can bind it.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static void Until(Func<bool> done)
    {
        // Up to 500 passes, each running one game frame and sleeping 10 ms, give about five
        // seconds of wall time; done is checked once more after the loop, so a condition met on
        // the last pass still passes.
        for (int i = 0; i < 500 && !done(); i++)
        {
            GameScene.Run(GameScene.Frame);
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    // A start where level 29 is finished, with the ad manager made for the server at url.
    static SmallAdMgr Promo(string url)
    {
        // The variable is set only around Start and restored even if Start throws, so the ad
        // manager must read it while the scene starts and later tests see the old value.
        string old = Environment.GetEnvironmentVariable("GAME_AD_SERVER_URL");
        Environment.SetEnvironmentVariable("GAME_AD_SERVER_URL", url);
        try { GameScene.Start(s => { GameScene.NewbieDone(s); s.ArchLevels.Add(29); }); return Singleton.Instance.m_SmallAdMgr; }
        finally { Environment.SetEnvironmentVariable("GAME_AD_SERVER_URL", old); }
    }

    // Plays a level, whose start shows the small ad; returns it.
    static Transform PromoShown()
    {
        GameControl.Instance.ChooseLevel(4);
        PanelBase.PopToEnd();
        GameScene.UntilStart(GameControl.Instance);
        // The first child of the mini ad holder is the ad itself; its first child carries the
        // title text the tests read.
        return PanelBase<GamePanel>.Instance.miniAds.transform.GetChild(0);
    }

    [Fact]
    public void TheCrossPromotionAdShowsTheFetchedOfferAndReportsItsImpressionAndClick()
    {
        // Created before the server and manager start, so their report lines are captured.
        using var log = new Log();
        int port = FreePort();
        HttpListener server = AdServer.Start(port);
        try
        {
            string v1 = "http://127.0.0.1:" + port + "/v1";
            SmallAdMgr mgr = Promo(v1);
            // Once the manager flags the offer as saved, the downloaded creative is 1024 bytes and
            // the offer id is 7, values served by AdServer.
            Until(() => mgr.m_IsSaveNetData);
            Assert.Equal(1024, new FileInfo(mgr.m_DownLoadLogic._filePath).Length);
            Assert.Equal(7, mgr.GetSaveNetData().offer_id);
            Transform ad = PromoShown();
            Assert.Equal("Cube Blast", ad.GetChild(0).GetComponent<Text>().text);
            Until(() => log.Has("Report Succeed:  Impression"));
            GameScene.Press(ad);
            Until(() => log.Has("Report Succeed:  Click"));
            // The click opens the landing path under the same base URL the manager was given.
            Assert.Equal(v1 + "/landing", Application.lastOpenedURL);
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void AnAdVideoTheServerCannotGiveIsNotSavedAndALaterReplyKeepsTheOfferBeingDownloaded()
    {
        using var log = new Log();
        // fetches and videos are bumped with Interlocked because each request is handled on its
        // own pool thread.
        int port = FreePort(), fetches = 0, videos = 0;
        string v1 = "http://127.0.0.1:" + port + "/v1";
        var release = new ManualResetEventSlim();
        // Two fetches give offer 9, the third an error; the first video is not found, the second
        // waits for release.
        var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext ctx;
                // GetContext throws once the server is stopped, which ends this thread.
                try { ctx = server.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // The reply defaults to 1024 zero bytes, which becomes the video body; offer
                    // requests replace it with JSON.
                    byte[] reply = new byte[1024];
                    if (ctx.Request.Url.AbsolutePath == "/v1/offer")
                    {
                        reply = System.Text.Encoding.UTF8.GetBytes(Interlocked.Increment(ref fetches) <= 2
                            ? "{\"code\":200,\"offers\":[{\"offer_id\":9,\"offer_name\":\"Nine\",\"creative_url\":\"" + v1 + "/video.mp4\"}]}"
                            : "{\"code\":400,\"msg\":\"busy\"}");
                    }
                    else if (Interlocked.Increment(ref videos) == 1) ctx.Response.StatusCode = 404;
                    else release.Wait();
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                });
            }
        }) { IsBackground = true }.Start();
        // The finally sets release again so a handler still blocked on it is let go before the
        // server stops.
        try
        {
            SmallAdMgr mgr = Promo(v1);
            // First fetch: offer 9 whose video answers 404, so neither the saved flag nor the file
            // appears.
            Until(() => log.Has("404"));
            Assert.False(mgr.m_IsSaveNetData || mgr.m_DownLoadLogic.IsFileExist());
            mgr.m_WindowAD.FetchAD();
            // The second fetch starts the second video download, which blocks until release.
            Until(() => videos == 2);
            mgr.m_WindowAD.FetchAD();
            // The third fetch answers busy while that download is pending; after release, offer 9
            // is still saved with its 1024-byte file, so the error reply did not drop the offer
            // being downloaded.
            Until(() => log.Has("AD Pull Abnormal:  busy"));
            release.Set();
            Until(() => mgr.m_IsSaveNetData);
            Assert.Equal(9, mgr.GetSaveNetData().offer_id);
            Assert.Equal(1024, new FileInfo(mgr.m_DownLoadLogic._filePath).Length);
        }
        finally { release.Set(); server.Stop(); }
    }

    [Fact]
    public void WithNoAdServerTheCrossPromotionAdShowsTheBuiltInOffer()
    {
        using var log = new Log();
        // Nothing listens on the fresh port, so the fetch fails with a refused connection, and the
        // ad then falls back to its built-in offer and link.
        Promo("http://127.0.0.1:" + FreePort() + "/v1");
        Until(() => log.Has("refused"));
        Transform ad = PromoShown();
        Assert.Equal("Mr.Cannon", ad.GetChild(0).GetComponent<Text>().text);
        GameScene.Press(ad);
        Assert.StartsWith("https://app.appsflyer.com/", Application.lastOpenedURL);
    }
}
