using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ball of a level (help balls are clones). Touching a cube of its container clears it.
/// </summary>
public class Ball : MonoBehaviour
{
    public GameObject Cube;
    public DrawLine DrawLine;
    [System.NonSerialized]
    public List<GameObject> Lines = new List<GameObject>();

    public Rigidbody Rigid => GetComponent<Rigidbody>();

    /// <summary>
    /// Cubes left. A cleared cube is deactivated at once and destroyed at the end of the frame,
    /// so only active children count.
    /// </summary>
    public int CubRemains
    {
        get
        {
            int n = 0;
            foreach (Transform c in Cube.transform)
            {
                if (c.gameObject.activeSelf) n++;
            }
            return n;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.parent != Cube.transform || !other.gameObject.activeSelf)
        {
            return;
        }
        PanelBase<GamePanel>.Instance.OnBoxTriggered(other.transform);
        other.gameObject.SetActive(false);
        Destroy(other.gameObject);
    }
}

/// <summary>
/// The player's line drawing, shared by the ball and its help balls.
/// </summary>
public class DrawLine : MonoBehaviour
{
}
