using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings window; its flag button shows the current language (LangSystem.SwitchButton).
/// </summary>
public class SettingsPanel : MonoBehaviour
{
    [SerializeField] private Image FlagButton;

    public Image GetFlagButton()
    {
        return FlagButton;
    }
}
