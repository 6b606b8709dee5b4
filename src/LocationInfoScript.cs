/*
 * Holds static location data parsed from strings and builds per-run location state from it.
 * LocationInfoScript parses conditions as "key;value" records and treasure as "key;min_max"
 * ranges. LocationScript's constructor looks up GameManager.LocationsInfo by location number, so
 * that table must already hold the entry; it then copies the entry's day count and rolls a random
 * amount for each treasure range.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationInfoScript
{
    public int LocationNum;
    public int Days;
    public Dictionary<int, float> Conditions;
    public Dictionary<int, Vector2Int> Treasure;

    public LocationInfoScript(int LocationNum, int Days, string Conditions, string Treasure)
    {
        this.LocationNum = LocationNum;
        this.Days = Days;
        this.Conditions = new();
        this.Treasure = new();

        string[] Records = Conditions.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] Fields;
        foreach (string i in Records)
        {
            Fields = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (Fields.Length > 1)
                this.Conditions.Add(int.Parse(Fields[0]), float.Parse(Fields[1], System.Globalization.CultureInfo.InvariantCulture));
            else
                this.Conditions.Add(int.Parse(Fields[0]), 0);
        }

        string[] MinMax;
        Records = Treasure.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string i in Records)
        {
            Fields = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Treasure records need both a value field and a '_'-separated min and max, e.g.
            // "7;2_5" gives Treasure[7] = (2, 5).
            MinMax = Fields[1].Split(new[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);

            this.Treasure.Add(int.Parse(Fields[0]), new Vector2Int(int.Parse(MinMax[0]), int.Parse(MinMax[1])));
        }
    }
}

[System.Serializable]
public class LocationScript
{
    public int LocationNum;
    public bool NewLocation;
    public int DaysCount;
    public int BeeCount;
    public Dictionary<int, float> Treasures;
    public int ResourcesExtractPriority;

    public LocationScript(int LocationNum, bool NewLocation)
    {
        this.LocationNum = LocationNum;
        this.NewLocation = NewLocation;

        DaysCount = GameManager.LocationsInfo[LocationNum].Days;

        BeeCount = 0;
        ResourcesExtractPriority = 0;

        Treasures = new();

        foreach (KeyValuePair<int, Vector2Int> i in GameManager.LocationsInfo[LocationNum].Treasure)
        {
            // Unity's integer Random.Range excludes its maximum, so the +1 makes the max
            // inclusive: a (2, 5) range yields 2 to 5, and a rolled 0 leaves the treasure out.
            int count = Random.Range(i.Value.x, i.Value.y + 1);
            if (count > 0)
                Treasures.Add(i.Key, count);
        }
    }
}
