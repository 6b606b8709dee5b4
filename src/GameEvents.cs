/*
 * Builds event and answer records from delimited text. Each constructor splits a string argument
 * on "$" into entries and each entry on ";" into fields, reading an integer key, then a float
 * value and, for stat tables, an optional integer day count wrapped in a Bonus. Constructor
 * parameters share the field names, so the bare name is the input string and the this. name is the
 * parsed collection.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class Bonus {
    public float BonusValue { get; set; }
    public int DaysCount { get; set; }

    public Bonus(float BonusValue, int DaysCount) {
        this.BonusValue = BonusValue;
        this.DaysCount = DaysCount;
    }
}
public class GameEvents {
    public int EventNum;
    public int Girl;
    /// <summary>
    /// Condition key to value; an entry given as a bare key, such as "7", is stored with 0.
    /// </summary>
    public Dictionary<int, float> EventConditions;
    /// <summary>
    /// Stat key to Bonus; a bare key maps to null instead of a Bonus, so readers have to check for
    /// null.
    /// </summary>
    public Dictionary<int, Bonus> EventStats;
    /// <summary>
    /// Only positive type numbers are kept: "0$4$-1$2" gives [4, 2].
    /// </summary>
    public List<int> EventTypes;
    public bool ScenarioEvent;
    /// <summary>
    /// Starts empty; this constructor adds no answers.
    /// </summary>
    public List<GameEventsAnswers> GameEventsAnswersText;

    public GameEvents(int EventNum, int Girl, string EventConditions, string EventStats, string EventTypes, bool ScenarioEvent) {
        this.EventNum = EventNum;
        this.Girl = Girl;
        this.ScenarioEvent = ScenarioEvent;
        this.GameEventsAnswersText = new List<GameEventsAnswers>();
        this.EventConditions = new Dictionary<int, float>();
        this.EventStats = new Dictionary<int, Bonus>();
        this.EventTypes = new List<int>();
        // RemoveEmptyEntries drops empty pieces at both levels, so an empty or all-"$" string
        // yields an empty collection. An empty field also does not keep its place: "2;;3" parses
        // as value 3 with 0 days.
        String[] MainArray = { "$" };
        String[] ArrayIn = { ";" };
        string[] Condition;

        // A null argument throws at Split, a non-numeric key or value throws from Parse, and a key
        // seen twice throws from Dictionary.Add, so no object is built.
        foreach (string KeyValue in EventConditions.Split(MainArray, System.StringSplitOptions.RemoveEmptyEntries)) {
            Condition = KeyValue.Split(ArrayIn, System.StringSplitOptions.RemoveEmptyEntries);
            if (Condition.Length > 1) {
                // The tables write decimals with a point, whatever the machine's culture.
                this.EventConditions.Add(int.Parse(Condition[0]), float.Parse(Condition[1], System.Globalization.CultureInfo.InvariantCulture));
            } else {
                this.EventConditions.Add(int.Parse(Condition[0]), 0);
            }
        }
        foreach (string KeyValue in EventStats.Split(MainArray, System.StringSplitOptions.RemoveEmptyEntries)) {
            Condition = KeyValue.Split(ArrayIn, System.StringSplitOptions.RemoveEmptyEntries);
            if (Condition.Length > 1) {
                // "2;0.5;4" gives key 2 with Bonus(0.5, 4); "5;10" gives key 5 with Bonus(10, 0).
                int dayscount = Condition.Length > 2 ? int.Parse(Condition[2]) : 0;
                this.EventStats.Add(int.Parse(Condition[0]), new Bonus(float.Parse(Condition[1], System.Globalization.CultureInfo.InvariantCulture), dayscount));
            } else {
                this.EventStats.Add(int.Parse(Condition[0]), null);
            }
        }
        foreach (string KeyValue in EventTypes.Split(MainArray, System.StringSplitOptions.RemoveEmptyEntries)) {
            int type = int.Parse(KeyValue);
            if (type > 0) {
                this.EventTypes.Add(type);
            }
        }

    }
}
public class GameEventsAnswers {
    public int AnswerNum;
    public int ResultNum;
    public Dictionary<int, float> Conditions;
    public Dictionary<int, Bonus> AnswerStats;
    public Dictionary<int, Bonus> ResultStats;

    /// <summary>
    /// Parses three tables with the same "$" and ";" rules as GameEvents; the two stat tables map a
    /// bare key to null.
    /// </summary>
    public GameEventsAnswers(int AnswerNum, String Conditions, int ResultNum, String AnswerStats, String ResultStats) {
        this.AnswerNum = AnswerNum;
        this.ResultNum = ResultNum;

        this.Conditions = new Dictionary<int, float>();
        this.AnswerStats = new Dictionary<int, Bonus>();
        this.ResultStats = new Dictionary<int, Bonus>();

        String[] MainArray = { "$" };
        String[] ArrayIn = { ";" };
        string[] Condition;
        foreach (string KeyValue in AnswerStats.Split(MainArray, System.StringSplitOptions.RemoveEmptyEntries)) {
            Condition = KeyValue.Split(ArrayIn, System.StringSplitOptions.RemoveEmptyEntries);
            if (Condition.Length > 1) {
                int dayscount = Condition.Length > 2 ? int.Parse(Condition[2]) : 0;
                this.AnswerStats.Add(int.Parse(Condition[0]), new Bonus(float.Parse(Condition[1], System.Globalization.CultureInfo.InvariantCulture), dayscount));
            } else {
                this.AnswerStats.Add(int.Parse(Condition[0]), null);
            }
            
        }
        foreach (string KeyValue in ResultStats.Split(MainArray, System.StringSplitOptions.RemoveEmptyEntries)) {
            Condition = KeyValue.Split(ArrayIn, System.StringSplitOptions.RemoveEmptyEntries);
            if (Condition.Length > 1) {
                int dayscount = Condition.Length > 2 ? int.Parse(Condition[2]) : 0;
                this.ResultStats.Add(int.Parse(Condition[0]), new Bonus(float.Parse(Condition[1], System.Globalization.CultureInfo.InvariantCulture), dayscount));
            } else {
                this.ResultStats.Add(int.Parse(Condition[0]), null);
            }
            
        }
        foreach (string KeyValue in Conditions.Split(MainArray, System.StringSplitOptions.RemoveEmptyEntries)) {
            Condition = KeyValue.Split(ArrayIn, System.StringSplitOptions.RemoveEmptyEntries);
            // Every Conditions entry must carry a value: a bare key such as "7" leaves one field,
            // and reading Condition[1] then throws IndexOutOfRangeException.
            this.Conditions.Add(int.Parse(Condition[0]), float.Parse(Condition[1], System.Globalization.CultureInfo.InvariantCulture));
        }

    }
}
