using UnityEngine;
using System;

/// <summary>
/// Maps request types to endpoints and routes responses back to the window ad.
/// </summary>
public class GL_ServerCommunication
{
    private string _baseURL = "https://sdk-a.appcoachs.com/v1";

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
