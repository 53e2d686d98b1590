using System;

/// <summary>
/// A store product id, compared by value.
/// </summary>
[Serializable]
public class IapId
{
    public string Id;

    /// <summary>
    /// The store's price string.
    /// </summary>
    public string Price { get { return Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.GetPrice(this); } }

    public override bool Equals(object obj)
    {
        return obj is IapId other && other.Id == Id;
    }

    public override int GetHashCode()
    {
        return Id == null ? 0 : Id.GetHashCode();
    }

    public override string ToString()
    {
        return Id;
    }

    public static bool operator ==(IapId a, IapId b)
    {
        return a is null ? b is null : a.Equals(b);
    }

    public static bool operator !=(IapId a, IapId b)
    {
        return !(a == b);
    }

    public static implicit operator IapId(string id)
    {
        return id == null ? null : new IapId { Id = id };
    }
}

public static class IapIds
{
    /// <summary>
    /// The remove-ads product of this platform (App.NoAdsId).
    /// </summary>
    public static IapId NoAds { get { return App.NoAdsId; } }
}
