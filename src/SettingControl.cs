using UnityEngine;

/// <summary>
/// Creates the settings menu from its prefab and toggles it.
/// </summary>
public class SettingControl : MonoBehaviour
{
    private SettingPanel settingPanel;

    void Start()
    {
        settingPanel = Instantiate(Reses.Load<SettingPanel>("UI/Prefabs/SettingPanel"), transform, false);
    }

    public void OnSettingClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        // Start must have run first, or settingPanel is still null.
        if (settingPanel.gameObject.activeSelf) settingPanel.Hide();
        else settingPanel.Show();
    }
}
