using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene in a fresh profile folder and plays it as a player would: a click is
/// the call of the handler that the scene's button calls.
/// </summary>
public class Play
{
    public readonly HiveScene Scene;
    public readonly string DataPath;

    // The language the game falls back on is the tests' own, not the machine's.
    static Play()
    {
        Application.systemLanguage = SystemLanguage.English;
    }

    public Play(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "hive-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("HIVE_DATA_PATH", DataPath);
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        GameManager.GameMode = GameModes.Story;
        Scene = HiveScene.Load();
        Engine.Frames(2);
    }

    public GameCanvas Canvas => Scene.Canvas;

    public static void Click(string buttonName) => Engine.Find(buttonName).GetComponent<Button>().onClick.Invoke();

    /// <summary>
    /// New game from the main menu with the chosen bonus achievements; the tutorial is declined
    /// unless asked for, and the start prompt is confirmed.
    /// </summary>
    public Play NewGame(bool tutorial = false, params int[] achievements)
    {
        Click("NewGameButton");
        Engine.Frame();
        foreach (int achievement in achievements)
        {
            SaveLoadScript.Nodes.ActiveIngameAchievements.Add(achievement);
        }
        Canvas.GetIngameAchievementsPanel().GetComponent<IngameAchievementsPanel>().ApplyButton();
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
    /// Ends the day, past the reminder of free bees if it shows.
    /// </summary>
    public void EndDay()
    {
        Canvas.GetInterfacePanel().EndDayButton(true);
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
