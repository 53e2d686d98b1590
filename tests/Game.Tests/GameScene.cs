using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The tests share static tables and the stand-in's scene, so they never run in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host example does, on a fresh save folder, and drives it frame by frame.
/// </summary>
public static class GameScene
{
    public const float Frame = Host.Frame;
    static string dir;

    /// <summary>
    /// Resets the scene and the game's static tables, optionally writes a save, builds the scene
    /// and runs one frame, so GameControl.Start has loaded the tables and chosen the first screen.
    /// </summary>
    public static GameControl Start(Action<CacheInfo> save = null)
    {
        Reset();
        // A new save folder each start (the previous one is removed).
        if (dir != null && Directory.Exists(dir))
        {
            Directory.Delete(dir, true);
        }
        dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        if (save != null)
        {
            var info = new CacheInfo();
            save(info);
            Application.persistentDataPath = dir;
            PlayerPrefs.SetString("Caches", JsonUtility.ToJson(info));
        }
        GameControl control = Host.BuildScene(dir);
        Run(Frame);
        return control;
    }

    /// <summary>
    /// A save where the newbie level and the levels before it are finished.
    /// </summary>
    public static void NewbieDone(CacheInfo info)
    {
        info.ArchLevels.AddRange(new[] { 1, 2, 3 });
        info.CurrLevel = 4;
        info.IsNewbie1 = info.IsNewbie2 = info.IsNewbieHome = true;
    }

    public static void Reset()
    {
        EngineLoop.Reset();
        Levels.All.Clear();
        Levels.Normals.Clear();
        Levels.Hiddens.Clear();
        Levels.Pays.Clear();
        Themes.All.Clear();
        Items.All.Clear();
        Achievements.All.Clear();
        Trophys.All.Clear();
        ((System.Collections.IDictionary)Static(typeof(PayConfigs), "Pays").GetValue(null)).Clear();
        Static(typeof(Theme), "_lastArch").SetValue(null, -1);
        Static(typeof(GamePanel), "hasShowRateus").SetValue(null, false);
        Caches.info = null;
        UnityEngine.Random.InitState(7);
    }

    static FieldInfo Static(Type type, string name)
    {
        return type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += Frame)
        {
            EngineLoop.RunFrame(Frame);
        }
    }

    /// <summary>
    /// Runs frames until the level has turned in and waits for the ball.
    /// </summary>
    public static void UntilStart(GameControl control)
    {
        for (int i = 0; i < 300 && control.GameState != GameState.Start; i++)
        {
            EngineLoop.RunFrame(Frame);
        }
    }

    /// <summary>
    /// Touches every cube of the level as the physics would, then lets the end states run.
    /// </summary>
    public static void ClearCubes(GameControl control, float settle = 3f)
    {
        for (int left = control.fbx.ball.CubRemains; left > 0; left--)
        {
            Host.TouchCube(control);
        }
        Run(settle);
    }

    /// <summary>
    /// Plays the current level from its turn-in to its settlement.
    /// </summary>
    public static void Play(GameControl control)
    {
        UntilStart(control);
        ClearCubes(control);
    }

    /// <summary>
    /// Presses a button through its wired click event, as a tap would.
    /// </summary>
    public static void Press(Component button)
    {
        button.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// The object at a view path under a panel, e.g. Child(panel, "Box/Timer").
    /// </summary>
    public static Transform Child(Component root, string path)
    {
        return root.transform.Find(path);
    }

    /// <summary>
    /// Answers the ad that AdsPanel shows through its buttons: completed then closed, closed
    /// unwatched, or failed.
    /// </summary>
    public static void AnswerAd(string how)
    {
        AdsPanel ads = PanelBase<AdsPanel>.Instance;
        if (how == "completed")
        {
            Press(ads.completedBtn);
        }
        Press(Child(ads, how == "failed" ? "Failed" : "Closed"));
        Run(Frame);
    }

    /// <summary>
    /// Whether a panel of type T is shown on the Canvas; opens none.
    /// </summary>
    public static bool Showing<T>() where T : PanelBase
    {
        foreach (Transform panel in GameObject.Find("Canvas").transform)
        {
            if (panel.GetComponent<T>() != null && panel.GetComponent<T>().IsVisible)
            {
                return true;
            }
        }
        return false;
    }
}
