using UnityEngine;
using UnityEngine.UI;

public class BannerPanel : PanelBase<BannerPanel> {
	void Start () {
        // Scaled to zero rather than deactivated, so the banner stays active but is not visible.
        if (GameControl.IsDebugRes) {
            transform.localScale = Vector3.zero;
        }
	}

    // Update is called once per frame
    void Update () {

    }
}
