/*
 * Loads the game's text tables from a data folder and builds the whole scene in code. Load starts
 * the Steam client with the achievement names, then hands Build to the engine's scene loader, so
 * every object is made inside that callback. Build makes the root objects and the canvas panels
 * through the Build helpers, then sets the canvas's and controller's references by reflection,
 * then wires room and location pointer events. The last step needs BuildGamePanel to have filled
 * the controller's Rooms and Locations lists first. The helpers at the end share one reflection
 * path: Set, Get and Field reach fields by name; Fill, Part and Add make child objects for unset
 * references; Wire, OnPointer and ToolTip add persistent listeners by method name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The game's scene, built in code the way the scene file holds it: the camera and event system, the
/// profile, the text tables, Steam, the canvas with its panels (inactive until the game opens them),
/// the game controller with the tutorial, the rooms and location views, the rocket minigame and the
/// prefabs. References the scene sets by hand are set here; every other reference gets a child object
/// carrying the needed component. Buttons and event triggers call their handlers as the Inspector
/// wires them. Art is blank placeholders.
/// </summary>
public class HiveScene
{
    // The Steam app of this game and its achievements (SteamStatsAndAchievements.Achievement).
    public const uint STEAM_APP_ID = 480;

    /// <summary>
    /// These four are set only inside Build and BuildLangSystem, so they stay null until the scene
    /// loader has run the Build callback.
    /// </summary>
    public GameCanvas Canvas;
    public GameController Controller;
    public LangSystem Lang;
    public ShowcaseVideoPlayer Showcase;

    /// <summary>
    /// Transform of the inactive "Prefabs" object. Prefab, EnemyRocketPrefab and the player rocket
    /// in BuildMinigame parent under it, so Build sets it before any panel builder runs.
    /// </summary>
    private Transform _prefabs;

    /// <summary>
    /// The default data folder is "data" under the application's base directory; the overload below
    /// reads every text table from there.
    /// </summary>
    public static HiveScene Load()
    {
        return Load(Path.Combine(AppContext.BaseDirectory, "data"));
    }

    public static HiveScene Load(string dataDir)
    {
        // Fifteen achievement names, matching the fifteen "Achievement_" sprites Build gives the
        // controller.
        var achievements = new string[15];
        for (int i = 0; i < achievements.Length; i++)
        {
            // Numbering starts at one: i = 0 gives "ACH_1" and i = 14 gives "ACH_15".
            achievements[i] = "ACH_" + (i + 1);
        }
        // Steam is started with the app id and the names before any scene object exists, including
        // the SteamManager and SteamStatsAndAchievements that Build adds.
        SteamClientStandIn.Start(STEAM_APP_ID, achievements);
        var scene = new HiveScene();
        // Build runs as the loader's callback, and the instance is returned once LoadScene
        // returns; its public fields hold their values only after the callback has run.
        Engine.LoadScene(() => scene.Build(dataDir));
        return scene;
    }

    private void Build(string dataDir)
    {
        var camera = new GameObject("Main Camera");
        // The MainCamera tag is what Unity's Camera.main looks up.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // At z = -10 the camera looks along +z toward the objects at z = 0.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var prefabs = new GameObject("Prefabs");
        // Deactivated before anything is parented under it, so the templates made by Prefab and
        // the rocket builders never become active in the hierarchy themselves.
        prefabs.SetActive(false);
        _prefabs = prefabs.transform;

        new GameObject("SaveLoad").AddComponent<SaveLoadScript>();
        // Must run before the settings panel is built, which is given the Lang reference this call
        // sets.
        BuildLangSystem(dataDir);
        var steam = new GameObject("Steam");
        steam.AddComponent<SteamManager>();
        steam.AddComponent<SteamStatsAndAchievements>();

        var canvasGo = UI("Canvas", null);
        Canvas = canvasGo.AddComponent<GameCanvas>();
        var canvas = canvasGo.transform;
        var controllerGo = new GameObject("GameController");
        Controller = controllerGo.AddComponent<GameController>();
        // The tutorial shares the controller's object; BuildTutorial fills its references later in
        // Build.
        var tutorial = controllerGo.AddComponent<Tutorial>();

        // Order matters: the interface panel is made before the room panel and the bee girl panel,
        // which wire tooltips to it, and the game panel fills the controller's Rooms and Locations
        // that the loops further down read.
        var achievementsPanel = BuildAchievementsPanel(canvas);
        var gamePanel = BuildGamePanel(canvas);
        var interfacePanel = BuildInterfacePanel(canvas);
        var roomPanel = BuildRoomPanel(canvas, interfacePanel);
        var minigame = BuildMinigame(canvas);

        var lowPanel = UI("InterfaceLowPanel", canvas, false);
        // The trailing true is passed to EndDayButton as its call argument.
        Wire(Label(UI<Button>("EndDayButton", lowPanel.transform), "END_TURN").onClick, interfacePanel, "EndDayButton", true);
        Wire(Label(UI<Button>("MenuButton", lowPanel.transform), "MENU").onClick, interfacePanel, "MenuButton");
        var artifactsButton = Label(UI<Button>("ArtifactsButton", lowPanel.transform), "ARTIFACTS");
        Wire(artifactsButton.onClick, interfacePanel, "ArtifactsButton");
        // Set here rather than by Fill: BuildInterfacePanel skips ArtifactsGO so that it points at
        // this lower-bar button.
        interfacePanel.ArtifactsGO = artifactsButton.gameObject;

        var upgradePanel = UI<UpgradePanel>("UpgradePanel", canvas, false);
        var upgradeButton = Label(UI<Button>("BtnUpgradeRoom", upgradePanel.transform), "UPGRADE");
        // Set before Fill so that Fill sees the field as set and does not make a second upgrade
        // button.
        Set(upgradePanel, "BtnUpgradeRoom", upgradeButton);
        // UpgradeButton's CG field gets a CanvasGroup on the same object as the button.
        Set(upgradeButton.gameObject.AddComponent<UpgradeButton>(), "CG", upgradeButton.gameObject.AddComponent<CanvasGroup>());
        Wire(upgradeButton.onClick, upgradePanel, "UpgradeRoomButton");
        CloseButton(upgradePanel.transform, "UpgradeCloseButton", upgradePanel, "PanelCloseButton");
        Fill(upgradePanel);

        var resultPanel = UI<ResultPanel>("ResultPanel", canvas, false);
        // InformPanel is set as a transform carrying a ContentSizeFitter before Fill, which would
        // otherwise give it a bare child.
        Set(resultPanel, "InformPanel", UI<ContentSizeFitter>("InformPanel", resultPanel.transform).transform);
        Fill(resultPanel);
        // CloseButton exists only after Fill, so this Get must follow it; the button is added on
        // that object and calls SetCloseButton with true.
        Wire(Get<RectTransform>(resultPanel, "CloseButton").gameObject.AddComponent<Button>().onClick, resultPanel, "SetCloseButton", true);

        var eventsPanel = BuildEventsPanel(canvas);
        var assistantPanel = BuildAssistantPanel(canvas);
        var beeGirlPanel = BuildBeeGirlPanel(canvas, interfacePanel);

        var goalPanel = UI<GoalPanel>("GoalPanel", canvas, false);
        Fill(goalPanel);
        // BtnCompleteGoal is made by Fill, so the wiring has to come after it.
        Wire(Get<Button>(goalPanel, "BtnCompleteGoal").onClick, goalPanel, "CompleteGoalButton");
        CloseButton(goalPanel.transform, "GoalCloseButton", goalPanel, "PanelCloseButton");

        var artifactsPanel = UI<ArtifactsPanel>("ArtifactsPanel", canvas, false);
        // Eight slots, named "Artifact0" to "Artifact7".
        Set(artifactsPanel, "Artifacts", Children(artifactsPanel.transform, "Artifact", 8));
        Fill(artifactsPanel);
        CloseButton(artifactsPanel.transform, "ArtifactsCloseButton", artifactsPanel, "PanelCloseButton");

        var creditsPanel = UI<CreditsPanel>("CreditsPanel", canvas, false);
        Fill(creditsPanel);
        var settingsPanel = UI<SettingsPanel>("SettingsPanel", canvas, false);
        // The settings panel gets the shared LangSystem instead of a child that Fill would make.
        Set(settingsPanel, "LangSystem", Lang);
        Fill(settingsPanel);
        // FlagButton is an Image that Fill made; the Button added on it calls Lang's SwitchButton
        // with true.
        Wire(Get<Image>(settingsPanel, "FlagButton").gameObject.AddComponent<Button>().onClick, Lang, "SwitchButton", true);
        // The settings close button hides the panel's object directly with SetActive(false)
        // instead of calling a panel handler.
        CloseButton(settingsPanel.transform, "SettingsCloseButton", settingsPanel.gameObject, "SetActive", false);
        var sciencePanel = UI<SciencePanel>("SciencePanel", canvas, false);
        Fill(sciencePanel);
        CloseButton(sciencePanel.transform, "SciencesCloseButton", sciencePanel, "PanelCloseButton");
        var newChapterPanel = UI<NewChapterPanel>("NewChapterPanel", canvas, false);
        Fill(newChapterPanel);
        CloseButton(newChapterPanel.transform, "NewChapterCloseButton", newChapterPanel, "PanelCloseButton");
        var completeAchievementPanel = UI<CompleteAchievementPanel>("CompleteAchievementPanel", canvas, false);
        // Three border sprites, "Border_0" to "Border_2".
        Set(completeAchievementPanel, "SpriteBorders", Sprites("Border_", 3));
        Fill(completeAchievementPanel);
        // The panel writes its own tooltip text, and the interface panel shows and hides the
        // tooltip.
        ToolTip(completeAchievementPanel.gameObject, completeAchievementPanel, "SetToolTipText", interfacePanel);

        // The main menu is built after the panels it opens and is left active.
        var mainMenu = BuildMainMenu(canvas, achievementsPanel.gameObject, settingsPanel.gameObject, creditsPanel.gameObject);
        BuildTutorial(canvas, tutorial);

        var soundSource = UI<AudioSource>("SoundSource", canvas);
        var musicSource = UI<AudioSource>("MusicSource", canvas);
        var sounds = new List<AudioClip>();
        // Fourteen sound clips, "Sound_0" to "Sound_13", in that order in the Sounds list.
        for (int i = 0; i < 14; i++)
        {
            sounds.Add(new AudioClip("Sound_" + i));
        }
        Set(Canvas, "SoundSource", soundSource);
        Set(Canvas, "MusicSource", musicSource);
        Set(Canvas, "Sounds", sounds);
        // The main music comes first and the rocket battle music second.
        Set(Canvas, "Musics", new List<AudioClip> { new AudioClip("MusicMain"), new AudioClip("MusicBattleRocket") });
        Canvas.Fonts = new List<Font> { new Font("KoreanFont") };
        Canvas.TMPFonts = new List<TMP_FontAsset> { new TMP_FontAsset("KoreanFont SDF") };
        // Set uses FieldInfo.SetValue, which throws ArgumentException when a value does not fit
        // the field's type; that is why some panels are passed as their script and others as their
        // GameObject.
        Set(Canvas, "InterfacePanel", interfacePanel);
        Set(Canvas, "InterfaceLowPanel", lowPanel);
        Set(Canvas, "BeeGirlPanel", beeGirlPanel);
        Set(Canvas, "MinigameMisslesPanel", minigame);
        Set(Canvas, "EventsPanel", eventsPanel);
        Set(Canvas, "AssistantPanel", assistantPanel);
        Set(Canvas, "UpgradePanel", upgradePanel);
        Set(Canvas, "ResultsPanel", resultPanel);
        Set(Canvas, "RoomPanel", roomPanel.gameObject);
        Set(Canvas, "SettingsPanel", settingsPanel.gameObject);
        Set(Canvas, "SciencePanel", sciencePanel);
        Set(Canvas, "NewChapterPanel", newChapterPanel);
        Set(Canvas, "CompleteAchievementPanel", completeAchievementPanel);
        // The menu and market panels have no script of their own, only a close button.
        var menuPanel = UI("MenuPanel", canvas, false);
        CloseButton(menuPanel.transform, "MenuCloseButton", interfacePanel, "MenuCloseButton");
        Set(Canvas, "MenuPanel", menuPanel);
        var marketPanel = UI("MarketPanel", canvas, false);
        // The market close button hides the panel with SetActive(false), as the settings panel's
        // does.
        CloseButton(marketPanel.transform, "MarketCloseButton", marketPanel, "SetActive", false);
        Set(Canvas, "MarketPanel", marketPanel);
        Set(Canvas, "MainMenuPanel", mainMenu);
        Set(Canvas, "IngameAchievementsPanel", achievementsPanel.gameObject);
        Set(Canvas, "GoalPanel", goalPanel.gameObject);
        Set(Canvas, "GamePanel", gamePanel);
        Set(Canvas, "ArtifactsPanel", artifactsPanel.gameObject);

        // A click on a room or a found location opens it in the room panel, a right click moves all
        // its bees; a room knows when the pointer is over it, a location shows its name.
        foreach (var room in Get<List<RoomScript>>(Controller, "Rooms"))
        {
            // The room type cast to int is the argument that tells RoomPanel which room was
            // clicked.
            Wire(room.Normal.AddComponent<Button>().onClick, roomPanel, "SetRoom", (int)room.RoomType);
            OnPointer(room.Normal, EventTriggerType.PointerClick, roomPanel, "ReturnAllBee", (int)room.RoomType);
            OnPointer(room.Normal, EventTriggerType.PointerEnter, roomPanel, "RoomTouchOn", (int)room.RoomType);
            OnPointer(room.Normal, EventTriggerType.PointerExit, roomPanel, "RoomTouchOff", (int)room.RoomType);
        }
        var locations = Get<List<RoomScript>>(Controller, "Locations");
        for (int i = 0; i < locations.Count; i++)
        {
            // Every location has the type ROOM_TYPE_SCOUTING_LOCATION, so a location is told apart
            // by its index i in the list instead of its type.
            Wire(locations[i].Normal.AddComponent<Button>().onClick, roomPanel, "SetLocation", i);
            OnPointer(locations[i].Normal, EventTriggerType.PointerClick, roomPanel, "ReturnAllBeeFromLocation", i);
            OnPointer(locations[i].Normal, EventTriggerType.PointerEnter, interfacePanel, "SetToolTipLocation", i);
            OnPointer(locations[i].Normal, EventTriggerType.PointerExit, interfacePanel, "DisableToolTip");
        }

        var sprites = new List<Sprite>();
        // The list order fixes the indices: 0 to 4 are the locations (400 by 300), 5 and 6 the
        // stub backgrounds, 7 to 21 the fifteen achievements, and 22 and 23 the items, 24 sprites
        // in all. For example, "Achievement_1" sits at index 7.
        for (int i = 1; i <= 5; i++) sprites.Add(new Sprite("Location_" + i, 400f, 300f));
        for (int i = 1; i <= 2; i++) sprites.Add(new Sprite("StubBG" + i));
        for (int i = 1; i <= 15; i++) sprites.Add(new Sprite("Achievement_" + i));
        for (int i = 1; i <= 2; i++) sprites.Add(new Sprite("Item_" + i));
        Set(Controller, "Sprites", sprites);

        // The showcase video lives outside the canvas; its gameplay systems list holds the canvas
        // object.
        var showcaseGo = new GameObject("ShowcaseVideo");
        Showcase = showcaseGo.AddComponent<ShowcaseVideoPlayer>();
        var video = UI("Video", showcaseGo.transform);
        video.AddComponent<RawImage>();
        // The VideoPlayer shares the "Video" object with a RawImage.
        Showcase.videoPlayer = video.AddComponent<VideoPlayer>();
        Showcase.videoPlayer.clip = new VideoClip("Showcase");
        Showcase.videoVisualization = video;
        Showcase.gameplaySystems = new List<GameObject> { canvasGo };
        Showcase.waitDelay = 60f;
    }

    private void BuildLangSystem(string dataDir)
    {
        Lang = new GameObject("LangSystem").AddComponent<LangSystem>();
        // Flag sprites in this order: index 0 is ru_RU and index 1 is en_US.
        Set(Lang, "flags", new List<Sprite> { new Sprite("Flag_ru_RU"), new Sprite("Flag_en_US") });
        // Pairs of a LangSystem field name and a file base name under dataDir: even entries name
        // the field, odd entries the file. The count must stay even, or files[i + 1] runs past the
        // end.
        var files = new[] { "TextFile", "Text", "ScenarioGoalsFile", "ScenarioGoals", "ScenarioEventsFile", "ScenarioEvents",
            "ScenarioEventsAnswerFile", "ScenarioEventsAnswers", "EventsFile", "Events", "EventsAnswerFile", "EventsAnswers",
            "LocationsFile", "Locations", "ResearchFile", "Researches", "RoomLevelsFile", "RoomLevels",
            "IngameAchievementsFile", "IngameAchievements", "MarketFile", "Market", "ItemsFile", "Items" };
        // i = 0 reads "Text.txt" into TextFile, i = 2 reads "ScenarioGoals.txt" into
        // ScenarioGoalsFile, and so on for 12 tables.
        for (int i = 0; i < files.Length; i += 2)
        {
            // File.ReadAllText throws FileNotFoundException when a table is missing, which stops
            // Build.
            var asset = new TextAsset(File.ReadAllText(Path.Combine(dataDir, files[i + 1] + ".txt")));
            // The asset is named after the file base name, for example "Text".
            asset.name = files[i + 1];
            Set(Lang, files[i], asset);
        }
    }

    private GameObject BuildMainMenu(Transform canvas, GameObject achievementsPanel, GameObject settingsPanel, GameObject creditsPanel)
    {
        var mainMenu = UI("MainMenuPanel", canvas);
        // A new game for each mode: the button chooses the mode, then the bonus achievements open.
        foreach (var (name, key, mode) in new[] { ("NewGameButton", "NEW_GAME", GameModes.Story), ("NewScenarioButton", "NEW_SCENARIO", GameModes.Scenario_1) })
        {
            var newGame = Label(UI<Button>(name, mainMenu.transform), key);
            Wire(newGame.onClick, Controller, "SetGameMode", (int)mode);
            // Both listeners sit on the same onClick, so one click sets the mode and also opens
            // the achievements panel.
            Wire(newGame.onClick, achievementsPanel, "SetActive", true);
        }
        Wire(Label(UI<Button>("SettingsButton", mainMenu.transform), "SETTINGS").onClick, settingsPanel, "SetActive", true);
        var credits = Label(UI<Button>("CreditsButton", mainMenu.transform), "CREDITS");
        Wire(credits.onClick, creditsPanel, "SetActive", true);
        // Credits opens the credits panel and hides the main menu in one click.
        Wire(credits.onClick, mainMenu, "SetActive", false);
        return mainMenu;
    }

    private IngameAchievementsPanel BuildAchievementsPanel(Transform canvas)
    {
        var panel = UI<IngameAchievementsPanel>("IngameAchievementsPanel", canvas, false);
        var grid = UI<ToggleGroup>("GridPanel", panel.transform);
        Set(panel, "GridPanel", grid.transform);

        // The grid cell template: Toggle is added and set on the script before Fill, so Fill does
        // not make a second one.
        var cell = Prefab("IngameAchievement");
        var toggle = cell.AddComponent<Toggle>();
        var cellScript = cell.AddComponent<IngameAchievementScript>();
        cell.AddComponent<UINavi>();
        Set(cellScript, "Toggle", toggle);
        Fill(cellScript);
        // Changing the cell's toggle calls the cell's SetActiveAchievement.
        Wire(toggle.onValueChanged, cellScript, "SetActiveAchievement");
        Set(panel, "IngameAchievementPrefab", cell);

        // Activate shows with the chosen achievement's details.
        var activate = UI<Button>("ActivateButton", Part(panel, "ActiveAchievementPanel", panel.transform, "ActiveAchievementIcon", "ActiveAchievementIconBorder", "ActiveAchievementDescription"));
        Wire(activate.onClick, panel, "AchievementActivateButton");
        Set(panel, "ActivateButton", activate.gameObject);
        // Both captions sit under the Activate button, so the panel can show one of them at a
        // time.
        Set(panel, "ActivateText", Caption(activate.transform, "ActivateText", "ACTIVATE"));
        Set(panel, "DeactivateText", Caption(activate.transform, "DeactivateText", "DEACTIVATE"));
        var apply = Label(UI<Button>("ApplyBtn", panel.transform), "APPLY");
        Wire(apply.onClick, panel, "ApplyButton");
        Set(panel, "ApplyBtn", apply.gameObject);
        // Up and down lead from one button to the other, also past a hidden or locked Activate; the
        // keys start on Apply. Left and right lead into the grid (IngameAchievementsPanel.Awake).
        Navigation(activate, apply, false);
        Navigation(apply, activate, true);
        Set(panel, "SpriteBorders", Sprites("Border_", 3));
        Fill(panel);
        return panel;
    }

    private GameObject BuildGamePanel(Transform canvas)
    {
        var gamePanel = UI("GamePanel", canvas, false);
        var background = new GameObject("Background");
        background.transform.SetParent(gamePanel.transform, false);
        background.AddComponent<SpriteRenderer>();
        // The background carries a SpriteRenderer and a FonScript with Speed 0.02.
        Set(background.AddComponent<FonScript>(), "Speed", 0.02f);

        var rooms = new List<RoomScript>();
        // One room for each RoomTypes value from 0 up to and including ROOM_TYPE_HOSPITAL; the
        // room type is the loop index.
        for (int i = 0; i <= (int)RoomTypes.ROOM_TYPE_HOSPITAL; i++)
        {
            var room = UI<RoomScript>("Room_" + i, gamePanel.transform);
            room.RoomType = (RoomTypes)i;
            // Only the queen's room is unbreakable.
            room.IsBreakable = room.RoomType != RoomTypes.ROOM_TYPE_QUEEN;
            // Two level images, "LevelImage0" and "LevelImage1".
            Set(room, "RoomLevelImages", Children(room.transform, "LevelImage", 2));
            // Normal is the clickable picture: Build later adds a Button and pointer events on it,
            // and AlphaButtonScript sits beside the Image.
            room.Normal = UI<Image>("Normal", room.transform).gameObject;
            room.Normal.AddComponent<AlphaButtonScript>();
            var decor = UI("Decor", room.Normal.transform);
            decor.AddComponent<Animator>();
            // The decor's AnimStartRandom is given the animation name "Idle".
            Set(decor.AddComponent<AnimStartRandom>(), "AnimName", "Idle");
            // The queen's room holds no bees, so it has no bee buttons; the others' hide with their
            // BeeAddPanel.
            if (room.RoomType == RoomTypes.ROOM_TYPE_QUEEN)
            {
                // The skip list leaves these five fields null; WireButtons below then finds no
                // button for them and wires nothing, so the same call works for every room.
                Fill(room, "BeeAddPanel", "BtnBeeAdd", "BtnBeeRemove", "BtnBeeAddAll", "BtnBeeRemoveAll");
            }
            else
            {
                // Part has to run before Fill: Fill only makes fields that are still null, so
                // doing it the other way round would put the bee controls straight under the room.
                Part(room, "BeeAddPanel", room.transform, "BtnBeeAdd", "BtnBeeRemove", "BtnBeeAddAll", "BtnBeeRemoveAll");
                Fill(room);
            }
            WireButtons(room, "BtnBeeAdd", "BeeAddButton", "BtnBeeRemove", "BeeRemoveButton", "BtnBeeAddAll", "AddAllBeeButton", "BtnBeeRemoveAll", "RemoveAllBeeButton");
            rooms.Add(room);
        }
        Set(Controller, "Rooms", rooms);

        var locations = new List<RoomScript>();
        for (int i = 0; i < GameManager.MAX_SCOUTING_LOCATIONS_COUNT; i++)
        {
            // Locations start inactive; LocationNum holds each location's index in the
            // controller's list.
            var location = UI<RoomScript>("Location_" + i, gamePanel.transform, false);
            location.RoomType = RoomTypes.ROOM_TYPE_SCOUTING_LOCATION;
            Set(location, "LocationNum", i);
            location.Normal = UI<Image>("Normal", location.transform).gameObject;
            // Locations take bees one at a time.
            Part(location, "BeeAddPanel", location.transform, "BtnBeeAdd", "BtnBeeRemove");
            // The "all" buttons are skipped, so WireButtons lists only the single add and remove
            // buttons.
            Fill(location, "BtnBeeAddAll", "BtnBeeRemoveAll");
            WireButtons(location, "BtnBeeAdd", "BeeAddButton", "BtnBeeRemove", "BeeRemoveButton");
            locations.Add(location);
        }
        Set(Controller, "Locations", locations);
        return gamePanel;
    }

    private InterfacePanel BuildInterfacePanel(Transform canvas)
    {
        var panel = UI<InterfacePanel>("InterfacePanel", canvas, false);
        var bonus = Prefab("BonusPrefab");
        var bonusScript = bonus.AddComponent<BonusPrefabScript>();
        Fill(bonusScript);
        // A prefab reaches the tooltip through its own script.
        ToolTip(bonus, bonusScript, "SetToolTipText", bonusScript);
        Set(panel, "BonusPrefab", bonus);
        var goal = Prefab("GoalPrefab");
        var goalScript = goal.AddComponent<GoalPrefabScript>();
        Fill(goalScript);
        // Clicking a goal copy calls OpenGoalWindow on its own script.
        Wire(goal.AddComponent<Button>().onClick, goalScript, "OpenGoalWindow");
        Set(panel, "GoalPrefab", goal);
        // MarketIcon is set by hand before the tooltip loop, which reads it with Get; Fill later
        // leaves it alone because it is no longer null.
        panel.MarketIcon = UI<Button>("MarketIcon", panel.transform);
        Wire(panel.MarketIcon.onClick, panel, "MarketButton");
        Part(panel, "ToolTip", panel.transform, "ToolTipText");
        // The top bar's counters hide with it; hovering a counter or the market explains it.
        var top = Part(panel, "TopPanel", panel.transform, "DayNumText", "EnergogelCount", "CrystalsCount", "BiomaterialCount", "PartsCount", "BeeCount", "NeedHoneyCount");
        // The wounded-bee panel sits inside the top bar, so it hides with it too.
        Part(panel, "WoundedBeePanel", top, "WoundedBeeCount");
        foreach (var (counter, handler) in new[] { ("EnergogelCount", "SetEnergogelToolTipText"), ("CrystalsCount", "SetCrystalsToolTipText"),
            ("BiomaterialCount", "SetBiomaterialToolTipText"), ("PartsCount", "SetPartsToolTipText"), ("BeeCount", "SetBeesToolTipText"), ("MarketIcon", "SetMarketToolTipText") })
        {
            // Get<Component> accepts any component field, since the counters are texts while
            // MarketIcon is a Button.
            ToolTip(Get<Component>(panel, counter).gameObject, panel, handler, panel);
        }
        // ArtifactsGO is the lower bar's Artifacts button.
        Fill(panel, "ArtifactsGO");
        return panel;
    }

    private RoomPanel BuildRoomPanel(Transform canvas, InterfacePanel interfacePanel)
    {
        var panel = UI<RoomPanel>("RoomPanel", canvas, false);
        var root = panel.transform;
        // Eight room icons, "RoomIcon_0" to "RoomIcon_7".
        Set(panel, "RoomIconSprites", Sprites("RoomIcon_", 8));
        // This field takes the button's GameObject; ButtonOf in WireButtons finds the Button on
        // it.
        Set(panel, "BtnUpgradeRoom", Label(UI<Button>("BtnUpgradeRoom", root), "UPGRADE").gameObject);
        // Each part holds its own texts and buttons, so that they hide with it.
        Part(panel, "BeeAddPanel", root, "BtnBeeAdd", "BtnBeeRemove", "BeeCount");
        Part(panel, "ProgressLinePanel", root, "CurrentProgressLine", "NextProgressLine", "CurrentProgressLineValue", "NextProgressLineValue");
        Part(panel, "BtnRepairRoomPanel", root, "BtnRepairRoom", "CostRepairText");
        var point = Part(panel, "ResourcePointPanel", root, "CyclesText", "ResourcesText", "WeightText");
        // Five toggles, "ExtractResource0" to "ExtractResource4", in a group named
        // "ExtractResources"; each passes its index to SetExtractResource.
        Set(panel, "ExtractResourceTypes", Toggles(panel, point, "ExtractResource", 5, "SetExtractResource"));
        Part(panel, "ControlRoomPanel", root, "SensorsValueText", "ChanceValueText", "SensorsProgressLine");
        Part(panel, "HospitalRoomPanel", root, "PatientsValueText", "HealingSpeedValueText", "HospitalEmpty", "BeeHealPanel");
        var laboratory = Part(panel, "LaboratoryRoomPanel", root, "ScienceDescription");
        // The research type toggles go under a ResearchTypesPanel inside the laboratory part.
        var researchTypes = Toggles(panel, Part(panel, "ResearchTypesPanel", laboratory), "ResearchType", 3, "SetResearchType");
        Set(panel, "ResearchTypes", researchTypes);
        for (int i = 0; i < researchTypes.Count; i++)
        {
            // Hovering research type i shows the tooltip key "RESEARCH_TYPE_" + i, for example
            // "RESEARCH_TYPE_0".
            OnPointer(researchTypes[i].gameObject, EventTriggerType.PointerEnter, interfacePanel, "SetToolTip", "RESEARCH_TYPE_" + i);
            OnPointer(researchTypes[i].gameObject, EventTriggerType.PointerExit, interfacePanel, "DisableToolTip");
        }
        Set(panel, "ResearchStages", Toggles(panel, Part(panel, "ResearchStagesPanel", laboratory), "ResearchStage", 3, "SetResearchStage"));
        Part(panel, "BtnResearchRoomPanel", laboratory, "BtnResearchRoom", "CostResearchText");
        Wire(Label(UI<Button>("SciencesButton", laboratory), "SCIENCES").onClick, panel, "OpenSciencesButton");
        Part(panel, "WorkshopRoomPanel", root, "CurrentShieldValueText", "RepairShieldValueText");
        // The create-bee panel is nested inside the incubator panel.
        Part(panel, "BtnCreateBeeRoomPanel", Part(panel, "IncubatorRoomPanel", root), "BtnCreateBeeRoom", "CostCreateBeeText");
        var security = Part(panel, "SecurityRoomPanel", root, "SecurityText");
        Wire(Label(UI<Button>("TrainingFlightButton", security), "TRAINING_FLIGHT").onClick, panel, "RocketBattleTrainingButton");
        var production = Part(panel, "ProductionRoomPanel", root, "ProductionText", "NoItemText", "ItemNameText", "BtnItemUse");
        // The grid that item copies go into, inside the production part.
        Set(panel, "ItemsGrid", UI<ToggleGroup>("ItemsGrid", production).transform);
        foreach (var (button, key) in new[] { ("BtnRepairRoom", "REPAIR"), ("BtnResearchRoom", "RESEARCH"), ("BtnCreateBeeRoom", "CREATE_BEE"), ("BtnItemUse", "USE_ITEM") })
        {
            // These four buttons were made by the Part calls above, so labels can be added only
            // after them; Get<Button> throws InvalidCastException if a field is not typed Button.
            Label(Get<Button>(panel, button), key);
        }
        // Pairs of button field and RoomPanel handler; every listed button exists by now, since
        // the Parts and the upgrade Set above made them.
        WireButtons(panel, "BtnBeeAdd", "BeeAddButton", "BtnBeeRemove", "BeeRemoveButton", "BtnUpgradeRoom", "UpgradeRoomButton", "BtnRepairRoom", "RepairRoomButton",
            "BtnResearchRoom", "ResearchingButton", "BtnCreateBeeRoom", "CreateBeeButton", "BtnItemUse", "ItemUseButton");
        CloseButton(root, "RoomCloseButton", panel, "PanelCloseButton");

        var item = Prefab("ItemPrefab");
        // As with the achievement cell, the item's Toggle is set on its script before Fill.
        var itemToggle = item.AddComponent<Toggle>();
        var itemScript = item.AddComponent<ItemScript>();
        Set(itemScript, "Toggle", itemToggle);
        Fill(itemScript);
        Wire(itemToggle.onValueChanged, itemScript, "SetActiveItem");
        Set(panel, "ItemPrefab", item);

        var woundedBee = Prefab("WoundedBeePrefab");
        var woundedBeeScript = woundedBee.AddComponent<WoundedBeeScript>();
        // Three wounded-unit sprites, "WoundedUnit_0" to "WoundedUnit_2".
        Set(woundedBeeScript, "WoundedUnits", Sprites("WoundedUnit_", 3));
        Fill(woundedBeeScript);
        Set(panel, "WoundedBeePrefab", woundedBee);
        // Fill runs last, so it only makes references that no Part or Set above covered.
        Fill(panel);
        return panel;
    }

    private MinigameMisslesPanel BuildMinigame(Transform canvas)
    {
        // A plain GameObject with a Transform rather than a RectTransform; it is parented first
        // and then deactivated.
        var panelGo = new GameObject("MinigameMisslesPanel");
        panelGo.transform.SetParent(canvas, false);
        panelGo.SetActive(false);
        var panel = panelGo.AddComponent<MinigameMisslesPanel>();
        var rockets = new GameObject("EnemyRockets");
        rockets.transform.SetParent(panelGo.transform, false);
        Set(panel, "EnemyRocketParent", rockets.transform);
        // The prefab list order is Normal first, then Double.
        Set(panel, "EnemyRocketPrefabs", new List<GameObject> { EnemyRocketPrefab(EnemyRocketType.Normal), EnemyRocketPrefab(EnemyRocketType.Double) });
        Fill(panel);

        // Half the screen height in units of 100 pixels: a 1080-pixel screen gives 5.4, so the
        // ship sits at y = -5.4.
        float halfHeight = Screen.height / 200f;
        var ship = new GameObject("Ship");
        ship.tag = "Ship";
        ship.transform.SetParent(panelGo.transform, false);
        ship.transform.position = new Vector3(0f, -halfHeight, 0f);
        // The hull reaches past the screen's sides, so rockets split low near an edge still land on it.
        ship.AddComponent<BoxCollider2D>().size = new Vector2(3f * Screen.width / 100f, 1f);

        var cannonGo = new GameObject("Cannon");
        cannonGo.transform.SetParent(panelGo.transform, false);
        // The cannon sits one unit above the ship.
        cannonGo.transform.position = new Vector3(0f, -halfHeight + 1f, 0f);
        var cannon = cannonGo.AddComponent<Cannon>();
        var myRockets = new GameObject("MyRockets");
        myRockets.transform.SetParent(panelGo.transform, false);
        var barrel = new GameObject("Barrel");
        barrel.transform.SetParent(cannonGo.transform, false);
        Set(cannon, "MyRocketParent", myRockets.transform);
        // CannonGO is the barrel's transform under the cannon; player rockets go under MyRockets.
        Set(cannon, "CannonGO", barrel.transform);

        // The player rocket template is parented under the inactive holder, with a 0.2 by 0.5 box
        // collider.
        var myRocket = new GameObject("MyRocket");
        myRocket.transform.SetParent(_prefabs, false);
        myRocket.AddComponent<Rigidbody2D>();
        myRocket.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.5f);
        var myRocketScript = myRocket.AddComponent<MyRocket>();
        Set(myRocketScript, "Rocket", Child(myRocket, "Rocket"));
        var explosion = Child(myRocket, "Explosion");
        explosion.tag = "MyRocketExplosion";
        explosion.AddComponent<CircleCollider2D>();
        // The explosion child is tagged and carries a circle collider; it starts inactive.
        explosion.SetActive(false);
        Set(myRocketScript, "Explosion", explosion);
        Set(cannon, "MyRocketPrefab", myRocket);
        return panel;
    }

    private GameObject EnemyRocketPrefab(EnemyRocketType type)
    {
        // The name takes the enum's text, for example "EnemyRocketNormal".
        var rocket = new GameObject("EnemyRocket" + type);
        rocket.tag = "EnemyRocket";
        rocket.transform.SetParent(_prefabs, false);
        rocket.AddComponent<Rigidbody2D>();
        // Enemy rockets use a 0.3 by 0.6 box, slightly larger than the player's.
        rocket.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.6f);
        var script = rocket.AddComponent<EnemyRocket>();
        script.RocketType = type;
        Set(script, "Rocket", Child(rocket, "Rocket"));
        var explosion = Child(rocket, "Explosion");
        explosion.SetActive(false);
        Set(script, "Explosion", explosion);
        return rocket;
    }

    private EventsPanel BuildEventsPanel(Transform canvas)
    {
        var panel = UI<EventsPanel>("EventsPanel", canvas, false);
        var buttons = new List<Button>();
        var texts = new List<TMP_Text>();
        for (int i = 0; i < 3; i++)
        {
            var button = UI<Button>("AnswerButton_" + i, panel.transform);
            // Each answer button passes its index, 0 to 2, to AnswerButton.
            Wire(button.onClick, panel, "AnswerButton", i);
            buttons.Add(button);
            // AnswerTexts[i] is the text of AnswerButtons[i], since both lists are filled in the
            // same pass.
            texts.Add(UI<TextMeshProUGUI>("Text", button.transform));
        }
        Set(panel, "AnswerButtons", buttons);
        Set(panel, "AnswerTexts", texts);
        var close = Label(UI<Button>("CloseButton", panel.transform), "CLOSE");
        Wire(close.onClick, panel, "PanelCloseButton");
        // The field takes the close button's GameObject, not the Button.
        Set(panel, "CloseButton", close.gameObject);
        Fill(panel);
        return panel;
    }

    private AssistantPanel BuildAssistantPanel(Transform canvas)
    {
        var panel = UI<AssistantPanel>("AssistantPanel", canvas, false);
        // Hovering a button shows its own marks.
        var button1 = Part(panel, "Button1", panel.transform, "Button1Text").gameObject;
        // The Button is added on the part object itself, which also holds the Button1Text child.
        button1.AddComponent<Button>();
        OnPointer(button1, EventTriggerType.PointerEnter, panel, "SetButton1");
        var button2 = Part(panel, "Button2", panel.transform, "Button2Text").gameObject;
        button2.AddComponent<Button>();
        OnPointer(button2, EventTriggerType.PointerEnter, panel, "SetButton2");
        // One object each, named "ButtonObject1_0" and "ButtonObject2_0".
        Set(panel, "ButtonObjects1", Children(panel.transform, "ButtonObject1_", 1));
        Set(panel, "ButtonObjects2", Children(panel.transform, "ButtonObject2_", 1));
        Fill(panel);
        return panel;
    }

    private BeeGirlPanel BuildBeeGirlPanel(Transform canvas, InterfacePanel interfacePanel)
    {
        var panel = UI<BeeGirlPanel>("BeeGirlPanel", canvas, false);
        var clips = new List<VideoClip>();
        // One clip for each Beegirls value from 0 up to and including BeePeople, named
        // "Character_0" onward.
        for (int i = 0; i <= (int)Beegirls.BeePeople; i++)
        {
            clips.Add(new VideoClip("Character_" + i));
        }
        Set(panel, "CharactersClips", clips);
        Part(panel, "LocationPanel", panel.transform, "LocationImage");
        // LocationImage exists only after the Part call, so the Animator is added afterwards.
        Get<Image>(panel, "LocationImage").gameObject.AddComponent<Animator>();
        Fill(panel);
        // Hovering the character shows her line.
        var girl = Get<VideoPlayer>(panel, "GirlVideo").gameObject;
        OnPointer(girl, EventTriggerType.PointerEnter, interfacePanel, "SetToolTip", "");
        OnPointer(girl, EventTriggerType.PointerExit, interfacePanel, "DisableToolTip");
        return panel;
    }

    private void BuildTutorial(Transform canvas, Tutorial tutorial)
    {
        var panel = UI("TutorialPanel", canvas, false);
        Set(tutorial, "TutorialPanel", panel);
        // 33 darkness objects, "Darkness_0" to "Darkness_32", each with an InvertedMaskImage, all
        // starting hidden.
        var darkness = Children(panel.transform, "Darkness_", 33);
        for (int i = 0; i < darkness.Count; i++)
        {
            darkness[i].AddComponent<InvertedMaskImage>();
            // Laid out along a diagonal: i = 0 sits at (-800, 300) and i = 32 at (800, -340).
            darkness[i].transform.localPosition = new Vector3(-800f + 50f * i, 300f - 20f * i, 0f);
            darkness[i].SetActive(false);
        }
        Set(tutorial, "Darkness", darkness);
        // The four arrows are stored as their transforms.
        Set(tutorial, "Arrows", Children(panel.transform, "Arrow_", 4).ConvertAll(x => x.transform));
        var buttonPanel = UI<Image>("TutorialButtonPanel", panel.transform).gameObject;
        // Under the text near the bottom of the screen; the tutorial moves its button within it.
        buttonPanel.transform.localPosition = new Vector3(0f, -400f, 0f);
        Set(tutorial, "TutorialButtonPanel", buttonPanel);
        var next = Label(UI<Button>("TutorialButton", buttonPanel.transform), "NEXT");
        Wire(next.onClick, tutorial, "TutorialButtonClick");
        Set(tutorial, "TutorialButton", next.gameObject);
        var textPanel = UI("TutorialTextPanel", panel.transform);
        Set(tutorial, "TutorialTextPanel", textPanel.transform);
        // The tutorial text is a TextMeshProUGUI under the text panel; Fill then makes any
        // tutorial reference still unset.
        Set(tutorial, "TutorialText", UI<TextMeshProUGUI>("TutorialText", textPanel.transform));
        Fill(tutorial);
    }

    // ---- building blocks ----

    private static GameObject UI(string name, Transform parent, bool active = true)
    {
        // The constructor gives the object a RectTransform in place of a plain Transform, which
        // every UI object here needs.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            // With worldPositionStays false, the object keeps its local position, rotation and
            // scale under the new parent.
            go.transform.SetParent(parent, false);
        }
        // A parent of null leaves the object at the scene root, as with the canvas.
        go.SetActive(active);
        return go;
    }

    private static T UI<T>(string name, Transform parent, bool active = true) where T : Component
    {
        // A component on an inactive object does not run Awake until the object first becomes
        // active, so inactive panels receive all their references before their scripts start.
        return UI(name, parent, active).AddComponent<T>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        // A plain Transform child, used for the rocket parts.
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A prefab asset: kept under the inactive holder, so only its copies live.
    private GameObject Prefab(string name)
    {
        return UI(name, _prefabs);
    }

    private static List<GameObject> Children(Transform parent, string name, int count)
    {
        var list = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            // Names carry the index: ("Artifact", 8) gives "Artifact0" to "Artifact7".
            list.Add(UI(name + i, parent));
        }
        return list;
    }

    private static List<Sprite> Sprites(string name, int count)
    {
        var list = new List<Sprite>();
        for (int i = 0; i < count; i++)
        {
            // ("Border_", 3) gives "Border_0", "Border_1" and "Border_2".
            list.Add(new Sprite(name + i));
        }
        return list;
    }

    // Toggles of one group under parent, each calling handler(index) on the panel when it changes.
    private static List<Toggle> Toggles(Component panel, Transform parent, string name, int count, string handler)
    {
        // The group gets the plural name, for example "ResearchTypes", and is not part of the
        // returned list.
        var group = UI<ToggleGroup>(name + "s", parent);
        var list = new List<Toggle>();
        for (int i = 0; i < count; i++)
        {
            var toggle = UI<Toggle>(name + i, group.transform);
            // Sharing one ToggleGroup lets at most one toggle of the set be on at a time.
            toggle.group = group;
            Wire(toggle.onValueChanged, panel, handler, i);
            list.Add(toggle);
        }
        return list;
    }

    // A button with a localized caption.
    private static Button Label(Button button, string key)
    {
        // The caption is a child named "Text" with a Localize key.
        Caption(button.transform, "Text", key);
        return button;
    }

    private static GameObject Caption(Transform parent, string name, string key)
    {
        var text = UI<TextMeshProUGUI>(name, parent);
        // LocalizeKey is set by reflection, so a misspelled field name throws
        // MissingFieldException.
        Set(text.gameObject.AddComponent<Localize>(), "LocalizeKey", key);
        return text.gameObject;
    }

    // A close button on a panel, calling handler on target.
    private static void CloseButton(Transform panel, string name, UnityEngine.Object target, string handler, params object[] arguments)
    {
        // Extra arguments are passed to the handler, for example false when the handler is
        // SetActive.
        Wire(Label(UI<Button>(name, panel), "CLOSE").onClick, target, handler, arguments);
    }

    // Each button reference of the owner that the scene holds calls its handler on the owner
    // (pairs of field and handler).
    private static void WireButtons(Component owner, params string[] buttonsAndHandlers)
    {
        // The list must hold an even count; an odd one throws IndexOutOfRangeException at i + 1.
        for (int i = 0; i < buttonsAndHandlers.Length; i += 2)
        {
            Button button = ButtonOf(owner, buttonsAndHandlers[i]);
            if (button != null)
            {
                Wire(button.onClick, owner, buttonsAndHandlers[i + 1]);
            }
        }
    }

    // The button that the owner's field holds (a Button, or the object carrying one); null where the
    // scene leaves the field empty.
    public static Button ButtonOf(object owner, string field)
    {
        object reference = Get<object>(owner, field);
        // A GameObject is searched for a Button; any other component is asked for the Button on
        // its object; a null field gives null through the ?. operator.
        return reference is GameObject go ? go.GetComponent<Button>() : (reference as Component)?.GetComponent<Button>();
    }

    // Up, down and the way past a non-interactable button all lead to other.
    private static void Navigation(Button button, Button other, bool firstSelected)
    {
        // Each button gets its own UINavi, so Activate and Apply each point at the other.
        var navi = button.gameObject.AddComponent<UINavi>();
        Set(navi, "Up", other);
        Set(navi, "Down", other);
        Set(navi, "SelectedWhenNotInteractable", other);
        Set(navi, "FirstSelected", firstSelected);
    }

    // A pointer event of the object calls the handler on target, as an entry of its event trigger.
    private static void OnPointer(GameObject go, EventTriggerType type, UnityEngine.Object target, string method, params object[] arguments)
    {
        var trigger = go.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = go.AddComponent<EventTrigger>();
        }
        // There is one EventTrigger per object and one entry per event type, so repeated calls for
        // the same event add listeners to the same entry; ToolTip relies on this for its two
        // PointerEnter calls.
        var entry = trigger.triggers.Find(x => x.eventID == type);
        if (entry == null)
        {
            entry = new EventTrigger.Entry { eventID = type };
            trigger.triggers.Add(entry);
        }
        // The entry's callback is a UnityEvent, so it is wired the same way as a button's onClick.
        Wire(entry.callback, target, method, arguments);
    }

    // Hovering the object writes the tooltip (method on writer) and shows it (EnableToolTip on shower)
    // until the pointer leaves (DisableToolTip).
    private static void ToolTip(GameObject go, UnityEngine.Object writer, string method, UnityEngine.Object shower)
    {
        // Both PointerEnter listeners go into one entry: first the text is written, then the
        // tooltip is shown.
        OnPointer(go, EventTriggerType.PointerEnter, writer, method);
        OnPointer(go, EventTriggerType.PointerEnter, shower, "EnableToolTip");
        OnPointer(go, EventTriggerType.PointerExit, shower, "DisableToolTip");
    }

    // A call wired in the Inspector.
    private static void Wire(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Object target, string method, params object[] arguments)
    {
        // The handler is named by string, so a renamed method is not caught at compile time.
        unityEvent.AddPersistentListener(target, method, arguments);
    }

    private static void Set(object target, string field, object value)
    {
        // SetValue throws ArgumentException when the value does not fit the field's type.
        Field(target, field).SetValue(target, value);
    }

    private static T Get<T>(object target, string field)
    {
        // Reference fields left unset come back as null; the cast throws InvalidCastException when
        // the field holds another type.
        return (T)Field(target, field).GetValue(target);
    }

    private static FieldInfo Field(object target, string field)
    {
        // GetField with these flags also finds private fields, but not private fields declared in
        // a base class; a missing name throws MissingFieldException naming the type and the field.
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? throw new MissingFieldException(target.GetType().Name, field);
    }

    // Every serialized reference still unset gets a child object, named after the field, that
    // carries the needed component; skip names the references the scene leaves empty.
    private static void Fill(Component owner, params string[] skip)
    {
        // DeclaredOnly limits the search to fields declared by the owner's own class, so inherited
        // fields are never filled.
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            // Only public or [SerializeField] fields are filled. A field already set is left
            // alone, which is why the Set and Part calls come before Fill. Value-type fields are
            // never null, so they are never filled.
            if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || Array.IndexOf(skip, field.Name) >= 0 || field.GetValue(owner) != null)
            {
                continue;
            }
            // Add sets nothing on lists, strings and other non-component types, so those stay null
            // unless set by hand.
            Add(owner, field, owner.transform);
        }
    }

    // The owner's reference named part, made under parent, with the references named by fields made
    // under it.
    private static Transform Part(Component owner, string part, Transform parent, params string[] fields)
    {
        // Field throws for an unknown name, so every part and field named here must exist on the
        // owner.
        Transform partTransform = Add(owner, Field(owner, part), parent);
        foreach (string field in fields)
        {
            Add(owner, Field(owner, field), partTransform);
        }
        return partTransform;
    }

    // Sets the reference to a new child of parent, named after the field, that carries the needed
    // component; returns the child's transform.
    private static Transform Add(Component owner, FieldInfo field, Transform parent)
    {
        Type type = field.FieldType;
        // A Material field gets a new material named after the field and no object, so the caller
        // receives null.
        if (type == typeof(Material))
        {
            field.SetValue(owner, new Material(field.Name));
            return null;
        }
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
        {
            return null;
        }
        var go = UI(field.Name, parent);
        // A GameObject field gets the new object and a Transform or RectTransform field its
        // RectTransform; any other component type goes through AddPart.
        field.SetValue(owner, type == typeof(GameObject) ? go : type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : (object)AddPart(go, type));
        return go.transform;
    }

    private static Component AddPart(GameObject go, Type type)
    {
        // TMP_Text fields get a TextMeshProUGUI.
        if (type == typeof(TMP_Text))
        {
            return go.AddComponent<TextMeshProUGUI>();
        }
        if (type == typeof(Selectable))
        {
            // Selectable fields get a Button.
            return go.AddComponent<Button>();
        }
        if (type == typeof(Localize))
        {
            // A Localize field first gets a TextMeshProUGUI on the same object, and a VideoPlayer
            // field a RawImage, before the component itself is added.
            go.AddComponent<TextMeshProUGUI>();
        }
        else if (type == typeof(VideoPlayer))
        {
            go.AddComponent<RawImage>();
        }
        return go.AddComponent(type);
    }
}
