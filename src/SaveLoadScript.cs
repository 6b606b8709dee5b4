/*
 * Keeps the profile in the static Nodes, filled from the save file in Awake and written back by
 * Save. The file is one JSON object whose "Nodes" property holds the profile and whose optional
 * "Game" property holds a snapshot of GameManager's state; Awake reads only "Nodes".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Loads the profile (Nodes) when the scene starts and writes it, with the running game, to one
/// file under Application.persistentDataPath.
/// </summary>
public class SaveLoadScript : MonoBehaviour
{
    private const string SAVE_FILE = "save.json";
    /// <summary>
    /// System.Text.Json skips public fields unless IncludeFields is set, and SaveNodes holds only
    /// public fields, so without this the profile would be written as an empty object and read back
    /// with defaults.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

    public static SaveNodes Nodes { get; private set; }

    private static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, SAVE_FILE); }
    }

    /// <summary>
    /// Runs before every Start, so LangSystem.Start finds the profile.
    /// </summary>
    private void Awake()
    {
        // A fresh profile is set first, so with no save file Nodes is an empty profile, not null.
        Nodes = new SaveNodes();
        if (File.Exists(SavePath))
        {
            using (JsonDocument save = JsonDocument.Parse(File.ReadAllText(SavePath)))
            {
                // GetProperty throws KeyNotFoundException when the root object has no "Nodes"
                // property.
                Nodes = save.RootElement.GetProperty("Nodes").Deserialize<SaveNodes>(Options);
            }
        }
    }

    /// <summary>
    /// profileOnly leaves the running game out of the file and writes the profile alone.
    /// </summary>
    public static void Save(bool profileOnly)
    {
        // A dictionary is used so that the "Game" key can be added only when wanted; it serializes
        // as a JSON object keyed "Nodes" and "Game".
        var save = new Dictionary<string, object> { { "Nodes", Nodes } };
        // Rooms.Values is read below, so the game part is written only while Rooms exists.
        if (!profileOnly && GameManager.Rooms != null)
        {
            // The anonymous type takes its JSON names from the members, e.g. "DayNum"; each room
            // is cut down to its type, two states, level and bee count.
            save.Add("Game", new
            {
                GameManager.GameMode,
                GameManager.DayNum,
                GameManager.MaxBeeCount,
                GameManager.BeeCount,
                GameManager.EnergogelCount,
                GameManager.CrystalsCount,
                GameManager.BiomaterialCount,
                GameManager.PartsCount,
                GameManager.HiveShield,
                GameManager.TutorialPhase,
                Rooms = GameManager.Rooms.Values.Select(x => new { x.RoomType, x.RoomState, x.SecondRoomState, x.RoomLevel, x.BeeCount }).ToList(),
                GameManager.ScoutingLocations,
                GameManager.WoundedBees,
                GameManager.Bonuses,
                GameManager.Goals,
                GameManager.CompletedGoals,
                GameManager.Artifacts,
                GameManager.UserItems,
                GameManager.ResearchesCompleted,
                GameManager.ResearchingScience,
                GameManager.ProgressResearchNewScience,
                GameManager.CurrentProgressCreateNewBee,
                GameManager.NextProgressCreateNewBee,
                GameManager.EventsCompleted,
                GameManager.EventInXDays,
                GameManager.ScenarioEventsCompleted,
                GameManager.NextScenarioEvents,
            });
        }
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(Application.persistentDataPath);
        // WriteAllText replaces the whole file each time.
        File.WriteAllText(SavePath, JsonSerializer.Serialize(save, Options));
    }
}
