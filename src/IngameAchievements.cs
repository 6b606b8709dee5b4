/*
 * Parses an achievement's conditions and stat bonuses from '$'-separated records of ';'-separated
 * fields, keyed by the leading integer; each key may appear only once per string, since Add throws
 * on a duplicate.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameAchievements
{
    /// <summary>
    /// A key-only condition record maps to 0, e.g. "5" gives Conditions[5] = 0, while "5;2.5" gives
    /// 2.5.
    /// </summary>
    public Dictionary<int, float> Conditions;
    /// <summary>
    /// A key-only stat record maps to null rather than a Bonus, so readers must check for null.
    /// </summary>
    public Dictionary<int, Bonus> Stats;

    public IngameAchievements(string Conditions, string Stats)
    {
        this.Conditions = new();
        this.Stats = new();

        string[] Parts = Conditions.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] NewParts;

        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (NewParts.Length > 1)
                this.Conditions.Add(int.Parse(NewParts[0]), float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture));
            else
                this.Conditions.Add(int.Parse(NewParts[0]), 0);
        }

        Parts = Stats.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (NewParts.Length > 1)
            {
                int DaysCount = 0;
                if (NewParts.Length > 2)
                {
                    DaysCount = int.Parse(NewParts[2]);
                }
                // A third field sets the Bonus days, otherwise they are 0.
                this.Stats.Add(int.Parse(NewParts[0]), new(float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture), DaysCount));
            }
            else
                this.Stats.Add(int.Parse(NewParts[0]), null);
        }
    }
}
