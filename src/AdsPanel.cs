/*
 * Simulates an ad on screen: Show sets a title, builds the parameter text and chooses the visible
 * buttons, and each handler forwards one AdsManager callback carrying that parameter. Completing
 * hides the completed and failed buttons and records completion, which the silent-fail handler
 * checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsPanel : PanelBase<AdsPanel> {
    public Text title;
    public Button completedBtn;
    public Button faildBtn;
    string param;
    bool isCompleted = false;
    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {
    }

    public void Show(string adSite) {
        title.text = (adSite == "pass" ? "插屏" : "激励") + " - 广告展示模拟" + "\n" + adSite;
        // Every callback receives this JSON text, for example {"adSite":"help"}.
        param = "{\"adSite\":\"" + adSite + "\"}";
        // The "pass" site gets no completed button, so it can only be closed or failed.
        completedBtn.gameObject.SetActive(adSite != "pass");
        faildBtn.gameObject.SetActive(true);
        isCompleted = false;
        Show();
    }

    public void OnDisplayClicked() {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnDisplayClicked");
    }

    public void OnClickedClicked() {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnClickedClicked");
        AdsManager.Instance.onAdClicked(param);
    }

    public void OnCompletedClicked() {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnFinishedClicked");
        AdsManager.Instance.onAdPlayCompleted(param);
        completedBtn.gameObject.SetActive(false);
        faildBtn.gameObject.SetActive(false);
        isCompleted = true;
    }

    public void OnClosedClicked() {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnClosedClicked");
        AdsManager.Instance.onAdClosed(param);
        Hide();
    }

    public void OnFailedClicked() {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnFailedClicked");
        AdsManager.Instance.onAdShowFailed(param);
        Hide();
    }

    /// <summary>
    /// Reports a close only if completion was already reported; otherwise it hides without any
    /// callback.
    /// </summary>
    public void OnFailedWithoutCallBackClicked() {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnFailedWithoutCallBackClicked");
        if (isCompleted) {
            AdsManager.Instance.onAdClosed(param);
        }
        Hide();
    }
}
