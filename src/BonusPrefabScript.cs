/*
 * Shows one bonus as TextMeshPro sprite markup in one of two icon slots and forwards tooltip
 * requests to the shared interface panel. SetBonus stores the bonus number, value and day count,
 * which GetIconText and SetToolTipText read later, so SetBonus must run before either. The tooltip
 * text comes from GameController.GetStatText with these stored values.
 */
using System;
using TMPro;
using UnityEngine;

public class BonusPrefabScript : MonoBehaviour {
    [SerializeField]
    private GameObject Icon1;
    [SerializeField]
    private TMP_Text IconText1;
    [SerializeField]
    private GameObject Icon2;
    [SerializeField]
    private TMP_Text IconText2;

    private int _bonusNum;
    private float _bonusValue;
    private int _bonusDaysCount;

    /// <summary>
    /// When first is true, Icon1 and IconText1 show the bonus and Icon2 is hidden. When it is
    /// false, the roles swap.
    /// </summary>
    public void SetBonus(int bonusNum, float bonusValue, int bonusDaysCount, bool first) {
        _bonusNum = bonusNum;
        _bonusValue = bonusValue;
        _bonusDaysCount = bonusDaysCount;
        if (first) {
            Icon1.SetActive(true);
            Icon2.SetActive(false);
            IconText1.text = GetIconText();
        }
        else {
            Icon1.SetActive(false);
            Icon2.SetActive(true);
            IconText2.text = GetIconText();
        }
    }

    /// <summary>
    /// Compares the stored number with ScenarioTextReplacers values cast to int. Several replacers
    /// share one sprite: Part and Superpart both give "Parts", and the three archetype kinds give
    /// "Archetypes". Any unlisted number returns null. The space and voffset tags shift each sprite
    /// individually. The resource and energogel icons overlap a RoundArrow sprite using negative
    /// space.
    /// </summary>
    public string GetIconText() {
        switch (_bonusNum) {
            case (int) ScenarioTextReplacers.ResourceCount:
                return "<space=0.4em><size=100%><voffset=0.1em><sprite name=\"Quants\"><size=140%><voffset=-0.1em><space=-0.2em><sprite name=\"RoundArrow\">";
            case (int) ScenarioTextReplacers.BeeCount:
	    		return "<space=0.3em><sprite name=\"Bees\">";
            case (int) ScenarioTextReplacers.WoundedCount:
                return "<space=1.7em><sprite name=\"WoundedBees\">";
            case (int)ScenarioTextReplacers.Part:
            case (int)ScenarioTextReplacers.Superpart:
	    		return "<space=0.2em><sprite name=\"Parts\">";
            case (int)ScenarioTextReplacers.Archetype:
            case (int)ScenarioTextReplacers.ArchetypePart:
            case (int)ScenarioTextReplacers.WeightedArchetype:
	    		return "<space=0.2em><sprite name=\"Archetypes\">";
            case (int) ScenarioTextReplacers.Defense:
                return "<space=0.75em><voffset=-0.3em><sprite name=\"Shield\">";
            case (int) ScenarioTextReplacers.EnergyCount:
                return "<space=0.1em><sprite name=\"Power\">";
            case (int) ScenarioTextReplacers.Storage:
                return "<space=0.53em><voffset=-0.2em><sprite name=\"Weight\">";
            case (int) ScenarioTextReplacers.SensorUse:
            case (int) ScenarioTextReplacers.SensorOfsset:
                return "<space=0.1em><size=90%><sprite name=\"Sensor\">";
            case (int) ScenarioTextReplacers.EnergogelCount:
                return "<space=0.49em><size=100%><voffset=0.1em><sprite name=\"Energogel\"><size=140%><voffset=-0.1em><space=-0.23em><sprite name=\"RoundArrow\">";
            // Builds a ratio icon, a small Quants sprite, a slash and a small Energogel sprite,
            // using shrunk sizes and offsets.
            case (int)ScenarioTextReplacers.EnergogelCost:
                return "<space=0.1em><voffset=0.3em><size=80%><sprite name=\"Quants\"><voffset=0.1em><space=-0.3em><size=100%>/<voffset=-0.1em><size=80%><space=-0.3em><sprite name=\"Energogel\">";
            default:
                return null;
        }
    }

    /// <summary>
    /// Line breaks are stripped from the stat text so the tooltip shows it on one line.
    /// </summary>
    public void SetToolTipText() {
        string toolTipText = GameController.GetStatText(_bonusNum, _bonusValue, _bonusDaysCount, null, false, false, true);
        toolTipText = toolTipText.Replace("\r\n", "");

        GameManager.CanvasGame.GetInterfacePanel().SetToolTipText(toolTipText);
    }
    
    /// <summary>
    /// These pass-throughs let the prefab's own UI events drive the single tooltip owned by
    /// InterfacePanel.
    /// </summary>
    public void EnableToolTip() {
        GameManager.CanvasGame.GetInterfacePanel().EnableToolTip();
    }

    public void DisableToolTip() {
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }
    
    public void SetTransformForToolTip(Transform goTransform) {
        GameManager.CanvasGame.GetInterfacePanel().SetTransformForToolTip(goTransform);
    }

    public void SetToolTipUpDown(float pos) {
        GameManager.CanvasGame.GetInterfacePanel().SetToolTipUpDown(pos);
    }

    public void SetToolTipUpDownPivot(float pos) {
        GameManager.CanvasGame.GetInterfacePanel().SetToolTipUpDownPivot(pos);
    }

    public void SetToolTipLeftRight(float pos) {
        GameManager.CanvasGame.GetInterfacePanel().SetToolTipLeftRight(pos);
    }

    public void SetToolTipLeftRightPivot(float pos) {
        GameManager.CanvasGame.GetInterfacePanel().SetToolTipLeftRightPivot(pos);
    }
}
