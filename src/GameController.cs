using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts a new game and holds the game's rules: the stat system (SetStat applies a stat change by
/// its STAT_* id, CheckStat tests conditions, GetStatText writes the display lines), the values
/// that rooms and bonuses add up to, and the refresh of the room and location views. Tutorial sits
/// on the same object.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;

    [SerializeField] private List<RoomScript> Rooms;
    // Scouting location views; view i shows GameManager.ScoutingLocations[i].
    [SerializeField] private List<RoomScript> Locations;
    [SerializeField] private List<Sprite> Sprites;

    // Effects of one bee that GameManager keeps no field for.
    private const int BEE_CHANCE_FIND_LOCATION = 10;
    private const int BEE_SHIELD_REPAIR = 5;
    // Parts per room level that the next upgrade costs.
    private const int COST_ROOM_UPGRADE_PER_LEVEL = 100;
    // Bee names have keys BEE_NAME_1..BEE_NAME_3; a wounded bee comes to the hospital with this
    // health.
    private const int BEE_NAMES_COUNT = 3;
    private const int WOUNDED_BEE_HEALTH = 20;

    private void Awake()
    {
        instance = this;
    }

    public Sprite GetSprite(string name)
    {
        return Sprites.FirstOrDefault(x => x.name == name);
    }

    public List<RoomScript> GetLocations()
    {
        return Locations;
    }

    /// <summary>
    /// The main menu's new-game buttons choose the mode (a GameModes value) of the next game.
    /// </summary>
    public void SetGameMode(int gameMode)
    {
        GameManager.GameMode = (GameModes)gameMode;
    }

    /// <summary>
    /// Starts a new game with the bonus achievements that are active in the profile, shows the hive
    /// and asks whether to play the tutorial. GameMode stays as chosen in the main menu.
    /// </summary>
    public void StartNewGame()
    {
        GameManager.Rooms = new Dictionary<RoomTypes, RoomScript>();
        foreach (RoomScript room in Rooms)
        {
            room.RoomLevel = 1;
            room.RoomState = RoomStates.Normal;
            room.SecondRoomState = RoomStates.Normal;
            room.BeeCount = 0;
            room.RoomIcon.SetActive(false);
            GameManager.Rooms.Add(room.RoomType, room);
        }
        GameManager.ScoutingLocations = new List<LocationScript>();
        GameManager.Bonuses = new Dictionary<int, List<Bonus>>();
        GameManager.WoundedBees = new List<WoundedBeeData>();
        GameManager.Goals = new List<Goal>();
        GameManager.CompletedGoals = new List<int>();
        GameManager.Artifacts = new List<int>();
        GameManager.NextScenarioEvents = new Dictionary<int, int>();
        GameManager.ScenarioEvents = new List<int>();
        GameManager.ScenarioEventsCompleted = new Dictionary<int, int>();
        GameManager.EventsCompleted = new Dictionary<int, int>();
        GameManager.EventsCompletedCycles = new Dictionary<int, int>();
        GameManager.EventInXDays = new Dictionary<int, int>();
        GameManager.UserItems = new Dictionary<int, int>();
        GameManager.ResearchesCompleted = new List<int>();
        GameManager.RoomEvents = new List<int>();
        GameManager.RoomResultEvents = new List<int>();
        GameManager.CommonResearches = new List<int>();
        GameManager.CommonLocations = new List<int>();
        GameManager.OldEventTypes = new List<int>();

        GameManager.GameState = States.Game;
        GameManager.GameOver = false;
        GameManager.Tutorial = true;
        GameManager.TutorialPhase = 1;

        GameManager.NeedEnergogelForQueen = 2;
        GameManager.NeedEnergogelForBee = 1;
        GameManager.CrystalsForEnergogel = 0.5f;
        GameManager.EnergogelProduction = 5;
        GameManager.BeeStatEnergogelProduction = 3;
        GameManager.HiveRadar = 100;
        GameManager.ChanceFindLocation = 20;
        GameManager.HiveShieldMax = 100;
        GameManager.HiveShield = 100;
        GameManager.HiveShieldRepair = 5;
        GameManager.HivePower = 10;
        GameManager.BeeStatPower = 5;
        GameManager.HiveResearching = 5;
        GameManager.BeeResearching = 10;
        GameManager.HiveHealing = 5;
        GameManager.BeeHealing = 10;
        GameManager.BeeCarryWeight = 10;

        GameManager.CreateNewBeeInDays = 5;
        GameManager.CurrentProgressCreateNewBee = 0;
        GameManager.NextProgressCreateNewBee = 1;
        GameManager.ResearchingScience = 0;
        GameManager.ProgressResearchNewScience = 0;
        GameManager.CurrentResearchStage = 1;
        GameManager.ResearchType = 0;

        // A game before this one may have shown the market and artifacts.
        GameManager.HaveMarket = false;
        GameManager.CanvasGame.GetInterfacePanel().MarketIcon.gameObject.SetActive(false);
        GameManager.CanvasGame.GetInterfacePanel().MarketIcon.interactable = true;
        GameManager.CanvasGame.GetInterfacePanel().ArtifactsGO.SetActive(false);
        GameManager.MarketDay = GameManager.MARKET_IN_DAYS_COUNT;
        GameManager.RoomAutoUpgrade = 0;

        GameManager.BattleEvent = false;
        GameManager.NewBeeCreatedEvent = false;
        GameManager.BattleLastDaysCount = 0;
        GameManager.LocationNotFoundDaysCount = 0;
        GameManager.SecretLocationFound = false;
        GameManager.EnemyBattleShipMinClass = 1;
        GameManager.EnemyBattleShipMaxClass = 1;

        GameManager.CurrentScenarioEventNum = 0;
        GameManager.ScenarioSpaceBattle = false;
        GameManager.ScenarioCondition1Completed = false;
        GameManager.RandomEventsBlocked = false;
        GameManager.DayAfterLastEvent = 0;
        GameManager.DayAfterLastScenarioEvent = 0;
        // The scenario begins its first chapter, whose first event comes on the first night.
        GameManager.ScenarioNewChapter = GameManager.GameMode == GameModes.Scenario_1;
        GameManager.CurrentScenarioChapterNum = GameManager.ScenarioNewChapter ? 1 : 0;
        if (GameManager.ScenarioNewChapter)
        {
            GameManager.NextScenarioEvents.Add(1, 0);
        }

        GameManager.MaxBeeCount = 10;
        GameManager.BeeCount = 10;
        GameManager.EnergogelCount = 50;
        GameManager.CrystalsCount = 100;
        GameManager.BiomaterialCount = 300;
        GameManager.PartsCount = 300;
        GameManager.DayNum = 1;

        foreach (int type in SaveLoadScript.Nodes.ActiveIngameAchievements)
        {
            int level = SaveLoadScript.Nodes.GameAchievementsLevel[type];
            if (level > 0)
            {
                foreach (KeyValuePair<int, Bonus> stat in GameManager.IngameAchievementsText[type][level].Stats)
                {
                    SetStat(stat.Key, stat.Value);
                }
            }
        }

        GameManager.CanvasGame.GetMainMenuPanel().SetActive(false);
        GameManager.CanvasGame.GetGamePanel().SetActive(true);
        GameManager.CanvasGame.GetInterfacePanel().gameObject.SetActive(true);
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);
        ChangeRoomState();
        ChangeLocationState();
        GameManager.CanvasGame.GetInterfacePanel().SetDay();
        GameManager.CanvasGame.GetInterfacePanel().SetBee();
        GameManager.CanvasGame.GetInterfacePanel().SetWoundedBee();
        GameManager.CanvasGame.GetInterfacePanel().SetBonuses();
        GameManager.CanvasGame.GetInterfacePanel().SetGoals();

        GetComponent<Tutorial>().SetTutorial();
    }

    /// <summary>
    /// Shows every room as its state, level and bees are now.
    /// </summary>
    public void ChangeRoomState()
    {
        foreach (RoomScript room in GameManager.Rooms.Values)
        {
            if (room.RoomState == RoomStates.Broken)
            {
                room.SetRoomBroken();
            }
            else
            {
                room.SetRoomNormal();
            }
            room.SetRoomLevelImages();
            room.SetBee();
        }
    }

    /// <summary>
    /// Shows a view for each found location (days one-based, as the room panel shows them) and hides
    /// the views left over. A new location glows once. The bee buttons of every view follow the free
    /// bees.
    /// </summary>
    public void ChangeLocationState()
    {
        for (int i = 0; i < Locations.Count; i++)
        {
            Locations[i].gameObject.SetActive(i < GameManager.ScoutingLocations.Count);
            if (i < GameManager.ScoutingLocations.Count)
            {
                LocationScript location = GameManager.ScoutingLocations[i];
                Locations[i].SetLocationImage(location.LocationNum, location.NewLocation);
                location.NewLocation = false;
                Locations[i].SetDayNum(location.DaysCount + 1);
                Locations[i].SetBee(location.BeeCount);
            }
        }
        RoomScript.RoomBeeChange();
    }

    public static string getLocalization(string key)
    {
        key = key.ToUpper();
        if (!GameManager.LocalizeText.ContainsKey(key))
        {
            Debug.LogError("В словаре нет ключа " + key);
            return key;
        }
        Dictionary<string, string> texts = GameManager.LocalizeText[key];
        return texts.ContainsKey(GameManager.Language) ? texts[GameManager.Language] : texts["en_US"];
    }

    /// <summary>
    /// The sum of the stat's bonuses, or defaultValue when it has none.
    /// </summary>
    public static float getBonus(int statKey, int defaultValue = 0)
    {
        if (!GameManager.Bonuses.ContainsKey(statKey) || GameManager.Bonuses[statKey].Count < 1)
        {
            return defaultValue;
        }
        // A bonus whose days have run down to 0 is spent; permanent ones are -1.
        return GameManager.Bonuses[statKey].Where(x => x.DaysCount != 0).Sum(x => x.BonusValue);
    }

    private static int RoomBees(RoomTypes roomType)
    {
        return GameManager.Rooms[roomType].BeeCount;
    }

    /// <summary>
    /// Free bees: the pool that rooms and locations take from, with the bees that bonuses lend or
    /// that lie wounded for some days.
    /// </summary>
    public static int getBeeCount()
    {
        return GameManager.BeeCount + (int)getBonus(GameManager.STAT_BEE) - (int)getBonus(GameManager.STAT_WOUNDED_BEE);
    }

    public static int getBeeMaxCount()
    {
        return GameManager.MaxBeeCount + (int)getBonus(GameManager.STAT_BEE) - (int)getBonus(GameManager.STAT_WOUNDED_BEE);
    }

    public static float getCarryWeightValue()
    {
        return GameManager.BeeCarryWeight + getBonus(GameManager.STAT_BEE_CARRY_WEIGHT);
    }

    /// <summary>
    /// Percent chance of finding a location tonight; clamp keeps the shown value within 100 (the
    /// roll reads the same above 100).
    /// </summary>
    public static int getChanceFindLocation(bool clamp)
    {
        int chance = GameManager.ChanceFindLocation + BEE_CHANCE_FIND_LOCATION * RoomBees(RoomTypes.ROOM_TYPE_CONTROL) +
                     (int)getBonus(GameManager.STAT_CHANCE_FIND_LOCATION);
        if (clamp && chance > 100)
        {
            chance = 100;
        }
        return chance;
    }

    public static int getCostBeeCreate()
    {
        return GameManager.COST_CREATE_BEE + (int)getBonus(GameManager.STAT_BEE_CREATE_COST);
    }

    public static int getCostResearch()
    {
        return GameManager.COST_RESEARCH + (int)getBonus(GameManager.STAT_RESEARCH_COST);
    }

    public static int getCostRoomRepair()
    {
        return GameManager.COST_ROOM_REPAIR + (int)getBonus(GameManager.STAT_ROOM_REPAIR_COST);
    }

    public static int getCostRoomUpgrade(RoomTypes roomType)
    {
        return COST_ROOM_UPGRADE_PER_LEVEL * GameManager.Rooms[roomType].RoomLevel + (int)getBonus(GameManager.STAT_ROOM_UPGRADE_COST);
    }

    public static float getCrystalsForEnergogelValue()
    {
        return GameManager.CrystalsForEnergogel + getBonus(GameManager.STAT_CRYSTALS_FOR_ENERGOGEL);
    }

    /// <summary>
    /// Incubator progress today and after tonight, as fractions of the days a bee takes.
    /// </summary>
    public static float getCurrentCreateNewBeeValue()
    {
        return GameManager.CurrentProgressCreateNewBee / (float)(GameManager.CreateNewBeeInDays + (int)getBonus(GameManager.STAT_CREATE_NEW_BEE_PROCESS));
    }

    public static float getNextCreateNewBeeValue()
    {
        return GameManager.NextProgressCreateNewBee / (float)(GameManager.CreateNewBeeInDays + (int)getBonus(GameManager.STAT_CREATE_NEW_BEE_PROCESS));
    }

    /// <summary>
    /// Crystals the production room turns into energogel a day, before the cap at the crystals held.
    /// </summary>
    public static float getEnergogelProductionValue()
    {
        return GameManager.EnergogelProduction + GameManager.BeeStatEnergogelProduction * RoomBees(RoomTypes.ROOM_TYPE_PRODUCTION) +
               getBonus(GameManager.STAT_ENERGOGEL_PRODUCTION);
    }

    public static int getHealingValue()
    {
        return GameManager.HiveHealing + GameManager.BeeHealing * RoomBees(RoomTypes.ROOM_TYPE_HOSPITAL) + (int)getBonus(GameManager.STAT_HEALING_PROCESS);
    }

    public static float getHivePowerValue()
    {
        return GameManager.HivePower + GameManager.BeeStatPower * RoomBees(RoomTypes.ROOM_TYPE_SECURITY) + getBonus(GameManager.STAT_HIVE_POWER);
    }

    public static int getHiveShieldMaxValue()
    {
        return GameManager.HiveShieldMax + (int)getBonus(GameManager.STAT_HIVE_SHIELD_MAX);
    }

    public static int getHiveShieldRepairValue()
    {
        return GameManager.HiveShieldRepair + BEE_SHIELD_REPAIR * RoomBees(RoomTypes.ROOM_TYPE_WORKSHOP) + (int)getBonus(GameManager.STAT_SHIELD_REPAIR);
    }

    /// <summary>
    /// Daily energogel upkeep of the queen and every bee.
    /// </summary>
    public static int getNeedEnergogel()
    {
        return GameManager.NeedEnergogelForQueen + GameManager.NeedEnergogelForBee * getBeeMaxCount() + (int)getBonus(GameManager.STAT_NEED_ENERGOGEL);
    }

    /// <summary>
    /// Research progress after tonight on the 0..100 scale.
    /// </summary>
    public static int getNextResearchingValue()
    {
        return GameManager.ProgressResearchNewScience + GameManager.HiveResearching + GameManager.BeeResearching * RoomBees(RoomTypes.ROOM_TYPE_LABORATORY) +
               (int)getBonus(GameManager.STAT_RESEARCH_PROCESS);
    }

    public static float getRadarValue()
    {
        return GameManager.HiveRadar + getBonus(GameManager.STAT_SCOUTING_RADAR);
    }

    /// <summary>
    /// Raises each bonus achievement whose next level's conditions the profile statistics meet, and
    /// announces it.
    /// </summary>
    public static void CheckAchievements()
    {
        foreach (KeyValuePair<int, Dictionary<int, IngameAchievements>> group in GameManager.IngameAchievementsText)
        {
            int level = SaveLoadScript.Nodes.GameAchievementsLevel[group.Key];
            if (group.Value.ContainsKey(level + 1) && CheckStat(group.Value[level + 1].Conditions))
            {
                SaveLoadScript.Nodes.GameAchievementsLevel[group.Key] = level + 1;
                GameManager.CanvasGame.GetCompleteAchievementPanel().AddAchievement(group.Key);
            }
        }
    }

    /// <summary>
    /// True when every condition holds. scheduled is set for events that are already due
    /// (EventInXDays), whose day condition then no longer holds them back.
    /// </summary>
    public static bool CheckStat(Dictionary<int, float> conditions, bool scheduled = false)
    {
        foreach (KeyValuePair<int, float> condition in conditions)
        {
            if (!(scheduled && condition.Key == GameManager.STAT_EVENT_AFTER_DAY) && !CheckCondition(condition.Key, condition.Value))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A key repeated in scenario data carries several values, and each of them must hold.
    /// </summary>
    public static bool CheckStat(Dictionary<int, List<float>> conditions, bool scheduled = false)
    {
        return conditions.All(x => (scheduled && x.Key == GameManager.STAT_EVENT_AFTER_DAY) || x.Value.All(y => CheckCondition(x.Key, y)));
    }

    private static bool CheckCondition(int statKey, float value)
    {
        switch (statKey)
        {
            // These conditions name an event or a research that must be done.
            case GameManager.STAT_COMPLETED_EVENT:
                return GameManager.EventsCompleted.ContainsKey((int)value);
            case GameManager.STAT_COMPLETED_RESEARCH:
                return GameManager.ResearchesCompleted.Contains((int)value);
            default:
                return GetStatValue(statKey) >= value;
        }
    }

    /// <summary>
    /// The amount that a condition of this stat compares: resources, room levels, the radar, the day,
    /// or a profile statistic.
    /// </summary>
    private static float GetStatValue(int statKey)
    {
        switch (statKey)
        {
            case GameManager.STAT_ENERGOGEL: return GameManager.EnergogelCount;
            case GameManager.STAT_CRYSTALS: return GameManager.CrystalsCount;
            case GameManager.STAT_BIOMATERIAL: return GameManager.BiomaterialCount;
            case GameManager.STAT_PARTS: return GameManager.PartsCount;
            case GameManager.STAT_ROOM_QUEEN:
            case GameManager.STAT_ROOM_CONTROL:
            case GameManager.STAT_ROOM_WORKSHOP:
            case GameManager.STAT_ROOM_PRODUCTION:
            case GameManager.STAT_ROOM_LABORATORY:
            case GameManager.STAT_ROOM_SECURITY:
                return GameManager.Rooms[(RoomTypes)(statKey - GameManager.STAT_ROOM_QUEEN)].RoomLevel;
            case GameManager.STAT_SCOUTING_RADAR: return getRadarValue();
            case GameManager.STAT_EVENT_AFTER_DAY: return GameManager.DayNum;
            case GameManager.STAT_BEE_CREATE: return SaveLoadScript.Nodes.CreateBeeCount;
            case GameManager.STAT_SPENT_CRYSTALS: return SaveLoadScript.Nodes.SpentCrystalsCount;
            case GameManager.STAT_SPENT_PARTS: return SaveLoadScript.Nodes.SpentPartsCount;
            case GameManager.STAT_BEE_HEALED: return SaveLoadScript.Nodes.HealedBeeCount;
            case GameManager.STAT_COMPLETED_RESEARCH_COUNT: return SaveLoadScript.Nodes.CompletedResearchCount;
            case GameManager.STAT_FIND_LOCATIONS_COUNT: return SaveLoadScript.Nodes.FindLocationsCount;
            case GameManager.STAT_RESOURCES_COLLECTED_COUNT: return SaveLoadScript.Nodes.ResourcesCollectedCount;
            case GameManager.STAT_SURVIVE_DAYS: return SaveLoadScript.Nodes.SurviveDaysCount;
            case GameManager.STAT_SPENT_BIOMATERIAL: return SaveLoadScript.Nodes.SpentBiomaterialCount;
            case GameManager.STAT_GAME_OVER_COUNT: return SaveLoadScript.Nodes.GameOverCount;
            case GameManager.STAT_ROOM_UPGRADE_COUNT: return SaveLoadScript.Nodes.RoomUpgradesCount;
            case GameManager.STAT_ITEMS_USED: return SaveLoadScript.Nodes.ItemsUsedCount;
            default: return 0f;
        }
    }

    /// <summary>
    /// Applies a stat change. Resources and bees change by the value; the other amounts (radar,
    /// carry weight, costs, production...) are kept as bonuses that the get…Value formulas add up,
    /// for DaysCount days or, with no days, for the rest of the game. The rest are actions whose
    /// value names what they act on. rooms lists the room types that RoomBroken breaks.
    /// </summary>
    public static void SetStat(int statKey, Bonus bonus, List<int> rooms = null)
    {
        switch (statKey)
        {
            case GameManager.STAT_BEE:
                if (bonus.DaysCount > 0)
                {
                    AddBonus(statKey, bonus);
                    break;
                }
                GameManager.MaxBeeCount += (int)bonus.BonusValue;
                GameManager.BeeCount += (int)bonus.BonusValue;
                break;
            case GameManager.STAT_ENERGOGEL:
                GameManager.EnergogelCount += (int)bonus.BonusValue;
                break;
            case GameManager.STAT_CRYSTALS:
                GameManager.CrystalsCount += bonus.BonusValue;
                break;
            case GameManager.STAT_BIOMATERIAL:
                GameManager.BiomaterialCount += bonus.BonusValue;
                break;
            case GameManager.STAT_PARTS:
                GameManager.PartsCount += bonus.BonusValue;
                break;
            case GameManager.STAT_SCOUTING_LOCATION:
                GameManager.ScoutingLocations.Add(new LocationScript((int)bonus.BonusValue, true));
                break;
            case GameManager.STAT_ROOM_BREAK:
                foreach (int room in rooms ?? new List<int> { (int)bonus.BonusValue })
                {
                    GameManager.Rooms[(RoomTypes)room].RoomState = RoomStates.Broken;
                }
                break;
            case GameManager.STAT_MY_WOUNDED_BEE:
                // Own bees are wounded: they leave the hive for the hospital until healed.
                for (int i = 0; i < (int)bonus.BonusValue; i++)
                {
                    GameManager.WoundedBees.Add(new WoundedBeeData(Random.Range(1, BEE_NAMES_COUNT + 1), Random.Range(1, 100), WOUNDED_BEE_HEALTH));
                }
                GameManager.MaxBeeCount -= (int)bonus.BonusValue;
                GameManager.BeeCount -= (int)bonus.BonusValue;
                GameManager.CanvasGame.GetInterfacePanel().SetWoundedBee();
                break;
            case GameManager.STAT_EVENT_IN_X_DAYS:
                GameManager.EventInXDays[(int)bonus.BonusValue] = bonus.DaysCount;
                break;
            case GameManager.STAT_GOAL_ADD:
                GameManager.Goals.Add(new Goal((int)bonus.BonusValue, bonus.DaysCount > 0 ? bonus.DaysCount : -1));
                GameManager.CanvasGame.GetInterfacePanel().SetGoals();
                break;
            case GameManager.STAT_ARTIFACT_ADD:
                GameManager.Artifacts.Add((int)bonus.BonusValue);
                GameManager.CanvasGame.GetInterfacePanel().ArtifactsGO.SetActive(true);
                break;
            case GameManager.STAT_MINIGAME_ROCKET_START:
                GameManager.BattleEvent = true;
                break;
            case GameManager.STAT_ROOM_AUTOUPGRADE:
                GameManager.RoomAutoUpgrade += (int)bonus.BonusValue;
                break;
            case GameManager.STAT_RANDOM_ITEM_ADD:
                List<int> items = GameManager.GameItemsText.Keys.ToList();
                for (int i = 0; i < (int)bonus.BonusValue; i++)
                {
                    int item = items[Random.Range(0, items.Count)];
                    GameManager.UserItems[item] = (GameManager.UserItems.ContainsKey(item) ? GameManager.UserItems[item] : 0) + 1;
                }
                break;
            case GameManager.STAT_HAS_MARKET:
            case GameManager.STAT_MARKET_ACTIVATE:
                GameManager.HaveMarket = true;
                GameManager.CanvasGame.GetInterfacePanel().MarketIcon.gameObject.SetActive(true);
                break;
            case GameManager.STAT_EVENT_ONLY:
                break;
            default:
                AddBonus(statKey, bonus);
                break;
        }
    }

    private static void AddBonus(int statKey, Bonus bonus)
    {
        if (!GameManager.Bonuses.ContainsKey(statKey))
        {
            GameManager.Bonuses.Add(statKey, new List<Bonus>());
        }
        // A copy, so the night countdown leaves the table's record alone. No days means for the
        // rest of the game (a negative DaysCount never expires).
        GameManager.Bonuses[statKey].Add(new Bonus(bonus.BonusValue, bonus.DaysCount > 0 ? bonus.DaysCount : -1));
    }

    /// <summary>
    /// One display line, starting with a line break. amountOnly shows a held amount without a sign
    /// (a location's treasures), and daysLeft writes the duration as days left (the bonus strip).
    /// </summary>
    public static string GetStatText(int statKey, float value, int days = 0, List<int> rooms = null, bool amountOnly = false, bool noDays = false, bool daysLeft = false)
    {
        string text;
        switch (statKey)
        {
            // The value is the found location's id, and days its days.
            case GameManager.STAT_SCOUTING_LOCATION:
                text = getLocalization("LOCATION_NAME_" + (int)value);
                break;
            case GameManager.STAT_ROOM_BREAK:
                text = string.Join(", ", (rooms ?? new List<int> { (int)value }).Select(x => getLocalization("ROOM_NAME_" + x))) + " " +
                       getLocalization("ROOM_BROKEN");
                break;
            default:
                text = string.Format("{0} {1}{2}", getLocalization("STAT_" + statKey), !amountOnly && value > 0 ? "+" : "", System.Math.Round(value, 2));
                break;
        }
        if (days > 0)
        {
            text += " " + string.Format(getLocalization(daysLeft ? "DAYS_LEFT" : "DAYS"), days);
        }
        return "\r\n" + text;
    }

    /// <summary>
    /// One progress line of a goal condition: what is held against what the goal needs.
    /// </summary>
    public static string GetGoalStatText(int statKey, float value)
    {
        return string.Format("\r\n{0} {1}/{2}", getLocalization("STAT_" + statKey), Mathf.FloorToInt(GetStatValue(statKey)), value);
    }
}
