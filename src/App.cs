/*
 * Holds app-wide settings with built-in defaults, which the static constructor overrides from the
 * "platform" config row whose "app" column equals Application.identifier.
 */
using UnityEngine;

public static class App
{
    /// <summary>
    ///应用程序ID; 
    /// </summary>
    public static int Id { get; set; } = 0;

    public static bool HasNoAds { get; set; } = true;

    public static string NoAdsId { get; set; } = "noad";

    static App()
    {
        // The first matching row wins; if no row matches, all three defaults stay as they are.
        foreach (SafeDictionary<string, string> row in new ConfigReader("platform"))
        {
            if ((string)row["app"] == Application.identifier)
            {
                Id = row["id"];
                HasNoAds = row["noads"];
                NoAdsId = row["noadsid"];
                break;
            }
        }
    }
}
