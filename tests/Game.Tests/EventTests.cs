/*
 * Plays events through the EventsPanel and reads back the effects of each answer. SetEvent or
 * SetScenarioEvent opens an event, AnswerButton_N clicks choose an answer, and GameManager's
 * counters show the stats that were applied and the events queued. Night ends a day and dismisses
 * any day report. The tests count nights against the countdowns in EventInXDays and
 * NextScenarioEvents, which differ by one night. Goals, artifacts and the chapter panel are
 * reached through their buttons, and private fields are read with Play.Field.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Events and their answers, scenario chains, goals, artifacts and the new chapter.
/// </summary>
public class EventTests
{
    /// <summary>
    /// These three properties are evaluated on every access, so they follow the current canvas and
    /// show the panel's state at that moment.
    /// </summary>
    private static EventsPanel Events => GameManager.CanvasGame.GetEventsPanel();
    private static List<Button> Answers => Play.Field<List<Button>>(Events, "AnswerButtons");
    private static string Description => Play.Text(Events, "EventDescription");

    // Ends the day and closes the day report if the night brought one.
    private static void Night(Play play)
    {
        play.EndDay();
        // The report must be closed because a due event shows only once the day report is closed.
        if (play.Canvas.GetResultsPanel().gameObject.activeSelf)
        {
            Play.Click(play.Canvas.GetResultsPanel(), "CloseButton");
        }
    }

    [Fact]
    public void AnAnsweredEventAppliesItsStatsAndItsNextEventComesDaysLater()
    {
        var play = new Play().NewGame();
        Events.SetEvent(11);
        Assert.Equal(GameController.getLocalization("EVENT_11"), Description);
        Assert.Equal(new[] { true, true, false }, Answers.Select(x => x.gameObject.activeSelf));
        // Answer 0 of event 11 applies several stats at once. Two bees are wounded, which lowers
        // the maximum from 10 to 8. Event 12 is put on a two-day countdown, and event 11 is marked
        // completed.
        Play.Click("AnswerButton_0");
        // Two bees go to the hospital and event 12 is due in two days.
        Assert.Equal(2, GameManager.WoundedBees.Count);
        Assert.Equal(8, GameManager.MaxBeeCount);
        Assert.Equal(2, GameManager.EventInXDays[12]);
        Assert.StartsWith(GameController.getLocalization("EVENT_11_RESULT_1"), Description);
        Assert.Equal(1, GameManager.EventsCompleted[11]);
        Play.Click(Events, "CloseButton");
        Assert.False(Events.gameObject.activeSelf);

        Night(play);
        Assert.False(Events.gameObject.activeSelf);
        // EventInXDays of 2 brings event 12 on the second night. The scenario countdown further
        // down needs a third.
        Night(play);
        Assert.True(Events.gameObject.activeSelf);
        Assert.Equal(GameController.getLocalization("EVENT_12"), Description);
        Play.Click("AnswerButton_0");
        Assert.True(GameManager.HaveMarket);
        Assert.True(play.Canvas.GetInterfacePanel().MarketIcon.gameObject.activeSelf);
        // Answering consumes the event, so no room event is left pending.
        Assert.Empty(GameManager.RoomEvents);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AnswersNeedTheirConditionsAndMessagesApplyAsTheyOpen()
    {
        var play = new Play().NewGame();
        // 5 energogel fails answer 0's condition, so only answer 1 is enabled.
        GameManager.EnergogelCount = 5;
        Events.SetEvent(10);
        Assert.Equal(new[] { false, true }, Answers.Take(2).Select(x => x.interactable));
        Play.Click("AnswerButton_1");
        // 120 is the starting 100 crystals plus the 20 that answer 1 gives.
        Assert.Equal(120, GameManager.CrystalsCount);

        // Two bees wounded for three days: the top bar and the bonus strip show it at once.
        Events.SetEvent(11);
        Play.Click("AnswerButton_1");
        var top = play.Canvas.GetInterfacePanel();
        // Both numbers drop by the two wounded bees: 8 free out of a maximum of 8.
        Assert.Equal("8/8", Play.Text(top, "BeeCount"));
        Assert.True(Play.Field<Transform>(top, "BonusesPanel").GetChild(0).gameObject.activeSelf);

        // Event 37 has no answers: its energogel comes as it opens.
        GameManager.RoomEvents.Add(37);
        Events.SetEvent(37);
        // 35 is the 5 set above plus the 30 that event 37 pays on opening.
        Assert.Equal(35, GameManager.EnergogelCount);
        Assert.Empty(GameManager.RoomEvents);
        // With no answers, the close button is the only way out.
        Assert.True(Play.Field<GameObject>(Events, "CloseButton").activeSelf);
    }

    [Fact]
    public void TheRandomEventAvoidsTheTypesOfTheLastOne()
    {
        var play = new Play().NewGame();
        // Events 11 and 14 are marked done so that they are no longer candidates.
        GameManager.EventsCompleted[11] = 1;
        GameManager.EventsCompleted[14] = 1;
        GameManager.OldEventTypes.Add(3);
        GameManager.DayNum = 3;
        play.EndDay();
        Assert.Equal(new[] { 10 }, GameManager.RoomEvents);
        // OldEventTypes is replaced by the chosen event's type, 1, not appended to.
        Assert.Equal(new[] { 1 }, GameManager.OldEventTypes);

        // When every candidate shares the last types, one of them still comes.
        Play.Click("AnswerButton_1");
        // Answering and closing clears event 10 before the next night.
        Play.Click(Events, "CloseButton");
        GameManager.OldEventTypes.Clear();
        GameManager.OldEventTypes.Add(3);
        GameManager.DayNum = 6;
        play.EndDay();
        Assert.Single(GameManager.RoomEvents);
        // Either remaining candidate may be drawn, so both are accepted.
        Assert.Contains(GameManager.RoomEvents[0], new[] { 13, 15 });
    }

    [Fact]
    public void TheStoryEventOfDay130ClearsTheOthers()
    {
        var play = new Play().NewGame();
        GameManager.EventsCompleted[37] = 1;
        GameManager.RoomEvents.Add(10);
        GameManager.BattleEvent = true;
        GameManager.DayNum = 129;
        // This night takes the day to 130.
        play.EndDay();
        Assert.False(GameManager.BattleEvent);
        Assert.Empty(GameManager.RoomEvents);
        Assert.StartsWith(GameController.getLocalization("EVENT_150"), Description);
        // 195 is 100 above the 95 crystals a plain night leaves.
        Assert.Equal(195, GameManager.CrystalsCount);
    }

    [Fact]
    public void AScenarioStartsItsChapterAndItsEventsFollowOneAnother()
    {
        var play = new Play().NewGame(newGameButton: "NewScenarioButton");
        var chapter = play.Canvas.GetNewChapterPanel();
        Assert.True(chapter.gameObject.activeSelf);
        Assert.Equal(GameController.getLocalization("CHAPTER_1"), Play.Text(chapter, "ChapterText"));
        // Chapter 1's panel is dismissed before the first night.
        Play.Click("NewChapterCloseButton");

        Night(play);
        Assert.Equal(1, GameManager.CurrentScenarioEventNum);
        Assert.Equal(new[] { true, true }, Answers.Take(2).Select(x => x.interactable));
        Play.Click("AnswerButton_0");
        // A plain night leaves 48 energogel (50 + 10 − 12), so answer 0 adds 20.
        Assert.Equal(68, GameManager.EnergogelCount);
        Play.Click(Events, "CloseButton");
        // Answer 1 leads straight to event 2, whose first answer sets a goal and event 3 in 2 days.
        Assert.Equal(2, GameManager.CurrentScenarioEventNum);
        Assert.Equal(1, GameManager.ScenarioEventsCompleted[1]);
        Play.Click("AnswerButton_0");
        Assert.Equal(new[] { 6 }, GameManager.Goals.Select(x => x.GoalNum));
        Assert.Equal(5, GameManager.Goals[0].Days);
        Assert.Equal(2, GameManager.NextScenarioEvents[3]);
        Play.Click(Events, "CloseButton");
        Assert.False(Events.gameObject.activeSelf);
        // A countdown of 2 runs out on the third night (no random events meanwhile).
        GameManager.RandomEventsBlocked = true;
        Night(play);
        Night(play);
        Assert.False(Events.gameObject.activeSelf);
        Night(play);
        Assert.Equal(3, GameManager.CurrentScenarioEventNum);
        // The queue is emptied once event 3 opens.
        Assert.Empty(GameManager.ScenarioEvents);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AScenarioAnswerIsLockedWhileItsBlockConditionsHold()
    {
        var play = new Play().NewGame(newGameButton: "NewScenarioButton");
        GameManager.EnergogelCount = 100;
        Events.SetScenarioEvent(1);
        // At 100 energogel, answer 1's block condition holds, so only answer 0 is enabled.
        Assert.Equal(new[] { true, false }, Answers.Take(2).Select(x => x.interactable));

        // Out of energogel, the scenario ends with its own event.
        Play.Click("AnswerButton_0");
        Play.Click(Events, "CloseButton");
        Play.Click("AnswerButton_0");
        Play.Click(Events, "CloseButton");
        GameManager.EnergogelCount = 0;
        // Crystals are zeroed too, because the night's production would otherwise turn 5 of them
        // into 10 energogel.
        GameManager.CrystalsCount = 0;
        play.EndDay();
        Assert.Equal(438, GameManager.CurrentScenarioEventNum);
    }

    [Fact]
    public void AGoalIsPaidFromItsConditionsAndCompleted()
    {
        var play = new Play().NewGame();
        // The artifact event gives the ancient key and goal 2 for ten days.
        Events.SetEvent(14);
        Play.Click("AnswerButton_0");
        Play.Click(Events, "CloseButton");
        var goals = Play.Field<Transform>(play.Canvas.GetInterfacePanel(), "GoalsPanel");
        // One button appears in the goals panel for the single goal.
        Assert.Equal(1, goals.childCount);

        GameManager.EnergogelCount = 49;
        Play.Click(goals.GetChild(0).GetComponent<Button>());
        var goalPanel = play.Canvas.GetGoalPanel().GetComponent<GoalPanel>();
        Assert.True(goalPanel.gameObject.activeSelf);
        Assert.Equal("10", Play.Text(goalPanel, "DaysText"));
        // 49 is one short of the 50 needed, so the description shows 49/50 and the button stays
        // disabled.
        Assert.Contains("49/50", Play.Text(goalPanel, "GoalDescription"));
        Assert.False(Play.Field<Button>(goalPanel, "BtnCompleteGoal").interactable);

        GameManager.EnergogelCount = 60;
        // Closing and reopening the panel makes it read the new energogel count.
        Play.Click("GoalCloseButton");
        Play.Click(goals.GetChild(0).GetComponent<Button>());
        Assert.True(Play.Field<Button>(goalPanel, "BtnCompleteGoal").interactable);
        Play.Click(goalPanel, "BtnCompleteGoal");
        // The payment takes the 50 energogel, so 60 leaves 10. Crystals end at 0 as well.
        Assert.Equal(10, GameManager.EnergogelCount);
        Assert.Equal(0, GameManager.CrystalsCount);
        Assert.Contains(2, GameManager.CompletedGoals);
        Assert.Contains(GameController.getLocalization("GOAL_COMPLETED"), Play.Text(goalPanel, "GoalDescription"));
        // A completed goal hides its complete button.
        Assert.False(Play.Field<Button>(goalPanel, "BtnCompleteGoal").gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void CollectedArtifactsShowInTheArtifactsPanel()
    {
        var play = new Play().NewGame();
        var top = play.Canvas.GetInterfacePanel();
        // The artifacts icon stays hidden until an artifact is held.
        Assert.False(top.ArtifactsGO.activeSelf);
        Events.SetEvent(14);
        Play.Click("AnswerButton_0");
        Play.Click(Events, "CloseButton");
        Assert.True(top.ArtifactsGO.activeSelf);

        Play.Click("ArtifactsButton");
        var panel = play.Canvas.GetArtifactsPanel().GetComponent<ArtifactsPanel>();
        var artifacts = Play.Field<List<GameObject>>(panel, "Artifacts");
        // Only the first slot, the ancient key from event 14, is shown.
        Assert.Equal(new[] { true, false }, artifacts.Take(2).Select(x => x.activeSelf));
        Assert.Equal(GameController.getLocalization("ARTIFACT_0"), Play.Text(panel, "KeyName"));
        // The low interface panel hides while artifacts are open and returns when they close.
        Assert.False(play.Canvas.GetInterfaceLowPanel().activeSelf);
        Play.Click("ArtifactsCloseButton");
        Assert.True(play.Canvas.GetInterfaceLowPanel().activeSelf);
    }
}
