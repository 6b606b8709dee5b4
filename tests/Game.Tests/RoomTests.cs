/*
 * Drives the room panel as a player would and checks the game state after each step. Each test
 * builds a fresh Play and new game, opens a room by clicking its button in GameManager.Rooms, and
 * clicks panel buttons that Play finds by field name through reflection. It then checks
 * GameManager's counters, the saved Nodes counts and the texts on screen. The helpers below read
 * the live panel on every call, so they always see the scene of the latest Play. Nights pass
 * through play.EndDay, and tests that count several nights call Play.NoStoryEvents first so no
 * story event comes between them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The room panel: each room's view, upgrades, repairs, research, new bees and items.
/// </summary>
public class RoomTests
{
    /// <summary>
    /// Reads the static GameManager.Rooms table, which the latest Play's scene fills.
    /// </summary>
    private static RoomScript Room(RoomTypes type) => GameManager.Rooms[type];
    /// <summary>
    /// Reached through GameManager.CanvasGame rather than a Play instance, so the static helpers
    /// need no argument.
    /// </summary>
    private static RoomPanel RoomPanel => GameManager.CanvasGame.GetRoomPanel().GetComponent<RoomPanel>();
    /// <summary>
    /// Play.Field reads public and private fields alike; a wrong name leaves GetField null and the
    /// read throws, and a wrong type fails the cast.
    /// </summary>
    private static GameObject Part(string name) => Play.Field<GameObject>(RoomPanel, name);
    /// <summary>
    /// The list order is the order the asserts index, e.g. ResearchStages[1] is stage 2.
    /// </summary>
    private static List<Toggle> Toggles(string name) => Play.Field<List<Toggle>>(RoomPanel, name);

    [Fact]
    public void EachRoomShowsItsPanelAndCharacter()
    {
        var play = new Play().NewGame();
        var panels = new[] { "IncubatorRoomPanel", "ControlRoomPanel", "WorkshopRoomPanel", "ProductionRoomPanel",
                             "LaboratoryRoomPanel", "SecurityRoomPanel", "HospitalRoomPanel" };
        // Each RoomTypes value from 0 to 6 is paired with the panel name at the same index, so the
        // array order must follow the enum.
        for (int room = 0; room < panels.Length; room++)
        {
            Play.OpenRoom((RoomTypes)room);
            Assert.True(Part(panels[room]).activeSelf, panels[room]);
            // Exactly one of the seven parts may be active, so opening a room must hide the part
            // of the room opened before it.
            Assert.Single(panels, x => Part(x).activeSelf);
            // A room's texts hide with its part.
            Assert.Equal(room == 1, Play.Field<TMPro.TMP_Text>(RoomPanel, "ChanceValueText").gameObject.activeInHierarchy);
            // The character clip is named by the room index, e.g. room 3 expects Character_3.
            var video = Play.Field<UnityEngine.Video.VideoPlayer>(play.Canvas.GetBeeGirlPanel(), "GirlVideo");
            Assert.Equal("Character_" + room, video.clip.name);
        }
        // A new game starts with sensors at 100 and a 20% chance.
        Play.OpenRoom(RoomTypes.ROOM_TYPE_CONTROL);
        Assert.Contains("100", Play.Text(RoomPanel, "SensorsValueText"));
        Assert.Contains("20%", Play.Text(RoomPanel, "ChanceValueText"));
        Play.OpenRoom(RoomTypes.ROOM_TYPE_SECURITY);
        // The leading space and the following '<' pin the value 10 between the label and a
        // rich-text tag, so 100 or 110 would not match.
        Assert.Contains(" 10<", Play.Text(RoomPanel, "SecurityText"));
        Assert.True(play.Canvas.GetBeeGirlPanel().gameObject.activeSelf);
        // Hovering the character shows her line.
        var top = play.Canvas.GetInterfacePanel();
        // The security room was opened last, and its index in the panels array is 5, which matches
        // the key prefix checked next; the tooltip shows that key's localized text.
        Play.Hover(Play.Field<UnityEngine.Video.VideoPlayer>(play.Canvas.GetBeeGirlPanel(), "GirlVideo").gameObject);
        Assert.StartsWith("ROOM_BEE_TEXT_5_", Play.Field<string>(top, "_girlText"));
        Assert.Equal(GameController.getLocalization(Play.Field<string>(top, "_girlText")), Play.Text(top, "ToolTipText"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AfterItsScenarioEventsTheQueenRoomShowsTheStubInsteadOfTheLastPicture()
    {
        // The scenario mode starts from its own main menu button, and its chapter intro must be
        // closed before the rooms take clicks.
        var play = new Play().NewGame(newGameButton: "NewScenarioButton");
        Play.Click("NewChapterCloseButton");
        // One location is granted through the stat, and ChangeLocationState makes it clickable so
        // location 0 can be opened once and closed.
        GameController.SetStat((int)Stats.Locations, new Bonus(1, 0));
        GameController.instance.ChangeLocationState();
        Play.OpenLocation(0);
        Play.Click("RoomCloseButton");
        // Marks scenario event 419 as done; the queen room then shows the StubBG2 stub and hides
        // both the location panel and the character video.
        GameManager.ScenarioEventsCompleted[419] = 1;
        Play.OpenRoom(RoomTypes.ROOM_TYPE_QUEEN);
        var girl = play.Canvas.GetBeeGirlPanel();
        Assert.True(girl.gameObject.activeSelf);
        Assert.Equal("StubBG2", Play.Field<Image>(girl, "StubPanel").sprite.name);
        Assert.True(Play.Field<Image>(girl, "StubPanel").gameObject.activeSelf);
        Assert.False(Play.Field<GameObject>(girl, "LocationPanel").activeSelf);
        Assert.False(Play.Field<UnityEngine.Video.VideoPlayer>(girl, "GirlVideo").gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void UpgradingARoomSpendsPartsAndAppliesTheNextLevel()
    {
        var play = new Play().NewGame();
        Play.OpenRoom(RoomTypes.ROOM_TYPE_CONTROL);
        // The room panel's button opens the upgrade panel, which shows the next level (2), its
        // cost of 100, and a STAT_17 bonus of +200.
        Play.Click(RoomPanel, "BtnUpgradeRoom");
        var upgrade = play.Canvas.GetUpgradePanel();
        Assert.True(upgrade.gameObject.activeSelf);
        Assert.Equal("2", Play.Text(upgrade, "RoomLVLText"));
        Assert.Equal("100", Play.Text(upgrade, "CostUpgradeText"));
        Assert.StartsWith(GameController.getLocalization("STAT_17") + " +200", Play.Text(upgrade, "UpgradeDescription"));

        // Paying for the upgrade takes parts from 300 to 200, and the radar rises from 100 to 300
        // (100 + 200). One upgrade is saved in Nodes.
        Play.Click(upgrade, "BtnUpgradeRoom");
        Assert.Equal(2, Room(RoomTypes.ROOM_TYPE_CONTROL).RoomLevel);
        Assert.Equal(200, GameManager.PartsCount);
        Assert.Equal(300, GameController.getRadarValue());
        Assert.Equal(1, SaveLoadScript.Nodes.RoomUpgradesCount);
        // The panel moves on to level 3, which costs 200.
        Assert.Equal("200", Play.Text(upgrade, "CostUpgradeText"));
        // The second upgrade costs 200 and uses the last 200 parts. The upgrade panel then closes,
        // and the room panel's upgrade button is no longer interactable.
        Play.Click(upgrade, "BtnUpgradeRoom");
        Assert.False(upgrade.gameObject.activeSelf);
        Assert.False(Part("BtnUpgradeRoom").GetComponent<Button>().interactable);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AnUpgradeCostsMoreThanThePartsHeldIsRefused()
    {
        var play = new Play().NewGame();
        // 99 parts is less than the upgrade costs, so the upgrade panel's button is not
        // interactable.
        GameManager.PartsCount = 99;
        Play.OpenRoom(RoomTypes.ROOM_TYPE_WORKSHOP);
        Play.Click(RoomPanel, "BtnUpgradeRoom");
        Assert.False(Play.Field<Button>(play.Canvas.GetUpgradePanel(), "BtnUpgradeRoom").interactable);
        // A free upgrade (a bonus achievement's) costs nothing.
        GameController.SetStat(GameManager.STAT_ROOM_AUTOUPGRADE, new Bonus(1, 0));
        // The room panel is clicked again to reopen the upgrade panel. Play.Click asserts that the
        // upgrade button is interactable, so the next click also proves that the free upgrade
        // enabled it.
        Play.Click(RoomPanel, "BtnUpgradeRoom");
        Assert.Equal("0", Play.Text(play.Canvas.GetUpgradePanel(), "CostUpgradeText"));
        Play.Click(play.Canvas.GetUpgradePanel(), "BtnUpgradeRoom");
        // Parts stay at 99 and the one free upgrade is used up. The workshop's level 2 raises the
        // maximum hive shield to 150.
        Assert.Equal(99, GameManager.PartsCount);
        Assert.Equal(0, GameManager.RoomAutoUpgrade);
        Assert.Equal(150, GameController.getHiveShieldMaxValue());
    }

    [Fact]
    public void ABrokenRoomIsRepairedWithParts()
    {
        var play = new Play().NewGame();
        // The meteor event: letting it hit breaks the production room.
        play.Canvas.GetEventsPanel().SetEvent(13);
        // Answer 1 breaks the production room at once; the Broken overlay on the map shows only
        // after the events panel closes.
        Play.Click("AnswerButton_1");
        Assert.Equal(RoomStates.Broken, Room(RoomTypes.ROOM_TYPE_PRODUCTION).RoomState);
        Play.Click(play.Canvas.GetEventsPanel(), "CloseButton");
        Assert.True(Room(RoomTypes.ROOM_TYPE_PRODUCTION).Broken.activeSelf);

        Play.OpenRoom(RoomTypes.ROOM_TYPE_PRODUCTION);
        Assert.True(Part("BrokenPanel").activeSelf);
        // The repair costs 200, which takes parts from 300 to 100. The room panel then swaps
        // BrokenPanel back for ProductionRoomPanel.
        Assert.Equal("200", Play.Text(RoomPanel, "CostRepairText"));
        Play.Click(RoomPanel, "BtnRepairRoom");
        Assert.Equal(RoomStates.Normal, Room(RoomTypes.ROOM_TYPE_PRODUCTION).RoomState);
        Assert.Equal(100, GameManager.PartsCount);
        Assert.False(Room(RoomTypes.ROOM_TYPE_PRODUCTION).Broken.activeSelf);
        Assert.True(Part("ProductionRoomPanel").activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AResearchIsChosenProgressesAtNightAndApplies()
    {
        var play = new Play().NewGame();
        Play.OpenRoom(RoomTypes.ROOM_TYPE_LABORATORY);
        // Stage 1 is open; stage 2 needs research 1 or a level 2 laboratory, stage 3 a level 3 one.
        Assert.Equal(new[] { true, false, false }, Toggles("ResearchStages").Select(x => x.interactable));
        Assert.True(Toggles("ResearchStages")[0].isOn);
        Play.Hover(Toggles("ResearchTypes")[1].gameObject);
        Assert.Equal(GameController.getLocalization("RESEARCH_TYPE_1"), Play.Text(play.Canvas.GetInterfacePanel(), "ToolTipText"));
        // The toggle is set directly rather than clicked; its change handler sets
        // GameManager.ResearchType to the toggle's index.
        Toggles("ResearchTypes")[0].isOn = true;
        Assert.Equal(0, GameManager.ResearchType);
        // Starting the research takes biomaterial down to 100. ResearchingScience stores the
        // research type plus one: type 0 gives 1 here, and type 1 gives 2 in the next test.
        Play.Click(RoomPanel, "BtnResearchRoom");
        Assert.Equal(100, GameManager.BiomaterialCount);
        Assert.Equal(1, GameManager.ResearchingScience);
        Assert.True(Room(RoomTypes.ROOM_TYPE_LABORATORY).RoomIcon.activeSelf);

        // BtnBeeAddAll sits on the room script, not on the panel, and puts every free bee on the
        // research for the night.
        Play.Click(Room(RoomTypes.ROOM_TYPE_LABORATORY), "BtnBeeAddAll");
        Assert.Equal(105, GameController.getNextResearchingValue());
        // The night finishes research 1: carry weight becomes 15, the report names it, all 10 bees
        // come back, and one completed research is saved.
        play.EndDay();
        Assert.Equal(new[] { 1 }, GameManager.ResearchesCompleted);
        Assert.Equal(15, GameController.getCarryWeightValue());
        Assert.Contains(GameController.getLocalization("RESEARCH_NAME_1"), Play.Text(play.Canvas.GetResultsPanel(), "EventDescription"));
        Assert.Equal(10, GameController.getBeeCount());
        Assert.Equal(1, SaveLoadScript.Nodes.CompletedResearchCount);

        // With research 1 done, stage 2 opens. The science panel lists research 1 in colored text.
        GameManager.BiomaterialCount = 200;
        Play.OpenRoom(RoomTypes.ROOM_TYPE_LABORATORY);
        Assert.True(Toggles("ResearchStages")[1].interactable);
        Play.Click("SciencesButton");
        var sciences = play.Canvas.GetSciencePanel();
        Assert.True(sciences.gameObject.activeSelf);
        Assert.Contains("<color=#79DFF3>" + GameController.getLocalization("RESEARCH_NAME_1"), Play.Text(sciences, "SciencesText"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ATimedResearchBonusLastsTheDaysShown()
    {
        var play = new Play().NewGame();
        Play.NoStoryEvents();
        Play.OpenRoom(RoomTypes.ROOM_TYPE_LABORATORY);
        // Research type 1 raises the chance of finding a location from 20 to 30 for a set number
        // of days.
        Toggles("ResearchTypes")[1].isOn = true;
        Play.Click(RoomPanel, "BtnResearchRoom");
        Assert.Equal(2, GameManager.ResearchingScience);
        Play.Click(Room(RoomTypes.ROOM_TYPE_LABORATORY), "BtnBeeAddAll");
        // Done on the first night, its 3 days are days 2 to 4.
        play.EndDay();
        Assert.Equal(30, GameController.getChanceFindLocation(true));
        play.EndDay();
        play.EndDay();
        Assert.Equal(30, GameController.getChanceFindLocation(true));
        // The fourth night ends the third day of the bonus, so the chance drops back to 20.
        play.EndDay();
        Assert.Equal(20, GameController.getChanceFindLocation(true));
    }

    [Fact]
    public void ABeeBoughtInTheIncubatorIsBornAtNight()
    {
        var play = new Play().NewGame();
        // 600 biomaterial is enough for one bee, which costs 500 and leaves 100. The button then
        // locks, and progress shows 100%.
        GameManager.BiomaterialCount = 600;
        Play.OpenRoom(RoomTypes.ROOM_TYPE_QUEEN);
        // A new game starts with incubator progress at 20%.
        Assert.Equal("20%", Play.Text(RoomPanel, "NextProgressLineValue"));
        Assert.True(Play.Field<Button>(RoomPanel, "BtnCreateBeeRoom").interactable);
        Play.Click(RoomPanel, "BtnCreateBeeRoom");
        Assert.Equal(100, GameManager.BiomaterialCount);
        Assert.Equal("100%", Play.Text(RoomPanel, "NextProgressLineValue"));
        Assert.False(Play.Field<Button>(RoomPanel, "BtnCreateBeeRoom").interactable);

        // The night adds the bee, raising MaxBeeCount from 10 to 11. It saves one created bee,
        // resets progress to 1, and reports "+1".
        play.EndDay();
        Assert.Equal(11, GameManager.MaxBeeCount);
        Assert.Equal(1, SaveLoadScript.Nodes.CreateBeeCount);
        Assert.Equal(1, GameManager.NextProgressCreateNewBee);
        Assert.Contains("+1", Play.Text(play.Canvas.GetResultsPanel(), "EventDescription"));
    }

    [Fact]
    public void TheIncubatorMakesABeeEveryFifthNight()
    {
        var play = new Play().NewGame();
        Play.NoStoryEvents();
        for (int night = 0; night < 4; night++)
        {
            play.EndDay();
            // The stock is put back to the starting 50 each night, so four nights of spending
            // cannot run it out.
            GameManager.EnergogelCount = 50;
        }
        Assert.Equal(10, GameManager.MaxBeeCount);
        Play.OpenRoom(RoomTypes.ROOM_TYPE_QUEEN);
        // Each night adds 20%, so four nights reach 80% without a new bee, and the fifth night
        // reaches 100% and adds the eleventh bee.
        Assert.Equal("80%", Play.Text(RoomPanel, "CurrentProgressLineValue"));
        play.EndDay();
        Assert.Equal(11, GameManager.MaxBeeCount);
    }

    [Fact]
    public void AnItemFromTheGridAppliesItsStats()
    {
        var play = new Play().NewGame();
        // Item 1 with a count of 2 and item 2 with a count of 1 give two grid cells. The first
        // cell starts selected, and its name is shown.
        GameManager.UserItems[1] = 2;
        GameManager.UserItems[2] = 1;
        Play.OpenRoom(RoomTypes.ROOM_TYPE_PRODUCTION);
        var grid = Play.Field<Transform>(RoomPanel, "ItemsGrid");
        Assert.Equal(2, grid.childCount);
        Assert.Equal(GameController.getLocalization("ITEM_NAME_1"), Play.Text(RoomPanel, "ItemNameText"));

        // The player picks the second item.
        grid.GetChild(1).GetComponent<ItemScript>().GetToggle().isOn = true;
        // The item toggles exclude each other, so choosing the second clears the first.
        Assert.False(grid.GetChild(0).GetComponent<ItemScript>().GetToggle().isOn);
        // Item 2 gives 130 crystals and takes parts from 300 to 320. With its count at 0 its cell
        // hides, and one use is saved.
        Play.Click(RoomPanel, "BtnItemUse");
        Assert.Equal(130, GameManager.CrystalsCount);
        Assert.Equal(320, GameManager.PartsCount);
        Assert.Equal(0, GameManager.UserItems[2]);
        Assert.False(grid.GetChild(1).gameObject.activeSelf);
        Assert.Equal(1, SaveLoadScript.Nodes.ItemsUsedCount);

        // With the second cell hidden, the use applies item 1: energogel goes from 50 to 70 and
        // its count from 2 to 1.
        Play.Click(RoomPanel, "BtnItemUse");
        Assert.Equal(70, GameManager.EnergogelCount);
        Assert.Equal("1", Play.Text(grid.GetChild(0).GetComponent<ItemScript>(), "CountText"));
        Assert.Equal(0, Debug.ErrorCount);
    }
}
