using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 15: the rocket battle and the training flight. The screen is 1920x1080 and the camera puts
/// the world origin at its centre with 100 pixels a unit: enemy rockets come from y 5.4 toward the
/// ship at y -5.4, and the cannon stands at y -4.4.
/// </summary>
public class BattleTests
{
    private static readonly Vector2 CannonPos = new Vector2(0f, -4.4f);

    [Fact]
    public void ABattleNightOpensTheMinigameWhereShotsMeetTheRocketsAndTheResultPanelShowsTheOutcome()
    {
        var play = new Play().NewGame();
        // A later night's enemy: class 2 sends 8 rockets, the 3rd and the 6th of them Doubles.
        GameManager.EnemyBattleShipMinClass = 2;
        GameManager.EnemyBattleShipMaxClass = 2;
        GameManager.BattleEvent = true;
        play.EndDay();

        var panel = play.Canvas.GetMinigameMisslesPanel();
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(play.Canvas.GetGamePanel().activeSelf);
        // The top bar hides with its counters.
        var day = Play.Field<TMPro.TMP_Text>(play.Canvas.GetInterfacePanel(), "DayNumText").gameObject;
        Assert.False(day.activeInHierarchy);
        Assert.Equal(13, GameManager.MisslesCount);

        // Every rocket that comes down from the top is met once, ahead on its path; the Doubles
        // and the two rockets each splits into are let through to the ship.
        var rockets = Play.Field<Transform>(panel, "EnemyRocketParent");
        var met = new HashSet<EnemyRocket>();
        var cannon = Engine.Find("Cannon").transform;
        int shots = 0;
        while (shots < 6 && Time.time < 20f)
        {
            EnemyRocket target = null;
            for (int i = 0; i < rockets.childCount; i++)
            {
                var rocket = rockets.GetChild(i).GetComponent<EnemyRocket>();
                if (!rocket.gameObject.activeSelf)
                {
                    met.Remove(rocket);
                }
                else if (rocket.RocketType == EnemyRocketType.Normal && !met.Contains(rocket) && InFlight(rocket) && rocket.transform.position.y < 4f && rocket.transform.position.y > 3f)
                {
                    target = rocket;
                }
            }
            if (target == null)
            {
                Engine.Frame();
                continue;
            }
            met.Add(target);
            Vector2 point = Lead(target);
            Shoot(point);
            shots++;
            // The barrel turned to the mouse: left of the cannon is a positive angle.
            float angle = Vector2.Angle(Vector2.up, point - CannonPos);
            Assert.Equal(point.x < 0 ? angle : 360f - angle, cannon.eulerAngles.z, 2);
            Assert.Equal(13 - shots, GameManager.MisslesCount);
            Assert.Equal((13 - shots).ToString(), Play.Text(panel, "MyMisslesText"));
        }
        Assert.Equal(6, shots);

        Engine.Seconds(10);

        Assert.False(panel.gameObject.activeSelf);
        Assert.True(play.Canvas.GetGamePanel().activeSelf);
        Assert.True(day.activeInHierarchy);
        // Each Double was replaced by its two children: 8 + 2 rockets in all.
        Assert.Equal(10, GameManager.EnemyAllMisslesCount);
        Assert.True(GameManager.EnemyDestroyedMisslesCount >= 6);
        Assert.True(GameManager.BattleLossesCount > 0);
        Assert.Equal(GameManager.EnemyAllMisslesCount, GameManager.EnemyDestroyedMisslesCount + GameManager.BattleLossesCount);
        Assert.Equal(100 - 5 * GameManager.BattleLossesCount, GameManager.HiveShield);

        var result = play.Canvas.GetResultsPanel();
        Assert.True(result.gameObject.activeSelf);
        string text = Play.Text(result, "EventDescription");
        Assert.StartsWith(Loc("ROCKET_BATTLE_WIN"), text);
        Assert.Contains(Loc("ROCKET_BATTLE_LOSSES"), text);
        // The shield held: every loss is a bee out for 5 days, none is lost for good.
        Assert.Equal(10, GameManager.MaxBeeCount);
        Assert.Equal(10 - GameManager.BattleLossesCount, GameController.getBeeMaxCount());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ADoubleSplitsTowardTheNearerEdgeOfTheScreen()
    {
        var play = new Play().NewGame();
        GameManager.BattleEvent = true;
        play.EndDay();
        var panel = play.Canvas.GetMinigameMisslesPanel();
        var rockets = Play.Field<Transform>(panel, "EnemyRocketParent");
        // Two Doubles fall straight down, one on each half of the screen.
        panel.AddMissle(EnemyRocketType.Double, new Vector2(-4f, 3f), 180f);
        panel.AddMissle(EnemyRocketType.Double, new Vector2(4f, 3f), 180f);
        // In pool order; the split's children may be new ones.
        IEnumerable<EnemyRocket> All() => Enumerable.Range(0, rockets.childCount).Select(i => rockets.GetChild(i).GetComponent<EnemyRocket>());
        var doubles = All().Where(r => r.RocketType == EnemyRocketType.Double).ToList();
        while (doubles.Any(InFlight) && Time.time < 5f)
        {
            Engine.Frame();
        }
        foreach (var split in doubles)
        {
            Vector2 at = split.transform.position;
            var children = All().Where(r => r.RocketType == EnemyRocketType.Normal && InFlight(r) && System.Math.Abs(r.transform.position.x - at.x) + System.Math.Abs(r.transform.position.y - at.y) < 0.5f).ToList();
            Assert.Equal(2, children.Count);
            // The first launched (the pool hands out its lowest free rocket first) aims between
            // the split and the edge on its own side.
            Assert.True(children[0].GetComponent<Rigidbody2D>().velocity.x * at.x > 0f);
        }
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheTrainingFlightFromTheSecurityRoomEndsWithTheTrainingResultAndNoLosses()
    {
        var play = new Play().NewGame();
        GameManager.EnemyBattleShipMinClass = 3;
        GameManager.EnemyBattleShipMaxClass = 3;
        var roomPanel = play.Canvas.GetRoomPanel().GetComponent<RoomPanel>();
        Play.OpenRoom(RoomTypes.ROOM_TYPE_SECURITY);
        Play.Click("TrainingFlightButton");

        var panel = play.Canvas.GetMinigameMisslesPanel();
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(roomPanel.gameObject.activeSelf);
        // Training is always against class 1: six rockets, no Doubles.
        Assert.Equal(1, GameManager.EnemyBattleShipClass);

        // No shot is fired: every rocket reaches the ship.
        Engine.Seconds(15);

        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(6, GameManager.EnemyAllMisslesCount);
        Assert.Equal(0, GameManager.EnemyDestroyedMisslesCount);
        var result = play.Canvas.GetResultsPanel();
        Assert.True(result.gameObject.activeSelf);
        Assert.Equal(Loc("ROCKET_BATTLE_TUTORIAL_LOSE"), Play.Text(result, "EventDescription"));
        Assert.Equal(0, GameManager.BattleLossesCount);
        Assert.Equal(100, GameManager.HiveShield);
        Assert.Equal(10, GameController.getBeeMaxCount());
        Assert.Equal(new[] { 50f, 100f, 300f, 300f }, Resources());
        Assert.Equal(1, GameManager.DayNum);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheCannonTurnsWithin70DegreesAndFiresOnlyWhileAmmoLasts()
    {
        var play = new Play().NewGame();
        GameManager.BattleEvent = true;
        play.EndDay();
        GameManager.MisslesCount = 1;
        var cannon = Engine.Find("Cannon").transform;
        var myRockets = Play.Field<Transform>(Engine.Find("Cannon").GetComponent<Cannon>(), "MyRocketParent");

        Shoot(new Vector2(-3f, -1.4f));
        Assert.Equal(45f, cannon.eulerAngles.z, 2);
        Assert.Equal(0, GameManager.MisslesCount);
        Assert.Equal(1, ActiveChildren(myRockets));

        // Out of ammo: the barrel still turns, but the click fires nothing.
        Shoot(new Vector2(3f, -1.4f));
        Assert.Equal(315f, cannon.eulerAngles.z, 2);
        Assert.Equal(0, GameManager.MisslesCount);
        Assert.Equal(1, ActiveChildren(myRockets));

        // Past 70 degrees the barrel keeps its last angle.
        Input.SetMousePosition(Pixels(new Vector2(-5f, -4f)));
        Engine.Frame();
        Assert.Equal(315f, cannon.eulerAngles.z, 2);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Theory]
    [InlineData(1, 2, "ROCKET_BATTLE_WIN", 2, 0)]
    [InlineData(49, 100, "ROCKET_BATTLE_NEUTRAL", 0, 0)]
    [InlineData(1, 5, "ROCKET_BATTLE_NEUTRAL", 0, 0)]
    [InlineData(19, 100, "ROCKET_BATTLE_LOSE", 0, 4)]
    public void TheDestroyedShareDecidesWinNeutralOrLoss(int destroyed, int all, string outcome, int resourcesGained, int resourcesLost)
    {
        var play = new Play().NewGame();
        float[] before = Resources();

        string text = BattleResult(play, destroyed, all, 0);

        Assert.StartsWith(Loc(outcome), text);
        Assert.True(play.Canvas.GetResultsPanel().gameObject.activeSelf);
        float[] after = Resources();
        var changes = before.Zip(after, (b, a) => a - b).ToList();
        Assert.Equal(resourcesGained, changes.Count(d => d >= 80 && d <= 120));
        Assert.Equal(resourcesLost, changes.Count(d => d < 0));
        Assert.Equal(4 - resourcesGained - resourcesLost, changes.Count(d => d == 0));
        // A loss takes at most what is held: the 50 energogel of a new game go, no more.
        Assert.All(after, x => Assert.True(x >= 0));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void LossesAreTemporaryUnderTheShieldCappedByTheBeeMaximumAndBreakOneRoomAtMost()
    {
        // Under the shield: 30 losses against 10 bees are 10 bees out for 5 days, none lost for
        // good, no room broken.
        var play = new Play().NewGame();
        GameManager.HiveShield = 40;
        string text = BattleResult(play, 1, 4, 30);
        Assert.Contains(Loc("ROCKET_BATTLE_LOSSES"), text);
        Assert.Equal(10, GameManager.MaxBeeCount);
        Assert.Equal(0, GameController.getBeeMaxCount());
        var wounded = Assert.Single(GameManager.Bonuses[GameManager.STAT_WOUNDED_BEE]);
        Assert.Equal(10f, wounded.BonusValue);
        Assert.Equal(5, wounded.DaysCount);
        Assert.DoesNotContain(GameManager.Rooms.Values, r => r.RoomState == RoomStates.Broken);

        // Without it, each of 60 losses rolls: a bee dead for 5 days, lost for good, or a room.
        // The rolls of this seed ask for a room more than once; one room breaks.
        play = new Play().NewGame();
        GameManager.HiveShield = 0;
        Random.InitState(1);
        Assert.True(Enumerable.Range(0, 60).Count(_ => Random.value >= 0.95f) > 1);
        Random.InitState(1);
        BattleResult(play, 1, 4, 60);
        Assert.Single(GameManager.Rooms.Values, r => r.RoomState == RoomStates.Broken);
        Assert.InRange(GameManager.MaxBeeCount, 0, 9);
        Assert.Equal(0, GameController.getBeeMaxCount());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Theory]
    [InlineData(1, 2, false, 10)]
    [InlineData(1, 5, false, 10)]
    [InlineData(1, 10, false, 11)]
    [InlineData(1, 10, true, 12)]
    public void ScenarioBattleSevenQueuesTheEventOfItsOutcome(int destroyed, int all, bool event2Done, int next)
    {
        var play = new Play().NewGame(newGameButton: "NewScenarioButton");
        Play.Click("NewChapterCloseButton");
        if (event2Done)
        {
            GameManager.ScenarioEventsCompleted[2] = 1;
        }
        // Event 7's answer starts the battle.
        play.Canvas.GetEventsPanel().SetScenarioEvent(7);
        Play.Click("AnswerButton_0");
        Assert.True(GameManager.ScenarioSpaceBattle);
        float biomaterial = GameManager.BiomaterialCount;

        string text = BattleResult(play, destroyed, all, 0);

        // No reward or penalty text: the next event (EventOnly) opens at once instead, with its
        // stats applied (11 takes 50 biomaterial).
        Assert.Equal(string.Empty, text);
        Assert.False(GameManager.ScenarioSpaceBattle);
        Assert.False(play.Canvas.GetResultsPanel().gameObject.activeSelf);
        Assert.True(play.Canvas.GetEventsPanel().gameObject.activeSelf);
        Assert.Equal(new List<int> { next }, GameManager.ScenarioEvents);
        Assert.Equal(next, GameManager.CurrentScenarioEventNum);
        Assert.Equal(next == 11 ? biomaterial - 50 : biomaterial, GameManager.BiomaterialCount);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ARandomBattleInAScenarioGameHasTheCommonResult()
    {
        var play = new Play().NewGame(newGameButton: "NewScenarioButton");
        Play.Click("NewChapterCloseButton");
        GameManager.CurrentScenarioEventNum = 7;
        var events = play.Canvas.GetEventsPanel();
        events.SetEvent(15);
        Play.Click("AnswerButton_0");
        Play.Click(events, "CloseButton");
        Assert.True(play.Canvas.GetMinigameMisslesPanel().gameObject.activeSelf);

        // No shot is fired: a loss, and no scenario event follows.
        Engine.Seconds(15);
        Assert.StartsWith(Loc("ROCKET_BATTLE_LOSE"), Play.Text(play.Canvas.GetResultsPanel(), "EventDescription"));
        Assert.Empty(GameManager.ScenarioEvents);
        Assert.Equal(0, Debug.ErrorCount);
    }

    private static string Loc(string key) => GameController.getLocalization(key);

    private static float[] Resources() => new[] { GameManager.EnergogelCount, GameManager.CrystalsCount, GameManager.BiomaterialCount, GameManager.PartsCount };

    private static string BattleResult(Play play, int destroyed, int all, int losses)
    {
        GameManager.EnemyDestroyedMisslesCount = destroyed;
        GameManager.EnemyAllMisslesCount = all;
        GameManager.BattleLossesCount = losses;
        var result = play.Canvas.GetResultsPanel();
        result.SetBattleEventResult();
        return Play.Text(result, "EventDescription");
    }

    private static bool InFlight(EnemyRocket rocket) => Play.Field<GameObject>(rocket, "Rocket").activeSelf;

    private static int ActiveChildren(Transform parent) => Enumerable.Range(0, parent.childCount).Count(i => parent.GetChild(i).gameObject.activeSelf);

    private static Vector3 Pixels(Vector2 world) => new Vector3(world.x * 100f + 960f, world.y * 100f + 540f);

    /// <summary>
    /// Mouse to the world point, one click, one frame.
    /// </summary>
    private static void Shoot(Vector2 world)
    {
        Input.SetMousePosition(Pixels(world));
        Input.PressMouseButton(0);
        Engine.Frame();
        Input.ReleaseMouseButton(0);
    }

    /// <summary>
    /// The point on the rocket's path that it reaches when a shot fired now (10 units a second
    /// from the cannon) gets there.
    /// </summary>
    private static Vector2 Lead(EnemyRocket rocket)
    {
        Vector2 position = rocket.transform.position;
        Vector2 velocity = rocket.GetComponent<Rigidbody2D>().velocity;
        Vector2 point = position;
        float time = 0f;
        for (int i = 0; i < 20; i++)
        {
            point = new Vector2(position.x + velocity.x * time, position.y + velocity.y * time);
            float dx = point.x - CannonPos.x, dy = point.y - CannonPos.y;
            time = (float)System.Math.Sqrt(dx * dx + dy * dy) / 10f + 0.05f;
        }
        return point;
    }
}
