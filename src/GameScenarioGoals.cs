/*
 * Turns a goal's '$'-separated "key;value" conditions into a dictionary, giving a key-only record
 * the value 0 and throwing on a repeated key, and defines a serializable Goal record with a
 * number, an active flag and a day count.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameScenarioGoals
{
    public int GoalNum;
    public Dictionary<int, float> GoalConditions;

    public GameScenarioGoals(int GoalNum, string GoalConditions)
    {
        this.GoalNum = GoalNum;
        this.GoalConditions = new();

        string[] Parts = GoalConditions.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] NewParts;

        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (NewParts.Length > 1)
            {
                this.GoalConditions.Add(int.Parse(NewParts[0]), float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture));
            }
            else
                this.GoalConditions.Add(int.Parse(NewParts[0]), 0);
        }
    }
}

[System.Serializable]
public class Goal
{
    public int GoalNum;
    public bool Active;
    public int Days;

    /// <summary>
    /// When omitted, Days defaults to -1 and Active to true.
    /// </summary>
    public Goal(int GoalNum, int Days = -1, bool Active = true)
    {
        this.GoalNum = GoalNum;
        this.Active = Active;
        this.Days = Days;
    }
}
