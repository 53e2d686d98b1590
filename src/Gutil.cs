/*
 * True unless Unity reports that the device has no network reachability.
 */
using UnityEngine;

public static class Gutil
{
    public static bool IsInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
