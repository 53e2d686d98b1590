// Host example: stands in for the Unity player and the game's scene. It applies the player
// settings, builds what the scene would hold, then runs frames and prints the log.
using System;
using System.IO;
using UnityEngine;

public static class Host
{
    public const string Identifier = "com.selrito.ballpuzzle";
    public const float Frame = 1f / 30f;

    /// <summary>
    /// Player settings (and the ad server setting) and the scene: a main camera, the "Canvas" that
    /// holds only panels, and the GameControl object with its level root and sphere parameters.
    /// GameControl wakes here.
    /// </summary>
    public static GameControl BuildScene(string dataPath)
    {
        // The cross-promotion ad asks this machine (stubs/AdServer) unless the setting names a server.
        if (Environment.GetEnvironmentVariable("GAME_AD_SERVER_URL") == null)
        {
            Environment.SetEnvironmentVariable("GAME_AD_SERVER_URL", "http://127.0.0.1:5080/v1");
        }
        Application.identifier = Identifier;
        Application.persistentDataPath = dataPath;
        Screen.width = 1080;
        Screen.height = 1920;
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Canvas").AddComponent<RectTransform>();

        var host = new GameObject("GameControl");
        host.SetActive(false);
        var control = host.AddComponent<GameControl>();
        control.root = new GameObject("Root");
        control.root.transform.SetParent(host.transform, false);
        var sphere = new GameObject("Sphere");
        sphere.transform.SetParent(host.transform, false);
        control.sphereParams = sphere.AddComponent<SphereParams>();
        control.sphereParams.Rigidbody = sphere.AddComponent<Rigidbody>();
        host.SetActive(true);
        // The cross-promotion ad manager is kept from the start, so its fetch runs at start.
        _ = Singleton.Instance.m_SmallAdMgr;
        return control;
    }

    /// <summary>
    /// Touches the first cube left in the level, as the physics would report the ball touching it.
    /// </summary>
    public static void TouchCube(GameControl control)
    {
        foreach (Transform cube in control.fbx.ball.Cube.transform)
        {
            if (cube.gameObject.activeSelf)
            {
                control.fbx.ball.gameObject.SendMessage("OnTriggerEnter", cube.GetComponent<Collider>());
                return;
            }
        }
    }

    /// <summary>
    /// dotnet run --project src [-- --data DIR] [--seconds N]: plays for N seconds of game time.
    /// With no physics here, the run touches one cube a second as the ball would.
    /// </summary>
    static void Main(string[] args)
    {
        string data = Path.Combine(Directory.GetCurrentDirectory(), "save");
        float seconds = 30;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--seconds") seconds = float.Parse(args[i + 1]);
        }
        Directory.CreateDirectory(data);

        GameControl control = BuildScene(data);
        float nextTouch = 1;
        for (float t = 0; t < seconds; t += Frame)
        {
            EngineLoop.RunFrame(Frame);
            if (t >= nextTouch && control.GameState == GameState.Start && control.fbx != null)
            {
                nextTouch = t + 1;
                TouchCube(control);
            }
        }
        string shown = "";
        foreach (Transform panel in GameObject.Find("Canvas").transform)
        {
            if (panel.gameObject.activeSelf) shown += " " + panel.name;
        }
        Debug.Log($"Host: played {seconds}s, level {Caches.info.CurrLevel}, state {control.GameState}, shown:{shown}");
    }
}
