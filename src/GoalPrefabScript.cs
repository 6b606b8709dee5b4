/*
 * Entry in the goal list: SetGoal stores a goal index and shows Icon1 for the first entry or Icon2
 * otherwise, and a click passes that index to the GoalPanel from CanvasGame, which activates and
 * fills it.
 */
using UnityEngine;

public class GoalPrefabScript : MonoBehaviour
{
    [SerializeField]
    private GameObject Icon1;
    [SerializeField]
    private GameObject Icon2;
    private int _goalIndex;

    public void SetGoal(int goalIndex, bool first)
    {
        _goalIndex = goalIndex;
        if (first)
        {
            Icon1.SetActive(true);
            Icon2.SetActive(false);
            return;
        }
        Icon1.SetActive(false);
        Icon2.SetActive(true);
    }

    public void OpenGoalWindow()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE, false, false);
        GameManager.CanvasGame.GetGoalPanel().GetComponent<GoalPanel>().SetGoal(_goalIndex);
    }
}
