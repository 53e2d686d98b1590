using UnityEngine;

/// <summary>
/// Game-wide managers, made on first use and kept.
/// </summary>
public class Singleton
{
    private static Singleton instance;

    public static Singleton Instance
    {
        get { return instance ?? (instance = new Singleton()); }
    }

    private SmallAdMgr smallAdMgr;

    /// <summary>
    /// Made on its own object, kept across scenes. The object is built inactive so the field is set
    /// before Awake runs, since Awake's GL_WindowAD.Init reads it back from here.
    /// </summary>
    public SmallAdMgr m_SmallAdMgr
    {
        get
        {
            if (smallAdMgr == null)
            {
                var go = new GameObject("SmallAdMgr");
                go.SetActive(false);
                smallAdMgr = go.AddComponent<SmallAdMgr>();
                Object.DontDestroyOnLoad(go);
                go.SetActive(true);
            }
            return smallAdMgr;
        }
    }
}
