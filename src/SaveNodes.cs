using System.Collections.Generic;

/// <summary>
/// The player's profile, kept across games: bonus-achievement levels, the achievements chosen for
/// the next new game and the statistics counters that the achievement conditions read.
/// </summary>
[System.Serializable]
public class SaveNodes
{
    public Dictionary<int, int> GameAchievementsLevel = new Dictionary<int, int>();
    public List<int> ActiveIngameAchievements = new List<int>();

    public int CreateBeeCount;
    public int SpentCrystalsCount;
    public int SpentPartsCount;
    public int SpentBiomaterialCount;
    public int HealedBeeCount;
    public int CompletedResearchCount;
    public int FindLocationsCount;
    public int ResourcesCollectedCount;
    public int SurviveDaysCount;
    public int GameOverCount;
    public int RoomUpgradesCount;
    public int ItemsUsedCount;
}
