/*
 * Data shapes for the ad server, turned to and from JSON by JsonUtility, which maps public fields
 * by name, so field names must match the JSON keys. Request classes fill package_name from
 * Application.identifier and platform with "android" in their constructors and leave idfa, aid and
 * gaid unset. WA_CB classes hold server replies.
 */
using System;
using UnityEngine;

//网络通信
[Serializable]
public class WA_Offer
{
    public string package_name;
    public string platform;

    public WA_Offer()
    {
        package_name = Application.identifier;
        platform = "android";
    }
}

[Serializable]
public class WA_CB_OfferInfo
{
    public int code;
    public string msg;
    /// <summary>
    /// The window ad reads only offers[0], after rejecting an empty array.
    /// </summary>
    public WA_CB_Offer[] offers;
}

[Serializable]
public class WA_CB_Offer
{
    public int offer_id;
    public string offer_name;
    public string click_url;
    public string creative_url;
}
// 展示
[Serializable]
public class WA_Impression
{
    public string package_name;
    public string platform;
    public int offer_id;
    public string impression_time;
    public string idfa;
    public string aid;
    public string gaid;

    public WA_Impression()
    {
        package_name = Application.identifier;
        platform = "android";
    }
}

[Serializable]
public class WA_Click
{
    public string package_name;
    public string platform;
    public int offer_id;
    public string click_time;
    public string idfa;
    public string aid;
    public string gaid;

    public WA_Click()
    {
        package_name = Application.identifier;
        platform = "android";
    }
}

[Serializable]
public class WA_CB_Msg
{
    public int code;
    public string msg;
}
