// Stand-in for the ad service SDK (not the real SDK): shows the game's own ad simulator panels.
using System.Collections.Generic;
using UnityEngine;

public interface IAdsListener
{
    void OnAdClicked(string param);
    void OnAdShowFailed(string param);
    void OnAdClosed(string param);
    void OnAdPlayCompleted(string param);
}

public enum AdVisibility { Visible, Hidden }

public class AdsManager
{
    public static readonly AdsManager Instance = new AdsManager();
    static readonly List<IAdsListener> listeners = new List<IAdsListener>();
    static bool inited;
    static BannerPanel banner;

    static AdsManager()
    {
        EngineLoop.Resetting += () => { listeners.Clear(); inited = false; banner = null; };
    }

    AdsManager() { }

    public static void IniGSDK()
    {
        inited = true;
        Debug.Log("AdsManager: initialized, every position available");
    }

    // Nothing to load: every position is available once IniGSDK ran.
    public static void ReadyAtPostion(string site) { }

    public static bool AvailableAtPosition(string site)
    {
        return inited;
    }

    // Results reach the registered listeners (AdsPanel's buttons), not the callback.
    public static void DisplayAtPosition(string site, System.Action callback)
    {
        if (site == "Banner")
        {
            banner = PanelBase<BannerPanel>.Instance;
            banner.Show();
        }
        else
        {
            PanelBase<AdsPanel>.Instance.Show(site);
        }
    }

    public static void ChangeVisiblility(string site, AdVisibility visibility)
    {
        if (site != "Banner") return;
        if (visibility == AdVisibility.Visible) DisplayAtPosition(site, null);
        else if (banner != null && banner.IsVisible) banner.Hide();
    }

    public static void LogEvent(string a, string b)
    {
        Debug.Log($"AdsManager.LogEvent: {a} {b}");
    }

    public static void ShowRateus()
    {
        Debug.Log("AdsManager.ShowRateus");
    }

    public static void AddListeners(IAdsListener l)
    {
        if (!listeners.Contains(l)) listeners.Add(l);
    }

    public static void RemoveListeners(IAdsListener l)
    {
        listeners.Remove(l);
    }

    // Each event goes to a copy of the list: listeners may unregister while handling it.
    static void Raise(System.Action<IAdsListener> e)
    {
        foreach (var l in listeners.ToArray()) e(l);
    }

    public void onAdClicked(string param) { Raise(l => l.OnAdClicked(param)); }
    public void onAdPlayCompleted(string param) { Raise(l => l.OnAdPlayCompleted(param)); }
    public void onAdClosed(string param) { Raise(l => l.OnAdClosed(param)); }
    public void onAdShowFailed(string param) { Raise(l => l.OnAdShowFailed(param)); }
}
