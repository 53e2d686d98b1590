/// <summary>
/// Cross-promotion ad server requests.
/// </summary>
public enum EPostType
{
    FetchAD, Impression, Click
}
