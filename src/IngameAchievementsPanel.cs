/*
 * Builds the bonuses screen from one IngameAchievementScript cell per key of
 * GameManager.IngameAchievementsText. The cells form a five-column grid whose UINavi links are
 * wired in Awake, alongside a detail panel for the selected achievement. Selecting a cell calls
 * SetActiveAchievementPanel, which shows the current and next level's bonuses and conditions and
 * sets up the activate button. AchievementActivateButton adds or removes the type in
 * SaveLoadScript.Nodes.ActiveIngameAchievements, limited to ACTIVE_INGAME_ACHIEVEMENTS_MAX_COUNT,
 * and refreshes the title count and the cell border. ApplyButton starts a new game and closes the
 * panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IngameAchievementsPanel : MonoBehaviour
{
    [SerializeField]
    private TMP_Text Title;
    [SerializeField]
    private Transform GridPanel;
    [SerializeField]
    private GameObject IngameAchievementPrefab;
    [SerializeField]
    private GameObject ActiveAchievementPanel;
    [SerializeField]
    private Image ActiveAchievementIcon;
    [SerializeField]
    private Image ActiveAchievementIconBorder;
    [SerializeField]
    private TMP_Text ActiveAchievementDescription;
    [SerializeField]
    private Material BlockedIconMaterial;
    [SerializeField]
    private GameObject ActivateButton;
    [SerializeField]
    private GameObject ActivateText;
    [SerializeField]
    private GameObject DeactivateText;
    [SerializeField]
    private GameObject ApplyBtn;
    /// <summary>
    /// Border sprites indexed by achievement level minus one, so the list needs at least as many
    /// entries as the highest level reached.
    /// </summary>
    [SerializeField]
    private List<Sprite> SpriteBorders;
    /// <summary>
    /// Type shown in the detail panel, or 0 when none is shown.
    /// </summary>
    private int _achievementType;
    /// <summary>
    /// True when the activate button would add the shown type, false when it would remove it.
    /// </summary>
    private bool _isActivate;

    private void Awake()
    {
        // The ACTIVE string takes the active count and the maximum as its two format arguments.
        string text = string.Format(GameController.getLocalization("ACTIVE"), SaveLoadScript.Nodes.ActiveIngameAchievements.Count, GameManager.ACTIVE_INGAME_ACHIEVEMENTS_MAX_COUNT);
        Title.text = string.Format("{0} ({1})", GameController.getLocalization("BONUSES"), text);
        // Cells are created in key order, and AchievementActivateButton later finds a cell by
        // child index type minus one, so keys must run from 1 upward without gaps.
        foreach (int current in GameManager.IngameAchievementsText.Keys)
        {
            GameObject item = Instantiate(IngameAchievementPrefab, GridPanel);
            item.GetComponent<Toggle>().group = GridPanel.GetComponent<ToggleGroup>();
            item.GetComponent<IngameAchievementScript>().SetAchievement(current);
        }
        // The buttons' side links point at the first cell, which requires at least one achievement
        // key.
        ActivateButton.GetComponent<UINavi>().SetLeft(GridPanel.GetChild(0).GetComponent<Selectable>());
        ActivateButton.GetComponent<UINavi>().SetRight(GridPanel.GetChild(0).GetComponent<Selectable>());
        ApplyBtn.GetComponent<UINavi>().SetLeft(GridPanel.GetChild(0).GetComponent<Selectable>());
        ApplyBtn.GetComponent<UINavi>().SetRight(GridPanel.GetChild(0).GetComponent<Selectable>());
        // Navigation assumes five cells per row: up and down move by five, left and right by one
        // within a row, and any link that would leave the grid goes to ActivateButton instead.
        for (int i = 0; i < GridPanel.childCount; i++)
        {
            if (i - 5 < 0)
            {
                GridPanel.GetChild(i).GetComponent<UINavi>().SetUp(ActivateButton.GetComponent<Selectable>());
            }
            else
            {
                GridPanel.GetChild(i).GetComponent<UINavi>().SetUp(GridPanel.GetChild(i - 5).GetComponent<Selectable>());
            }
            // With 12 cells, cell 7 links up to cell 2 and, since 7 + 5 is not below 12, down to
            // ActivateButton.
            if (i + 5 >= GridPanel.childCount)
            {
                GridPanel.GetChild(i).GetComponent<UINavi>().SetDown(ActivateButton.GetComponent<Selectable>());
            }
            else
            {
                GridPanel.GetChild(i).GetComponent<UINavi>().SetDown(GridPanel.GetChild(i + 5).GetComponent<Selectable>());
            }
            // Cells i and i + 1 share a row when their quotients by five match; e.g. 4 / 5 is 0
            // and 5 / 5 is 1, so cell 4 links right to ActivateButton.
            if (i / 5 != (i + 1) / 5 || i + 1 >= GridPanel.childCount)
            {
                GridPanel.GetChild(i).GetComponent<UINavi>().SetRight(ActivateButton.GetComponent<Selectable>());
            }
            else
            {
                GridPanel.GetChild(i).GetComponent<UINavi>().SetRight(GridPanel.GetChild(i + 1).GetComponent<Selectable>());
            }
            // C# integer division truncates toward zero, so for i = 0 the value (i - 1) / 5 is 0
            // and the row test alone would pass; the i - 1 < 0 check sends cell 0 left to
            // ActivateButton.
            if (i / 5 != (i - 1) / 5 || i - 1 < 0)
            {
                GridPanel.GetChild(i).GetComponent<UINavi>().SetLeft(ActivateButton.GetComponent<Selectable>());
            }
            else
            {
                GridPanel.GetChild(i).GetComponent<UINavi>().SetLeft(GridPanel.GetChild(i - 1).GetComponent<Selectable>());
            }
        }
    }

    private void OnEnable()
    {
        // Cleared so the first selection after reopening always opens the detail panel instead of
        // closing it.
        _achievementType = 0;
        string text = string.Format(GameController.getLocalization("ACTIVE"), SaveLoadScript.Nodes.ActiveIngameAchievements.Count, GameManager.ACTIVE_INGAME_ACHIEVEMENTS_MAX_COUNT);
        Title.text = string.Format("{0} ({1})", GameController.getLocalization("BONUSES"), text);
        ActiveAchievementPanel.SetActive(false);
    }

    private void OnDisable()
    {
        GameManager.MenuClosing = true;
    }

    public void SetActiveAchievementPanel(int achievementType)
    {
        // Selecting the type already shown closes the detail panel.
        if (_achievementType == achievementType)
        {
            _achievementType = 0;
            ActiveAchievementPanel.SetActive(false);
            return;
        }
        _achievementType = achievementType;
        ActiveAchievementIcon.sprite = GameController.instance.GetSprite("Achievement_" + _achievementType);
        if (SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType] > 0)
        {
            ActiveAchievementIcon.material = null;
            // Level 1 uses SpriteBorders[0] and level 2 uses [1]; a locked achievement also uses
            // [0], with the blocked material.
            ActiveAchievementIconBorder.sprite = SpriteBorders[SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType] - 1];
        }
        else
        {
            ActiveAchievementIcon.material = BlockedIconMaterial;
            ActiveAchievementIconBorder.sprite = SpriteBorders[0];
        }
        string text = string.Empty;
        // The current-level block is written only for an unlocked achievement, listing the Stats
        // of its current level.
        if (SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType] > 0)
        {
            text = string.Format("<u>{0} {1}</u><align=\"left\">\r\n<size=85%>{2}</size><size=70%>", GameController.getLocalization("CURRENT_LEVEL"), SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType], GameController.getLocalization("BONUS"));
            foreach (KeyValuePair<int, Bonus> stat in GameManager.IngameAchievementsText[_achievementType][SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType]].Stats)
            {
                text += GameController.GetStatText(stat.Key, stat.Value.BonusValue, stat.Value.DaysCount, null, false, false, false);
            }
        }
        string nextLevelText = string.Empty;
        // The next-level block appears only if the table has an entry for level plus one, so at
        // the top level only the current bonuses show; e.g. at level 2 with levels up to 3, both
        // blocks appear.
        if (GameManager.IngameAchievementsText[_achievementType].ContainsKey(SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType] + 1))
        {
            // Closes the align and size tags opened by the current-level block before the next
            // block starts.
            if (text != string.Empty)
            {
                nextLevelText += "\r\n</align></size>\r\n";
            }
            nextLevelText += string.Format("<u>{0} {1}</u><align=\"left\">", GameController.getLocalization("NEXT_LEVEL"), SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType] + 1);
            nextLevelText += string.Format("\r\n<size=85%>{0}</size><size=70%><color=#DD0000>", GameController.getLocalization("NEDEED"));
            foreach (KeyValuePair<int, float> condition in GameManager.IngameAchievementsText[_achievementType][SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType] + 1].Conditions)
            {
                nextLevelText += GameController.GetStatText(condition.Key, condition.Value, 0, null, false, false, false);
            }
            nextLevelText += string.Format("</color>\r\n<size=85%>{0}</size><size=70%>", GameController.getLocalization("BONUS"));
            foreach (KeyValuePair<int, Bonus> stat in GameManager.IngameAchievementsText[_achievementType][SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType] + 1].Stats)
            {
                nextLevelText += GameController.GetStatText(stat.Key, stat.Value.BonusValue, stat.Value.DaysCount, null, false, false, false);
            }
        }
        ActiveAchievementDescription.text = string.Format("{0}{1}", text, nextLevelText);
        _isActivate = !SaveLoadScript.Nodes.ActiveIngameAchievements.Contains(_achievementType);
        ActivateText.SetActive(_isActivate);
        DeactivateText.SetActive(!_isActivate);
        // && binds tighter than ||, so removal is always allowed while adding needs an unlocked
        // level and fewer active entries than the maximum; with a maximum of 3 and 3 active, an
        // unlocked inactive type cannot be added.
        ActivateButton.GetComponent<Button>().interactable = (SaveLoadScript.Nodes.GameAchievementsLevel[_achievementType] > 0 && SaveLoadScript.Nodes.ActiveIngameAchievements.Count < GameManager.ACTIVE_INGAME_ACHIEVEMENTS_MAX_COUNT || !_isActivate);
        ActiveAchievementPanel.SetActive(true);
    }

    public void ApplyButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE, false, false);
        GameController.instance.StartNewGame();
        gameObject.SetActive(false);
    }

    public void AchievementActivateButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false, false);
        // _isActivate was set from membership in SetActiveAchievementPanel, so this adds the type
        // when absent and removes it when present.
        if (_isActivate)
        {
            SaveLoadScript.Nodes.ActiveIngameAchievements.Add(_achievementType);
        }
        else
        {
            SaveLoadScript.Nodes.ActiveIngameAchievements.Remove(_achievementType);
        }
        _isActivate = !_isActivate;
        ActivateText.SetActive(_isActivate);
        DeactivateText.SetActive(!_isActivate);
        string text = string.Format(GameController.getLocalization("ACTIVE"), SaveLoadScript.Nodes.ActiveIngameAchievements.Count, GameManager.ACTIVE_INGAME_ACHIEVEMENTS_MAX_COUNT);
        Title.text = string.Format("{0} ({1})", GameController.getLocalization("BONUSES"), text);
        // Redraws the border of the matching grid cell.
        GridPanel.GetChild(_achievementType - 1).GetComponent<IngameAchievementScript>().CheckAchievement();
    }
}
