/*
 * Holds the OnLocalize broadcast that LocalizationText subscribes to, and InitValue, which gives a
 * text a gray color, a 160×30 size and the UI layer.
 */
using UnityEngine;

public static class LocalizationManager {
    public delegate void GameVoidDelegate();

    public const string kUILayerName = "UI";
	public static GameVoidDelegate OnLocalize;

    public static void InitValue(LocalizationText txt) {
        txt.color = new Color(0.19607843f, 0.19607843f, 0.19607843f);
        txt.GetComponent<RectTransform>().sizeDelta = new Vector2(160f, 30f);
        txt.gameObject.layer = LayerMask.NameToLayer(LocalizationManager.kUILayerName);
    }
}
