/*
 * Builds one research record from delimited text with the same "$" and ";" rules as GameEvents.
 * Conditions maps each key to a float, or to 0 when only a key is given. Stats maps each key to a
 * Bonus, or to null for a bare key.
 */
using System.Collections.Generic;

public class GameResearches {
    public int ResearchNum;
    public Dictionary<int, float> Conditions;
    public Dictionary<int, Bonus> Stats;
    public int ResearchCategory;
    public int ResearchLevel;
    public int ResearchType;

    public GameResearches(int ResearchNum, string Conditions, string Stats, int ResearchCategory, int ResearchLevel, int ResearchType) {
        this.ResearchNum = ResearchNum;
        this.Conditions = new Dictionary<int, float>();
        this.Stats = new Dictionary<int, Bonus>();
        this.ResearchCategory = ResearchCategory;
        this.ResearchLevel = ResearchLevel;
        this.ResearchType = ResearchType;

        string[] MainArray = { "$" };
        string[] ArrayIn = { ";" };
        string[] Condition;

        // Empty strings give empty tables; a null string, an unparsable field or a repeated key
        // throws and the research is not built.
        foreach (string KeyValue in Conditions.Split(MainArray, System.StringSplitOptions.RemoveEmptyEntries)) {
            Condition = KeyValue.Split(ArrayIn, System.StringSplitOptions.RemoveEmptyEntries);
            if (Condition.Length > 1) {
                this.Conditions.Add(int.Parse(Condition[0]), float.Parse(Condition[1], System.Globalization.CultureInfo.InvariantCulture));
            } else {
                this.Conditions.Add(int.Parse(Condition[0]), 0);
            }
        }
        foreach (string KeyValue in Stats.Split(MainArray, System.StringSplitOptions.RemoveEmptyEntries)) {
            Condition = KeyValue.Split(ArrayIn, System.StringSplitOptions.RemoveEmptyEntries);
            if (Condition.Length > 1) {
                // "4;2.5" gives Bonus(2.5, 0), while "4;2.5;3" gives Bonus(2.5, 3); with "4;;3"
                // the empty field is dropped, so it gives Bonus(3, 0).
                int dayscount = Condition.Length > 2 ? int.Parse(Condition[2]) : 0;
                this.Stats.Add(int.Parse(Condition[0]), new Bonus(float.Parse(Condition[1], System.Globalization.CultureInfo.InvariantCulture), dayscount));
            } else {
                this.Stats.Add(int.Parse(Condition[0]), null);
            }
        }
    }
}
