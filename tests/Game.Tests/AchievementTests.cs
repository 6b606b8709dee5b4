/*
 * Drives the game through the Play and Engine helpers to check bonus achievements from end to end.
 * Restarted saves a profile with groups 1 to 5 at level 2 and loads it in a fresh Play, so that
 * the new-game panel can offer those groups. Select then ticks grid toggles by group number, and
 * the tests read the panel's private fields through Play.Field. The other tests set statistics or
 * levels in SaveLoadScript.Nodes directly. They then end a day, call
 * GameController.CheckAchievements or step frames, so the game's own checks run before the
 * asserts.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Bonus achievements: choosing them for a new game, raising their levels, and Steam.
/// </summary>
public class AchievementTests
{
    /// <summary>
    /// Evaluated on every access from GameManager.CanvasGame, so it always follows the current
    /// Play's canvas. Nothing is cached from one test to the next.
    /// </summary>
    private static IngameAchievementsPanel Panel => GameManager.CanvasGame.GetIngameAchievementsPanel().GetComponent<IngameAchievementsPanel>();
    /// <summary>
    /// Select relies on this grid holding one child per group in group order.
    /// </summary>
    private static Transform Grid => Play.Field<Transform>(Panel, "GridPanel");

    // A profile whose bonus achievements 1 to 5 have reached level 2, saved and loaded by a restart.
    private static Play Restarted()
    {
        // The first Play supplies the data path. Levels are written into its nodes before Save, so
        // the second Play, started on the same DataPath, has to load them instead of starting
        // fresh.
        var first = new Play();
        for (int group = 1; group <= 5; group++)
        {
            SaveLoadScript.Nodes.GameAchievementsLevel[group] = 2;
        }
        SaveLoadScript.Save(true);
        return new Play(first.DataPath);
    }

    private static void Select(int group)
    {
        // Setting isOn fires the toggle's value-changed handler, as a click would. Groups are
        // 1-based and children are 0-based, so group 1 is child 0.
        Grid.GetChild(group - 1).GetComponent<Toggle>().isOn = true;
    }

    [Fact]
    public void ChosenBonusAchievementsApplyToTheNewGame()
    {
        var play = Restarted();
        // Checks that the saved level survived the restart before any UI is touched.
        Assert.Equal(2, SaveLoadScript.Nodes.GameAchievementsLevel[3]);
        Play.Click("NewGameButton");
        Engine.Frame();
        Assert.Equal(15, Grid.childCount);
        // Activate shows with a chosen achievement.
        Assert.False(Play.Field<GameObject>(Panel, "ActivateButton").activeInHierarchy);

        Select(1);
        Assert.True(Play.Field<GameObject>(Panel, "ActiveAchievementPanel").activeSelf);
        Assert.Contains(GameController.getLocalization("STAT_2") + " +2", Play.Text(Panel, "ActiveAchievementDescription"));
        // Each Activate click adds the selected group to ActiveIngameAchievements in click order,
        // which is why the list reads 1, 2.
        Play.Click(Panel, "ActivateButton");
        Select(2);
        Play.Click(Panel, "ActivateButton");
        Assert.Equal(new[] { 1, 2 }, SaveLoadScript.Nodes.ActiveIngameAchievements);
        Assert.True(Play.Field<GameObject>(Grid.GetChild(0).GetComponent<IngameAchievementScript>(), "ActiveBorder").activeSelf);

        Play.Click(Panel, "ApplyBtn");
        Play.Click("Button2");
        Play.Click("Button1");
        // A plain new game has 10 bees and 100 crystals (8/10 with two bees placed, 95 crystals
        // after one night). 12/12 and 200 therefore come from the two applied achievements.
        Assert.Equal("12/12", Play.Text(play.Canvas.GetInterfacePanel(), "BeeCount"));
        Assert.Equal(200, GameManager.CrystalsCount);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AtMostFourAchievementsAndOnlyReachedOnesCanBeActivated()
    {
        // Only the saved levels matter here, so the returned Play is not kept.
        Restarted();
        Play.Click("NewGameButton");
        Engine.Frame();
        var activate = Play.Field<GameObject>(Panel, "ActivateButton").GetComponent<Button>();
        // Restarted never raised group 6, so its level is 0 and it cannot be activated.
        Select(6);
        Assert.False(activate.interactable);
        for (int group = 1; group <= 4; group++)
        {
            Select(group);
            Assert.True(activate.interactable);
            Play.Click(Panel, "ActivateButton");
        }
        // Group 5 has reached level 2 like the other four, so it is refused only because four are
        // already active.
        Select(5);
        Assert.False(activate.interactable);
        // An active one can always be taken back.
        Select(4);
        Assert.True(activate.interactable);
        // Clicking Activate on an active group removes it. The remaining groups keep their order.
        Play.Click(Panel, "ActivateButton");
        Assert.Equal(new[] { 1, 2, 3 }, SaveLoadScript.Nodes.ActiveIngameAchievements);
    }

    [Fact]
    public void StatisticsRaiseTheLevelAndThePanelAnnouncesIt()
    {
        var play = new Play().NewGame();
        // Group 9 counts spent biomaterial, so 500 is supplied before the bee room is created on
        // this day.
        GameManager.BiomaterialCount = 500;
        var roomPanel = play.Canvas.GetRoomPanel().GetComponent<RoomPanel>();
        Play.OpenRoom(RoomTypes.ROOM_TYPE_QUEEN);
        Play.Click(roomPanel, "BtnCreateBeeRoom");
        play.EndDay();
        Assert.Equal(1, SaveLoadScript.Nodes.GameAchievementsLevel[1]);
        // Spending 500 biomaterial also reached level 1 of group 9.
        Assert.Equal(1, SaveLoadScript.Nodes.GameAchievementsLevel[9]);
        Assert.Equal(0, SaveLoadScript.Nodes.GameAchievementsLevel[2]);

        var announce = play.Canvas.GetCompleteAchievementPanel();
        Assert.True(announce.gameObject.activeSelf);
        Play.Hover(announce.gameObject);
        Assert.True(Play.Field<RectTransform>(play.Canvas.GetInterfacePanel(), "ToolTip").gameObject.activeSelf);
        // 3 is the top level. The Steam tests tie level 3 to an unlock.
        Assert.StartsWith(GameController.getLocalization("LEVEL") + " 1/3", Play.Text(play.Canvas.GetInterfacePanel(), "ToolTipText"));
        // Twelve seconds of game time let the announcement hide itself without a click.
        Engine.Seconds(12f);
        Assert.False(announce.gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ALevelNeedsAllItsConditionsAndRisesOneStepAtATime()
    {
        new Play().NewGame();
        // 20 created bees meet group 1's condition for every level at once.
        SaveLoadScript.Nodes.CreateBeeCount = 20;
        GameController.CheckAchievements();
        Assert.Equal(1, SaveLoadScript.Nodes.GameAchievementsLevel[1]);
        GameController.CheckAchievements();
        GameController.CheckAchievements();
        GameController.CheckAchievements();
        // Four calls leave level 3: each call raises the level by one step, and nothing goes above
        // 3.
        Assert.Equal(3, SaveLoadScript.Nodes.GameAchievementsLevel[1]);
        // Group 13 also needs ten days survived.
        Assert.Equal(0, SaveLoadScript.Nodes.GameAchievementsLevel[13]);
    }

    [Fact]
    public void AThirdLevelUnlocksTheSteamAchievement()
    {
        new Play();
        // Frames are stepped before and after the change so that the per-frame check sees both the
        // old state and the new one. No game needs to be running.
        Engine.Frames(3);
        Assert.False(SteamClientStandIn.IsUnlocked("ACH_2"));
        SaveLoadScript.Nodes.GameAchievementsLevel[2] = 3;
        Engine.Frames(3);
        Assert.True(SteamClientStandIn.IsUnlocked("ACH_2"));
        // Group 3 was left alone, so only ACH_2 is unlocked.
        Assert.False(SteamClientStandIn.IsUnlocked("ACH_3"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AnAchievementSteamRefusedIsReloadedAndSetAgain()
    {
        new Play();
        Engine.Frames(3);
        // Only the next store is refused, so the retry after the reload succeeds.
        SteamClientStandIn.RefuseNextStore = true;
        SaveLoadScript.Nodes.GameAchievementsLevel[4] = 3;
        Engine.Frame();
        Assert.False(SteamClientStandIn.IsUnlocked("ACH_4"));
        // The refusal comes back as a callback; the stats are reloaded and the unlock is stored again.
        Engine.Frames(2);
        Assert.True(SteamClientStandIn.IsUnlocked("ACH_4"));
    }
}
