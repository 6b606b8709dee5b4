/*
 * Runs the hive's day loop through clicks and direct state changes. Bees are moved with the room
 * and location bee buttons and with right clicks, EndDay runs the night, and the tests then read
 * GameManager counters, room and location state, and the interface panel's texts. Locations appear
 * once the Locations stat is set and ChangeLocationState is called, after which OpenLocation shows
 * one in the shared RoomPanel. The worked numbers rest on a new game's start: 10 bees, 50
 * energogel and 100 crystals, with a night that turns 5 crystals into 10 energogel against an
 * upkeep of 12.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Bees, scouting locations, the end of the day, the day report and the top bar.
/// </summary>
public class HiveTests
{
    /// <summary>
    /// Rooms are looked up by type in GameManager.Rooms, so each call sees the current game's room.
    /// </summary>
    private static RoomScript Room(RoomTypes type) => GameManager.Rooms[type];
    private static RoomPanel RoomPanel => GameManager.CanvasGame.GetRoomPanel().GetComponent<RoomPanel>();

    [Fact]
    public void BeesGoToRoomsAndLocationsAndBack()
    {
        var play = new Play().NewGame();
        // The production room gets one bee through its own button. The control room below goes
        // through the shared panel.
        Play.Click(Room(RoomTypes.ROOM_TYPE_PRODUCTION), "BtnBeeAdd");
        Play.OpenRoom(RoomTypes.ROOM_TYPE_CONTROL);
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnBeeRemove");
        Assert.Equal(1, Room(RoomTypes.ROOM_TYPE_CONTROL).BeeCount);
        // One bee in production and one in control leave 8 of 10 free.
        Assert.Equal("8/10", Play.Text(play.Canvas.GetInterfacePanel(), "BeeCount"));

        // Add-all empties the free pool, which disables every other room's add button.
        Play.Click(Room(RoomTypes.ROOM_TYPE_WORKSHOP), "BtnBeeAddAll");
        Assert.Equal(0, GameController.getBeeCount());
        Assert.False(Play.Field<UnityEngine.UI.Button>(Room(RoomTypes.ROOM_TYPE_SECURITY), "BtnBeeAdd").interactable);
        // Remove-all returns the eight so the right-click checks start from 8 free bees.
        Play.Click(Room(RoomTypes.ROOM_TYPE_WORKSHOP), "BtnBeeRemoveAll");

        // A right click on a room puts every free bee in, the next takes them out.
        Play.RightClick(Room(RoomTypes.ROOM_TYPE_SECURITY).Normal);
        Assert.Equal(8, Room(RoomTypes.ROOM_TYPE_SECURITY).BeeCount);
        Play.RightClick(Room(RoomTypes.ROOM_TYPE_SECURITY).Normal);
        // The second right click takes the 8 back out of the security room.
        Assert.Equal(8, GameController.getBeeCount());
        // The queen's room has no bee buttons, an idle laboratory hides them.
        Assert.Null(Play.Field<UnityEngine.UI.Button>(Room(RoomTypes.ROOM_TYPE_QUEEN), "BtnBeeAdd"));
        Assert.False(Play.Field<UnityEngine.UI.Button>(Room(RoomTypes.ROOM_TYPE_LABORATORY), "BtnBeeAdd").gameObject.activeInHierarchy);

        // A left click only opens a location; right clicks take its bees out and send every free bee.
        GameController.SetStat((int)Stats.Locations, new Bonus(1, 0));
        // ChangeLocationState builds the location objects from the stat that was just set.
        GameController.instance.ChangeLocationState();
        Play.OpenLocation(0);
        Assert.Equal(0, GameManager.ScoutingLocations[0].BeeCount);
        // One bee is added through the panel so the right click below has a bee to take out.
        Play.Click(RoomPanel, "BtnBeeAdd");
        var location = GameController.instance.GetLocations()[0];
        Play.RightClick(location.Normal);
        Assert.Equal(0, GameManager.ScoutingLocations[0].BeeCount);
        // The right click took the one bee back, so 8 are free again.
        Assert.Equal(8, GameController.getBeeCount());
        Play.RightClick(location.Normal);
        Assert.Equal(8, GameManager.ScoutingLocations[0].BeeCount);
        // With every free bee sent, the location's add button is disabled.
        Assert.False(Play.Field<UnityEngine.UI.Button>(location, "BtnBeeAdd").interactable);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ALocationShowsItsTreasuresAndBeesBringTheChosenResource()
    {
        var play = new Play().NewGame();
        GameController.SetStat((int)Stats.Locations, new Bonus(1, 0));
        GameController.instance.ChangeLocationState();
        LocationScript location = GameManager.ScoutingLocations[0];
        Play.OpenLocation(0);
        Assert.Equal("4", Play.Text(RoomPanel, "CyclesText"));
        Assert.Contains("Crystals " + location.Treasures[21], Play.Text(RoomPanel, "ResourcesText"));
        var toggles = Play.Field<System.Collections.Generic.List<UnityEngine.UI.Toggle>>(RoomPanel, "ExtractResourceTypes");
        // Toggle 3 cannot be chosen for this location. Toggle 2 is chosen, and 793 confirms it as
        // the extraction priority.
        Assert.False(toggles[3].interactable);
        toggles[2].isOn = true;
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnBeeAdd");
        // Two bees give a carrying weight of 20.
        Assert.Contains("20", Play.Text(RoomPanel, "WeightText"));

        float crystals = GameManager.CrystalsCount;
        float production = GameController.getEnergogelProductionValue();
        float left = location.Treasures[21];
        play.EndDay();
        Assert.Equal(2, location.ResourcesExtractPriority);
        // The night burns the production value in crystals, and the two bees bring back 20.
        Assert.Equal(crystals - production + 20, GameManager.CrystalsCount);
        // The 20 brought is taken from the location's treasure.
        Assert.Equal(left - 20, location.Treasures[21]);
        Assert.Equal(2, location.DaysCount);
        Assert.Contains("Crystals +20", Play.Text(play.Canvas.GetResultsPanel(), "EventDescription"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EndingTheDayWithFreeBeesFirstRemindsThenRunsTheNight()
    {
        var play = new Play().NewGame();
        Play.Click(Room(RoomTypes.ROOM_TYPE_CONTROL), "BtnBeeAddAll");
        // Add-all followed by one removal leaves 9 in control and 1 free, which triggers the
        // reminder.
        Play.Click(Room(RoomTypes.ROOM_TYPE_CONTROL), "BtnBeeRemove");
        Play.Click("EndDayButton");
        // The day has not advanced yet: the reminder stops the night until it is answered.
        Assert.Equal(1, GameManager.DayNum);
        Assert.True(play.Canvas.GetAssistantPanel().gameObject.activeSelf);

        // Button2 answers the reminder and lets the night run.
        Play.Click("Button2");
        Assert.Equal(2, GameManager.DayNum);
        Assert.Equal("2", Play.Text(play.Canvas.GetInterfacePanel(), "DayNumText"));
        // 5 crystals make 10 energogel, the queen and ten bees eat 12.
        Assert.Equal(48, GameManager.EnergogelCount);
        // 48 is 50 + 10 − 12, and 95 is 100 minus the 5 crystals burnt.
        Assert.Equal(95, GameManager.CrystalsCount);
        Assert.Equal(2, GameManager.NextProgressCreateNewBee);
        // The night writes save.json into the Play's data path.
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(play.DataPath, "save.json")));
        // Nine bees in the control room always find a location; the report shows it.
        Assert.Single(GameManager.ScoutingLocations);
        Assert.True(play.Canvas.GetResultsPanel().gameObject.activeSelf);
        Assert.Contains("Found", Play.Text(play.Canvas.GetResultsPanel(), "EventDescription"), System.StringComparison.OrdinalIgnoreCase);
        Assert.True(GameController.instance.GetLocations()[0].gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ClosingTheDayReportOpensTheNextEvent()
    {
        var play = new Play().NewGame();
        // All ten bees start in the control room.
        Play.Click(Room(RoomTypes.ROOM_TYPE_CONTROL), "BtnBeeAddAll");
        for (int night = 0; night < 3; night++)
        {
            if (night == 2)
            {
                // The radar knows two locations; the third night's report is what the scouts bring.
                Play.Click(Room(RoomTypes.ROOM_TYPE_CONTROL), "BtnBeeRemove");
                // The bee taken from control is sent to location 0, so no bee is free when the
                // night's refresh runs.
                Play.OpenLocation(0);
                Play.Click(RoomPanel, "BtnBeeAdd");
            }
            play.EndDay();
            Assert.True(play.Canvas.GetResultsPanel().gameObject.activeSelf);
            Assert.False(play.Canvas.GetEventsPanel().gameObject.activeSelf);
            // The night's refresh sets the bee buttons of the location it found: no bee is free.
            Assert.False(Play.Field<UnityEngine.UI.Button>(GameController.instance.GetLocations()[0], "BtnBeeAdd").interactable);
            // Each report is closed before the next night so the loop starts each day the same
            // way.
            Play.Click(play.Canvas.GetResultsPanel(), "CloseButton");
        }
        // Day 3 brings a random story event, shown once the report is closed.
        Assert.True(play.Canvas.GetEventsPanel().gameObject.activeSelf);
        // Exactly one random event is pending once the report is closed.
        Assert.Single(GameManager.RoomEvents);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheTopBarShowsCountersTooltipsAndBonuses()
    {
        var play = new Play().NewGame();
        var top = play.Canvas.GetInterfacePanel();
        var tooltip = Play.Field<RectTransform>(top, "ToolTip").gameObject;
        // 12 is the nightly upkeep of the queen and ten bees.
        Assert.Equal("12", Play.Text(top, "NeedHoneyCount"));
        Play.Hover(Counter(top, "EnergogelCount"));
        // 5 crystals make 10 energogel against an upkeep of 12.
        Assert.Contains(">-2<", Play.Text(top, "ToolTipText"));
        Assert.True(tooltip.activeSelf);
        Play.Leave(Counter(top, "EnergogelCount"));
        Assert.False(tooltip.activeSelf);
        Play.Hover(Counter(top, "CrystalsCount"));
        // The crystal tooltip shows the 5 burnt each night.
        Assert.Contains("-5<", Play.Text(top, "ToolTipText"));
        foreach (var (counter, key) in new[] { ("BiomaterialCount", "ARCHETYPES"), ("PartsCount", "PARTS"), ("BeeCount", "BEES") })
        {
            Play.Hover(Counter(top, counter));
            Assert.Contains(GameController.getLocalization(key), Play.Text(top, "ToolTipText"));
        }

        GameController.SetStat(GameManager.STAT_MY_WOUNDED_BEE, new Bonus(2, 0));
        GameController.SetStat((int)Stats.MaxBee, new Bonus(1, 3));
        // SetBee and SetBonuses are called by hand so the bar redraws from the stats that were
        // just set.
        top.SetBee();
        top.SetBonuses();
        Assert.Equal("2", Play.Text(top, "WoundedBeeCount"));
        Assert.Equal("7/7", Play.Text(top, "BeeCount"));
        var bonus = Play.Field<Transform>(top, "BonusesPanel").GetChild(0).GetComponent<BonusPrefabScript>();
        // The first bonus item on the strip is the wounded-bee bonus.
        Assert.Contains("WoundedBees", Play.Text(bonus, "IconText1"));
        // The loop left the tooltip on BeeCount, so BeeCount is left before the bonus is hovered.
        Play.Leave(Counter(top, "BeeCount"));
        Play.Hover(bonus.gameObject);
        // The tooltip carries the MaxBee bonus's value, +1, and its 3 days.
        Assert.Contains("+1", Play.Text(top, "ToolTipText"));
        Assert.Contains("3", Play.Text(top, "ToolTipText"));
        Assert.True(tooltip.activeSelf);
        Play.Leave(bonus.gameObject);
        Assert.False(tooltip.activeSelf);

        GameController.SetStat((int)Stats.Locations, new Bonus(2, 0));
        GameController.instance.ChangeLocationState();
        // Hovering a location's Normal object shows its name in the same tooltip.
        Play.Hover(GameController.instance.GetLocations()[0].Normal);
        Assert.Equal(GameController.getLocalization("LOCATION_NAME_2"), Play.Text(top, "ToolTipText"));
        Assert.True(tooltip.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Hover targets must be GameObjects, so the private counter component's GameObject is
    /// returned.
    /// </summary>
    private static GameObject Counter(InterfacePanel top, string name) => Play.Field<Component>(top, name).gameObject;

    [Fact]
    public void BeesLentByABonusArePulledBackFromRoomsWhenItEnds()
    {
        var play = new Play().NewGame();
        GameController.SetStat(GameManager.STAT_BEE, new Bonus(2, 1));
        // The bonus lends 2 bees on top of 10, giving 12 free.
        Assert.Equal(12, GameController.getBeeCount());
        // All 12 go to production, including the 2 lent ones.
        Play.Click(Room(RoomTypes.ROOM_TYPE_PRODUCTION), "BtnBeeAddAll");
        play.EndDay();
        // Its one day is spent: the strip no longer shows it, it lends no bees, and the two are
        // pulled back the same night; the next night removes it.
        Assert.Equal(0, Play.Field<Transform>(play.Canvas.GetInterfacePanel(), "BonusesPanel").childCount);
        // Pulling back the two lent bees leaves 10 in production and none free.
        Assert.Equal(10, Room(RoomTypes.ROOM_TYPE_PRODUCTION).BeeCount);
        Assert.Equal(0, GameController.getBeeCount());
        play.EndDay();
        // The expired bonus is removed from the list only on the second night.
        Assert.Empty(GameManager.Bonuses[GameManager.STAT_BEE]);
    }

    [Fact]
    public void ProductionIsCappedByTheCrystalsHeld()
    {
        var play = new Play().NewGame();
        Play.Click(Room(RoomTypes.ROOM_TYPE_PRODUCTION), "BtnBeeAddAll");
        // With every bee in production, the crystals held are the only limit on the output.
        GameManager.CrystalsCount = 3;
        play.EndDay();
        // 3 crystals at 0.5 a unit make 6 energogel; the upkeep is 12.
        Assert.Equal(0, GameManager.CrystalsCount);
        // 3 crystals make 6 energogel, so 50 + 6 − 12 = 44.
        Assert.Equal(44, GameManager.EnergogelCount);
    }

    [Fact]
    public void TheHospitalSharesItsHealingAmongPatientsInListOrder()
    {
        var play = new Play().NewGame();
        GameController.SetStat(GameManager.STAT_MY_WOUNDED_BEE, new Bonus(2, 0));
        // The patients are listed in order: the first needs 10 to reach 100, the second needs 50.
        GameManager.WoundedBees[0].Health = 90;
        GameManager.WoundedBees[1].Health = 50;
        Play.OpenRoom(RoomTypes.ROOM_TYPE_HOSPITAL);
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnBeeAdd");
        Play.Click(RoomPanel, "BtnBeeAdd");
        // Three hospital bees give 35 healing points for the night.
        Assert.Equal(35, GameController.getHealingValue());
        play.EndDay();
        // The first patient needs 10 and returns to the hive; the second gets the other 25.
        Assert.Single(GameManager.WoundedBees);
        Assert.Equal(75, GameManager.WoundedBees[0].Health);
        // 9 is 10 minus the two wounded plus the one healed bee.
        Assert.Equal(9, GameManager.MaxBeeCount);
        Assert.Equal(1, SaveLoadScript.Nodes.HealedBeeCount);
    }

    [Fact]
    public void RunningOutOfEnergogelEndsTheGame()
    {
        var play = new Play().NewGame();
        // 1 energogel and no crystals cannot cover the 12 upkeep, and nothing can be produced.
        GameManager.EnergogelCount = 1;
        GameManager.CrystalsCount = 0;
        play.EndDay();
        Assert.True(GameManager.GameOver);
        // The game ends on the same night, so the day counter stays at 1.
        Assert.Equal(1, GameManager.DayNum);
        Assert.Equal(1, SaveLoadScript.Nodes.GameOverCount);
        Assert.Equal(GameController.getLocalization("EVENT_149"), Play.Text(play.Canvas.GetEventsPanel(), "EventDescription"));
        // Closing the game-over event returns to the main menu and hides the game panel.
        Play.Click(play.Canvas.GetEventsPanel(), "CloseButton");
        Assert.True(play.Canvas.GetMainMenuPanel().activeSelf);
        Assert.False(play.Canvas.GetGamePanel().activeSelf);
    }

    [Fact]
    public void GoalTimersAndLocationsRunOutAtNight()
    {
        var play = new Play().NewGame();
        // Goal 2 gets 2 days and goal 6 gets none, which gives the two goal buttons checked below.
        GameController.SetStat(GameManager.STAT_GOAL_ADD, new Bonus(2, 2));
        GameController.SetStat(GameManager.STAT_GOAL_ADD, new Bonus(6, 0));
        GameController.SetStat((int)Stats.Locations, new Bonus(1, 0));
        GameController.instance.ChangeLocationState();
        Play.OpenLocation(0);
        Play.Click(RoomPanel, "BtnBeeAdd");
        // One day left means the location is used up after two nights: 0 after the first, gone
        // after the second.
        GameManager.ScoutingLocations[0].DaysCount = 1;
        var goals = Play.Field<Transform>(play.Canvas.GetInterfacePanel(), "GoalsPanel");
        Assert.Equal(2, goals.childCount);

        play.EndDay();
        // Goal 2 went from 2 days to 1 on the first night.
        Assert.Equal(1, GameManager.Goals[0].Days);
        Assert.Equal(0, GameManager.ScoutingLocations[0].DaysCount);
        play.EndDay();
        // Goal 2 timed out and queued its follow-up; the goal without days stays.
        Assert.Equal(new[] { 6 }, GameManager.Goals.Select(x => x.GoalNum));
        Assert.True(GameManager.NextScenarioEvents.ContainsKey(16));
        // The timed-out goal's button is hidden rather than removed.
        Assert.False(goals.GetChild(1).gameObject.activeSelf);
        // The used-up location is gone and its bee is back.
        Assert.Empty(GameManager.ScoutingLocations);
        // All 10 bees are free once the location's bee has come back.
        Assert.Equal(10, GameController.getBeeCount());
        Assert.False(GameController.instance.GetLocations()[0].gameObject.activeSelf);
    }
}
