using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings window; its flag button shows the current language (LangSystem.SwitchButton).
/// </summary>
public class SettingsPanel : MonoBehaviour
{
    [SerializeField] private Image FlagButton;
    [SerializeField] private LangSystem LangSystem;

    private void OnEnable()
    {
        FlagButton.sprite = LangSystem.GetFlag();
    }

    public Image GetFlagButton()
    {
        return FlagButton;
    }
}
