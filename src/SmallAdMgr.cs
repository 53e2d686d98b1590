using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cross-promotion ad manager: holds the window ad and its server and download parts, keeps the
/// saved network offer in PlayerPrefs and shows the small ad.
/// </summary>
public class SmallAdMgr : MonoBehaviour
{
    const string OfferKey = "SmallAdOffer";
    const string IdentifierKey = "SmallAdIdentifier";

    public GL_WindowAD m_WindowAD;
    public GL_DownloadLogic m_DownLoadLogic;
    public GL_ServerCommunication m_SmallAdWWW;
    public bool m_IsSaveNetData;

    /// <summary>
    /// Offer id of the video on disk; saved on every set.
    /// </summary>
    public int _windowsADIdentifier
    {
        get { return PlayerPrefs.GetInt(IdentifierKey, 0); }
        set { PlayerPrefs.SetInt(IdentifierKey, value); PlayerPrefs.Save(); }
    }

    void Awake()
    {
        // Built here because CreateSmallAd may be called right after the manager is made.
        m_IsSaveNetData = PlayerPrefs.GetString(OfferKey, "") != "";
        m_SmallAdWWW = new GL_ServerCommunication();
        m_WindowAD = new GL_WindowAD();
        m_WindowAD.Init();
    }

    void Start()
    {
        m_WindowAD.GetFetchAd();
    }

    public WA_CB_Offer GetSaveNetData()
    {
        return JsonUtility.FromJson<WA_CB_Offer>(PlayerPrefs.GetString(OfferKey, ""));
    }

    public void SaveNetData(WA_CB_Offer info)
    {
        PlayerPrefs.SetString(OfferKey, JsonUtility.ToJson(info));
        PlayerPrefs.Save();
        m_IsSaveNetData = true;
    }

    /// <summary>
    /// Shows the chosen offer's title under parent and reports the impression; a click reports it
    /// and opens click_url. A network offer's creative is the local video path: nothing is drawn.
    /// </summary>
    public void CreateSmallAd(GameObject parent)
    {
        WA_CB_Offer info = null;
        m_WindowAD.IsLoaclAD(ref info);
        GameObject view = Instantiate(Resources.Load<GameObject>("UI/Prefabs/SmallAd"), parent.transform, false);
        view.transform.GetChild(0).GetComponent<Text>().text = info.offer_name;
        m_WindowAD.PlayAD();
        view.GetComponent<Button>().onClick.AddListener(() =>
        {
            m_WindowAD.ClickUrl();
            Application.OpenURL(info.click_url);
        });
    }
}
