/*
 * Builds one rich-text list of every research, sorted by level and then by number, each line
 * prefixed with its level and tinted by state, then shows the panel.
 */
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The sciences of the laboratory by stage: done ones, ones that can be researched now, and locked
/// ones.
/// </summary>
public class SciencePanel : MonoBehaviour
{
    [SerializeField] private TMP_Text SciencesText;

    public void SetSciencesPanel()
    {
        string text = string.Empty;
        foreach (GameResearches research in GameManager.GameResearchsText.Values.OrderBy(x => x.ResearchLevel).ThenBy(x => x.ResearchNum))
        {
            // A completed research is blue even if its conditions no longer hold; only unfinished
            // ones are checked with CheckStat.
            string color = GameManager.ResearchesCompleted.Contains(research.ResearchNum) ? "#79DFF3" :
                           GameController.CheckStat(research.Conditions) ? "#FFFFFF" : "#808080";
            text += string.Format("\r\n{0} <color={1}>{2}</color>", research.ResearchLevel, color,
                                  GameController.getLocalization("RESEARCH_NAME_" + research.ResearchNum));
        }
        // Every line starts with "\r\n", so TrimStart drops the one in front of the first line.
        SciencesText.text = text.TrimStart();
        gameObject.SetActive(true);
    }

    public void PanelCloseButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        gameObject.SetActive(false);
    }
}
