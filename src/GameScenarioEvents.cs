/*
 * Parses scenario events and their answers from strings of '$'-separated records, each of
 * ';'-separated fields, into dictionaries keyed by each record's leading integer.
 * GameScenarioEvents holds an event's conditions, its stat bonuses and an answer list that starts
 * empty here. GameScenarioEventsAnswers holds one answer's conditions, blocks, bonuses, results
 * and follow-up events. List-valued maps let a key repeat and append, while single-value maps use
 * Add and throw ArgumentException on a repeated key. Floats are parsed with the invariant culture,
 * so decimals must use '.', and a non-numeric field throws FormatException.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameScenarioEvents
{
    public int EventNum;
    public int Girl;
    /// <summary>
    /// Each condition key keeps every value given for it, in record order; a key-only record adds
    /// 0.
    /// </summary>
    public Dictionary<int, List<float>> EventConditions;
    /// <summary>
    /// Each stat key keeps its bonuses; a key-only record creates the key with an empty list, and a
    /// missing third field gives 0 days.
    /// </summary>
    public Dictionary<int, List<Bonus>> EventStats;
    public List<GameScenarioEventsAnswers> GameEventsAnswersText;

    public GameScenarioEvents(int EventNum, int Girl, string EventConditions, string EventStats)
    {
        this.EventNum = EventNum;
        this.Girl = Girl;

        GameEventsAnswersText = new();

        this.EventConditions = new();
        this.EventStats = new();

        string[] Parts = EventConditions.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] NewParts;

        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Creating the list before adding lets a key recur, e.g. "3;1$3;2.5" gives
            // EventConditions[3] = [1, 2.5].
            if (!this.EventConditions.ContainsKey(int.Parse(NewParts[0])))
                this.EventConditions.Add(int.Parse(NewParts[0]), new ());

            if (NewParts.Length > 1)
                this.EventConditions[int.Parse(NewParts[0])].Add(float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture));
            else
                this.EventConditions[int.Parse(NewParts[0])].Add(0);
        }

        Parts = EventStats.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (!this.EventStats.ContainsKey(int.Parse(NewParts[0])))
                this.EventStats.Add(int.Parse(NewParts[0]), new ());

            // Unlike ResultStats, a key-only stat record here adds nothing, leaving an empty list
            // rather than null.
            if (NewParts.Length > 1)
            {
                int DaysCount = 0;
                if (NewParts.Length > 2)
                {
                    DaysCount = int.Parse(NewParts[2]);
                }

                this.EventStats[int.Parse(NewParts[0])].Add(new (float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture), DaysCount));
            }
        }
    }
}

/// <summary>
/// One answer to an event: answer conditions and answer stats accumulate per key like the event's,
/// while block conditions, result stats and next event numbers take one value per key.
/// </summary>
public class GameScenarioEventsAnswers
{
    public int AnswerNum;
    public Dictionary<int, List<float>> AnswerConditions;
    public Dictionary<int, float> BlockConditions;
    public Dictionary<int, List<Bonus>> AnswerStats;
    /// <summary>
    /// A key-only result record stores null, so readers must check for null before using the Bonus.
    /// </summary>
    public Dictionary<int, Bonus> ResultStats;
    public Dictionary<int, int> NextEventNums;

    public GameScenarioEventsAnswers(int AnswerNum, string AnswerConditions, string BlockConditions, string AnswerStats, string ResultStats, string NextEventNums)
    {
        this.AnswerNum = AnswerNum;
        this.AnswerConditions = new();
        this.BlockConditions = new();
        this.NextEventNums = new();
        this.AnswerStats = new();
        this.ResultStats = new();

        string[] Parts = AnswerStats.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] NewParts;

        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (!this.AnswerStats.ContainsKey(int.Parse(NewParts[0])))
                this.AnswerStats.Add(int.Parse(NewParts[0]), new());

            // Example: "2;0.5;3" appends a Bonus of 0.5 with 3 days to AnswerStats[2].
            if (NewParts.Length > 1)
            {
                int DaysCount = 0;
                if (NewParts.Length > 2)
                {
                    DaysCount = int.Parse(NewParts[2]);
                }

                this.AnswerStats[int.Parse(NewParts[0])].Add(new(float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture), DaysCount));
            }
        }

        Parts = ResultStats.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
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

                this.ResultStats.Add(int.Parse(NewParts[0]), new(float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture), DaysCount));
            }
            else
                this.ResultStats.Add(int.Parse(NewParts[0]), null);
        }

        Parts = AnswerConditions.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (!this.AnswerConditions.ContainsKey(int.Parse(NewParts[0])))
                this.AnswerConditions.Add(int.Parse(NewParts[0]), new ());

            if (NewParts.Length > 1)
                this.AnswerConditions[int.Parse(NewParts[0])].Add(float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture));
            else
                this.AnswerConditions[int.Parse(NewParts[0])].Add(0);
        }

        Parts = BlockConditions.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Block records must carry a value: a key-only record reads past the fields array and
            // throws IndexOutOfRangeException.
            this.BlockConditions.Add(int.Parse(NewParts[0]), float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        Parts = NextEventNums.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string i in Parts)
        {
            NewParts = i.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Example: "4;12" maps key 4 to event number 12, and "4" alone maps it to 0.
            if (NewParts.Length > 1)
                this.NextEventNums.Add(int.Parse(NewParts[0]), int.Parse(NewParts[1]));
            else
                this.NextEventNums.Add(int.Parse(NewParts[0]), 0);

        }
    }
}
