/*
 * Checks the framework under the game, each test starting from GameScene's reset of the shared
 * static tables. It covers the tip panel, localized text and its fallbacks, the platform's app id
 * and no-ads product, panel stacking and pausing, asset loading through Res, and typed reads of
 * table cells. Buttons are pressed by invoking their click events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void TheListsEmptyBoxShowsATipBesideItThatHidesAfterTwoSecondsOrOnATap()
    {
        GameScene.Start(GameScene.NewbieDone);
        Transform box = GameScene.Child(PanelBase<MainLevelPanel>.Instance, "Box");
        GameScene.Press(box);
        TipsPanel tips = PanelBase<TipsPanel>.Instance;
        Assert.Equal("No gift box now, come back later", tips.content.text);
        Assert.Equal(new Vector2(1, 0), tips.root.pivot);
        Assert.Equal(new Vector2(300, 660), tips.root.anchoredPosition);
        // Run steps whole frames, so the tip still shows after 2 s and has hidden itself 0.3 s
        // later.
        GameScene.Run(2);
        Assert.True(GameScene.Showing<TipsPanel>());
        GameScene.Run(0.3f);
        Assert.False(GameScene.Showing<TipsPanel>());
        // Pressing the tip closes it before its timer runs out.
        GameScene.Press(box);
        GameScene.Press(tips);
        Assert.False(GameScene.Showing<TipsPanel>());
    }

    [Fact]
    public void LocalizationTextsShowTheirKeysInTheChosenLanguage()
    {
        Text title, skip;
        // The language is static, so finally restores English even when an assertion fails.
        try
        {
            Localization.SwitchLanguage("ChineseSimplified");
            GameScene.Start();
            title = PanelBase<GamePanel>.Instance.levelText;
            skip = GameScene.Child(PanelBase<GamePanel>.Instance, "Skip/Text").GetComponent<Text>();
            Assert.Equal("苹果", title.text);
            Assert.Equal("Skip", skip.text);
        }
        finally { Localization.SwitchLanguage("English"); }
        title.text = "IDS_Next";
        Assert.Equal("Next", title.text);
        // InitValue is expected to set the default look: grey of 50/255 per channel, a size of 160
        // by 30, and layer 5.
        LocalizationManager.InitValue((LocalizationText)title);
        Assert.Equal(new Color(50 / 255f, 50 / 255f, 50 / 255f), title.color);
        Assert.Equal(new Vector2(160, 30), title.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(5, title.gameObject.layer);
    }

    [Fact]
    public void LocalizationFallsBackToEnglishThenToTheKeyAndLeavesOtherTextAlone()
    {
        try
        {
            Localization.SwitchLanguage("ChineseSimplified");
            // An unknown language keeps the current one, so the next lookup still gives the
            // Chinese word.
            Localization.SwitchLanguage("Klingon");
            Assert.Equal("苹果", Localization.Get("IDS_T1"));
            // IDS_T2 falls back to English, an unknown key returns itself, text that is not a key
            // passes through, and null gives an empty string.
            Assert.Equal("Star", Localization.Get("IDS_T2"));
            Assert.Equal("IDS_Missing", Localization.Get("IDS_Missing"));
            Assert.Equal("Score 10", Localization.Get("Score 10"));
            Assert.Equal("", Localization.Get(null));
        }
        finally { Localization.SwitchLanguage("English"); }
        Assert.Equal("Apple", Localization.Get("IDS_T1"));
    }

    [Fact]
    public void ThePlatformRowOfTheHostsIdentifierSetsTheAppAndItsNoAdsProduct()
    {
        GameScene.Start(GameScene.NewbieDone);
        // Under the host's platform row the app id is 1, and the noad product makes the list's Vip
        // button active.
        Assert.Equal(1, App.Id);
        Assert.True(App.HasNoAds);
        Assert.Equal("noad", IapIds.NoAds.Id);
        Assert.True(GameScene.Child(PanelBase<MainLevelPanel>.Instance, "Vip").gameObject.activeSelf);
    }

    [Fact]
    public void PanelsStackByZOrderAFullOnePausesTheOneBelowAndPopToEndLeavesTheBase()
    {
        GameScene.Start(GameScene.NewbieDone);
        GamePanel game = PanelBase<GamePanel>.Instance;
        MainLevelPanel list = PanelBase<MainLevelPanel>.Instance;
        Assert.False(game.IsRunning);
        GameScene.Press(GameScene.Child(list, "Vip"));
        NoAdsPanel noAds = PanelBase<NoAdsPanel>.Instance;
        Assert.True(list.IsRunning && noAds.IsRunning);
        GameScene.Press(GameScene.Child(list, "Pay"));
        FunnyLevelPanel pay = PanelBase<FunnyLevelPanel>.Instance;
        // The pay panel sits below the no-ads panel though it opened later, so the order follows z
        // order. Unlike the no-ads panel, it pauses the list.
        Assert.Equal(new PanelBase[] { game, list, pay, noAds }, Shown());
        Assert.False(list.IsRunning);
        Assert.True(pay.IsRunning);
        GameScene.Press(GameScene.Child(pay, "Close"));
        Assert.True(list.IsRunning);
        // PopToEnd leaves only the base game panel, which runs again.
        PanelBase.PopToEnd();
        Assert.Equal(new PanelBase[] { game }, Shown());
        Assert.True(game.IsRunning);
    }

    static List<PanelBase> Shown()
    {
        var shown = new List<PanelBase>();
        foreach (Transform t in PanelBase.RootCanvas)
        {
            if (t.GetComponent<PanelBase>().IsVisible) shown.Add(t.GetComponent<PanelBase>());
        }
        return shown;
    }

    [Fact]
    public void ResLoadsTheSharedAssetAndItsInstantiatedFormClonesIt()
    {
        GameScene.Reset();
        // A Res converts to the same loaded asset each time, while its Instantiate form gives a
        // new clone on each conversion.
        Res view = "UI/Prefabs/SmallAd";
        GameObject asset = view;
        Res clones = view.Instantiate();
        GameObject a = clones, b = clones;
        Assert.Same(asset, (GameObject)view);
        Assert.True(a != asset && b != a && a.GetComponent<Button>() != null);
        Assert.NotEqual(Reses.Load<MainLevelCell>("UI/Prefabs/MainLevelCell"), Reses.Instantiate<MainLevelCell>("UI/Prefabs/MainLevelCell"));
        // The sprite is named after the path's last segment, and an unknown path loads null
        // instead of throwing.
        Sprite music = "UI/btn_music1".Load();
        Assert.Equal("btn_music1", music.name);
        Assert.Equal("GrayMaterial", ((Material)R.MAT_GRAY).name);
        Assert.Null((Sprite)"UI/none".Load());
        Assert.False(view.IsEmpty);
        // A whitespace-only Res and a default Res both count as empty.
        Assert.True(new Res(" ").IsEmpty && default(Res).IsEmpty);
    }

    static SafeDictionary<string, string> Row(string table, string id)
    {
        return new ConfigReader(table).First(r => r["id"] == id);
    }

    [Fact]
    public void TableCellsConvertToWhatTheLoadersAssign()
    {
        var level = Row("level1", "6");
        Assert.Equal(6, (int)level["id"]);
        Assert.Equal(0.3f, (float)level["brushsize"]);
        Assert.Equal(-15, (int)level["force"]);
        Assert.True(level["ad"]);
        Assert.Equal(new Color(1, 0xD9 / 255f, 0x3D / 255f), (Color)level["colour"]);
        Assert.Equal(new Vector3(0, 4, 0), (Vector3)level["position"]);
        Assert.Equal(new[] { 100, 1 }, (int[])level["mailnum"]);
        Assert.Equal(LevelType.Hidden, (LevelType)Row("level1", "101")["leveltype"]);
        Assert.Equal("pack1", ((IapId)Row("speciallv", "2")["pricepay"]).Id);
        // dropid is a blank cell and none is no column, so both read as empty. They convert to
        // defaults: 0, false, an empty array, null, Normal, white rather than clear, and the zero
        // vector.
        var empty = level["dropid"];
        Assert.True(empty.IsEmpty && level["none"].IsEmpty);
        Assert.Equal(0, (int)empty);
        Assert.False(empty);
        Assert.Empty((int[])empty);
        Assert.Null((IapId)empty);
        Assert.Equal(LevelType.Normal, (LevelType)empty);
        Assert.Equal(Color.white, (Color)empty);
        Assert.Equal(Vector3.zero, (Vector3)empty);
    }
}
