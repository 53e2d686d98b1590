/// <summary>
/// Incentive: rewarded video; Interstitial: full-screen ad between screens.
/// </summary>
public enum AdType
{
    Incentive, Interstitial
}

/// <summary>
/// What an ad reports to its button: played through, then closed after playing through, closed
/// early, or failed to show.
/// </summary>
public enum AdEvent
{
    Completed, CompletedClosed, Closed, Faild
}
