using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a level's model view (Resources/Models/&lt;level.File&gt;): the body, the ball and its
/// cubes, the path and the finished model.
/// </summary>
public class FbxObject : MonoBehaviour
{
    public Transform root;
    public Transform fbx;
    public Ball ball;
    public GameObject path;
    public GameObject pan;
    public GameObject pan2;
    public Transform mod;
    [System.NonSerialized]
    public List<Ball> helpBalls = new List<Ball>();

    public static FbxObject CreateFbxObject(Level level, Transform parent)
    {
        var go = Object.Instantiate(Resources.Load<GameObject>("Models/" + level.File), parent, false);
        var obj = go.GetComponent<FbxObject>();
        // The level's settings reach the model here: path colour and ball start.
        obj.path.GetComponent<Renderer>().material.SetColor("_Color", level.Color);
        obj.ball.transform.localPosition = level.Position;
        return obj;
    }

    public void DestroySelf()
    {
        // Help balls are cloned next to the ball, inside root, so they go with it.
        Destroy(root.gameObject);
        helpBalls.Clear();
    }
}
