/*
 * One toggle cell in the bonuses grid for an achievement type. It shows the localized name and
 * icon, a border while the type is in ActiveIngameAchievements, and the blocked material while the
 * saved level is zero. Selecting the toggle forwards the type to IngameAchievementsPanel for the
 * detail view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IngameAchievementScript : MonoBehaviour
{
    [SerializeField]
    private TMP_Text Name;
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private GameObject ActiveBorder;
    [SerializeField]
    private Toggle Toggle;
    [SerializeField]
    private Material BlockedIconMaterial;
    private int _type;
    /// <summary>
    /// True from OnDisable until the next OnEnable; while set, a selection is forwarded without the
    /// click sound.
    /// </summary>
    private bool _closing;

    public void SetAchievement(int type)
    {
        _type = type;
        Name.text = GameController.getLocalization("ACHIEVEMENT_NAME_" + _type);
        Icon.sprite = GameController.instance.GetSprite("Achievement_" + _type);
        CheckAchievement();
    }

    public void CheckAchievement()
    {
        ActiveBorder.SetActive(SaveLoadScript.Nodes.ActiveIngameAchievements.Contains(_type));
        if (SaveLoadScript.Nodes.GameAchievementsLevel[_type] > 0)
        {
            Icon.material = null;
            return;
        }
        Icon.material = BlockedIconMaterial;
    }

    public void SetActiveAchievement()
    {
        if (Toggle.isOn)
        {
            if (!_closing)
            {
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE, false, false);
            }
            GameManager.CanvasGame.GetIngameAchievementsPanel().GetComponent<IngameAchievementsPanel>().SetActiveAchievementPanel(_type);
        }
    }

    private void OnEnable()
    {
        _closing = false;
        // Skips the refresh until SetAchievement has assigned a positive type.
        if (_type > 0)
        {
            Name.text = GameController.getLocalization("ACHIEVEMENT_NAME_" + _type);
            CheckAchievement();
        }
    }

    private void OnDisable()
    {
        _closing = true;
        if (Toggle.isOn)
        {
            // Clearing the toggle here leaves the cell unselected when it is shown again.
            Toggle.isOn = false;
        }
    }
}
