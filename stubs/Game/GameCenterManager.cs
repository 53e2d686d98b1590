// Stand-in for Game Center (sign-in service), not the real SDK: never signed in.
using UnityEngine;

public class GameCenterManager
{
    static readonly GameCenterManager instance = new GameCenterManager();

    public static GameCenterManager GetInstance() { return instance; }

    public void Start()
    {
        Debug.Log("GameCenterManager: not signed in");
    }

    public void ShowAchievements()
    {
        Debug.Log("GameCenterManager: ShowAchievements (not signed in)");
    }
}
