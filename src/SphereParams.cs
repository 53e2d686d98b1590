using UnityEngine;

/// <summary>
/// The level's push on the ball body (GameControl sets Force, mass and drag per level).
/// </summary>
public class SphereParams : MonoBehaviour
{
    public Vector3 Force;
    public Rigidbody Rigidbody;
}
