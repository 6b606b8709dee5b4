/*
 * Drives the game's top bar UI and advances the game by one day. Small setters copy counters from
 * the static GameManager into text fields. Tooltip methods place one shared tooltip next to a
 * remembered target: set the target first, then optionally a pivot, then an offset. SetBonuses and
 * SetGoals reuse pooled child rows and create new ones only when the pool is short. EndDayButton
 * runs the whole end-of-day pass in a fixed order (room effects, upkeep, save, countdowns, event
 * choice, day increment), then refreshes the panel through the same setters.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InterfacePanel : MonoBehaviour
{
    [SerializeField] TMP_Text DayNumText;
    [SerializeField] Text EnergogelCount;
    [SerializeField] Text CrystalsCount;
    [SerializeField] Text BiomaterialCount;
    [SerializeField] Text PartsCount;
    [SerializeField] Text BeeCount;
    [SerializeField] GameObject WoundedBeePanel;
    [SerializeField] Text WoundedBeeCount;
    [SerializeField] Text NeedHoneyCount;
    [SerializeField] RectTransform ToolTip;
    [SerializeField] TMP_Text ToolTipText;
    [SerializeField] Transform BonusesPanel;
    [SerializeField] GameObject BonusPrefab;
    [SerializeField] GameObject TopPanel;
    [SerializeField] Transform GoalsPanel;
    [SerializeField] GameObject GoalPrefab;

    public Button MarketIcon;
    public GameObject ArtifactsGO;

    /// <summary>
    /// World position of the element the tooltip is attached to, stored by SetTransformForToolTip
    /// and used as the origin for the up/down and left/right offsets.
    /// </summary>
    Vector2 _goTransformPos;
    /// <summary>
    /// Fallback localization key that SetToolTip shows when it is called with an empty string.
    /// </summary>
    string _girlText;
    /// <summary>
    /// Set by SetToolTipUpDownPivot so that the next SetToolTipUpDown keeps that pivot instead of
    /// recentering the anchors; SetToolTipUpDown clears it, so a pivot lasts for one placement
    /// only.
    /// </summary>
    bool _toolTipUpDownPivotActive;

    /// <summary>
    /// Hides the tooltip at startup and hides the market icon and artifacts button when the current
    /// game has no market or no artifacts; these are checked once here, not on every refresh.
    /// </summary>
    void Awake()
    {
        DisableToolTip();
        if (!GameManager.HaveMarket)
        {
            MarketIcon.gameObject.SetActive(false);
        }

        if (GameManager.Artifacts.Count < 1)
        {
            ArtifactsGO.SetActive(false);
        }
    }

    public GameObject GetTopPanel()
    {
        return TopPanel;
    }
    /// <summary>
    /// Remembers where the tooltip should be placed; a null transform resets the origin to the
    /// world origin instead of failing.
    /// </summary>
    public void SetTransformForToolTip(Transform goTransform)
    {
        if (goTransform == null)
        {
            _goTransformPos = Vector2.zero;
            return;
        }
        _goTransformPos = goTransform.position;
    }
    /// <summary>
    /// Moves the tooltip vertically to the target's y plus an offset scaled by
    /// GameManager.ScreenRatioY; x stays unchanged. Without a preceding pivot call the anchors and
    /// pivot are first reset to the center, so the offset is measured from the tooltip's middle.
    /// </summary>
    public void SetToolTipUpDown(float pos)
    {
        if (!_toolTipUpDownPivotActive)
        {
            ToolTip.anchorMax = new Vector2(0.5f, 0.5f);
            ToolTip.anchorMin = new Vector2(0.5f, 0.5f);
            ToolTip.pivot = new Vector2(0.5f, 0.5f);
        }
        ToolTip.position = new Vector2(ToolTip.position.x, _goTransformPos.y + pos * GameManager.ScreenRatioY);
        _toolTipUpDownPivotActive = false;
    }
    /// <summary>
    /// Sets the vertical anchor and pivot from the sign of pos: positive puts the pivot at the
    /// bottom so the tooltip extends upward from its position, negative puts it at the top so it
    /// hangs downward, zero centers it. Call this before SetToolTipUpDown; otherwise that method
    /// overwrites the pivot.
    /// </summary>
    public void SetToolTipUpDownPivot(float pos)
    {
        Vector2 newPos;
        if (pos > 0)
        {
            newPos = new Vector2(ToolTip.pivot.x, 0f);
        }
        else if (pos < 0)
        {
            newPos = new Vector2(ToolTip.pivot.x, 1f);
        }
        else
        {
            newPos = new Vector2(ToolTip.pivot.x, 0.5f);
        }
        ToolTip.anchorMax = newPos;
        ToolTip.anchorMin = newPos;
        ToolTip.pivot = newPos;
        _toolTipUpDownPivotActive = true;
    }
    /// <summary>
    /// Horizontal counterpart of SetToolTipUpDown. It never resets the anchors, so the horizontal
    /// pivot set by SetToolTipLeftRightPivot stays until it is changed again.
    /// </summary>
    public void SetToolTipLeftRight(float pos)
    {
        ToolTip.position = new Vector2(_goTransformPos.x + pos * GameManager.ScreenRatioX, ToolTip.position.y);
    }
    /// <summary>
    /// Positive pos sets the pivot to the left edge so the tooltip extends to the right, negative
    /// sets it to the right edge, zero centers it. It does not set the up/down flag, so the
    /// vertical pivot is left to the other methods.
    /// </summary>
    public void SetToolTipLeftRightPivot(float pos)
    {
        Vector2 newPos;
        if (pos > 0)
        {
            newPos = new Vector2(0f, ToolTip.pivot.y);
        }
        else if (pos < 0)
        {
            newPos = new Vector2(1f, ToolTip.pivot.y);
        }
        else
        {
            newPos = new Vector2(0.5f, ToolTip.pivot.y);
        }
        ToolTip.anchorMax = newPos;
        ToolTip.anchorMin = newPos;
        ToolTip.pivot = newPos;
    }

    public void SetPopUpGirlText(string text)
    {
        _girlText = text;
    }
    /// <summary>
    /// During the tutorial, before TUTORIAL_CLOSE, only keys containing "RESEARCH_TYPE_" are shown;
    /// all other tooltips are suppressed. An empty key shows the localized text stored by
    /// SetPopUpGirlText instead.
    /// </summary>
    public void SetToolTip(string text)
    {
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE && !text.Contains("RESEARCH_TYPE_"))
        {
            return;
        }
        if (text != string.Empty)
        {
            ToolTipText.text = GameController.getLocalization(text);
        }
        else
        {
            ToolTipText.text = GameController.getLocalization(_girlText);
        }
        ToolTip.gameObject.SetActive(true);
    }
    /// <summary>
    /// locationNum is an index into GameManager.ScoutingLocations, not a location number; the
    /// localization key is built from that entry's LocationNum.
    /// </summary>
    public void SetToolTipLocation(int locationNum)
    {
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE)
        {
            return;
        }
        ToolTipText.text = GameController.getLocalization("LOCATION_NAME_" + GameManager.ScoutingLocations[locationNum].LocationNum);
        ToolTip.gameObject.SetActive(true);
    }
    /// <summary>
    /// Sets raw, already formatted text without localization and without showing the tooltip; the
    /// Set...ToolTipText helpers below build rich text and pass it here.
    /// </summary>
    public void SetToolTipText(string text)
    {
        ToolTipText.text = text;
    }
    public void EnableToolTip()
    {
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE)
        {
            return;
        }
        ToolTip.gameObject.SetActive(true);
    }
    public void DisableToolTip()
    {
        ToolTip.gameObject.SetActive(false);
    }
    /// <summary>
    /// When the market icon is not interactable, the text adds GameManager.MarketDay, the countdown
    /// that EndDayButton decreases, after the inactive message.
    /// </summary>
    public void SetMarketToolTipText()
    {
        string text;
        if (MarketIcon.interactable)
        {
            text = GameController.getLocalization("MARKET_ACTIVE");
        }
        else
        {
            text = string.Format("{0} {1}", GameController.getLocalization("MARKET_INACTIVE"), GameManager.MarketDay);
        }
        SetToolTipText(text);
    }
    public void SetBeesToolTipText()
    {
        string text = string.Format("<color=#FFFB8F>{0}</color>\r\n{1}", GameController.getLocalization("BEES"), GameController.getLocalization("BEES_DESCRIPTION"));
        SetToolTipText(text);
    }
    public void SetBiomaterialToolTipText()
    {
        string text = string.Format("<color=#90FFB2>{0}</color>\r\n{1}", GameController.getLocalization("ARCHETYPES"), GameController.getLocalization("BIOMATERIAL_DESCRIPTION"));
        SetToolTipText(text);
    }
    public void SetPartsToolTipText()
    {
        string text = string.Format("<color=#90C4FF>{0}</color>\r\n{1}", GameController.getLocalization("PARTS"), GameController.getLocalization("PARTS_DESCRIPTION"));
        SetToolTipText(text);
    }
    /// <summary>
    /// The extra line shows how many crystals production will use tomorrow, calculated the same way
    /// as in EndDayButton: the production value capped by the crystals in stock. For example, a
    /// production value of 7.46 with 20 crystals shows "-7.5". A broken production room or a result
    /// of zero adds nothing.
    /// </summary>
    public void SetCrystalsToolTipText()
    {
        string text = string.Format("<color=#FF9090>{0}</color>\r\n{1}", GameController.getLocalization("POLLEN"), GameController.getLocalization("CRYSTALS_DESCRIPTION"));
        if (GameManager.Rooms[RoomTypes.ROOM_TYPE_PRODUCTION].RoomState != RoomStates.Broken)
        {
            float count = GameController.getEnergogelProductionValue();
            if (count > GameManager.CrystalsCount)
            {
                count = GameManager.CrystalsCount;
            }
            if (count > 0)
            {
                text += "\r\n(" + GameController.getLocalization("IN_NEXT_DAY") + " <color=#FF9090>-" +
                    System.Math.Round(count, 1) + "</color> <sprite name=\"Quants\">)";
            }
        }
        SetToolTipText(text);
    }
    /// <summary>
    /// Predicts tomorrow's net energogel change: capped crystal use divided by the
    /// crystals-per-energogel rate, floored, minus daily upkeep. For example, a production value of
    /// 7.5, a rate of 2 and an upkeep of 4 give floor(3.75) - 4 = -1, shown as "-1"; positive
    /// results get an explicit "+". When the production room is broken no forecast is shown, even
    /// though upkeep still applies.
    /// </summary>
    public void SetEnergogelToolTipText()
    {
        string text = string.Format("<color=#FCC993>{0}</color>\r\n{1}", GameController.getLocalization("HONEY"), GameController.getLocalization("ENERGOGEL_DESCRIPTION"));
        if (GameManager.Rooms[RoomTypes.ROOM_TYPE_PRODUCTION].RoomState != RoomStates.Broken)
        {
            float count = GameController.getEnergogelProductionValue();
            if (count > GameManager.CrystalsCount)
            {
                count = GameManager.CrystalsCount;
            }
            count = Mathf.FloorToInt(count / GameController.getCrystalsForEnergogelValue()) - GameController.getNeedEnergogel();
            string plusMinus = count > 0 ? "+" + count : count.ToString();
            text += "\r\n(" + GameController.getLocalization("IN_NEXT_DAY") + " <color=#FCC993>" +
                   plusMinus + "</color> <sprite name=\"Energogel\">)";
        }
        SetToolTipText(text);
    }
    public void SetBee()
    {
        BeeCount.text = string.Format("{0}/{1}", GameController.getBeeCount(), GameController.getBeeMaxCount());
    }
    /// <summary>
    /// The wounded panel is shown only while at least one bee is wounded, and its counter is
    /// updated only in that case.
    /// </summary>
    public void SetWoundedBee()
    {
        if (GameManager.WoundedBees.Count > 0)
        {
            WoundedBeeCount.text = GameManager.WoundedBees.Count.ToString();
            WoundedBeePanel.SetActive(true);
        }
        else
        {
            WoundedBeePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Crystals, biomaterial and parts are stored as floats and floored for display, so 9.9 shows
    /// as 9.
    /// </summary>
    public void SetCrystals()
    {
        CrystalsCount.text = Mathf.FloorToInt(GameManager.CrystalsCount).ToString();
    }
    public void SetBiomaterial()
    {
        BiomaterialCount.text = Mathf.FloorToInt(GameManager.BiomaterialCount).ToString();
    }
    public void SetParts()
    {
        PartsCount.text = Mathf.FloorToInt(GameManager.PartsCount).ToString();
    }
    public void SetEnergogel()
    {
        EnergogelCount.text = GameManager.EnergogelCount.ToString();
    }
    /// <summary>
    /// Also refreshes the upkeep display, because the energogel needed per day can change from day
    /// to day.
    /// </summary>
    public void SetDay()
    {
        DayNumText.text = GameManager.DayNum.ToString();
        NeedHoneyCount.text = GameController.getNeedEnergogel().ToString();
    }
    /// <summary>
    /// Shows one row for each bonus with at least one day left, in dictionary key order. Existing
    /// child rows are reused by position and new ones are instantiated only when there are more
    /// bonuses than children. Leftover rows are hidden rather than destroyed, so with 3 active
    /// bonuses and 5 children, rows 0 to 2 are filled and rows 3 and 4 are hidden. The green flag
    /// alternates the row style.
    /// </summary>
    public void SetBonuses()
    {
        int bonusCount = 0;
        bool green = true;
        foreach (int key in GameManager.Bonuses.Keys)
        {
            foreach (Bonus bonus in GameManager.Bonuses[key])
            {
                // Bonuses with zero or negative DaysCount are skipped and do not use up a row or
                // flip the alternating colour.
                if (bonus.DaysCount >= 1)
                {
                    if (BonusesPanel.childCount > bonusCount)
                    {
                        BonusesPanel.GetChild(bonusCount).GetComponent<BonusPrefabScript>().SetBonus(key, bonus.BonusValue,
                            bonus.DaysCount, green);
                        BonusesPanel.GetChild(bonusCount).gameObject.SetActive(true);
                    }
                    else
                    {
                        GameObject bonusGO = Instantiate(BonusPrefab, BonusesPanel);
                        bonusGO.GetComponent<BonusPrefabScript>().SetBonus(key, bonus.BonusValue, bonus.DaysCount, green);
                    }
                    bonusCount++;
                    green = !green;
                }
            }
        }

        for (int l = bonusCount; l < BonusesPanel.childCount; l++)
        {
            BonusesPanel.GetChild(l).gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Same pooling scheme as SetBonuses, but every goal gets a row and the row receives the goal's
    /// index in GameManager.Goals rather than the goal object.
    /// </summary>
    public void SetGoals()
    {
        int goalCount = 0;
        bool green = true;
        for (int i = 0; i < GameManager.Goals.Count; i++)
        {
            if (GoalsPanel.childCount > goalCount)
            {
                GoalsPanel.GetChild(goalCount).GetComponent<GoalPrefabScript>().SetGoal(i, green);
                GoalsPanel.GetChild(goalCount).gameObject.SetActive(true);
            }
            else
            {
                GameObject goalGO = Instantiate(GoalPrefab, GoalsPanel);
                goalGO.GetComponent<GoalPrefabScript>().SetGoal(i, green);
            }
            goalCount++;
            green = !green;
        }

        for (int l = goalCount; l < GoalsPanel.childCount; l++)
        {
            GoalsPanel.GetChild(l).gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Stores the current state so that MenuCloseButton can restore it when the menu is closed.
    /// </summary>
    public void MenuButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        GameManager.OldGameState = GameManager.GameState;
        GameManager.GameState = States.Menu;
        GameManager.CanvasGame.GetMenuPanel().SetActive(true);
    }
    public void MenuCloseButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        GameManager.CanvasGame.GetMenuPanel().SetActive(false);
        GameManager.GameState = GameManager.OldGameState;
    }
    public void MarketButton()
    {
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE)
        {
            return;
        }
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        GameManager.CanvasGame.GetMarketPanel().SetActive(true);
    }
    public void ArtifactsButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        GameManager.CanvasGame.GetArtifactsPanel().SetActive(true);
    }
    /// <summary>
    /// Runs the whole end-of-day sequence. It may stop early for the tutorial, for the free-bee
    /// reminder or at game over. Later steps depend on earlier ones in this order: room effects,
    /// energogel upkeep, save, countdowns, event selection, then the DayNum increment and UI
    /// refresh.
    /// </summary>
    public void EndDayButton(bool withSound)
    {
        // In the tutorial the button works only in the END_TURN phase or after TUTORIAL_CLOSE; in
        // END_TURN it also advances the tutorial step.
        if (GameManager.Tutorial)
        {
            if (GameManager.TutorialPhase != Tutorial.END_TURN && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE)
            {
                return;
            }
            if (GameManager.TutorialPhase == Tutorial.END_TURN)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }
        if (withSound)
        {
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        }

        // If the reminder is on and unassigned bees remain, the first press only opens the
        // assistant's end-turn panel and returns. A press while that panel is already open goes on
        // and ends the day.
        if (GameManager.FreeBeesRemind && GameController.getBeeCount() > 0 && !GameManager.CanvasGame.GetAssistantPanel().gameObject.activeSelf)
        {
            GameManager.CanvasGame.GetAssistantPanel().SetEndTurnPanel();
            return;
        }
        // Applies each room's daily effect; rooms whose state is not Normal, such as broken ones,
        // are skipped entirely.
        foreach (RoomScript roomScript in GameManager.Rooms.Values)
        {
            if (roomScript.RoomState != RoomStates.Normal)
            {
                continue;
            }
            switch (roomScript.RoomType)
            {
                case RoomTypes.ROOM_TYPE_SCOUTING_LOCATION:
                    break;
                // Progress toward a new bee goes up once per day; in Scenario_1 it stops for good
                // once any of the listed scenario events is completed. With CreateNewBeeInDays = 3
                // and no bonus, NextProgressCreateNewBee goes 1 to 2 to 3 to 4. On the third day 4
                // - 1 is no longer below 3, so the counters reset and NewBeeCreatedEvent is
                // raised: one bee every three days. The bonus value is added to that period.
                case RoomTypes.ROOM_TYPE_QUEEN:
                    if (GameManager.GameMode == GameModes.Scenario_1 && (GameManager.ScenarioEventsCompleted.ContainsKey(419) ||
                        GameManager.ScenarioEventsCompleted.ContainsKey(426) || GameManager.ScenarioEventsCompleted.ContainsKey(427)))
                    {
                        break;
                    }
                    GameManager.CurrentProgressCreateNewBee++;
                    GameManager.NextProgressCreateNewBee++;
                    if (GameManager.NextProgressCreateNewBee - 1 < GameManager.CreateNewBeeInDays + (int)GameController.getBonus(GameManager.STAT_CREATE_NEW_BEE_PROCESS))
                    {
                        break;
                    }
                    GameManager.CurrentProgressCreateNewBee = 0;
                    GameManager.NextProgressCreateNewBee = 1;
                    GameManager.NewBeeCreatedEvent = true;
                    break;
                // While scenario event 27 is pending, the control room finds nothing and only the
                // days-without-a-find counter goes up.
                case RoomTypes.ROOM_TYPE_CONTROL:
                    if (GameManager.NextScenarioEvents.ContainsKey(27))
                    {
                        GameManager.LocationNotFoundDaysCount++;
                        break;
                    }
                    List<LocationInfoScript> locationsToAdd = null;
                    int randLoc = Random.Range(0, 100);
                    // A radar value of at least 1000 finds the secret location once per game, but
                    // only if a slot is free: fewer locations than the maximum, or one that has
                    // run out of days. Only locations whose radar condition is at least 1000 are
                    // candidates.
                    if (GameController.getRadarValue() >= 1000 && !GameManager.SecretLocationFound && (GameManager.ScoutingLocations.Count < GameManager.MAX_SCOUTING_LOCATIONS_COUNT ||
                                                                                                         GameManager.ScoutingLocations.Any(x => x.DaysCount < 1)))
                    {
                        GameManager.LocationNotFoundDaysCount = 0;
                        GameManager.SecretLocationFound = true;
                        locationsToAdd = GameManager.LocationsInfo.Values.Where(x => x.Conditions.ContainsKey(GameManager.STAT_SCOUTING_RADAR) && x.Conditions[GameManager.STAT_SCOUTING_RADAR] >= 1000).ToList();
                        if (SaveLoadScript.Nodes.FindLocationsCount < 1000)
                        {
                            SaveLoadScript.Nodes.FindLocationsCount++;
                        }
                    }
                    else if (randLoc < GameController.getChanceFindLocation(false) || (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_END) ||
                        ((GameManager.LocationNotFoundDaysCount > 2 || GameManager.LocationNotFoundDaysCount > 1 && Random.value > 0.5f) &&
                         (GameManager.ScoutingLocations.Count < GameManager.MAX_SCOUTING_LOCATIONS_COUNT || GameManager.ScoutingLocations.Any(x => x.DaysCount < 1))))
                    {
                        GameManager.LocationNotFoundDaysCount = 0;
                        // Candidates need a radar condition, must not already be an active
                        // scouting location, and must meet their stat conditions; an empty result
                        // adds nothing but still resets the days-without-a-find counter.
                        locationsToAdd = GameManager.LocationsInfo.Values.Where(x => x.Conditions.ContainsKey(GameManager.STAT_SCOUTING_RADAR) &&
                                                                                     !GameManager.ScoutingLocations.Any(y => y.LocationNum == x.LocationNum && y.DaysCount > 0) &&
                                                                                     GameController.CheckStat(x.Conditions)).ToList();
                    }
                    else
                    {
                        GameManager.LocationNotFoundDaysCount++;
                    }
                    // Found locations are only queued in CommonLocations here. The tutorial forces
                    // location 1 and a pending scenario event 3 forces location 4 when it is not
                    // active; otherwise a random candidate is picked.
                    if (locationsToAdd != null && locationsToAdd.Count > 0)
                    {
                        if (SaveLoadScript.Nodes.FindLocationsCount < 1000)
                        {
                            SaveLoadScript.Nodes.FindLocationsCount++;
                        }
                        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.ADD_BEE_TO_LOCATION1)
                        {
                            GameManager.CommonLocations.Add(1);
                        }
                        else if (GameManager.GameMode == GameModes.Scenario_1 && GameManager.NextScenarioEvents.ContainsKey(3) &&
                                 GameManager.ScoutingLocations.All(y => y.LocationNum != 4 || y.DaysCount <= 0))
                        {
                            GameManager.CommonLocations.Add(4);
                        }
                        else
                        {
                            int locNum = Random.Range(0, locationsToAdd.Count);
                            GameManager.CommonLocations.Add(locationsToAdd[locNum].LocationNum);
                        }
                    }
                    break;
                // Repairs the hive shield by the repair value, capped at the maximum; at or above
                // the maximum nothing changes.
                case RoomTypes.ROOM_TYPE_WORKSHOP:
                    if (GameManager.HiveShield >= GameController.getHiveShieldMaxValue())
                    {
                        break;
                    }
                    GameManager.HiveShield += GameController.getHiveShieldRepairValue();
                    if (GameManager.HiveShield > GameController.getHiveShieldMaxValue())
                    {
                        GameManager.HiveShield = GameController.getHiveShieldMaxValue();
                    }
                    break;
                case RoomTypes.ROOM_TYPE_PRODUCTION:
                    if (roomScript.RoomType != RoomTypes.ROOM_TYPE_PRODUCTION)
                    {
                        break;
                    }
                    // Crystal use is capped by the stock, then converted at the floored rate. For
                    // example, a production value of 7.5 with 10 crystals and a rate of 2 gives 3
                    // energogel, and all 7.5 crystals are removed, including the part that did not
                    // make a whole unit.
                    float count = GameController.getEnergogelProductionValue();
                    if (count > GameManager.CrystalsCount)
                    {
                        count = GameManager.CrystalsCount;
                    }
                    int energogelCount = Mathf.FloorToInt(count / GameController.getCrystalsForEnergogelValue());
                    GameManager.EnergogelCount += energogelCount;
                    GameManager.EnergogelProduced += energogelCount;
                    GameManager.CrystalsCount -= count;
                    // The lifetime spent-crystals statistic stops growing once it reaches 100000;
                    // the other statistics in this method stop at 1000 in the same way.
                    if (SaveLoadScript.Nodes.SpentCrystalsCount < 100000)
                    {
                        SaveLoadScript.Nodes.SpentCrystalsCount += Mathf.FloorToInt(count);
                    }
                    break;
                // Research progress is recalculated from scratch each day rather than increased
                // here; at 100 or more the research finishes. Its bees go back to the free pool,
                // the science is queued in CommonResearches and the progress and room icon are
                // reset.
                case RoomTypes.ROOM_TYPE_LABORATORY:
                    if (roomScript.SecondRoomState != RoomStates.Researching)
                    {
                        break;
                    }

                    GameManager.ProgressResearchNewScience = GameController.getNextResearchingValue();
                    if (GameManager.ProgressResearchNewScience < 100)
                    {
                        break;
                    }

                    GameManager.BeeCount += roomScript.BeeCount;
                    roomScript.BeeCount = 0;
                    roomScript.SetBee();
                    roomScript.SecondRoomState = RoomStates.Normal;
                    if (GameManager.ResearchingScience > 0)
                    {
                        GameManager.CommonResearches.Add(GameManager.ResearchingScience);
                        GameManager.ResearchingScience = 0;
                        if (SaveLoadScript.Nodes.CompletedResearchCount < 1000)
                        {
                            SaveLoadScript.Nodes.CompletedResearchCount++;
                        }
                    }
                    GameManager.ProgressResearchNewScience = 0;
                    roomScript.RoomIcon.SetActive(false);
                    break;
                // Healing is one shared pool of hp for the day, handed out in list order. Each bee
                // gets at most what brings it to 100. For example, with hp 50, a bee at 80 takes
                // 20 and is healed, and the next bee at 40 takes the remaining 30 and reaches 70.
                // The loop stops once the pool is used up.
                case RoomTypes.ROOM_TYPE_HOSPITAL:
                    if (GameManager.WoundedBees.Count > 0)
                    {
                        int hp = GameController.getHealingValue();
                        // i advances only when the current bee stays wounded; RemoveAt shifts the
                        // next bee into slot i.
                        for (int i = 0; i < GameManager.WoundedBees.Count;)
                        {
                            int hpPlus = hp;
                            if (hpPlus < 1)
                            {
                                break;
                            }
                            if (hpPlus > 0 && GameManager.WoundedBees[i].Health + hpPlus > 100)
                            {
                                hpPlus = 100 - GameManager.WoundedBees[i].Health;
                            }
                            GameManager.WoundedBees[i].Health += hpPlus;
                            if (GameManager.WoundedBees[i].Health >= 100)
                            {
                                if (SaveLoadScript.Nodes.HealedBeeCount < 1000)
                                {
                                    SaveLoadScript.Nodes.HealedBeeCount++;
                                }
                                // Some healed bees, identified by Name and Num, have fixed
                                // outcomes: the first completes goal 3 and also adds a bee, the
                                // second completes goal 5 and schedules scenario event 120, and
                                // the bee with Name 0 and Num 1 adds no bee. Every other healed
                                // bee raises both the maximum and the current bee count.
                                if (GameManager.WoundedBees[i].Name == 5 && GameManager.WoundedBees[i].Num == 149)
                                {
                                    GameManager.CompletedGoals.Add(3);
                                    GameManager.MaxBeeCount++;
                                    GameManager.BeeCount++;
                                }
                                else if (GameManager.WoundedBees[i].Name == 0 && GameManager.WoundedBees[i].Num == 0)
                                {
                                    GameManager.CompletedGoals.Add(5);
                                    GameManager.NextScenarioEvents.Add(120, 0);
                                }
                                else if (GameManager.WoundedBees[i].Name != 0 || GameManager.WoundedBees[i].Num != 1)
                                {
                                    GameManager.MaxBeeCount++;
                                    GameManager.BeeCount++;
                                }
                                GameManager.WoundedBees.RemoveAt(i);
                            }
                            else
                            {
                                i++;
                            }
                            hp -= hpPlus;
                        }
                    }
                    break;
            }
        }
        // Daily upkeep is subtracted after production, so energogel made today counts toward
        // today's upkeep. A negative result ends the game: statistics and achievements are
        // updated, the game is saved, an ending event is shown for the current mode, and the
        // method returns before DayNum advances.
        int needEnergogel = GameController.getNeedEnergogel();
        GameManager.EnergogelCount -= needEnergogel;
        if (GameManager.EnergogelCount < 0)
        {
            if (SaveLoadScript.Nodes.GameOverCount < 1000)
            {
                SaveLoadScript.Nodes.GameOverCount++;
            }
            GameController.CheckAchievements();
            SaveLoadScript.Save(false);
            GameManager.GameOver = true;
            GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();
            if (GameManager.GameMode == GameModes.Story)
            {
                GameManager.CanvasGame.GetEventsPanel().SetEvent(149);
            }
            else if (GameManager.GameMode == GameModes.Scenario_1)
            {
                GameManager.CanvasGame.GetEventsPanel().SetScenarioEvent(438);
            }
            return;
        }
        // The autosave runs before the countdowns, event selection and DayNum increment below, so
        // the saved state reflects the room effects and upkeep but not the rest of this day's
        // step.
        SaveLoadScript.Save(false);
        // The enemy class range is derived from DayNum until each bound reaches 6. For example, on
        // day 37 the maximum class becomes 4 and the minimum becomes 2.
        if (GameManager.EnemyBattleShipMaxClass < 6)
        {
            if (GameManager.DayNum >= 50)
            {
                GameManager.EnemyBattleShipMaxClass = 6;
            }
            else if (GameManager.DayNum >= 40)
            {
                GameManager.EnemyBattleShipMaxClass = 5;
            }
            else if (GameManager.DayNum >= 35)
            {
                GameManager.EnemyBattleShipMaxClass = 4;
            }
            else if (GameManager.DayNum >= 30)
            {
                GameManager.EnemyBattleShipMaxClass = 3;
            }
            else if (GameManager.DayNum >= 25)
            {
                GameManager.EnemyBattleShipMaxClass = 2;
            }
        }
        if (GameManager.EnemyBattleShipMinClass < 6)
        {
            if (GameManager.DayNum >= 75)
            {
                GameManager.EnemyBattleShipMinClass = 6;
            }
            else if (GameManager.DayNum >= 65)
            {
                GameManager.EnemyBattleShipMinClass = 5;
            }
            else if (GameManager.DayNum >= 55)
            {
                GameManager.EnemyBattleShipMinClass = 4;
            }
            else if (GameManager.DayNum >= 45)
            {
                GameManager.EnemyBattleShipMinClass = 3;
            }
            else if (GameManager.DayNum >= 35)
            {
                GameManager.EnemyBattleShipMinClass = 2;
            }
        }
        // Bees in the hospital go back to the free pool only once no wounded bees remain.
        if (GameManager.WoundedBees.Count < 1 && GameManager.Rooms[RoomTypes.ROOM_TYPE_HOSPITAL].BeeCount > 0)
        {
            GameManager.BeeCount += GameManager.Rooms[RoomTypes.ROOM_TYPE_HOSPITAL].BeeCount;
            GameManager.Rooms[RoomTypes.ROOM_TYPE_HOSPITAL].BeeCount = 0;
            GameManager.Rooms[RoomTypes.ROOM_TYPE_HOSPITAL].SetBee();
        }
        // Keys are copied with ToList so the values can be changed while looping. Due events
        // without answer options go to RoomResultEvents first; due events with answers are handled
        // further down, after the other countdowns. An event whose conditions fail stays in the
        // dictionary and keeps counting down.
        foreach (int key in GameManager.EventInXDays.Keys.ToList())
        {
            GameManager.EventInXDays[key]--;
        }
        if (GameManager.EventInXDays.Any(x => x.Value < 1 && GameManager.GameEventsText[x.Key].GameEventsAnswersText.Count < 1))
        {
            foreach (int key in GameManager.EventInXDays.Where(x => x.Value < 1 && GameManager.GameEventsText[x.Key].
                        GameEventsAnswersText.Count < 1 && GameController.CheckStat(GameManager.GameEventsText[x.Key].EventConditions, true)).
                        Select(x => x.Key).ToList())
            {
                GameManager.EventInXDays.Remove(key);
                GameManager.RoomResultEvents.Add(key);
            }
        }
        // MarketDay counts down each day; the icon is clickable only on the day the countdown
        // wraps back to MARKET_IN_DAYS_COUNT, and disabled on all other days.
        if (GameManager.HaveMarket)
        {
            GameManager.MarketDay -= 1;
            if (GameManager.MarketDay < 1)
            {
                GameManager.MarketDay = GameManager.MARKET_IN_DAYS_COUNT;
                MarketIcon.interactable = true;
            }
            else
            {
                MarketIcon.interactable = false;
            }
        }
        // Goal 9 is completed as soon as no wounded bee with Name 0 and Num 1 remains. Other
        // active, uncompleted goals with days left count down. On reaching zero they schedule a
        // scenario event that depends on the goal number, and goal 5 also removes the wounded bee
        // with Name 0 and Num 0. Expired goals are removed, so i advances only when a goal stays.
        for (int i = 0; i < GameManager.Goals.Count;)
        {
            if (GameManager.Goals[i].GoalNum == 9 && !GameManager.CompletedGoals.Contains(GameManager.Goals[i].GoalNum)
                && !GameManager.WoundedBees.Any(x => x.Name == 0 && x.Num == 1))
            {
                GameManager.CompletedGoals.Add(GameManager.Goals[i].GoalNum);
                i++;
                continue;
            }
            if (GameManager.Goals[i].Active && !GameManager.CompletedGoals.Contains(GameManager.Goals[i].GoalNum) && GameManager.Goals[i].Days > 0)
            {
                GameManager.Goals[i].Days--;
                if (GameManager.Goals[i].Days == 0)
                {
                    switch (GameManager.Goals[i].GoalNum)
                    {
                        case 2:
                            GameManager.NextScenarioEvents.Add(16, 0);
                            break;
                        case 3:
                            GameManager.NextScenarioEvents.Add(15, 0);
                            break;
                        case 5:
                            GameManager.NextScenarioEvents.Add(119, 0);
                            for (int k = 0; k < GameManager.WoundedBees.Count; k++)
                            {
                                if (GameManager.WoundedBees[k].Name == 0 && GameManager.WoundedBees[k].Num == 0)
                                {
                                    GameManager.WoundedBees.RemoveAt(k);
                                    break;
                                }
                            }
                            break;
                    }
                    GameManager.Goals.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            else
            {
                i++;
            }
        }
        // Results are shown after the goal and room effects are applied and before expired
        // scouting locations are removed.
        GameManager.CanvasGame.GetResultsPanel().SetCommonEvents();
        // Locations out of days or out of treasures are removed and their bees go back to the free
        // pool; the rest lose one day. A location found with 1 day therefore runs one more day
        // before it is removed.
        for (int i = 0; i < GameManager.ScoutingLocations.Count;)
        {
            if (GameManager.ScoutingLocations[i].DaysCount < 1 || GameManager.ScoutingLocations[i].Treasures.Count < 1)
            {
                GameManager.BeeCount += GameManager.ScoutingLocations[i].BeeCount;
                GameManager.ScoutingLocations[i].BeeCount = 0;
                GameManager.ScoutingLocations.RemoveAt(i);
            }
            else
            {
                GameManager.ScoutingLocations[i].DaysCount--;
                i++;
            }
        }
        // Timed bonuses count down to zero and are removed on the following day's pass; negative
        // DaysCount values are neither decreased nor removed.
        foreach (int key in GameManager.Bonuses.Keys)
        {
            for (int i = 0; i < GameManager.Bonuses[key].Count;)
            {
                if (GameManager.Bonuses[key][i].DaysCount > 0)
                {
                    GameManager.Bonuses[key][i].DaysCount--;
                    i++;
                }
                else if (GameManager.Bonuses[key][i].DaysCount == 0)
                {
                    GameManager.Bonuses[key].RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        // While the free bee count is negative, one bee per pass is taken back from the first room
        // that has any, or else from the first scouting location, until the count is no longer
        // negative.
        while (GameController.getBeeCount() < 0)
        {
            if (GameManager.Rooms.Values.Any(x => x.BeeCount > 0))
            {
                foreach (KeyValuePair<RoomTypes, RoomScript> keyValue in GameManager.Rooms)
                {
                    if (keyValue.Value.BeeCount > 0)
                    {
                        GameManager.Rooms[keyValue.Key].BeeCount--;
                        GameManager.Rooms[keyValue.Key].SetBee();
                        GameManager.BeeCount++;
                        break;
                    }
                }
            }
            else if (GameManager.ScoutingLocations.Any(x => x.BeeCount > 0))
            {
                for (int i = 0; i < GameManager.ScoutingLocations.Count; i++)
                {
                    if (GameManager.ScoutingLocations[i].BeeCount > 0)
                    {
                        GameManager.ScoutingLocations[i].BeeCount--;
                        GameManager.BeeCount++;
                        break;
                    }
                }
            }
        }
        // Due events whose conditions hold now go to RoomEvents; the ones already moved to
        // RoomResultEvents above have been removed from the dictionary and are not added twice.
        if (GameManager.EventInXDays.Values.Any(x => x < 1))
        {
            foreach (int key in GameManager.EventInXDays.Where(x => x.Value < 1 && GameController.CheckStat(GameManager.GameEventsText[x.Key].EventConditions, true)).Select(x => x.Key).ToList())
            {
                GameManager.EventInXDays.Remove(key);
                GameManager.RoomEvents.Add(key);
            }
        }

        GameManager.DayAfterLastScenarioEvent++;
        // The days-since-last-event counter only advances while random events are not blocked,
        // which pauses the Scenario_1 random event timer below.
        if (!GameManager.RandomEventsBlocked)
        {
            GameManager.DayAfterLastEvent++;
        }

        // In Scenario_1, after the tutorial and only when no room event is queued, every scenario
        // event whose delay has reached zero, which is not completed or already queued, has text,
        // and whose conditions hold, is queued. The delays are decreased only afterwards, so an
        // event with delay 1 becomes due on the next day's pass.
        if (GameManager.GameMode == GameModes.Scenario_1 && (!GameManager.Tutorial || GameManager.TutorialPhase >= Tutorial.TUTORIAL_CLOSE) && GameManager.RoomEvents.Count < 1)
        {
            foreach (int key in GameManager.NextScenarioEvents.Keys)
            {
                if (GameManager.NextScenarioEvents[key] < 1 && !GameManager.ScenarioEventsCompleted.ContainsKey(key) &&
                    !(GameManager.ScenarioEvents.Contains(key)) && GameManager.GameScenarioEventsText.ContainsKey(key) &&
                    GameController.CheckStat(GameManager.GameScenarioEventsText[key].EventConditions))
                {
                    GameManager.ScenarioCondition1Completed = false;
                    GameManager.ScenarioEvents.Add(key);
                }
            }
        }

        foreach (int key in GameManager.NextScenarioEvents.Keys.ToList())
        {
            if (GameManager.NextScenarioEvents[key] > 0)
            {
                GameManager.NextScenarioEvents[key]--;
            }
        }

        GameManager.BattleLastDaysCount++;
        // Event 37 takes priority once DayNum passes 9 and stays queued each day until it is
        // completed. In Story mode event 150 replaces the whole queue and cancels any battle once
        // the coming day reaches 130. Random events are rolled only when both queues are empty.
        if (GameManager.DayNum > 9 && GameManager.GameEventsText.ContainsKey(37) && !GameManager.EventsCompleted.ContainsKey(37))
        {
            GameManager.RoomEvents.Add(37);
        }
        else if (GameManager.GameMode == GameModes.Story && (GameManager.DayNum + 1) >= 130 && GameManager.GameEventsText.ContainsKey(150) && !GameManager.EventsCompleted.ContainsKey(150))
        {
            GameManager.BattleEvent = false;
            GameManager.RoomEvents.Clear();
            GameManager.RoomEvents.Add(150);
        }
        else if (GameManager.RoomEvents.Count < 1 && GameManager.ScenarioEvents.Count < 1)
        {
            if (GameManager.GameMode == GameModes.Story)
            {
                // From day 20 a battle is forced after more than 7 quiet days, or has a 35% chance
                // after more than 4.
                if (GameManager.DayNum >= 20)
                {
                    if ((GameManager.BattleLastDaysCount > 4 && Random.Range(0, 100) < 35) || GameManager.BattleLastDaysCount > 7)
                    {
                        GameManager.BattleLastDaysCount = 0;
                        GameManager.BattleEvent = true;
                    }
                }
                // Every third day without a battle a random eligible event is added. Events with
                // at least one type not used by the previous random event are preferred when any
                // exist, and the chosen event's types become the new types to avoid.
                if (GameManager.DayNum % 3 == 0 && !GameManager.BattleEvent)
                {
                    List<GameEvents> allEvents = GameManager.GameEventsText.Values.Where(x => !GameManager.EventsCompleted.ContainsKey(x.EventNum) &&
                            !GameManager.RoomEvents.Contains(x.EventNum) && GameController.CheckStat(x.EventConditions)).ToList();
                    if (allEvents.Count > 0)
                    {
                        if (GameManager.OldEventTypes.Count > 0)
                        {
                            if (allEvents.Any(x => x.EventTypes.Any(y => !GameManager.OldEventTypes.Contains(y))))
                            {
                                allEvents = allEvents.Where(x => x.EventTypes.Any(y => !GameManager.OldEventTypes.Contains(y))).ToList();
                            }
                        }
                        int num = Random.Range(0, allEvents.Count);
                        GameManager.RoomEvents.Add(allEvents[num].EventNum);
                        GameManager.OldEventTypes.Clear();
                        GameManager.OldEventTypes.AddRange(allEvents[num].EventTypes);
                    }
                }
            }
            else if (GameManager.GameMode == GameModes.Scenario_1 && GameManager.DayAfterLastEvent > 2 && !GameManager.RandomEventsBlocked)
            {
                GameManager.DayAfterLastEvent = 0;
                if (!GameManager.BattleEvent)
                {
                    List<GameEvents> allEvents = GameManager.GameEventsText.Values.Where(x => x.ScenarioEvent && !GameManager.EventsCompleted.ContainsKey(x.EventNum) &&
                        !GameManager.RoomEvents.Contains(x.EventNum) && GameController.CheckStat(x.EventConditions)).ToList();
                    if (allEvents.Count > 0)
                    {
                        if (GameManager.OldEventTypes.Count > 0)
                        {
                            if (allEvents.Any(x => x.EventTypes.Any(y => !GameManager.OldEventTypes.Contains(y))))
                            {
                                allEvents = allEvents.Where(x => x.EventTypes.Any(y => !GameManager.OldEventTypes.Contains(y))).ToList();
                            }
                        }
                        int num = Random.Range(0, allEvents.Count);
                        GameManager.RoomEvents.Add(allEvents[num].EventNum);
                        GameManager.OldEventTypes.Clear();
                        GameManager.OldEventTypes.AddRange(allEvents[num].EventTypes);
                    }
                }
            }
        }
        // Only one event is opened at a time, and only when no event or results panel is already
        // open; priority goes to room events, then scenario events, then a pending battle.
        if (!GameManager.CanvasGame.GetEventsPanel().gameObject.activeSelf && !GameManager.CanvasGame.GetResultsPanel().gameObject.activeSelf)
        {
            if (GameManager.RoomEvents.Count > 0)
            {
                GameManager.CanvasGame.GetEventsPanel().SetEvent(GameManager.RoomEvents[0]);
            }
            else if (GameManager.ScenarioEvents.Count > 0)
            {
                GameManager.CanvasGame.GetEventsPanel().SetScenarioEvent(GameManager.ScenarioEvents[0]);
            }
            else if (GameManager.BattleEvent)
            {
                GameManager.BattleEvent = false;
                GameManager.CanvasGame.GetEventsPanel().SetBattleEvent();
            }
        }
        // The survived-days record is stored as DayNum + 1, counting the day being finished,
        // before DayNum itself is incremented.
        if (SaveLoadScript.Nodes.SurviveDaysCount < GameManager.DayNum + 1)
        {
            SaveLoadScript.Nodes.SurviveDaysCount = GameManager.DayNum + 1;
        }
        GameManager.DayNum++;
        GameController.CheckAchievements();
        // Room and location states are updated after DayNum changes, and the panel rows are
        // rebuilt from the new state.
        GameController.instance.ChangeRoomState();
        GameController.instance.ChangeLocationState();
        SetBee();
        SetWoundedBee();
        SetBonuses();
        SetGoals();
        if (!GameManager.CanvasGame.GetEventsPanel().gameObject.activeSelf && !GameManager.CanvasGame.GetResultsPanel().gameObject.activeSelf)
        {
            GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();
        }
    }
}
