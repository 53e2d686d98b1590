/*
 * Chooses which ad to show, either a built-in fallback offer or one fetched from the server, and
 * reports impressions and clicks for it. Init must run before the other calls: it creates the
 * download logic, builds the local offer and restores a saved network offer. A fetch reply lands
 * in CB_FetchAD. If the stored identifier matches and the file exists, the cached video is reused;
 * otherwise a download starts and finishes in VideoDownloadSuccessful. Both paths point
 * creative_url at the local file and save the offer, which IsLoaclAD then prefers while online.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class GL_WindowAD
{
    public void Init()
    {
        Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic = new GL_DownloadLogic();
        Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic.Init("ad_video.mp4");

        _localADInfo = new WA_CB_Offer();
        _localADInfo.offer_id = 4;
        _localADInfo.offer_name = "Mr.Cannon";
        _localADInfo.click_url = "https://app.appsflyer.com/normerio.ballblast.cannon.fireup?c={appid}&af_siteid={affid}&pid=appcoachs_int&af_click_lookback=7d&clickid={tid}&advertising_id={advertisingId}";
        _localADInfo.creative_url = String.Empty;

        //加载网络数据
        if (Singleton.Instance.m_SmallAdMgr.m_IsSaveNetData == true)
        {
            _networkADInof = Singleton.Instance.m_SmallAdMgr.GetSaveNetData();
        }
    }

    public WA_CB_OfferInfo offerInfo = new WA_CB_OfferInfo();

    public WA_CB_Offer _curADInfo;
    public WA_CB_Offer _localADInfo;
    public WA_CB_Offer _networkADInof;

    public void GetFetchAd()
    {
        if (Gutil.IsInternet())
        {
            FetchAD();
        }
    }

    /// <summary>
    /// Writes the choice into both info and _curADInfo, so PlayAD and ClickUrl report the offer
    /// last picked here and need this call first; returns true when falling back to the local
    /// offer, that is, when there is no connection or no network offer yet.
    /// </summary>
    public bool IsLoaclAD(ref WA_CB_Offer info)
    {
        bool local = false;
        if (Gutil.IsInternet() && _networkADInof != null)
        {
            info = _curADInfo = _networkADInof;
        }
        else
        {
            info = _curADInfo = _localADInfo;
            local = true;
        }

        return local;
    }

    public void PlayAD()
    {
        WA_Impression waImpression = new WA_Impression();
        waImpression.offer_id = _curADInfo.offer_id;
        waImpression.impression_time = TimeUtil.GetNowTimeSecontFrom1970().ToString();

        ReportImpression(waImpression);
    }

    public void ClickUrl()
    {
        WA_Click waClick = new WA_Click();
        waClick.offer_id = _curADInfo.offer_id;
        waClick.click_time = TimeUtil.GetNowTimeSecontFrom1970().ToString();
        ReportClick(waClick);
    }

    public void FetchAD()
    {
        WA_Offer waOffer = new WA_Offer();
        Singleton.Instance.m_SmallAdMgr.m_SmallAdWWW.SendGet(waOffer);
    }

    public void ReportImpression(WA_Impression info)
    {
        string jsonText = JsonUtility.ToJson(info);
        Singleton.Instance.m_SmallAdMgr.m_SmallAdWWW.SendPost(EPostType.Impression, jsonText);
    }

    public void ReportClick(WA_Click info)
    {
        string jsonText = JsonUtility.ToJson(info);
        Singleton.Instance.m_SmallAdMgr.m_SmallAdWWW.SendPost(EPostType.Click, jsonText);
    }

    /// <summary>
    /// Reads offers[0] from the offerInfo stored by CB_FetchAD when the download began, and records
    /// its id so a later fetch of the same offer skips the download.
    /// </summary>
    public void VideoDownloadSuccessful()
    {
        Singleton.Instance.m_SmallAdMgr._windowsADIdentifier = offerInfo.offers[0].offer_id;
        _networkADInof = offerInfo.offers[0];
        _networkADInof.creative_url = Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic._filePath;

        Singleton.Instance.m_SmallAdMgr.SaveNetData(_networkADInof);
    }

    public void CB_FetchAD(string str)
    {
        // offerInfo, which VideoDownloadSuccessful later reads as offers[0], is replaced only when
        // a download starts.
        WA_CB_OfferInfo offerInfo = JsonUtility.FromJson<WA_CB_OfferInfo>(str);
        if(offerInfo == null)
        {
            return;
        }

        // Only code 400 is treated as a failed pull; any other code goes on to the offer list.
        if(offerInfo.code == 400)
        {
            Debug.LogError("~~~AD Pull Abnormal:  " + offerInfo.msg);
            return;
        }

        if(offerInfo.offers.Length == 0)
        {
            Debug.LogError("~~~AD List Null");
            return;
        }

        WA_CB_Offer newAdInfo = offerInfo.offers[0];

        // A matching id with the file on disk means the cached video already belongs to this
        // offer; creative_url, the download source otherwise, is swapped for the local path.
        if (Singleton.Instance.m_SmallAdMgr._windowsADIdentifier == newAdInfo.offer_id && Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic.IsFileExist())
        {
            _networkADInof = newAdInfo;
            _networkADInof.creative_url = Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic._filePath;
            Singleton.Instance.m_SmallAdMgr.SaveNetData(_networkADInof);
        }
        else
        {
            this.offerInfo = offerInfo;
            // The offer's creative_url is the download source; it becomes the local path only
            // after the download succeeds.
            Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic.DownloadVideo(newAdInfo.creative_url);
        }
    }

    public void CB_Report(string str, EPostType type)
    {
        WA_CB_Msg info = JsonUtility.FromJson<WA_CB_Msg>(str);
        if (info.code == 200)
        {
            Debug.Log("~~~WindowAD Report Succeed:  " + type);
        }
    }
}
