/*
 * Holds the game's shared state in one class of constants and static members, with the enums used
 * across the game. The STAT_*, SOUND_* and MUSIC_* constants are plain integer ids, and several
 * enums take their values from the STAT_* ids. The bee, resource and day counters write a private
 * field and then refresh the matching counter on CanvasGame's interface panel, so CanvasGame must
 * be assigned before any of those setters run. The rocket minigame reads GameState, Tutorial and
 * TutorialPhase here and keeps its missile counters here.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

/// <summary>
/// Selected by name where used; the numeric order 0 to 3 is the only meaning the enum itself
/// carries.
/// </summary>
public enum Shields { None, Toxicshield, Berserk, Cellshield }
/// <summary>
/// Story equals Classic and Scenario_1 equals Scenario, so a switch cannot list both names of a
/// pair as separate cases, and a saved value of 0 reads back as either name.
/// </summary>
public enum GameModes { Classic, IntersectingPaths, Storm, Scenario, Finish, Story = Classic, Scenario_1 = Scenario }
public enum GameDifficultys { Normal, Easy}
/// <summary>
/// The ROOM_TYPE_* names are aliases of the short names for 0 to 5. Hospital (6) and scouting
/// location (7) have only long names, and ROOM_TYPE_NONE is -1, outside the Rooms keys used by the
/// short names.
/// </summary>
public enum RoomTypes { Queen, Control, Workshop, Production, Laboratory, Security,
    ROOM_TYPE_QUEEN = Queen, ROOM_TYPE_CONTROL = Control, ROOM_TYPE_WORKSHOP = Workshop, ROOM_TYPE_PRODUCTION = Production,
    ROOM_TYPE_LABORATORY = Laboratory, ROOM_TYPE_SECURITY = Security, ROOM_TYPE_HOSPITAL = 6, ROOM_TYPE_SCOUTING_LOCATION = 7, ROOM_TYPE_NONE = -1 }
public enum BuildingParts { Workshop, Entrance, Energogel, Repair, Grill, Management, HospitalMan, HospitalWoman, ResearchStation, Queen }
/// <summary>
/// The rocket classes move only in Game; any other state pauses their velocity, and MyRocket's
/// explosion growth waits too.
/// </summary>
public enum States { Startgame, Game, Options, MenuSelection, MenuAchievement, MenuScienceLevel, MenuCompleteEvent, MenuGameover, MenuGameFinish, MenuGameFinish2, MenuGameFinish3, MenuAnnouncement, MenuInformation, MenuInstruction, Tutorial, MenuEvent, MenuControlMarket, MenuSecretLocationFound, MenuMinigameRocket, MenuMinigameRocket2, GoToMainMenu, Menu, MainMenu, Credits }
public enum SkyboxStates { CleanSky, Thundercloud, Spacebattle }
/// <summary>
/// A Double rocket splits into two Normal ones below a height line (EnemyRocket.Update).
/// </summary>
public enum EnemyRocketType {Normal, Double}
// Active is the working state, the same as Normal.
public enum RoomStates { Normal, Broken, Researching, Active = Normal }
// Resources and Stats carry the STAT_* ids of the same things, so SetStat, CheckStat and GetStatText serve both.
public enum Resources { Energogel = GameManager.STAT_ENERGOGEL, Crystals = GameManager.STAT_CRYSTALS, Biomaterial = GameManager.STAT_BIOMATERIAL, Parts = GameManager.STAT_PARTS }
/// <summary>
/// Because both enums use the same ids, a cast such as (Stats)Resources.Crystals gives
/// Stats.Crystals, id 21.
/// </summary>
public enum Stats { Energogel = GameManager.STAT_ENERGOGEL, Crystals = GameManager.STAT_CRYSTALS, Biomaterial = GameManager.STAT_BIOMATERIAL, Parts = GameManager.STAT_PARTS,
    Locations = GameManager.STAT_SCOUTING_LOCATION, RoomBroken = GameManager.STAT_ROOM_BREAK, MaxBee = GameManager.STAT_WOUNDED_BEE, BeePlus = GameManager.STAT_BEE,
    EventOnly = GameManager.STAT_EVENT_ONLY }
// Characters 0..6 are the rooms' (BeeGirlPanel.SetGirlByRoom); BeePeople follows them.
public enum Beegirls { BeePeople = 7 }
// Bonus icons by the stat id of the bonus (BonusPrefabScript.GetIconText).
public enum ScenarioTextReplacers { ResourceCount = GameManager.STAT_ENERGOGEL_PRODUCTION, BeeCount = GameManager.STAT_BEE, WoundedCount = GameManager.STAT_WOUNDED_BEE,
    /// <summary>
    /// All fifteen values are distinct, so a stat id casts to at most one name; ids not listed cast
    /// to a value with no name.
    /// </summary>
    Part = GameManager.STAT_ROOM_REPAIR_COST, Superpart = GameManager.STAT_ROOM_UPGRADE_COST, Archetype = GameManager.STAT_RESEARCH_COST,
    ArchetypePart = GameManager.STAT_BEE_CREATE_COST, WeightedArchetype = GameManager.STAT_CREATE_NEW_BEE_PROCESS, Defense = GameManager.STAT_HIVE_SHIELD_MAX,
    EnergyCount = GameManager.STAT_HIVE_POWER, Storage = GameManager.STAT_BEE_CARRY_WEIGHT, SensorUse = GameManager.STAT_SCOUTING_RADAR,
    SensorOfsset = GameManager.STAT_CHANCE_FIND_LOCATION, EnergogelCount = GameManager.STAT_NEED_ENERGOGEL, EnergogelCost = GameManager.STAT_CRYSTALS_FOR_ENERGOGEL }
/// <summary>
/// Holds only None (0).
/// </summary>
public enum UnitNames { None }
public enum TextStyle { Normal, Upper, Lower }
public class GameManager
{
    #region consts
    /// <summary>
    /// Plain integers; how and where these costs are charged is left to the code that reads them.
    /// </summary>
    public const int COST_ROOM_REPAIR = 200;
    public const int COST_RESEARCH = 200;
    public const int COST_CREATE_BEE = 500;
    public const int ACTIVE_INGAME_ACHIEVEMENTS_MAX_COUNT = 4;
    public const int MAX_SCOUTING_LOCATIONS_COUNT = 3;
    public const int MARKET_IN_DAYS_COUNT = 5;

    /// <summary>
    /// The ids run from 1 to 86, with no 26 and no repeats. Resources, Stats and
    /// ScenarioTextReplacers take their values from these, so changing a constant also changes
    /// those enum values.
    /// </summary>
    public const int STAT_SCIENCE_LEVEL = 1;
    public const int STAT_BEE = 2;
    public const int STAT_WOUNDED_BEE = 3;
    public const int STAT_ENERGOGEL = 4;
    public const int STAT_ENERGOGEL_PRODUCTION = 5;
    public const int STAT_ROOM_HOSPITAL = 6;
    public const int STAT_NEW_EVENT = 7;
    public const int STAT_HEALING_PROCESS = 8;
    public const int STAT_RESEARCH_PROCESS = 9;
    public const int STAT_ROOM_RANDOM_BREAK = 10;
    public const int STAT_ROOM_QUEEN = 11;
    public const int STAT_ROOM_CONTROL = 12;
    public const int STAT_ROOM_WORKSHOP = 13;
    public const int STAT_ROOM_PRODUCTION = 14;
    public const int STAT_ROOM_LABORATORY = 15;
    public const int STAT_ROOM_SECURITY = 16;
    public const int STAT_SCOUTING_RADAR = 17;
    public const int STAT_SECOND_EVENT = 18;
    public const int STAT_SCOUTING_LOCATION = 19;
    public const int STAT_HIVE_SHIELD_MAX = 20;
    public const int STAT_CRYSTALS = 21;
    public const int STAT_BEE_CARRY_WEIGHT = 22;
    public const int STAT_COMPLETED_EVENT = 23;
    public const int STAT_NEED_ENERGOGEL = 24;
    public const int STAT_CHANCE_FIND_LOCATION = 25;
    public const int STAT_BEE_CREATE = 27;
    public const int STAT_EVENT_AFTER_DAY = 28;
    public const int STAT_MY_WOUNDED_BEE = 29;
    public const int STAT_BIOMATERIAL = 30;
    public const int STAT_PARTS = 31;
    public const int STAT_ROOM_REPAIR_COST = 32;
    public const int STAT_RESEARCH_COST = 33;
    public const int STAT_BEE_CREATE_COST = 34;
    public const int STAT_COMPLETED_EVENT_IN_X_DAYS_AFTER_OTHER_EVENT = 35;
    public const int STAT_HIVE_POWER = 36;
    public const int STAT_ROOM_BREAK = 37;
    public const int STAT_ROOM_REPAIR = 38;
    public const int STAT_CRYSTALS_FOR_ENERGOGEL = 39;
    public const int STAT_ROOM_UPGRADE_COST = 40;
    public const int STAT_COMPLETED_RESEARCH = 41;
    public const int STAT_SPENT_CRYSTALS = 42;
    public const int STAT_SPENT_PARTS = 43;
    public const int STAT_BEE_HEALED = 44;
    public const int STAT_COMPLETED_RESEARCH_COUNT = 45;
    public const int STAT_FIND_LOCATIONS_COUNT = 46;
    public const int STAT_N_DAYS_BEFORE_SCENARIO_EVENT = 47;
    public const int STAT_RESOURCES_COLLECTED_COUNT = 48;
    public const int STAT_SHIELD_DAMAGE = 49;
    public const int STAT_BATTLE_COUNT = 50;
    public const int STAT_SURVIVE_DAYS = 51;
    public const int STAT_SPENT_BIOMATERIAL = 52;
    public const int STAT_GAME_OVER_COUNT = 53;
    public const int STAT_GOAL_ADD = 54;
    public const int STAT_RANDOM_RESEARCHS_ADDED = 55;
    public const int STAT_ROOM_UPGRADE_COUNT = 56;
    public const int STAT_ROOM_UPGRADE_2_LVL_COUNT = 57;
    public const int STAT_GOAL_X_COMPLETE = 58;
    public const int STAT_ARTIFACT_ADD = 59;
    public const int STAT_CONDITION_X_COMPLETED = 60;
    public const int STAT_SCENARIO_EVENT_COMPLETED = 61;
    public const int STAT_SCENARIO_EVENT_NOT_COMPLETED = 62;
    public const int STAT_NEW_SCENARIO_EVENT = 63;
    public const int STAT_ARTIFACT_COPY_KNOWN = 64;
    public const int STAT_EVENT_IN_X_DAYS = 65;
    public const int STAT_MINIGAME_ROCKET_START = 66;
    public const int STAT_ARTIFACT_REMOVE = 67;
    public const int STAT_CREATE_NEW_BEE_PROCESS = 68;
    public const int STAT_ROOM_AUTOUPGRADE = 69;
    public const int STAT_BEE_AUTOHEALING = 70;
    public const int STAT_HIVE_SHIELD = 71;
    public const int STAT_ITEMS_USED = 72;
    public const int STAT_RANDOM_ITEM_ADD = 73;
    public const int STAT_MARKET_ACTIVATE = 74;
    public const int STAT_HAS_MARKET = 75;
    public const int STAT_TRADE_REPUTATION_ADD = 76;
    public const int STAT_SHIELD_REPAIR = 77;
    public const int STAT_GOAL_X_INACTIVE = 78;
    public const int STAT_GOAL_X_ACTIVE = 79;
    public const int STAT_HAVE_ARTIFACT = 80;
    public const int STAT_HAVE_NOT_ARTIFACT = 81;
    public const int STAT_SCENARIO_RESTART = 82;
    public const int STAT_SCENARIO_SHIP_DAMAGE = 83;
    public const int STAT_SCENARIO_NEW_CHAPTER = 84;
    public const int STAT_RANDOM_EVENT_BLOCK = 85;
    // Marks a scenario event that opens right away after a battle result (ResultPanel); it changes nothing itself.
    public const int STAT_EVENT_ONLY = 86;
    

    /// <summary>
    /// Passed to CanvasGame.PlaySound; 8 to 13 are the rocket minigame sounds used by Cannon,
    /// EnemyRocket and MyRocket.
    /// </summary>
    public const int SOUND_BUTTON_CLICK_UPGRADE = 0;
    public const int SOUND_BUTTON_CLICK_ANSWERS = 1;
    public const int SOUND_BUTTON_CLICK_CLOSE = 2;
    public const int SOUND_BUTTON_CLICK_ADD_BEE = 3;
    public const int SOUND_BUTTON_CLICK_MODERNIZATION = 4;
    public const int SOUND_BUTTON_CLICK_ACHIEVEMENT = 5;
    public const int SOUND_BUTTON_CLICK_CREATE_BEE = 6;
    public const int SOUND_BUTTON_CLICK_START_RESEARCH = 7;
    
    public const int SOUND_MINIGAMEROCKET_SHOT = 8;
    public const int SOUND_MINIGAMEROCKET_EXPLOSIVE1 = 9;
    public const int SOUND_MINIGAMEROCKET_LOSE = 10;
    public const int SOUND_MINIGAMEROCKET_NEUTRAL = 11;
    public const int SOUND_MINIGAMEROCKET_WIN = 12;
    public const int SOUND_MINIGAMEROCKET_EXPLOSIVE2 = 13;

    /// <summary>
    /// Separate id range from the sounds, so MUSIC_MAIN and SOUND_BUTTON_CLICK_UPGRADE are both 0.
    /// </summary>
    public const int MUSIC_MAIN = 0;
    public const int MUSIC_BATTLE_ROCKET = 1;

    #endregion

    #region public fields
    // заполняем из языкового файла
    public static Dictionary<string, Dictionary<string, string>> LocalizeText { get; set; }
    public static Dictionary<int, GameScenarioGoals> GameScenarioGoalsText { get; set; }
    public static Dictionary<int, GameScenarioEvents> GameScenarioEventsText { get; set; }
    public static Dictionary<int, GameEvents> GameEventsText { get; set; }
    public static Dictionary<int, LocationInfoScript> LocationsInfo { get; set; }
    public static Dictionary<int, GameResearches> GameResearchsText { get; set; }
    public static Dictionary<int, Dictionary<int, GameRoomLevels>> GameRoomLevelsText { get; set; }
    public static Dictionary<int, Dictionary<int, IngameAchievements>> IngameAchievementsText { get; set; }
    public static Dictionary<int, GameMarket> GameMarketText { get; set; }
    public static Dictionary<int, GameRoomLevels> GameItemsText { get; set; }
    public static string Language { get; set; }
    
    public static bool IsLoaded { get; set; }
    /// <summary>
    /// Used by every counter setter and by the rocket classes; while it is null, those setters
    /// throw NullReferenceException after the field has already been written.
    /// </summary>
    public static GameCanvas CanvasGame { get; set; }
    public static bool MenuMoving { get; set; }
    public static bool MenuClosing { get; set; }

    //Modes
    public static GameModes GameMode { get; set; }
    public static GameDifficultys GameDifficulty { get; set; }
    // Состояние игры
    public static States GameState { get; set; }
    public static States OldGameState { get; set; }

    // Громкость в игре
    public static float MusicVolume { get; set; }
    public static float TrackVolume { get; set; }
    public static float SoundVolume { get; set; }

    // Настройки разрешения экрана
    public static int ScreenWidth { get; set; }
    public static int ScreenHeight { get; set; }
    public static float ScreenSize { get; set; }
    public static float ScreenRatio { get; set; }
    public static float ScreenRatioX { get; set; }
    public static float ScreenRatioY { get; set; }
    public static Vector2 ScreenBattleCoord { get; set; }
    public static int ScreenRefreshRate { get; set; }
    public static bool FullScreen { get; set; }

    //Tutorial
    public static bool Tutorial { get; set; }
    public static bool FreeBeesRemind { get; set; }
    public static int TutorialPhase { get; set; } 

    public static bool ClickRMB { get; set; }
    
    public static bool GameOver { get; set; }
    public static int TouchRoomNum { get; set; }

    public static bool LongTapActive { get; set; }
    public static bool BlockInput { get; set; }
    #endregion

    #region GameValues in core
    private static int maxBeeCount;
    private static int beeCount;
    private static int energogelCount;
    private static float crystalsCount;
    private static float biomaterialCount;
    private static float partsCount;
    private static int dayNum;
    // заполняем из сейва
    public static int MaxBeeCount
    {
        get
        {
            return maxBeeCount;
        }
        set
        {
            maxBeeCount = value;
            CanvasGame.GetInterfacePanel().SetBee();
        }
    }

    public static int BeeCount
    {
        get
        {
            return beeCount;
        }
        set
        {
            beeCount = value;
            CanvasGame.GetInterfacePanel().SetBee();
        }
    }

    public static int EnergogelCount
    {
        get
        {
            return energogelCount;
        }
        set
        {
            energogelCount = value;
            CanvasGame.GetInterfacePanel().SetEnergogel();
        }
    }

    /// <summary>
    /// Crystals, biomaterial and parts are floats, while bees, energogel and days are ints.
    /// </summary>
    public static float CrystalsCount
    {
        get
        {
            return crystalsCount;
        }
        set
        {
            crystalsCount = value;
            CanvasGame.GetInterfacePanel().SetCrystals();
        }
    }
    public static float BiomaterialCount
    {
        get
        {
            return biomaterialCount;
        }
        set
        {
            biomaterialCount = value;
            CanvasGame.GetInterfacePanel().SetBiomaterial();
        }
    }

    public static float PartsCount
    {
        get
        {
            return partsCount;
        }
        set
        {
            partsCount = value;
            CanvasGame.GetInterfacePanel().SetParts();
        }
    }
    public static int DayNum
    {
        get
        {
            return dayNum;
        }
        set
        {
            dayNum = value;
            CanvasGame.GetInterfacePanel().SetDay();
        }
    }

    // сценарии
    public static int CurrentScenarioEventNum { get; set; }
    public static int CurrentScenarioChapterNum { get; set; }
    public static bool ScenarioNewChapter { get; set; }
    public static Dictionary<int, int> NextScenarioEvents { get; set; }
    public static int DayAfterLastScenarioEvent { get; set; }
    public static int DayAfterLastEvent { get; set; }
    // цели
    public static List<Goal> Goals { get; set; }
    public static bool ScenarioSpaceBattle { get; set; }
    public static bool RandomEventsBlocked { get; set; }
    public static bool ArtifactCopyKnown { get; set; }
    public static bool ScenarioCondition1Completed { get; set; }
    public static List<int> CompletedGoals { get; set; }
    public static List<int> Artifacts { get; set; }
    public static int NeedEnergogelForQueen { get; set; }
    public static int NeedEnergogelForBee { get; set; }
    public static float CrystalsForEnergogel { get; set; }

    // данные по комнатам
    // [ключ - номер комнаты = данные по комнате]
    public static Dictionary<RoomTypes, RoomScript> Rooms { get; set; }
    public static List<LocationScript> ScoutingLocations { get; set; }
    // список доступных бонусов
    public static Dictionary<int, List<Bonus>> Bonuses { get; set; }
    // Заполняем из сейва
    // список обработанных событий, чтобы не повторялись [ ключ - номер события = колличество повторений]
    public static Dictionary<int, int> ScenarioEventsCompleted { get; set; }
    public static Dictionary<int, int> EventsCompleted { get; set; }
    // список обработанных случайных событий, которые имели циклы: событие = колличество выполнений цикла
    public static Dictionary<int, int> EventsCompletedCycles { get; set; }
    // список обработанных случайных событий, которые должны выполнится через х дней после предыдущего случайного: событие = кол-во дней
    public static Dictionary<int, int> EventInXDays { get; set; }
    public static Dictionary<int, int> UserItems { get; set; }
    // список исследований, чтобы не повторялись [ ключ - номер исследования ]
    public static List<int> ResearchesCompleted { get; set; }
  
    // список завершённых событий типа сценарий
    public static List<int> ScenarioEvents { get; set; }
    // случайные события по типу комнаты
    public static List<int> RoomEvents { get; set; }
    // случайные события события типа событие комнаты
    public static List<int> RoomResultEvents { get; set; }
    // список исследований вариант 2
    public static List<int> CommonResearches { get; set; }
    // список возможных локаций для разведки
    public static List<int> CommonLocations { get; set; }
    // список случайных событий для создания уникальных случайных событий 
    public static List<int> OldEventTypes { get; set; }
    // Состояния из комнат
    public static float EnergogelProduction { get; set; }
    public static float BeeStatEnergogelProduction { get; set; }
    public static float HiveRadar { get; set; }
    public static float BeeStatPower { get; set; }
    // Состояние защитного щитка улья
    public static int HiveShieldMax { get; set; }
    // Состояние защитного щитка улья
    public static int HiveShield { get; set; }
    // Состояние силы комнаты безопасности
    public static float HivePower { get; set; }
    // Время утераянного щита
    public static int HiveShieldRepair { get; set; }
    // Состояние исследования комнаты лаборатории
    public static int HiveResearching { get; set; }
    // Состояния исследования пчелы
    public static int BeeResearching { get; set; }
    // Состояние лечения комнаты больницы
    public static int HiveHealing { get; set; }
    // Состояние лечения пчелы
    public static int BeeHealing { get; set; }
    // Состояние производительности комнаты мастерской
    public static float BeeCarryWeight { get; set; }
    public static List<WoundedBeeData> WoundedBees { get; set; }
    #endregion

    #region Researches 
    public static int ScienceLevel { get; set; }
    //0-случ,1-улей,2-пчела
    public static int ResearchType { get; set; }

    public static int CurrentResearchStage { get; set; }
    public static int ResearchingScience { get; set; }

    public static int ChanceFindLocation { get; set; }
    
    public static int ProgressResearchNewScience { get; set; }
    #endregion

    #region BeeProduce 
    public static int CurrentProgressCreateNewBee { get; set; }
    public static int NextProgressCreateNewBee { get; set; }
    public static int CreateNewBeeInDays { get; set; }
  
    #endregion

    #region  Market
    public static int MarketFractionReputation { get; set; }
    public static bool HaveMarket { get; set; }
    public static int MarketDay { get; set; }
    public static int RoomAutoUpgrade { get; set; }
    #endregion

    #region space battle
    /// <summary>
    /// Cannon fires only while this is above zero and lowers it by one per shot.
    /// </summary>
    public static int MisslesCount { get; set; }
    /// <summary>
    /// EnemyRocket lowers this by one when a Double rocket splits.
    /// </summary>
    public static int EnemyAllMisslesCount { get; set; }
    /// <summary>
    /// Raised only when a player explosion takes an enemy rocket's life below 1.
    /// </summary>
    public static int EnemyDestroyedMisslesCount { get; set; }
    public static int BattleLossesCount { get; set; }
    public static int LocationNotFoundDaysCount { get; set; }
    public static int BattleLastDaysCount { get; set; }
    public static bool SecretLocationFound { get; set; }
    public static int EnemyBattleShipMinClass { get; set; }
    public static int EnemyBattleShipMaxClass { get; set; }
    public static int EnemyBattleShipClass { get; set; }
    public static bool BattleEvent { get; set; }
    public static bool NewBeeCreatedEvent { get; set; }

    public static Dictionary<int, int> BattleEnemyShip { get; set; }
    public static Dictionary<int, int> BattleEnemyRace { get; set; }
    public static Dictionary<int, int> BattleEnemyText { get; set; }
    public static Dictionary<int, int> BattleEnemyRaceShip { get; set; }
    public static Dictionary<int, int> BattleEnemyFinish { get; set; }
    #endregion

    #region Achievements
    public static int BeeBornCount { get; set; }
    public static int EnergogelProduced { get; set; }
    public static int SpaceBattlesCount { get; set; }
    #endregion
}
