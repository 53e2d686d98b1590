using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;

/// <summary>
/// Sends requests, maps request types to endpoints and routes responses back to the window ad.
/// </summary>
public class GL_ServerCommunication
{
    // The setting GAME_AD_SERVER_URL (environment) points the requests at another server.
    private string _baseURL = Environment.GetEnvironmentVariable("GAME_AD_SERVER_URL") ?? "https://sdk-a.appcoachs.com/v1";

    public void SendGet(WA_Offer info)
    {
        string url = GetURL(EPostType.FetchAD) + "?package_name=" + info.package_name + "&platform=" + info.platform;
        Singleton.Instance.m_SmallAdMgr.StartCoroutine(Send(UnityWebRequest.Get(url), EPostType.FetchAD));
    }

    public void SendPost(EPostType type, string json)
    {
        UnityWebRequest www = UnityWebRequest.Post(GetURL(type), json);
        www.SetRequestHeader("Content-Type", "application/json");
        Singleton.Instance.m_SmallAdMgr.StartCoroutine(Send(www, type));
    }

    private IEnumerator Send(UnityWebRequest www, EPostType type)
    {
        using (www)
        {
            yield return www.SendWebRequest();

            // A network error is logged and gets no callback; an HTTP error reply is still parsed.
            if (www.isNetworkError)
            {
                Debug.Log(www.error);
            }
            else
            {
                ParseCallBack(www.downloadHandler.text, type);
            }
        }
    }

    private string GetURL(EPostType type)
    {
        if(type == EPostType.FetchAD)
        {
            return _baseURL + "/offer";
        }
        else if (type == EPostType.Impression)
        {
            return _baseURL + "/impression";
        }
        else if (type == EPostType.Click)
        {
            return _baseURL + "/click";
        }

        // Any other type yields an empty URL.
        return String.Empty;
    }

    private void ParseCallBack(string str, EPostType type)
    {
        if(type == EPostType.FetchAD)
        {
            Singleton.Instance.m_SmallAdMgr.m_WindowAD.CB_FetchAD(str);
            return;
        }
        // Every non-fetch response is treated as an impression or click report.
        Singleton.Instance.m_SmallAdMgr.m_WindowAD.CB_Report(str, type);
    }
}
