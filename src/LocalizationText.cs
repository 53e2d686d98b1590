/*
 * A Text whose text holds a localization key: Awake and the setter store the key and display
 * Localization.Get's result, and while enabled it listens to LocalizationManager.OnLocalize to
 * redraw in the current language.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[AddComponentMenu("UI/Text_Local", 10)]
public class LocalizationText : Text
{
    public string KeyString;

    protected override void Awake() {
        base.Awake();
        m_Text = Localization.Get(KeyString);
    }

    protected override void OnEnable() {
        base.OnEnable();

        LocalizationManager.OnLocalize += OnLocalize;
    }

    protected override void OnDisable() {
        base.OnDisable();

        if (LocalizationManager.OnLocalize != null) {
            LocalizationManager.OnLocalize -= OnLocalize;
        }
    }

    public void OnLocalize() {
        base.text = Localization.Get(KeyString);
    }

    public override string text
    {
        get { 
            if (string.IsNullOrEmpty(m_Text) && !string.IsNullOrEmpty(KeyString)) {
                m_Text = Localization.Get(KeyString);
            }
            return m_Text; 
        }
        set
        {
            // Assigning the current key again does nothing, and null is stored as an empty key.
            if (KeyString != value) {
                KeyString = value ?? "";
                base.text = Localization.Get(KeyString);
            }
        }
    }
}
