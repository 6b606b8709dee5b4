/*
 * Checks the scene's start-up, table parsing under a comma culture, the language choice, the
 * credits roll, the menu and market, the idle showcase video, keyboard and gamepad navigation, and
 * presentation helpers. Each test builds a Play, then moves time with Engine.Frame, Frames and
 * Seconds and feeds input through the Input fakes. WithSystemLanguage changes
 * Application.systemLanguage only while a Play is built. The language is chosen at load, so the
 * Play it returns keeps that choice after the value is restored. Move and Night wrap the repeated
 * steps of an axis press and a finished night.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void SceneStartsOnTheMainMenuAndApplyStartsANewGame()
    {
        var play = new Play();

        // Right after load, localization is read, there are 15 in-game achievements with saved
        // level 0, and the Play's canvas is the one GameManager uses.
        Assert.NotEmpty(GameManager.LocalizeText);
        Assert.Equal(15, GameManager.IngameAchievementsText.Count);
        Assert.Equal(0, SaveLoadScript.Nodes.GameAchievementsLevel[1]);
        Assert.Same(play.Canvas, GameManager.CanvasGame);
        Assert.True(play.Canvas.GetMainMenuPanel().activeInHierarchy);
        // The Russian label is replaced before the check, so it passes whichever of the two
        // languages the menu shows.
        Assert.Contains("\"New Game\"", Engine.Dump().Replace("Новая игра", "New Game"));

        play.NewGame();

        Assert.False(play.Canvas.GetMainMenuPanel().activeSelf);
        Assert.True(play.Canvas.GetGamePanel().activeSelf);
        var top = play.Canvas.GetInterfacePanel();
        // A new game starts on day 1 with 10 of 10 bees, 50 energogel and 300 parts.
        Assert.Equal("1", Play.Text(top, "DayNumText"));
        Assert.Equal("10/10", Play.Text(top, "BeeCount"));
        Assert.Equal("50", Play.Text(top, "EnergogelCount"));
        Assert.Equal("300", Play.Text(top, "PartsCount"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TablesReadTheirDecimalPointOnAMachineThatWritesAComma()
    {
        var saved = System.Globalization.CultureInfo.CurrentCulture;
        // A copy of the invariant culture with a comma decimal point and a space group separator,
        // like the culture on such machines.
        var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = " ";
        System.Globalization.CultureInfo.CurrentCulture = comma;
        try
        {
            // Each table string is a key;value list, so "4;1.5" must give key 4 the value 1.5
            // under the comma culture and not 15 or a parse failure.
            Assert.Equal(1.5f, new GameScenarioGoals(1, "4;1.5").GoalConditions[4]);
            var achievement = new IngameAchievements("4;1.5", "30;2.5");
            Assert.Equal(1.5f, achievement.Conditions[4]);
            Assert.Equal(2.5f, achievement.Stats[30].BonusValue);
            Assert.Equal(1.5f, new LocationInfoScript(1, 3, "17;1.5", "4;20_40").Conditions[17]);
            Assert.Equal(1.5f, new GameEvents(1, 0, "4;1.5", "", "", false).EventConditions[4]);
        }
        finally
        {
            // The culture is restored even when an assert fails. Tests run one at a time, so
            // without this step the comma culture would leak into later tests.
            System.Globalization.CultureInfo.CurrentCulture = saved;
        }
    }

    // ---- job 2: language ----

    [Fact]
    public void FlagButtonSwitchesTheLanguageSavesItAndRelabels()
    {
        var play = WithSystemLanguage(SystemLanguage.English, () => new Play());
        Assert.Equal("New Game", NewGameLabel().text);

        // Opening the settings shows the English flag. One FlagButton click switches to Russian,
        // saves the choice to PlayerPrefs and relabels the menu after two frames.
        Play.Click("SettingsButton");
        Assert.Equal("Flag_en_US", Flag(play).sprite.name);
        Play.Click("FlagButton");
        Engine.Frames(2);

        Assert.Equal("ru_RU", GameManager.Language);
        Assert.Equal("ru_RU", PlayerPrefs.GetString("Language"));
        Assert.Equal("Flag_ru_RU", Flag(play).sprite.name);
        Assert.Equal("Новая игра", NewGameLabel().text);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void SwitchButtonStepsAndWrapsBothWays()
    {
        var play = WithSystemLanguage(SystemLanguage.Russian, () => new Play());
        // There are two languages, so each step flips between them. Stepping down from ru_RU
        // reaches en_US, and stepping down from en_US wraps to ru_RU; stepping up does the same in
        // the other direction.
        var steps = new[] { (false, "en_US"), (false, "ru_RU"), (true, "en_US"), (true, "ru_RU") };
        foreach (var (plus, expected) in steps)
        {
            play.Scene.Lang.SwitchButton(plus);
            Assert.Equal(expected, GameManager.Language);
            Assert.Equal(expected, PlayerPrefs.GetString("Language"));
            Assert.Equal("Flag_" + expected, Flag(play).sprite.name);
        }
    }

    [Fact]
    public void FirstLaunchTakesTheSystemLanguageAndASavedChoiceWins()
    {
        // On a first launch, Russian, Ukrainian and Belarusian systems choose ru_RU and French
        // falls back to en_US. Each Play uses its own new folder, so no saved choice carries over
        // between the cases.
        var cases = new[] { (SystemLanguage.Russian, "ru_RU"), (SystemLanguage.Ukrainian, "ru_RU"),
            (SystemLanguage.Belarusian, "ru_RU"), (SystemLanguage.French, "en_US") };
        foreach (var (system, expected) in cases)
        {
            WithSystemLanguage(system, () => new Play());
            Assert.Equal(expected, GameManager.Language);
            Assert.Equal(expected, PlayerPrefs.GetString("Language"));
        }

        var first = WithSystemLanguage(SystemLanguage.German, () => new Play());
        first.Scene.Lang.SwitchButton(true);
        // Reusing first.DataPath gives the second start the first one's saved ru_RU choice, which
        // wins over the German system language.
        WithSystemLanguage(SystemLanguage.German, () => new Play(first.DataPath));
        Assert.Equal("ru_RU", GameManager.Language);
        Assert.Equal("Новая игра", NewGameLabel().text);
    }

    [Fact]
    public void KoreanTakesTheSharedFontSmallerAndFallsBackToEnglish()
    {
        var play = WithSystemLanguage(SystemLanguage.Russian, () => new Play());
        var label = NewGameLabel();
        float size = label.fontSize;

        // Setting the language directly, without the button, still relabels after two frames.
        GameManager.Language = "kr_KR";
        Engine.Frames(2);
        // Korean takes the canvas's first TMP font and a size 4 smaller. With no Korean text, the
        // label falls back to English and errors are logged.
        Assert.Same(play.Canvas.TMPFonts[0], label.font);
        Assert.Equal(size - 4, label.fontSize);
        Assert.Equal("New Game", label.text);
        Assert.True(Debug.ErrorCount > 0);

        GameManager.Language = "ru_RU";
        Engine.Frames(2);
        // Switching back restores the label's null font, its original size and its Russian text.
        Assert.Null(label.font);
        Assert.Equal(size, label.fontSize);
        Assert.Equal("Новая игра", label.text);
    }

    // ---- job 22: credits ----

    [Fact]
    public void CreditsRollAndASecondCancelReturnsToTheMainMenu()
    {
        var play = new Play();
        // Opening the credits sets the Credits state and hides the main menu.
        Play.Click("CreditsButton");
        var credits = Engine.Find("CreditsPanel");
        var roll = Play.Field<Transform>(credits.GetComponent<CreditsPanel>(), "Panel");
        Engine.Frame();
        Assert.Equal(States.Credits, GameManager.GameState);
        Assert.False(play.Canvas.GetMainMenuPanel().activeSelf);
        // The roll starts between -1080 and -1000 and is between -600 and -480 three seconds
        // later, a rise of about 130 to 200 units a second.
        Assert.InRange(roll.localPosition.y, -1080f, -1000f);

        Engine.Seconds(3f);
        Assert.InRange(roll.localPosition.y, -600f, -480f);

        // The first Cancel press is absorbed and the panel stays open; the second closes it and
        // returns to the main menu.
        Input.PressButton(GameCanvas.Cancel);
        Engine.Frame();
        Assert.True(credits.activeSelf);
        Input.PressButton(GameCanvas.Cancel);
        Engine.Frame();

        Assert.False(credits.activeSelf);
        Assert.Equal(States.MainMenu, GameManager.GameState);
        Assert.True(play.Canvas.GetMainMenuPanel().activeInHierarchy);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EitherCancelCountsAndReopenedCreditsSwallowTheFirstAgainThenCloseAfterTheHold()
    {
        new Play();
        var credits = Engine.Find("CreditsPanel");
        var roll = Play.Field<Transform>(credits.GetComponent<CreditsPanel>(), "Panel");
        Play.Click("CreditsButton");
        // Cancel and CancelJS count as the same input: one press of each closes the credits.
        Input.PressButton(GameCanvas.Cancel);
        Engine.Frame();
        Input.PressButton(GameCanvas.CancelJS);
        Engine.Frame();
        Assert.False(credits.activeSelf);

        Play.Click("CreditsButton");
        // Reopening resets the count, so one CancelJS press is absorbed again.
        Input.PressButton(GameCanvas.CancelJS);
        // After 6.5 s the roll is near 0. The panel is still open at 11.5 s and closes on its own
        // by 12.5 s, with no further input.
        Engine.Seconds(6.5f);
        Assert.InRange(roll.localPosition.y, -4f, 4f);
        Engine.Seconds(5f);
        Assert.True(credits.activeSelf);
        Assert.Equal(States.Credits, GameManager.GameState);
        Engine.Seconds(1f);
        Assert.False(credits.activeSelf);
        Assert.Equal(States.MainMenu, GameManager.GameState);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- job 23: menu and market ----

    [Fact]
    public void MenuKeepsTheOldStateAndTheMarketOpensEveryFifthNight()
    {
        var play = new Play().NewGame();
        Play.NoStoryEvents();
        var top = play.Canvas.GetInterfacePanel();
        // The market icon is hidden until event 12 is answered with option 0, which sets
        // HaveMarket and shows the icon.
        Assert.False(top.MarketIcon.gameObject.activeSelf);
        play.Canvas.GetEventsPanel().SetEvent(12);
        Play.Click("AnswerButton_0");
        Play.Click(play.Canvas.GetEventsPanel(), "CloseButton");
        Assert.True(GameManager.HaveMarket);
        Assert.True(top.MarketIcon.gameObject.activeSelf);

        // Records whether the icon is interactable after each of five nights. It opens only after
        // the fifth, on day 6.
        var open = new List<bool>();
        for (int night = 1; night <= 5; night++)
        {
            Night(play);
            open.Add(top.MarketIcon.interactable);
        }
        Assert.Equal(new[] { false, false, false, false, true }, open);
        Assert.Equal(6, GameManager.DayNum);
        Play.Click("MarketIcon");
        Assert.True(play.Canvas.GetMarketPanel().activeSelf);
        Play.Click("MarketCloseButton");
        Assert.False(play.Canvas.GetMarketPanel().activeSelf);
        // The next night locks the icon again, and hovering it shows a tooltip that ends in the
        // number 4.
        Night(play);
        Assert.False(top.MarketIcon.interactable);
        Play.Hover(top.MarketIcon.gameObject);
        Assert.EndsWith(" 4", Play.Text(top, "ToolTipText"));

        // The menu stores the Game state in OldGameState while it is open, and closing it restores
        // that state.
        Play.Click("MenuButton");
        Assert.Equal(States.Game, GameManager.OldGameState);
        Assert.Equal(States.Menu, GameManager.GameState);
        Assert.True(play.Canvas.GetMenuPanel().activeSelf);
        Play.Click("MenuCloseButton");
        Assert.Equal(States.Game, GameManager.GameState);
        Assert.False(play.Canvas.GetMenuPanel().activeSelf);

        // After a game over, a second game starts with the market open again, as the first did.
        GameManager.EnergogelCount = 0;
        GameManager.CrystalsCount = 0;
        play.EndDay();
        Play.Click(play.Canvas.GetEventsPanel(), "CloseButton");
        play.NewGame();
        Assert.True(top.MarketIcon.interactable);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- job 24: showcase video ----

    [Fact]
    public void ShowcaseVideoPlaysAfterTheIdleDelayAndStopsOnAKey()
    {
        var play = new Play();
        var showcase = play.Scene.Showcase;
        // Nothing shows after 58 idle seconds. By 61 seconds the video plays, time is paused and
        // the game canvas is hidden.
        Engine.Seconds(58f);
        Assert.False(showcase.videoVisualization.activeSelf);

        Engine.Seconds(3f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(showcase.videoVisualization.activeSelf);
        Assert.True(showcase.videoPlayer.isPlaying);
        Assert.False(play.Canvas.gameObject.activeSelf);

        // A key press stops the video, sets the time scale back to 1 and shows the canvas on the
        // main menu.
        Input.PressKey(KeyCode.Space);
        Engine.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(showcase.videoVisualization.activeSelf);
        Assert.True(play.Canvas.gameObject.activeSelf);
        Assert.True(play.Canvas.GetMainMenuPanel().activeInHierarchy);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void InputRestartsTheIdleCountdownAndAMouseMoveStopsTheVideo()
    {
        var play = new Play();
        var video = play.Scene.Showcase.videoVisualization;
        Engine.Seconds(50f);
        // A mouse move at 50 s restarts the idle count, so at 100 s the video has still not
        // started.
        Input.SetMousePosition(new Vector3(100f, 100f, 0f));
        Engine.Seconds(50f);
        Assert.False(video.activeSelf);
        // A Cancel press also restarts the count: the video is still off after 59 s and on after
        // 61 s.
        Input.PressButton(GameCanvas.Cancel);
        Engine.Seconds(59f);
        Assert.False(video.activeSelf);
        Engine.Seconds(2f);
        Assert.True(video.activeSelf);

        // A 20 px mouse move stops the video within one frame and starts the count over, so it is
        // still off 59 s later.
        Input.SetMousePosition(new Vector3(120f, 100f, 0f));
        Engine.Frame();
        Assert.False(video.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Engine.Seconds(59f);
        Assert.False(video.activeSelf);
    }

    // ---- job 25: keyboard and gamepad navigation ----

    [Fact]
    public void NavigationMovesOneCellPerPressAlongTheGrid()
    {
        var play = new Play();
        // The button gets an Image before the panel opens, so the panel's set-up gives it a 0.5
        // alpha hit threshold.
        Engine.Find("ApplyBtn").AddComponent<Image>();
        Play.Click("NewGameButton");
        Engine.Frame();
        Assert.Equal(0.5f, Engine.Find("ApplyBtn").GetComponent<Image>().alphaHitTestMinimumThreshold);
        var grid = Grid(play);
        // Hovering a cell selects it, and that selection is where navigation starts.
        Play.Hover(grid.GetChild(0).gameObject);

        // Holding the axis for three frames still moves only one cell, from 0 to 1.
        Move(GameCanvas.Horizontal, 1f, 3);
        Assert.Same(grid.GetChild(1).gameObject, Selected());
        // A Vertical value of -1 moves down. Cell 1 then goes to cell 6, so the rows hold five
        // cells, and VerticalJS moves the same way as Vertical.
        Move(GameCanvas.Vertical, -1f);
        Assert.Same(grid.GetChild(6).gameObject, Selected());
        Move(GameCanvas.VerticalJS, 1f);
        Assert.Same(grid.GetChild(1).gameObject, Selected());
        Move(GameCanvas.Horizontal, -1f);
        Assert.Same(grid.GetChild(0).gameObject, Selected());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void NavigationSkipsInactiveAndNonInteractableTargets()
    {
        var play = new Play();
        Play.Click("NewGameButton");
        Engine.Frame();
        var grid = Grid(play);
        var activate = Engine.Find("ActivateButton");
        var apply = Engine.Find("ApplyBtn");
        // With nothing selected the keys start on Apply.
        Move(GameCanvas.Vertical, -1f);
        Assert.Same(apply, Selected());

        // Activate hides until an achievement is chosen.
        Play.Hover(grid.GetChild(9).gameObject);
        // Cell 9 is at the end of its row. Activate is hidden to the right, so the move passes it
        // and reaches Apply.
        Move(GameCanvas.Horizontal, 1f);
        Assert.Same(apply, Selected());

        // Choosing an achievement shows Activate but leaves it locked, so a move down from the
        // last cell, 14, skips it and reaches Apply.
        grid.GetChild(4).GetComponent<Toggle>().isOn = true;
        Assert.True(activate.activeInHierarchy);
        Assert.False(activate.GetComponent<Button>().interactable);
        Play.Hover(grid.GetChild(14).gameObject);
        Move(GameCanvas.Vertical, -1f);
        Assert.Same(apply, Selected());
    }

    [Fact]
    public void NavigationEndsWithNoneAtAnUnsetLinkOrALoopOfLockedButtons()
    {
        new Play();
        // These buttons are built outside the canvas, and only the links set through SetRight
        // connect them.
        var from = NaviButton("From", true);
        var locked = NaviButton("Locked", false);
        var lockedToo = NaviButton("LockedToo", false);
        from.GetComponent<UINavi>().SetRight(locked);
        EventSystem.current.SetSelectedGameObject(from.gameObject);
        // The locked button has no link to the right: the selection stays.
        Move(GameCanvas.Horizontal, 1f);
        Assert.Same(from.gameObject, Selected());
        Assert.Equal(0, Debug.ErrorCount);

        // The locked buttons lead to each other: the move still ends.
        locked.GetComponent<UINavi>().SetRight(lockedToo);
        lockedToo.GetComponent<UINavi>().SetRight(locked);
        // Each locked button links to the other, so the search must stop on its own. The move runs
        // on a task, which must finish within 10 seconds or the assert fails.
        Assert.True(System.Threading.Tasks.Task.Run(() => Move(GameCanvas.Horizontal, 1f)).Wait(10000));
        Assert.Same(from.gameObject, Selected());
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- job 26: presentation helpers ----

    [Fact]
    public void HiveBackgroundScrollsRoomsAnimateAndTheTutorialMaskIsInverted()
    {
        var play = new Play().NewGame();
        var background = Engine.Find("Background").GetComponent<SpriteRenderer>().sharedMaterial;
        Engine.Seconds(2f);
        // The background offset is Repeat(time × 0.02, 1) on x and a fifth of that on y. For
        // example, at 2.5 s x is 0.05 and y is 0.01, checked to four decimals.
        float x = Mathf.Repeat(Time.time * 0.02f, 1f);
        Assert.True(x > 0f);
        Assert.Equal(x, background.GetTextureOffset("_MainTex").x, 4);
        Assert.Equal(x * 0.2f, background.GetTextureOffset("_MainTex").y, 4);

        var decor = Engine.Find("Decor").GetComponent<Animator>();
        Assert.Equal("Idle", decor.playedState);
        Assert.InRange(decor.playedNormalizedTime, 0f, 1f);
        // Room buttons get a 0.5 alpha hit threshold.
        Assert.Equal(0.5f, Engine.Find("Room_1").GetComponent<RoomScript>().Normal.GetComponent<Image>().alphaHitTestMinimumThreshold);

        var mask = Engine.Find("Darkness_0").GetComponent<InvertedMaskImage>();
        // The mask renders with a NotEqual stencil test, while its base material keeps 0. Two
        // reads give the same rendering material instance.
        Assert.Equal((int)CompareFunction.NotEqual, mask.materialForRendering.GetInt("_StencilComp"));
        Assert.Equal(0, mask.material.GetInt("_StencilComp"));
        Assert.Same(mask.materialForRendering, mask.materialForRendering);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void UpgradeButtonDimsWhilePartsAreShortAndHospitalListsThePatient()
    {
        var play = new Play().NewGame();
        var rooms = play.Canvas.GetRoomPanel().GetComponent<RoomPanel>();
        var upgrade = play.Canvas.GetUpgradePanel();
        var group = Play.Field<Button>(upgrade, "BtnUpgradeRoom").GetComponent<CanvasGroup>();
        // Room 2's two upgrades cost 100 and 200, spending all 300 parts, so room 3's upgrade is
        // too costly.
        Play.OpenRoom((RoomTypes)2);
        Play.Click(rooms, "BtnUpgradeRoom");
        Play.Click(upgrade, "BtnUpgradeRoom");
        Play.Click(upgrade, "BtnUpgradeRoom");
        Assert.Equal(0, GameManager.PartsCount);
        Play.OpenRoom((RoomTypes)3);
        Play.Click(rooms, "BtnUpgradeRoom");
        Engine.Frame();
        // While parts are short, the upgrade button's group is dimmed to 0.4 alpha. After the
        // parts stat is set and the panel is reopened, it is back at 1.
        Assert.Equal(0.4f, group.alpha);
        GameController.SetStat(GameManager.STAT_PARTS, new Bonus(100, 0));
        Play.Click(rooms, "BtnUpgradeRoom");
        Engine.Frame();
        Assert.Equal(1f, group.alpha);

        // The stat adds a wounded bee, and the hospital lists it as a row.
        GameController.SetStat(GameManager.STAT_MY_WOUNDED_BEE, new Bonus(1, 0));
        Play.OpenRoom(RoomTypes.ROOM_TYPE_HOSPITAL);
        var row = Play.Field<Transform>(rooms, "BeeHealPanel").GetChild(0).GetComponent<WoundedBeeScript>();
        var bee = GameManager.WoundedBees[0];
        Assert.Equal(GameController.getLocalization("BEE_NAME_" + bee.Name) + "-" + bee.Num, Play.Text(row, "NameText"));
        // The row shows the bee's health as a percentage, then a line break and a green "+" gain.
        // Its icon is WoundedUnit_0.
        Assert.StartsWith(bee.Health + "%\r\n<color=#00FF00>+", Play.Text(row, "HealText"));
        Assert.Equal("WoundedUnit_0", Play.Field<Image>(row, "Icon").sprite.name);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- helpers ----

    private static Play WithSystemLanguage(SystemLanguage language, Func<Play> start)
    {
        var saved = Application.systemLanguage;
        Application.systemLanguage = language;
        try
        {
            // The language is set back in the finally block even if building the Play throws.
            return start();
        }
        finally
        {
            Application.systemLanguage = saved;
        }
    }

    /// <summary>
    /// Reads the TMP label on the button's first child.
    /// </summary>
    private static TMP_Text NewGameLabel() => Engine.Find("NewGameButton").transform.GetChild(0).GetComponent<TMP_Text>();

    private static Image Flag(Play play) => play.Canvas.GetSettingsPanel().GetComponent<SettingsPanel>().GetFlagButton();

    private static Transform Grid(Play play) => Play.Field<Transform>(play.Canvas.GetIngameAchievementsPanel().GetComponent<IngameAchievementsPanel>(), "GridPanel");

    private static GameObject Selected() => EventSystem.current.currentSelectedGameObject;

    private static Button NaviButton(string name, bool interactable)
    {
        // Each button is a new object with a Button and a UINavi. It has no parent and no links
        // until SetRight sets them.
        var button = new GameObject(name).AddComponent<Button>();
        button.interactable = interactable;
        button.gameObject.AddComponent<UINavi>();
        return button;
    }

    // Holds the axis for some frames, then releases it.
    private static void Move(string axis, float value, int frames = 1)
    {
        Input.SetAxis(axis, value);
        Engine.Frames(frames);
        // Releasing the axis and running one more frame makes the next Move a fresh press; holding
        // does not repeat the move.
        Input.SetAxis(axis, 0f);
        Engine.Frame();
    }

    // Ends the day and closes the report if the night brought one.
    private static void Night(Play play)
    {
        play.EndDay();
        // Only some nights bring a report, so the close is clicked only when its panel shows.
        if (play.Canvas.GetResultsPanel().gameObject.activeSelf)
        {
            Play.Click(play.Canvas.GetResultsPanel(), "CloseButton");
        }
        Engine.Frame();
    }
}
