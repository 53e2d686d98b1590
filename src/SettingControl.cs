using UnityEngine;

/// <summary>
/// Creates the settings menu from its prefab and toggles it.
/// </summary>
public class SettingControl : MonoBehaviour
{
    private SettingPanel settlePanel;

    void Start()
    {
        settlePanel = Instantiate(Reses.Load<SettingPanel>("UI/Prefabs/SettingPanel"), transform, false);
    }

    public void OnSettingClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        // Start must have run first, or settlePanel is still null.
        if (settlePanel.gameObject.activeSelf) settlePanel.Hide();
        else settlePanel.Show();
    }
}
