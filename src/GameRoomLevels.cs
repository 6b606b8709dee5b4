using System.Collections.Generic;
using UnityEngine;

public class GameRoomLevels
{
    public Dictionary<int, Bonus> Stats;

    /// <summary>
    /// Stats holds records separated by '$', each "key;value[;days]"; a record with a key only
    /// maps that key to null, so readers must check for null. A repeated key throws on Add.
    /// </summary>
    public GameRoomLevels(string Stats)
    {
        this.Stats = new Dictionary<int, Bonus>();

        string[] Parts = Stats.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] NewParts;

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

                // Example: "2;1.5;7" gives Stats[2] = Bonus(1.5, 7); "2;1.5" gives 0 days.
                this.Stats.Add(int.Parse(NewParts[0]), new(float.Parse(NewParts[1], System.Globalization.CultureInfo.InvariantCulture), DaysCount));
            }
            else
                this.Stats.Add(int.Parse(NewParts[0]), null);
        }
    }
}
