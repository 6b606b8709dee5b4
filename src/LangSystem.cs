/*
 * Loads the game's text and data tables into static GameManager dictionaries and manages the
 * chosen language. Awake picks a language once, stores it in PlayerPrefs and GameManager.Language,
 * then parses the translation table and each data table. Every table is split into records on "|",
 * leading spaces and line breaks are trimmed, and fields are split on tabs. Start parses the
 * achievement table, adds any new achievement group to SaveLoadScript.Nodes at level 0, and sets
 * the one-based _langIndex from the current language. SwitchButton steps that index through
 * _langArray, saves the choice and updates GameManager.Language, which other scripts read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LangSystem : MonoBehaviour
{
    /// <summary>
    /// One-based position in _langArray and flags, so 1 means the first entry.
    /// </summary>
    private int _langIndex = 1;
    private readonly string[] _langArray = new string[] { "ru_RU", "en_US" };
    [SerializeField] private List<Sprite> flags;
    
    [SerializeField] private TextAsset TextFile;
    [SerializeField] private TextAsset ScenarioGoalsFile;
    [SerializeField] private TextAsset ScenarioEventsFile;
    [SerializeField] private TextAsset ScenarioEventsAnswerFile;
    [SerializeField] private TextAsset EventsFile;
    [SerializeField] private TextAsset EventsAnswerFile;
    [SerializeField] private TextAsset LocationsFile;
    [SerializeField] private TextAsset ResearchFile;
    [SerializeField] private TextAsset RoomLevelsFile;
    [SerializeField] private TextAsset IngameAchievementsFile;
    [SerializeField] private TextAsset MarketFile;
    [SerializeField] private TextAsset ItemsFile;
    
    private void Awake()
    {
        // The system language is consulted only when no choice is saved, so a language picked with
        // SwitchButton survives restarts.
        if (!PlayerPrefs.HasKey("Language"))
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                case SystemLanguage.Ukrainian:
                case SystemLanguage.Belarusian: PlayerPrefs.SetString("Language", "ru_RU"); break;
                default: PlayerPrefs.SetString("Language", "en_US"); break;
            }
        }

        GameManager.Language = PlayerPrefs.GetString("Language");

        // Without the translation table the method returns here, so none of the later tables are
        // loaded either.
        if (TextFile == null)
        {
            Debug.LogError("Файл локализаций отсутствует");
            return;
        }

        // The dictionary is rebuilt from scratch on every Awake, replacing any earlier contents.
        GameManager.LocalizeText = new Dictionary<string, Dictionary<string, string>>();

        List<string> langs = new List<string>();

        // A "$" inside a cell becomes a line break in the stored text.
        string[] lines = TextFile.text.Replace("$", "\r\n").Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        char[] charsToTrim = { ' ', '\r', '\n' };

        // TrimStart drops the line break that follows each "|" separator, while trailing
        // characters stay in the record's last field.
        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');

            // The header row starting with LocalizeString fixes the language of each column, so it
            // must come before the data rows; otherwise langs[i - 1] is out of range for the first
            // filled cell. Its last column, like the last column of every row, is not read. For
            // "LocalizeString\tru_RU\ten_US\t" the split yields four fields and langs becomes
            // ru_RU, en_US.
            if (tempInfo[0] == "LocalizeString")
            {
                for (int i = 1; i < tempInfo.Length - 1; i++)
                {
                    langs.Add(tempInfo[i]);
                }
            }
            else
            {
                // Keys are stored exactly as written, while Localize looks them up in upper case.
                if (GameManager.LocalizeText.ContainsKey(tempInfo[0]))
                {
                    Debug.LogError("Ключ локализации '" + tempInfo[0] + "' уже существует");
                }
                else
                {
                    GameManager.LocalizeText.Add(tempInfo[0], new Dictionary<string, string>());
                }

                // Column i holds the text for langs[i - 1]: with the header above, the row
                // "PLAY\tA\tB\t" stores ru_RU as A and en_US as B. Empty cells are skipped,
                // leaving that language absent for the key.
                for (int i = 1; i < tempInfo.Length - 1; i++)
                {
                    if (!string.IsNullOrEmpty(tempInfo[i]))
                    {
                        GameManager.LocalizeText[tempInfo[0]].Add(langs[i - 1], tempInfo[i]);
                    }
                }
            }
        }
        
        //Сценарные цели и события
        GameManager.GameScenarioGoalsText = new Dictionary<int, GameScenarioGoals>();
        // Unlike the translation file, these tables get no "$" replacement. An id that isn't an
        // integer makes int.Parse throw and stops the rest of Awake. Columns are id and
        // conditions.
        lines = ScenarioGoalsFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            var goalConditions = tempInfo[1];

            // The same id is parsed again at each use; a repeated id is logged and the later row
            // is ignored.
            if (GameManager.GameScenarioGoalsText.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Ключ сценарной цели '" + tempInfo[0] + "' уже существует");
            }
            else
            {
                GameManager.GameScenarioGoalsText.Add(int.Parse(tempInfo[0]),
                    new GameScenarioGoals(int.Parse(tempInfo[0]), goalConditions));
            }
        }
        
        GameManager.GameScenarioEventsText = new Dictionary<int, GameScenarioEvents>();
        lines = ScenarioEventsFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            // Columns are id, character, conditions and stats.
            var eventConditions = tempInfo[2];
            var eventStats = tempInfo[3];

            if (GameManager.GameScenarioEventsText.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Ключ сценарного события '" + tempInfo[0] + "' уже существует");
            }
            else
            {
                // The character column must be an integer too.
                GameManager.GameScenarioEventsText.Add(int.Parse(tempInfo[0]),
                    new GameScenarioEvents(int.Parse(tempInfo[0]), int.Parse(tempInfo[1]), eventConditions, eventStats)
                );
            }
        }

        // Answers must load after their events. A row naming an unknown event id is logged and
        // dropped. Columns are event id, answer number, then its conditions, block conditions,
        // stats, result stats and next events.
        lines = ScenarioEventsAnswerFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            var answerConditions = tempInfo[2];
            var blockConditions = tempInfo[3];
            var answerStats = tempInfo[4];
            var resultStats = tempInfo[5];
            var nextEventNums = tempInfo[6];

            if (!GameManager.GameScenarioEventsText.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Ключ сценарного события для ответа '" + tempInfo[0] + "' отсутствует");
            }
            else
            {
                // Answers are appended to their event's list in file order; the answer number is
                // stored, not used as a position.
                GameManager.GameScenarioEventsText[int.Parse(tempInfo[0])].GameEventsAnswersText.Add(
                    new GameScenarioEventsAnswers(int.Parse(tempInfo[1]), answerConditions, blockConditions,
                        answerStats, resultStats, nextEventNums)
                );
            }
        }
        
        // Обычные события
        GameManager.GameEventsText = new Dictionary<int, GameEvents>();
        lines = EventsFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            // Columns are id, character, conditions, stats, types, and a scenario flag where only 1
            // means true.
            var eventConditions = tempInfo[2];
            var eventStats = tempInfo[3];

            if (GameManager.GameEventsText.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Ключ события '" + tempInfo[0] + "' уже существует");
            }
            else
            {
                // The types column is kept as an unparsed string.
                GameManager.GameEventsText.Add(int.Parse(tempInfo[0]),
                    new GameEvents(int.Parse(tempInfo[0]), int.Parse(tempInfo[1]), eventConditions, eventStats, tempInfo[4],
                        int.Parse(tempInfo[5]) == 1)
                );
            }
        }

        lines = EventsAnswerFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            // Columns are event id, answer number, conditions, result number, answer stats and
            // result stats. The event must already be loaded.
            var conditions = tempInfo[2];
            var answerStats = tempInfo[4];
            var resultStats = tempInfo[5];

            if (!GameManager.GameEventsText.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Ключ события для ответа '" + tempInfo[0] + "' отсутствует");
            }
            else
            {
                // Unlike scenario answers, these rows carry an integer result number in column 3
                // instead of block conditions and next events.
                GameManager.GameEventsText[int.Parse(tempInfo[0])].GameEventsAnswersText.Add(
                    new GameEventsAnswers(int.Parse(tempInfo[1]), conditions, int.Parse(tempInfo[3]),
                        answerStats, resultStats)
                );
            }
        }

        //Локации
        GameManager.LocationsInfo = new Dictionary<int, LocationInfoScript>();
        lines = LocationsFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            // Columns are id, conditions, days and treasures.
            var conditions = tempInfo[1];

            // Id and days must be integers, while conditions and treasures stay strings.
            if (GameManager.LocationsInfo.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Локация '" + tempInfo[0] + "' уже существует");
            }
            else
            {
                // The constructor takes days before conditions, unlike the column order.
                GameManager.LocationsInfo.Add(int.Parse(tempInfo[0]),
                    new LocationInfoScript(int.Parse(tempInfo[0]), int.Parse(tempInfo[2]), conditions, tempInfo[3])
                );
            }
        }
        
        // Исследования
        GameManager.GameResearchsText = new Dictionary<int, GameResearches>();
        lines = ResearchFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            // Columns are id, conditions, stats, category, level and type.
            var conditions = tempInfo[1];
            var stats = tempInfo[2];

            if (GameManager.GameResearchsText.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Ключ исследования '" + tempInfo[0] + "' уже существует");
            }
            else
            {
                // Category, level and type must all be integers.
                GameManager.GameResearchsText.Add(int.Parse(tempInfo[0]),
                    new GameResearches(int.Parse(tempInfo[0]), conditions, stats, int.Parse(tempInfo[3]), int.Parse(tempInfo[4]), int.Parse(tempInfo[5]))
                );
            }
        }

        // Keyed first by group and then by level, with columns group, level and stats. Rows
        // "1\t1\tx", "1\t2\ty" and "2\t1\tz" give group 1 levels 1 and 2 and group 2 level 1; only
        // a repeated level inside one group is logged.
        GameManager.GameRoomLevelsText = new Dictionary<int, Dictionary<int, GameRoomLevels>>();
        lines = RoomLevelsFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            var stats = tempInfo[2];
            var group = int.Parse(tempInfo[0]);

            if (!GameManager.GameRoomLevelsText.ContainsKey(group))
            {
                GameManager.GameRoomLevelsText.Add(group, new Dictionary<int, GameRoomLevels>());
            }
            
            if (GameManager.GameRoomLevelsText[group].ContainsKey(int.Parse(tempInfo[1])))
            {
                Debug.LogError("Уровень комнаты '" + tempInfo[1] + "' уже существует");
            }
            else
            {
                GameManager.GameRoomLevelsText[group].Add(int.Parse(tempInfo[1]),

                    new GameRoomLevels(stats)
                );
            }
        }
        
        GameManager.GameMarketText = new Dictionary<int, GameMarket>();
        lines = MarketFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');

            if (GameManager.GameMarketText.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Товар '" + tempInfo[0] + "' уже существует");
            }
            else
            {
                // Each of the seven columns is parsed as an integer, so any non-numeric cell
                // throws and ends Awake.
                GameManager.GameMarketText.Add(int.Parse(tempInfo[0]),
                    new GameMarket(int.Parse(tempInfo[0]), int.Parse(tempInfo[1]), int.Parse(tempInfo[2]),
                        int.Parse(tempInfo[3]), int.Parse(tempInfo[4]), int.Parse(tempInfo[5]),
                        int.Parse(tempInfo[6])));
            }
        }
        
        // Items reuse GameRoomLevels to hold their stats.
        GameManager.GameItemsText = new Dictionary<int, GameRoomLevels>();
        lines = ItemsFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            // Columns are id and stats.
            var stats = tempInfo[1];

            if (GameManager.GameItemsText.ContainsKey(int.Parse(tempInfo[0])))
            {
                Debug.LogError("Уровень комнаты '" + tempInfo[0] + "' уже существует");
            }
            else
            {
                GameManager.GameItemsText.Add(int.Parse(tempInfo[0]),
                    new GameRoomLevels(stats)
                );
            }
        }
    }

    /// <summary>
    /// Achievements load here rather than in Awake and write into SaveLoadScript.Nodes, which must
    /// already be set when Start runs.
    /// </summary>
    private void Start()
    {
        GameManager.IngameAchievementsText = new Dictionary<int, Dictionary<int, IngameAchievements>>();
        string[] lines = IngameAchievementsFile.text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        char[] charsToTrim = { ' ', '\r', '\n' };

        foreach (var line in lines)
        {
            // Column 0 is not read. The other columns are group, level, conditions and stats.
            var tempInfo = line.TrimStart(charsToTrim).Split('\t');
            var conditions = tempInfo[3];
            var stats = tempInfo[4];
            var group = int.Parse(tempInfo[1]);

            if (!GameManager.IngameAchievementsText.ContainsKey(group))
            {
                GameManager.IngameAchievementsText.Add(group, new Dictionary<int, IngameAchievements>());
            }

            // A group gets level 0 only when the save data lacks it, so a level loaded from a save
            // is kept.
            if (!SaveLoadScript.Nodes.GameAchievementsLevel.ContainsKey(group))
            {
                SaveLoadScript.Nodes.GameAchievementsLevel.Add(group, 0);
            }
                
            // Levels are keyed per group, as with room levels; a repeated level within a group is
            // logged and skipped.
            if (GameManager.IngameAchievementsText[group].ContainsKey(int.Parse(tempInfo[2])))
            {
                Debug.LogError("Уровень достижения '" + tempInfo[2] + "' уже существует");
            }
            else
            {
                GameManager.IngameAchievementsText[int.Parse(tempInfo[1])].Add(int.Parse(tempInfo[2]),
                    new IngameAchievements(conditions, stats)
                );
            }
        }

        // Converts the language to the one-based index: en_US at array position 1 gives _langIndex
        // 2. A language matching neither entry leaves _langIndex unchanged.
        for (int i = 0; i < _langArray.Length; i++)
        {
            if (GameManager.Language == _langArray[i])
            {
                _langIndex = i + 1;
                break;
            }
        }
    }

    /// <summary>
    /// Steps through the languages with wrap-around: with two languages, plus from 2 gives 1 and
    /// minus from 1 gives 2. The flag is updated from the new index before GameManager.Language
    /// changes, and Localize components pick up the new language on their next FixedUpdate or
    /// OnEnable. The settings panel reached through GameManager.CanvasGame must carry a
    /// SettingsPanel component.
    /// </summary>
    public void SwitchButton(bool plus)
    {
        if (plus)
        {
            if (_langIndex != _langArray.Length)
            {
                _langIndex++;
            }
            else
            {
                _langIndex = 1;
            }
        }
        else
        {
            if (_langIndex != 1)
            {
                _langIndex--;
            }
            else
            {
                _langIndex = _langArray.Length;
            }
        }

        // The saved string is what Awake reads on the next launch.
        PlayerPrefs.SetString("Language", _langArray[_langIndex - 1]);
        GameManager.CanvasGame.GetSettingsPanel().GetComponent<SettingsPanel>().GetFlagButton().sprite = GetFlag();
        GameManager.Language = _langArray[_langIndex - 1];
    }
    
    /// <summary>
    /// Returns the sprite for the current one-based index, so flags must hold at least as many
    /// sprites as _langArray has entries, in the same order.
    /// </summary>
    public Sprite GetFlag()
    {
        return flags[_langIndex - 1];
    }
}
