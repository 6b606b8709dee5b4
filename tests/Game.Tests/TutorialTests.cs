/*
 * Tests that drive a new game with the tutorial on through the same clicks, hovers and room
 * openings a player would use, then read static game state to check which tutorial phase each
 * action reaches. StartTutorial is the shared setup: it accepts the tutorial and pages through the
 * introduction, so most tests begin at ADD_BEE_TO_CONTROL1. The helpers re-read the panels, rooms
 * and phase on every access, so each assertion sees the state left by the action before it.
 * Several tests also require that no errors were logged along the way.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial: the yes/no prompt, its steps walked as a player would, and the actions it refuses
/// while it runs.
/// </summary>
public class TutorialTests
{
    /// <summary>
    /// Looked up anew on each read, so it always reflects the room panel as the last opened room
    /// left it.
    /// </summary>
    private static RoomPanel RoomPanel => GameManager.CanvasGame.GetRoomPanel().GetComponent<RoomPanel>();
    private static RoomScript Room(RoomTypes type) => GameManager.Rooms[type];
    private static int Phase => GameManager.TutorialPhase;

    private static void Open(RoomTypes type) => Play.OpenRoom(type);

    // Presses the tutorial's next button n times; it must be on the screen each time.
    private static void Next(int n = 1)
    {
        // Asserting before every click names the phase where the walk stalled, instead of letting
        // a missing button make later clicks do nothing.
        for (int i = 0; i < n; i++)
        {
            Assert.True(Engine.Find("TutorialButton").activeInHierarchy, "no next button in phase " + Phase);
            Play.Click("TutorialButton");
        }
    }

    private static void CloseResult(Play play)
    {
        // A results panel that never appeared fails here rather than at some later, less telling
        // assertion.
        Assert.True(play.Canvas.GetResultsPanel().gameObject.activeSelf);
        Play.Click(play.Canvas.GetResultsPanel(), "CloseButton");
    }

    private static string AssistantKey(Play play, string field)
    {
        // Two reflective field reads reach the localization key behind an assistant text, so tests
        // compare keys instead of translated strings.
        return Play.Field<string>(Play.Field<Localize>(play.Canvas.GetAssistantPanel(), field), "LocalizeKey");
    }

    // A new game, "yes" to the tutorial and its introduction: the first step that waits for the player.
    private static Play StartTutorial()
    {
        var play = new Play().NewGame(tutorial: true);
        // Phase 1 is the yes/no prompt, and Button1 carries the yes answer.
        Assert.Equal(1, Phase);
        Assert.Equal("TUTORIAL_YES", AssistantKey(play, "Button1Text"));
        Play.Click("Button1");
        // Eight presses page through the introduction screens to the first step that waits for an
        // action.
        Next(8);
        Assert.Equal(Tutorial.ADD_BEE_TO_CONTROL1, Phase);
        // The next button sits in its panel under the text, lower the taller the text.
        var text = Play.Field<TMPro.TMP_Text>(GameController.instance.GetComponent<Tutorial>(), "TutorialText");
        // For example, a text whose preferred height is 36.77 puts the button 5 above the base
        // position; the comparison uses 3 decimal places.
        Assert.Equal(Tutorial.TUTORIAL_NEXT_BUTTON_POS_Y + (text.preferredHeight - 26.77f) / 2, Engine.Find("TutorialButton").transform.localPosition.y, 3);
        return play;
    }

    [Fact]
    public void WalkingTheWholeTutorialEndsOnTheStartPrompt()
    {
        var play = StartTutorial();
        Open(RoomTypes.ROOM_TYPE_CONTROL);
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click("RoomCloseButton");
        Open(RoomTypes.ROOM_TYPE_PRODUCTION);
        Play.Click(RoomPanel, "BtnBeeAdd");
        // Adding the bee and pressing upgrade moves the tutorial to ROOM_MODERNIZATE3, where the
        // upgrade panel's own button confirms it.
        Play.Click(RoomPanel, "BtnUpgradeRoom");
        Assert.Equal(Tutorial.ROOM_MODERNIZATE3, Phase);
        Play.Click(play.Canvas.GetUpgradePanel(), "BtnUpgradeRoom");
        // The confirmed upgrade raises the production room to level 2 and closes the upgrade
        // panel.
        Assert.Equal(2, Room(RoomTypes.ROOM_TYPE_PRODUCTION).RoomLevel);
        Assert.False(play.Canvas.GetUpgradePanel().gameObject.activeSelf);
        Play.Click("RoomCloseButton");

        Open(RoomTypes.ROOM_TYPE_LABORATORY);
        Play.Click(RoomPanel, "BtnResearchRoom");
        Play.Click("RoomCloseButton");
        Assert.Equal(Tutorial.ADD_BEE_RMB, Phase);
        // Only the laboratory takes the right click now.
        Play.RightClick(Room(RoomTypes.ROOM_TYPE_CONTROL).Normal);
        // The control room still holds its single bee, so its right click was ignored.
        Assert.Equal(1, Room(RoomTypes.ROOM_TYPE_CONTROL).BeeCount);
        Play.RightClick(Room(RoomTypes.ROOM_TYPE_LABORATORY).Normal);
        // No free bees remain, which shows the laboratory's right click took the last one.
        Assert.Equal(0, GameController.getBeeCount());

        // Ending the day runs the night, and closing its result moves the tutorial to REMOVE_BEE.
        play.EndDay();
        CloseResult(play);
        Assert.Equal(Tutorial.REMOVE_BEE, Phase);
        // Only the laboratory gives bees back now, until two are free.
        Play.Click(Room(RoomTypes.ROOM_TYPE_CONTROL), "BtnBeeRemove");
        Assert.Equal(1, Room(RoomTypes.ROOM_TYPE_CONTROL).BeeCount);
        Play.Click(Room(RoomTypes.ROOM_TYPE_LABORATORY), "BtnBeeRemove");
        Play.Click(Room(RoomTypes.ROOM_TYPE_LABORATORY), "BtnBeeRemove");

        // The night found a location; two bees go there.
        Assert.Equal(Tutorial.ADD_BEE_TO_LOCATION1, Phase);
        // The first scouting location has a step of its own that must be dismissed before bees can
        // be added.
        Play.OpenLocation(0);
        Next();
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnBeeAdd");
        Assert.Equal(2, GameManager.ScoutingLocations[0].BeeCount);
        Next(4);
        Assert.False(play.Canvas.GetRoomPanel().activeSelf);

        Open(RoomTypes.ROOM_TYPE_SECURITY);
        Play.Click("TrainingFlightButton");
        // The rockets wait while the tutorial explains the battle.
        Engine.Seconds(2f);
        // No rockets have been counted yet, even after two seconds, because the explanation is
        // still on the screen.
        Assert.Equal(0, GameManager.EnemyAllMisslesCount);
        Next(4);
        Assert.Equal(Tutorial.BATTLE_8, Phase);
        // Waits up to 60 simulated seconds for the battle to finish, stopping as soon as the
        // results panel shows.
        for (int i = 0; i < 60 && !play.Canvas.GetResultsPanel().gameObject.activeSelf; i++)
        {
            Engine.Seconds(1f);
        }
        Assert.False(play.Canvas.GetMinigameMisslesPanel().gameObject.activeSelf);
        CloseResult(play);
        Next();

        Assert.Equal(Tutorial.TUTORIAL_CLOSE, Phase);
        Assert.False(Engine.Find("TutorialPanel").activeSelf);
        Assert.Equal("START_GAME", AssistantKey(play, "Button1Text"));
        Play.Click("Button1");
        Assert.False(play.Canvas.GetAssistantPanel().gameObject.activeSelf);
        // The whole walk must log no errors.
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void NoGoesStraightToTheStartPrompt()
    {
        var play = new Play().NewGame(tutorial: true);
        // Hovering an answer marks it.
        Play.Hover(Engine.Find("Button2"));
        Assert.True(Engine.Find("ButtonObject2_0").activeSelf);
        Assert.False(Engine.Find("ButtonObject1_0").activeSelf);
        Play.Click("Button2");
        // Answering no jumps straight to TUTORIAL_CLOSE, skipping every step, and shows the start
        // prompt with only one answer.
        Assert.Equal(Tutorial.TUTORIAL_CLOSE, Phase);
        Assert.Equal("TUTORIAL_100", AssistantKey(play, "InformText"));
        Assert.Equal("START_GAME", AssistantKey(play, "Button1Text"));
        Assert.False(Engine.Find("Button2").activeSelf);
        Assert.False(Engine.Find("TutorialPanel").activeSelf);
    }

    [Fact]
    public void ActionsOutsideTheStepAreRefused()
    {
        var play = StartTutorial();
        Open(RoomTypes.ROOM_TYPE_PRODUCTION);
        // While the control step is active, the production room does not open, ending the day
        // brings no assistant and leaves the day at 1, the market stays closed and the security
        // room takes no bees.
        Assert.False(play.Canvas.GetRoomPanel().activeSelf);
        Play.Click("EndDayButton");
        Assert.False(play.Canvas.GetAssistantPanel().gameObject.activeSelf);
        Assert.Equal(1, GameManager.DayNum);
        play.Canvas.GetInterfacePanel().MarketButton();
        Assert.False(play.Canvas.GetMarketPanel().activeSelf);
        Play.Click(Room(RoomTypes.ROOM_TYPE_SECURITY), "BtnBeeAdd");
        Play.Click(Room(RoomTypes.ROOM_TYPE_SECURITY), "BtnBeeAddAll");
        Assert.Equal(0, Room(RoomTypes.ROOM_TYPE_SECURITY).BeeCount);
        Assert.Equal(Tutorial.ADD_BEE_TO_CONTROL1, Phase);

        // The control room takes one bee and keeps it.
        Open(RoomTypes.ROOM_TYPE_CONTROL);
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnBeeRemove");
        Play.Click(Room(RoomTypes.ROOM_TYPE_CONTROL), "BtnBeeRemove");
        Play.Click(Room(RoomTypes.ROOM_TYPE_CONTROL), "BtnBeeRemoveAll");
        Assert.Equal(1, Room(RoomTypes.ROOM_TYPE_CONTROL).BeeCount);
        // Adding one bee moves the phase two steps on, to ADD_BEE_TO_CONTROL3, and the extra adds
        // and removes leave the count at one.
        Assert.Equal(Tutorial.ADD_BEE_TO_CONTROL3, Phase);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void UpgradeStepsAreSkippedWhenProductionHasNoNextLevel()
    {
        var play = StartTutorial();
        Open(RoomTypes.ROOM_TYPE_CONTROL);
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click("RoomCloseButton");
        // With the level set to 3, adding the bee goes straight to ROOM_MODERNIZATE5 and the
        // upgrade panel never opens.
        Room(RoomTypes.ROOM_TYPE_PRODUCTION).RoomLevel = 3;
        Open(RoomTypes.ROOM_TYPE_PRODUCTION);
        Play.Click(RoomPanel, "BtnBeeAdd");
        Assert.Equal(Tutorial.ROOM_MODERNIZATE5, Phase);
        Assert.False(play.Canvas.GetUpgradePanel().gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AnUnaffordableUpgradeIsShownAndPassed()
    {
        var play = StartTutorial();
        Open(RoomTypes.ROOM_TYPE_CONTROL);
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click("RoomCloseButton");
        // With no parts, the upgrade panel still opens at ROOM_MODERNIZATE5 but its button is
        // disabled, and closing both panels moves on to RESEARCH_ADD1 with the level still 1.
        GameManager.PartsCount = 0;
        Open(RoomTypes.ROOM_TYPE_PRODUCTION);
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnUpgradeRoom");
        Assert.Equal(Tutorial.ROOM_MODERNIZATE5, Phase);
        Assert.True(play.Canvas.GetUpgradePanel().gameObject.activeSelf);
        Assert.False(Play.Field<UnityEngine.UI.Button>(play.Canvas.GetUpgradePanel(), "BtnUpgradeRoom").interactable);
        Play.Click("UpgradeCloseButton");
        Play.Click("RoomCloseButton");
        Assert.Equal(Tutorial.RESEARCH_ADD1, Phase);
        Assert.Equal(1, Room(RoomTypes.ROOM_TYPE_PRODUCTION).RoomLevel);
    }
}
