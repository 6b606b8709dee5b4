using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene in a fresh profile folder and plays it as a player would, through the
/// scene's buttons.
/// </summary>
public class Play
{
    public readonly HiveScene Scene;
    public readonly string DataPath;

    // The language the game falls back on is the tests' own, not the machine's, from the moment the
    // tests load (a test that saves and restores the language reads it before any Play exists).
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void EnglishSystemLanguage()
    {
        Application.systemLanguage = SystemLanguage.English;
    }

    public Play(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "hive-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("HIVE_DATA_PATH", DataPath);
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        Scene = HiveScene.Load();
        Engine.Frames(2);
    }

    public GameCanvas Canvas => Scene.Canvas;

    public static void Click(string buttonName) => Click(Engine.Find(buttonName).GetComponent<Button>());

    /// <summary>
    /// Clicks the button that the owner's field holds (a Button, or the object carrying one).
    /// </summary>
    public static void Click(object owner, string field) => Click(HiveScene.ButtonOf(owner, field));

    /// <summary>
    /// A player can click only a button that is on the screen and interactable.
    /// </summary>
    public static void Click(Button button)
    {
        Assert.True(button.interactable, button.name + " is not interactable");
        Pointer<IPointerClickHandler>(button.gameObject, (h, e) => h.OnPointerClick(e));
    }

    /// <summary>
    /// A right click: the right mouse button held for a frame, then a click on the object.
    /// </summary>
    public static void RightClick(GameObject go)
    {
        Input.PressMouseButton(1);
        Engine.Frame();
        Pointer<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e), PointerEventData.InputButton.Right);
        Input.ReleaseMouseButton(1);
        Engine.Frame();
    }

    public static void Hover(GameObject go) => Pointer<IPointerEnterHandler>(go, (h, e) => h.OnPointerEnter(e));

    public static void Leave(GameObject go) => Pointer<IPointerExitHandler>(go, (h, e) => h.OnPointerExit(e));

    /// <summary>
    /// The event system's part: the pointer event reaches each handler of its kind on an object that
    /// is on the screen.
    /// </summary>
    private static void Pointer<T>(GameObject go, Action<T, PointerEventData> send, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        Assert.True(go.activeInHierarchy, go.name + " is not on the screen:\n" + Engine.Dump());
        foreach (T handler in go.GetComponents<T>())
        {
            send(handler, new PointerEventData(EventSystem.current) { button = button });
        }
    }

    /// <summary>
    /// No story event comes between the nights: each counts as done.
    /// </summary>
    public static void NoStoryEvents()
    {
        foreach (int key in GameManager.GameEventsText.Keys)
        {
            GameManager.EventsCompleted[key] = 1;
        }
    }

    public static void OpenRoom(RoomTypes type) => Click(GameManager.Rooms[type].Normal.GetComponent<Button>());

    public static void OpenLocation(int index) => Click(GameController.instance.GetLocations()[index].Normal.GetComponent<Button>());

    /// <summary>
    /// New game from the main menu's button for a mode (the story unless another is named); the
    /// tutorial is declined unless asked for, and the start prompt is confirmed.
    /// </summary>
    public Play NewGame(bool tutorial = false, string newGameButton = "NewGameButton")
    {
        Click(newGameButton);
        Engine.Frame();
        Click(Canvas.GetIngameAchievementsPanel().GetComponent<IngameAchievementsPanel>(), "ApplyBtn");
        Engine.Frame();
        if (!tutorial)
        {
            Click("Button2");
            Click("Button1");
            Engine.Frame();
        }
        return this;
    }

    /// <summary>
    /// Closes the room panel and the last day report if they are open, and ends the day, past the
    /// reminder of free bees if it shows.
    /// </summary>
    public void EndDay()
    {
        if (Canvas.GetRoomPanel().activeSelf)
        {
            Click("RoomCloseButton");
        }
        if (Canvas.GetResultsPanel().gameObject.activeSelf)
        {
            Click(Canvas.GetResultsPanel(), "CloseButton");
        }
        Click("EndDayButton");
        if (Canvas.GetAssistantPanel().gameObject.activeSelf)
        {
            Click("Button2");
        }
        Engine.Frame();
    }

    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }

    public static string Text(object owner, string name)
    {
        object value = Field<object>(owner, name);
        return value is TMPro.TMP_Text tmp ? tmp.text : ((Text)value).text;
    }
}
