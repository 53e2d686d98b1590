using UnityEngine;
using UnityEngine.Purchasing;

public class PayConfig
{
    public int Id { get; set; }
    public IapId IapId { get; set; }
    public Res Bg { get; set; }
    public string Title { get; set; }
    public string Desc { get; set; }
    public bool Off { get; set; }
    public Color Color { get; set; }
    /// <summary>
    /// A positive Price switches PriceString to a progress count; zero or negative uses the store
    /// price from IapId.
    /// </summary>
    public int Price { get; set; }
    public int FragNum { get; set; }
    public string PriceString
    {
        get
        {
            // For example, a VideoWatched entry of 2 for this Id with Price 5 yields "2/5".
            return Price > 0 ? $"{ListHelper.Get<int>(Caches.info.VideoWatched, Id)}/{Price}" : IapId.Price;
        }
    }
}
