/*
 * Shows the description of one scenario goal, chosen by index into GameManager.Goals, and lets the
 * player complete it. SetGoal stores the index and activates the panel. The OnEnable that follows
 * calls SetDescription, so the index must be set before the panel becomes active. SetDescription
 * picks one of three states: an inactive goal, a goal not yet in CompletedGoals, or a completed
 * goal. It sets the days text, the button and the appended status text to match.
 * CompleteGoalButton deducts the goal's condition amounts from the stats, records the goal as
 * completed, redraws the text and may queue follow-up scenario events.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoalPanel : MonoBehaviour
{
    [SerializeField]
    private TMP_Text GoalDescription;
    [SerializeField]
    private Text DaysText;
    [SerializeField]
    private Button BtnCompleteGoal;
    /// <summary>
    /// Index into GameManager.Goals, not the goal number; the GoalNum used for localization,
    /// conditions and completion is read from that entry.
    /// </summary>
    private int _goalIndex;

    /// <summary>
    /// The text is rebuilt only here, so it refreshes only when the panel goes from inactive to
    /// active.
    /// </summary>
    private void OnEnable()
    {
        SetDescription();
    }

    public void SetGoal(int goalIndex)
    {
        _goalIndex = goalIndex;
        gameObject.SetActive(true);
    }

    private void SetDescription()
    {
        string text = GameController.getLocalization("GOAL_" + GameManager.Goals[_goalIndex].GoalNum);
        if (!GameManager.Goals[_goalIndex].Active)
        {
            DaysText.text = "~";
            BtnCompleteGoal.gameObject.SetActive(false);
            text += string.Format("\r\n\r\n<color=#D44B4B>{0}</color>", GameController.getLocalization("GOAL_INACTIVE"));
        }
        else if (!GameManager.CompletedGoals.Contains(GameManager.Goals[_goalIndex].GoalNum))
        {
            // A day count of zero or below shows "~" instead of a number.
            if (GameManager.Goals[_goalIndex].Days > 0)
            {
                DaysText.text = GameManager.Goals[_goalIndex].Days.ToString();
            }
            else
            {
                DaysText.text = "~";
            }
            // For these goal numbers neither the complete button nor the progress list is shown.
            if (GameManager.Goals[_goalIndex].GoalNum == 3 || GameManager.Goals[_goalIndex].GoalNum == 5 || GameManager.Goals[_goalIndex].GoalNum == 9 || GameManager.Goals[_goalIndex].GoalNum == 10)
            {
                BtnCompleteGoal.gameObject.SetActive(false);
            }
            else
            {
                BtnCompleteGoal.gameObject.SetActive(true);
                // The button is enabled only when CheckStat accepts the goal's conditions; the
                // progress list below is built from the same conditions.
                BtnCompleteGoal.interactable = GameController.CheckStat(GameManager.GameScenarioGoalsText[GameManager.Goals[_goalIndex].GoalNum].GoalConditions, false);
                string progressText = string.Empty;
                foreach (KeyValuePair<int, float> current in GameManager.GameScenarioGoalsText[GameManager.Goals[_goalIndex].GoalNum].GoalConditions)
                {
                    progressText += GameController.GetGoalStatText(current.Key, current.Value);
                }
                text += string.Format("\r\n\r\n{0}{1}", GameController.getLocalization("PROGRESS"), progressText);
            }
        }
        else
        {
            DaysText.text = "~";
            BtnCompleteGoal.gameObject.SetActive(false);
            text += string.Format("\r\n\r\n<color=#00FF00>{0}</color>", GameController.getLocalization("GOAL_COMPLETED"));
        }
        GoalDescription.text = text;
    }

    public void CompleteGoalButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_MODERNIZATION, false, false);
        foreach (KeyValuePair<int, float> current in GameManager.GameScenarioGoalsText[GameManager.Goals[_goalIndex].GoalNum].GoalConditions)
        {
            // Each condition value is subtracted from its stat, e.g. a condition of 50 on stat key
            // 2 applies Bonus(-50, 0) to that stat.
            GameController.SetStat(current.Key, new Bonus(-current.Value, 0), null);
        }
        // Recorded before SetDescription so the redraw takes the completed branch and hides the
        // button.
        GameManager.CompletedGoals.Add(GameManager.Goals[_goalIndex].GoalNum);
        SetDescription();
        if (GameManager.Goals[_goalIndex].GoalNum == 6)
        {
            GameManager.NextScenarioEvents.Add(133, 2);
            // Returning here skips the goal 8 check below.
            return;
        }
        if (GameManager.Goals[_goalIndex].GoalNum == 8 && !GameManager.NextScenarioEvents.ContainsKey(240))
        {
            // Event 220 is queued only while event 240 is not already queued.
            GameManager.NextScenarioEvents.Add(220, 1);
        }
    }

    public void PanelCloseButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE, false, false);
        gameObject.SetActive(false);
    }
}
