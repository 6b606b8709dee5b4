/*
 * Shows one event at a time in this panel and applies what it changes. Room events come from
 * GameManager.GameEventsText and scenario events from GameScenarioEventsText. SetEvent or
 * SetScenarioEvent must run first: they set _eventNum and _scenarioEvent, which AnswerButton,
 * ApplyStat and the Complete methods read. Each stat goes through ApplyStat to
 * GameController.SetStat, which also returns the line shown for it. Completing an event removes it
 * from its queue in GameManager, and PanelCloseButton then opens the next queued event from those
 * queues.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a random, story or scenario event with its answers. The chosen answer's stats apply, the
/// event is recorded as completed and leaves its queue, and closing opens what follows.
/// </summary>
public class EventsPanel : MonoBehaviour
{
    [SerializeField] private TMP_Text EventDescription;
    /// <summary>
    /// Paired by index with AnswerTexts; button i shows answer i of the current event.
    /// </summary>
    [SerializeField] private List<Button> AnswerButtons;
    [SerializeField] private List<TMP_Text> AnswerTexts;
    [SerializeField] private GameObject CloseButton;

    /// <summary>
    /// The event on screen. For scenario events it is a key of GameScenarioEventsText, otherwise of
    /// GameEventsText.
    /// </summary>
    private int _eventNum;
    private bool _scenarioEvent;

    /// <summary>
    /// While an event is shown the lower interface is hidden; OnDisable brings it back.
    /// </summary>
    private void OnEnable()
    {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(false);
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    private void OnDisable()
    {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    public void SetEvent(int eventNum)
    {
        _eventNum = eventNum;
        _scenarioEvent = false;
        GameEvents gameEvent = GameManager.GameEventsText[eventNum];
        string text = GameController.getLocalization("EVENT_" + eventNum);
        // An event without answers is a message: its stats apply as it opens.
        if (gameEvent.GameEventsAnswersText.Count < 1)
        {
            // Stats of a room event with answers apply only through the chosen answer.
            text += ApplyStats(gameEvent.EventStats);
            CompleteEvent();
        }
        // Buttons past the answer count are hidden, so 2 answers on 4 buttons leaves buttons 2 and
        // 3 off.
        for (int i = 0; i < AnswerButtons.Count; i++)
        {
            AnswerButtons[i].gameObject.SetActive(i < gameEvent.GameEventsAnswersText.Count);
            if (i < gameEvent.GameEventsAnswersText.Count)
            {
                AnswerTexts[i].text = GameController.getLocalization("EVENT_" + eventNum + "_ANSWER_" + gameEvent.GameEventsAnswersText[i].AnswerNum);
                // An answer whose conditions fail is still shown, but locked.
                AnswerButtons[i].interactable = GameController.CheckStat(gameEvent.GameEventsAnswersText[i].Conditions);
            }
        }
        Show(gameEvent.Girl, text, gameEvent.GameEventsAnswersText.Count < 1);
    }

    public void SetScenarioEvent(int eventNum)
    {
        _eventNum = eventNum;
        _scenarioEvent = true;
        GameManager.CurrentScenarioEventNum = eventNum;
        GameScenarioEvents scenarioEvent = GameManager.GameScenarioEventsText[eventNum];
        string text = GameController.getLocalization("SCENARIO_EVENT_" + eventNum);
        // Unlike room events, a scenario event's own stats always apply as it opens, whether or
        // not it has answers.
        foreach (KeyValuePair<int, List<Bonus>> stat in scenarioEvent.EventStats)
        {
            foreach (Bonus bonus in stat.Value)
            {
                text += ApplyStat(stat.Key, bonus);
            }
        }
        if (scenarioEvent.GameEventsAnswersText.Count < 1)
        {
            // An answerless scenario event is recorded with answer number 0.
            CompleteScenarioEvent(0);
        }
        for (int i = 0; i < AnswerButtons.Count; i++)
        {
            // An answer shows when its conditions hold, and is locked while its block conditions
            // hold.
            GameScenarioEventsAnswers answer = i < scenarioEvent.GameEventsAnswersText.Count ? scenarioEvent.GameEventsAnswersText[i] : null;
            AnswerButtons[i].gameObject.SetActive(answer != null && GameController.CheckStat(answer.AnswerConditions));
            if (answer != null)
            {
                AnswerTexts[i].text = GameController.getLocalization("SCENARIO_EVENT_" + eventNum + "_ANSWER_" + answer.AnswerNum);
                // The Count check is needed because CheckStat on empty conditions returns true,
                // which would lock every answer without block conditions.
                AnswerButtons[i].interactable = answer.BlockConditions.Count < 1 || !GameController.CheckStat(answer.BlockConditions);
            }
        }
        Show(scenarioEvent.Girl, text, scenarioEvent.GameEventsAnswersText.Count < 1);
    }

    /// <summary>
    /// The battle the night brought opens the rocket minigame.
    /// </summary>
    public void SetBattleEvent()
    {
        GameManager.CanvasGame.GetMinigameMisslesPanel().StartBattle();
    }

    /// <summary>
    /// Answer buttons call this with their index. The result (the answer's text and stats) is shown
    /// until the panel is closed; an answer that changes nothing closes it at once.
    /// </summary>
    public void AnswerButton(int answerIndex)
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ANSWERS);
        string text = string.Empty;
        if (_scenarioEvent)
        {
            // answerIndex is the button's index, which matches the answer's position in the list.
            GameScenarioEventsAnswers answer = GameManager.GameScenarioEventsText[_eventNum].GameEventsAnswersText[answerIndex];
            foreach (KeyValuePair<int, List<Bonus>> stat in answer.AnswerStats)
            {
                foreach (Bonus bonus in stat.Value)
                {
                    text += ApplyStat(stat.Key, bonus);
                }
            }
            text += ApplyStats(answer.ResultStats);
            // Completing first clears this event from NextScenarioEvents, so an answer that
            // schedules the same event number again keeps that new entry.
            CompleteScenarioEvent(answer.AnswerNum);
            // The next events come at once (0 days) or after their days.
            foreach (KeyValuePair<int, int> nextEvent in answer.NextEventNums)
            {
                if (nextEvent.Value < 1)
                {
                    GameManager.ScenarioEvents.Add(nextEvent.Key);
                }
                else
                {
                    // A later schedule for the same event replaces the earlier day count.
                    GameManager.NextScenarioEvents[nextEvent.Key] = nextEvent.Value;
                }
            }
        }
        else
        {
            GameEventsAnswers answer = GameManager.GameEventsText[_eventNum].GameEventsAnswersText[answerIndex];
            // ResultNum 0 means the answer has no result text.
            if (answer.ResultNum > 0)
            {
                text = GameController.getLocalization("EVENT_" + _eventNum + "_RESULT_" + answer.ResultNum);
            }
            text += ApplyStats(answer.AnswerStats) + ApplyStats(answer.ResultStats);
            CompleteEvent();
        }
        // Stats under STAT_EVENT_ONLY add no text, so an answer with only those also closes at
        // once.
        if (text == string.Empty)
        {
            PanelCloseButton();
            return;
        }
        // Each stat line from GetStatText begins with a line break, which would leave a blank
        // first line when there is no result text.
        EventDescription.text = text.TrimStart();
        SetAnswersActive(false);
        CloseButton.SetActive(true);
    }

    /// <summary>
    /// Closes the event and opens the next one that is waiting, as the day report does. After the
    /// game-over event the main menu returns.
    /// </summary>
    public void PanelCloseButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        // This runs OnDisable. If another event opens below, Show reactivates the panel and
        // OnEnable hides the lower panel again.
        gameObject.SetActive(false);
        GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();
        if (GameManager.GameOver)
        {
            GameManager.CanvasGame.GetGamePanel().SetActive(false);
            GameManager.CanvasGame.GetInterfacePanel().gameObject.SetActive(false);
            GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(false);
            GameManager.GameState = States.MainMenu;
            GameManager.CanvasGame.GetMainMenuPanel().SetActive(true);
            return;
        }
        // Only one event opens per close, in this order: room events, then scenario events, then
        // the battle. Each later close takes the next.
        if (GameManager.RoomEvents.Count > 0)
        {
            SetEvent(GameManager.RoomEvents[0]);
        }
        else if (GameManager.ScenarioEvents.Count > 0)
        {
            SetScenarioEvent(GameManager.ScenarioEvents[0]);
        }
        else if (GameManager.BattleEvent)
        {
            // Cleared before the battle starts, so the battle opens only once.
            GameManager.BattleEvent = false;
            SetBattleEvent();
        }
        // Rooms and locations are redrawn whether or not another event opened, because the stats
        // just applied may have changed them.
        GameController.instance.ChangeRoomState();
        GameController.instance.ChangeLocationState();
    }

    private string ApplyStats(Dictionary<int, Bonus> stats)
    {
        string text = string.Empty;
        foreach (KeyValuePair<int, Bonus> stat in stats)
        {
            text += ApplyStat(stat.Key, stat.Value);
        }
        return text;
    }

    private string ApplyStat(int statKey, Bonus bonus)
    {
        GameController.SetStat(statKey, bonus);
        // Only a battle that a scenario event starts is a scenario battle.
        if (statKey == GameManager.STAT_MINIGAME_ROCKET_START)
        {
            GameManager.ScenarioSpaceBattle = _scenarioEvent;
        }
        // The interface is refreshed after every single stat, not once per event.
        GameManager.CanvasGame.GetInterfacePanel().SetBee();
        GameManager.CanvasGame.GetInterfacePanel().SetDay();
        GameManager.CanvasGame.GetInterfacePanel().SetBonuses();
        return statKey == GameManager.STAT_EVENT_ONLY ? string.Empty : GameController.GetStatText(statKey, bonus.BonusValue, bonus.DaysCount);
    }

    private void CompleteEvent()
    {
        // Counts repeats: the first completion stores 1, the second 2.
        GameManager.EventsCompleted[_eventNum] = GameManager.EventsCompleted.ContainsKey(_eventNum) ? GameManager.EventsCompleted[_eventNum] + 1 : 1;
        // List.Remove drops only the first occurrence, so a duplicated queue entry leaves one copy
        // behind.
        GameManager.RoomEvents.Remove(_eventNum);
    }

    /// <summary>
    /// Scenario events are recorded with the number of the answer chosen.
    /// </summary>
    private void CompleteScenarioEvent(int answerNum)
    {
        GameManager.ScenarioEventsCompleted[_eventNum] = answerNum;
        GameManager.ScenarioEvents.Remove(_eventNum);
        GameManager.NextScenarioEvents.Remove(_eventNum);
        // Resets the day count since the last scenario event.
        GameManager.DayAfterLastScenarioEvent = 0;
    }

    private void Show(int girl, string text, bool closeOnly)
    {
        EventDescription.text = text;
        CloseButton.SetActive(closeOnly);
        GameManager.CanvasGame.GetBeeGirlPanel().SetGirl(girl);
        // Activated last, so the text, close button and girl are set before OnEnable runs.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// After an answer the buttons are hidden. The loops in SetEvent and SetScenarioEvent switch
    /// them back on for the next event.
    /// </summary>
    private void SetAnswersActive(bool active)
    {
        foreach (Button button in AnswerButtons)
        {
            button.gameObject.SetActive(active);
        }
    }
}
