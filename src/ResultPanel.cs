/*
 * Builds and shows a pop-up that sums up outcomes and applies their effects to the shared
 * GameManager and GameController state. SetCommonEvents first lets every scouting bee carry
 * treasure out of its location. It then applies and describes found locations, extracted
 * resources, a new bee, completed research, an active market and room result events, and empties
 * those queues. SetBattleEventResult grades the rocket minigame by the share of enemy missiles
 * destroyed, then either queues scenario follow-ups or grants or takes resources, applies battle
 * losses and refreshes the interface. Both show the text through SetWindow, which sizes the panel,
 * activates it and lays out the glow and close button at the end of the frame. SetCloseButton,
 * from the button or the 1/Return keys, hides the panel and opens the next pending event, while
 * OnEnable and OnDisable hide and restore the lower interface panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultPanel : MonoBehaviour
{
    /// <summary>
    /// Receives the assembled result text; SetWindow reads its preferredHeight to choose the panel
    /// height.
    /// </summary>
    [SerializeField] private TMP_Text EventDescription;
    /// <summary>
    /// Body panel whose height is either fixed or left to its ContentSizeFitter; SortVertical uses
    /// its final height to place the glow and close button.
    /// </summary>
    [SerializeField] private RectTransform InformPanel;
    /// <summary>
    /// Backdrop stretched to the info panel's height plus 86 once layout has settled.
    /// </summary>
    [SerializeField] private RectTransform Glow;
    /// <summary>
    /// Repositioned below the bottom edge of the info panel after each resize.
    /// </summary>
    [SerializeField] private RectTransform CloseButton;

    /// <summary>
    /// Fires when SetWindow activates the object, so the lower interface panel and any tooltip are
    /// hidden only while results are on screen.
    /// </summary>
    private void OnEnable()
    {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(false);
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    /// <summary>
    /// Mirror of OnEnable: SetCloseButton deactivates the object, which brings the lower panel
    /// back. The tooltip is cleared again in case one appeared while the panel was open.
    /// </summary>
    private void OnDisable()
    {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    /// <summary>
    /// Runs only while the panel is active, so the shortcut keys close nothing when no result is
    /// shown.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Return))
        {
            // During the tutorial the keyboard shortcut works only once the phase passes 50, so
            // early tutorial steps must be closed through the scripted flow.
            if (!GameManager.Tutorial || GameManager.TutorialPhase > 50)
            {
                SetCloseButton();
            }
        }
    }

    /// <summary>
    /// Gathers every queued outcome into one text, applies each effect, clears the queues and shows
    /// the panel only if at least one section was written. Sections are added in a fixed order:
    /// locations, resources, new bee, research, market, room events.
    /// </summary>
    public void SetCommonEvents()
    {
        // Starts as null, and C# string concatenation treats null as empty. If no section is
        // appended it stays null, and the check at the end then skips SetWindow.
        string description = null;
        // Totals extracted so far, keyed by resource number, summed across every bee and location
        // before any of it is applied.
        var resourcesBonus = new Dictionary<int, float>();

        // Each bee at each location carries one load. Treasure left by one bee is what the next
        // bee draws from, so the order of locations and bees decides who empties a pile.
        for (var i = 0; i < GameManager.ScoutingLocations.Count; i++)
        {
            for (var j = 0; j < GameManager.ScoutingLocations[i].BeeCount; j++)
            {
                // Fresh carry capacity per bee; the inner loop spends it across as many treasure
                // piles as it takes to use it up or empty the location.
                var weight = GameController.getCarryWeightValue();
                // Ends when the bee is full or the location has no treasure keys left. A location
                // with no treasure gives nothing, and every bee there skips straight on.
                while (weight > 0 && GameManager.ScoutingLocations[i].Treasures.Count > 0)
                {
                    // This scenario condition is set only inside the loop, so a bee must actually
                    // draw treasure at location 4 while next-scenario event 3 is pending.
                    if (GameManager.GameMode == GameModes.Scenario_1 && GameManager.NextScenarioEvents.ContainsKey(3) && GameManager.ScoutingLocations[i].LocationNum == 4 && !GameManager.ScenarioCondition1Completed)
                    {
                        GameManager.ScenarioCondition1Completed = true;
                    }

                    // Priorities 1–4 point to Energogel, Crystals, Biomaterial and Parts in that
                    // order. If the chosen resource is gone, the location's priority is reset to 0
                    // for good, and the random pick below takes over for this and every later bee.
                    var resourceNum = 0;
                    if (GameManager.ScoutingLocations[i].ResourcesExtractPriority == 1)
                    {
                        if (GameManager.ScoutingLocations[i].Treasures.Keys.Any(x => x == (int)Resources.Energogel))
                        {
                            resourceNum = (int)Resources.Energogel;
                        }
                        else
                        {
                            // Resetting here, and not only skipping, lets the same pass fall
                            // through to the random choice at the priority 0 check below.
                            GameManager.ScoutingLocations[i].ResourcesExtractPriority = 0;
                        }
                    }
                    else if (GameManager.ScoutingLocations[i].ResourcesExtractPriority == 2)
                    {
                        if (GameManager.ScoutingLocations[i].Treasures.Keys.Any(x => x == (int)Resources.Crystals))
                        {
                            resourceNum = (int)Resources.Crystals;
                        }
                        else
                        {
                            GameManager.ScoutingLocations[i].ResourcesExtractPriority = 0;
                        }
                    }
                    else if (GameManager.ScoutingLocations[i].ResourcesExtractPriority == 3)
                    {
                        if (GameManager.ScoutingLocations[i].Treasures.Keys.Any(x => x == (int)Resources.Biomaterial))
                        {
                            resourceNum = (int)Resources.Biomaterial;
                        }
                        else
                        {
                            GameManager.ScoutingLocations[i].ResourcesExtractPriority = 0;
                        }
                    }
                    else if (GameManager.ScoutingLocations[i].ResourcesExtractPriority == 4)
                    {
                        if (GameManager.ScoutingLocations[i].Treasures.Keys.Any(x => x == (int)Resources.Parts))
                        {
                            resourceNum = (int)Resources.Parts;
                        }
                        else
                        {
                            GameManager.ScoutingLocations[i].ResourcesExtractPriority = 0;
                        }
                    }

                    // Example: weight 10, priority 2, treasures Crystals 4 and Parts 20. The first
                    // pass takes all 4 Crystals and removes the key, leaving weight 6. The second
                    // pass finds no Crystals, resets the priority to 0, picks Parts at random and
                    // takes 6, leaving 14.
                    if (GameManager.ScoutingLocations[i].ResourcesExtractPriority == 0)
                    {
                        // The keys are copied to a list so one can be indexed. Unity's integer
                        // Random.Range excludes its upper bound, so any existing key can be
                        // picked.
                        resourceNum = GameManager.ScoutingLocations[i].Treasures.Keys
                                                                    .ToList()[Random.Range(0, GameManager.ScoutingLocations[i].Treasures.Count)];
                    }

                    // The first draw of a resource creates its total at zero so the additions
                    // below can use the indexer.
                    if (!resourcesBonus.ContainsKey(resourceNum))
                    {
                        resourcesBonus.Add(resourceNum, 0);
                    }

                    // If the pile is no larger than the remaining capacity, the bee takes all of
                    // it. The key is dropped and the loop goes on with what capacity is left,
                    // possibly into another resource.
                    if (GameManager.ScoutingLocations[i].Treasures[resourceNum] - weight <= 0)
                    {
                        resourcesBonus[resourceNum] += GameManager.ScoutingLocations[i].Treasures[resourceNum];
                        weight -= GameManager.ScoutingLocations[i].Treasures[resourceNum];
                        GameManager.ScoutingLocations[i].Treasures.Remove(resourceNum);
                        continue;
                    }

                    // Otherwise the pile is larger: the bee fills up, the pile shrinks by exactly
                    // that weight and the loop ends.
                    resourcesBonus[resourceNum] += weight;
                    GameManager.ScoutingLocations[i].Treasures[resourceNum] = GameManager.ScoutingLocations[i].Treasures[resourceNum] - weight;
                    weight = 0;
                }
            }
        }

        // Shared by every section below: the first section written gets no leading blank lines and
        // each later one is preceded by a separator.
        var first = true;

        // Each newly found location adds a line and a Locations stat carrying that location
        // number. The list is cleared at the end of the method, not here.
        foreach (var stat in GameManager.CommonLocations)
        {
            if (!first)
            {
                description += "\r\n\r\n";
            }
            else
            {
                first = false;
            }

            // The stat text gets the location's Days value from LocationsInfo, so each entry in
            // CommonLocations must be a key there.
            description += string.Format("<i>{0}</i>\r\n{1}", 
                                         GameController.getLocalization("FOUND_LOCATION"), 
                                         GameController.GetStatText((int)Stats.Locations, stat, GameManager.LocationsInfo[stat].Days));
            GameController.SetStat((int)Stats.Locations, new Bonus(stat, 0));
        }

        // A heading is added only if some bee actually extracted something; the totals are then
        // applied and listed per resource.
        if (resourcesBonus.Count > 0)
        {
            if (!first)
            {
                description += "\r\n\r\n";
            }
            else
            {
                first = false;
            }

            description += string.Format("<i>{0}</i>", GameController.getLocalization("EXTRACTED_RESOURCES"));

            foreach (var stat in resourcesBonus)
            {
                // The key is the resource number collected above, passed straight in as the stat
                // id.
                GameController.SetStat(stat.Key, new Bonus(stat.Value, 0));
                description += GameController.GetStatText(stat.Key, stat.Value);

                // The lifetime collected counter grows by the floored amount only while it is
                // under 100000.
                if (SaveLoadScript.Nodes.ResourcesCollectedCount < 100000)
                {
                    SaveLoadScript.Nodes.ResourcesCollectedCount += Mathf.FloorToInt(stat.Value);
                }
            }
        }


        // The one-shot flag is cleared before it is handled, so a single creation adds exactly one
        // bee to the maximum, the current and the born counts.
        if (GameManager.NewBeeCreatedEvent)
        {
            GameManager.NewBeeCreatedEvent = false;

            GameManager.MaxBeeCount++;
            GameManager.BeeCount++;
            GameManager.BeeBornCount++;

            // The save-file creation counter and its achievement check advance only while the
            // counter is under 1000.
            if (SaveLoadScript.Nodes.CreateBeeCount < 1000)
            {
                SaveLoadScript.Nodes.CreateBeeCount++;
                GameController.CheckAchievements();
            }

            if (!first)
            {
                description += "\r\n\r\n";
            }
            else
            {
                first = false;
            }

            // The "+1" and the bee sprite are fixed markup; only the heading is localized.
            description += string.Format("<i>{0}</i>\r\n<color=#FFFB8F>+1</color> <sprite name=\"Bees\">",
                                         GameController.getLocalization("NEW_BEE_CREATED"));
        }


        // Every queued research is marked completed and its stats applied. Its name text is looked
        // up as "RESEARCH_NAME_" plus the item value.
        foreach (var item in GameManager.CommonResearches)
        {
            GameManager.ResearchesCompleted.Add(item);

            if (!first)
            {
                description += "\r\n\r\n";
            }
            else
            {
                first = false;
            }

            description += string.Format("<i>{0}</i>\r\n<color=#79DFF3>{1}</color>", 
                                         GameController.getLocalization("RESEARCH_COMPLETED"), 
                                         GameController.getLocalization("RESEARCH_NAME_" + item));

            // Each research needs an entry in GameResearchsText, whose stats are both shown and
            // applied in turn.
            foreach (var stat in GameManager.GameResearchsText[item].Stats)
            {
                description += GameController.GetStatText(stat.Key, stat.Value.BonusValue, stat.Value.DaysCount);
                // For timed bonuses the text shows the listed DaysCount while the applied Bonus
                // gets one day more. Untimed stats are passed on unchanged.
                if (stat.Value.DaysCount > 0)
                {
                    GameController.SetStat(stat.Key, new Bonus(stat.Value.BonusValue, stat.Value.DaysCount + 1));
                }
                else
                {
                    GameController.SetStat(stat.Key, stat.Value);
                }
            }
        }

        // The market line appears only while a market exists and its interface icon is
        // interactable.
        if (GameManager.HaveMarket && GameManager.CanvasGame.GetInterfacePanel().MarketIcon.interactable)
        {
            if (!first)
            {
                description += "\r\n\r\n";
            }
            else
            {
                first = false;
            }

            description += string.Format("<i>{0}</i>", GameController.getLocalization("MARKET_ACTIVE"));
        }

        // Room events are separated by three line breaks, not two, and each text is looked up
        // through the event's EventNum in GameEventsText.
        foreach (var item in GameManager.RoomResultEvents)
        {
            if (!first)
            {
                description += "\r\n\r\n\r\n";
            }
            else
            {
                first = false;
            }

            description += GameController.getLocalization("EVENT_" + GameManager.GameEventsText[item].EventNum);
            foreach (var stat in GameManager.GameEventsText[item].EventStats)
            {
                description += GameController.GetStatText(stat.Key, stat.Value.BonusValue, stat.Value.DaysCount);
                GameController.SetStat(stat.Key, stat.Value);
            }
        }

        // Set before clearing so the shown text matches exactly the queues just consumed.
        EventDescription.text = description;

        // The queues are emptied even when nothing was shown, so no outcome is applied twice on a
        // later call.
        GameManager.CommonResearches.Clear();
        GameManager.CommonLocations.Clear();
        GameManager.RoomResultEvents.Clear();

        // Shows the panel with girl 0 only when some section was written; otherwise the object
        // stays as it was.
        if (description != null)
        {
            SetWindow(0);
        }
    }

    /// <summary>
    /// Grades the rocket minigame. In a scenario battle it only plays a sound and queues the
    /// follow-up scenario event. Otherwise it writes a win, neutral or lose text, with resource
    /// changes outside training. Non-training battles then add random losses, refresh state and
    /// show or skip the panel.
    /// </summary>
    public void SetBattleEventResult(bool isTraining = false)
    {
        // Starts empty, not null, so the final IsNullOrEmpty check covers the scenario path, where
        // no outcome text is written.
        var description = string.Empty;

        // Fraction of enemy missiles destroyed. Example: 7 of 20 gives 0.35, which lands in the
        // neutral band of 0.2 up to below 0.5; 10 of 20 is a win and 3 of 20 a loss.
        var damagePercent = (float)GameManager.EnemyDestroyedMisslesCount / GameManager.EnemyAllMisslesCount;

        // The scenario branch writes no description. Each current event number maps to a fixed
        // follow-up, added to ScenarioEvents or to NextScenarioEvents with value 0.
        if (GameManager.GameMode == GameModes.Scenario_1 && GameManager.ScenarioSpaceBattle)
        {
            // For these three events the result only picks the sound; the follow-up is the same
            // whatever the damage.
            if (GameManager.CurrentScenarioEventNum == 54 ||
                GameManager.CurrentScenarioEventNum == 330 ||
                GameManager.CurrentScenarioEventNum == 395)
            {
                if (damagePercent >= 0.5f)
                {
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_WIN);
                }
                else if (damagePercent >= 0.2f)
                {
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_NEUTRAL);
                }
                else
                {
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_LOSE);
                }

                // The follow-up depends on whether any of four earlier scenario events was
                // completed with a specific recorded value.
                if (GameManager.CurrentScenarioEventNum == 54)
                {
                    if ((GameManager.ScenarioEventsCompleted.ContainsKey(7) && GameManager.ScenarioEventsCompleted[7] == 9) ||
                        (GameManager.ScenarioEventsCompleted.ContainsKey(8) && GameManager.ScenarioEventsCompleted[8] == 12) ||
                        (GameManager.ScenarioEventsCompleted.ContainsKey(11) && GameManager.ScenarioEventsCompleted[11] == 16) ||
                        (GameManager.ScenarioEventsCompleted.ContainsKey(12) && GameManager.ScenarioEventsCompleted[12] == 17))
                    {
                        GameManager.ScenarioEvents.Add(56);
                    }
                    else
                    {
                        GameManager.ScenarioEvents.Add(57);
                    }
                }
                else if (GameManager.CurrentScenarioEventNum == 330 || GameManager.CurrentScenarioEventNum == 395)
                {
                    GameManager.ScenarioEvents.Add(331);
                }
            }
            else
            {
                // The outer grade band picks the sound. The current event number then picks the
                // follow-up, and some also check which earlier events are in
                // ScenarioEventsCompleted.
                if (damagePercent >= 0.5f)
                {
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_WIN);

                    // Win and neutral use the same event mapping except for event 301's fallback
                    // and the 421–423 group, which a win always sends to 413.
                    if (GameManager.CurrentScenarioEventNum == 7 || GameManager.CurrentScenarioEventNum == 8)
                    {
                        GameManager.ScenarioEvents.Add(10);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 32 || GameManager.CurrentScenarioEventNum == 33)
                    {
                        GameManager.ScenarioEvents.Add(35);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 86)
                    {
                        if ((GameManager.ScenarioEventsCompleted.ContainsKey(7) && GameManager.ScenarioEventsCompleted[7] == 9) ||
                            (GameManager.ScenarioEventsCompleted.ContainsKey(8) && GameManager.ScenarioEventsCompleted[8] == 12) ||
                            (GameManager.ScenarioEventsCompleted.ContainsKey(11) && GameManager.ScenarioEventsCompleted[11] == 16) ||
                            (GameManager.ScenarioEventsCompleted.ContainsKey(12) && GameManager.ScenarioEventsCompleted[12] == 17))
                        {
                            GameManager.ScenarioEvents.Add(88);
                        }
                        else
                        {
                            GameManager.ScenarioEvents.Add(145);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 91)
                    {
                        GameManager.ScenarioEvents.Add(93);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 215)
                    {
                        GameManager.ScenarioEvents.Add(218);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 234 || GameManager.CurrentScenarioEventNum == 236)
                    {
                        GameManager.ScenarioEvents.Add(235);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 247)
                    {
                        GameManager.ScenarioEvents.Add(249);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 249)
                    {
                        GameManager.ScenarioEvents.Add(250);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 257 || GameManager.CurrentScenarioEventNum == 269)
                    {
                        GameManager.ScenarioEvents.Add(270);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 270)
                    {
                        GameManager.ScenarioEvents.Add(271);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 280)
                    {
                        GameManager.ScenarioEvents.Add(282);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 292)
                    {
                        // 292, 294, 296 and 297 branch on whether any of events 254, 261 or 290
                        // was completed. Most of them schedule through NextScenarioEvents, not the
                        // immediate ScenarioEvents list.
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254) || GameManager.ScenarioEventsCompleted.ContainsKey(261) || GameManager.ScenarioEventsCompleted.ContainsKey(290))
                        {
                            GameManager.NextScenarioEvents.Add(304, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(299, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 294)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254) || GameManager.ScenarioEventsCompleted.ContainsKey(261) || GameManager.ScenarioEventsCompleted.ContainsKey(290))
                        {
                            GameManager.NextScenarioEvents.Add(304, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(300, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 296)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254) || GameManager.ScenarioEventsCompleted.ContainsKey(261) || GameManager.ScenarioEventsCompleted.ContainsKey(290))
                        {
                            GameManager.NextScenarioEvents.Add(305, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(301, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 297)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254) || GameManager.ScenarioEventsCompleted.ContainsKey(261) || GameManager.ScenarioEventsCompleted.ContainsKey(290))
                        {
                            GameManager.ScenarioEvents.Add(471);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(302, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 299)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(277))
                        {
                            GameManager.NextScenarioEvents.Add(295, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(296, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 300)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(277))
                        {
                            GameManager.NextScenarioEvents.Add(295, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(297, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 301)
                    {
                        // Here the fallback when 254 is not completed is 307, while the neutral
                        // band below uses 473.
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254))
                        {
                            GameManager.NextScenarioEvents.Add(472, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(307, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 302)
                    {
                        GameManager.ScenarioEvents.Add(303);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 421 ||
                        GameManager.CurrentScenarioEventNum == 422 ||
                        GameManager.CurrentScenarioEventNum == 423)
                    {
                        GameManager.ScenarioEvents.Add(413);
                    }
                }
                else if (damagePercent >= 0.2f)
                {
                    // Same mapping as the win band except for the two cases noted above.
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_NEUTRAL);

                    if (GameManager.CurrentScenarioEventNum == 7 || GameManager.CurrentScenarioEventNum == 8)
                    {
                        GameManager.ScenarioEvents.Add(10);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 32 || GameManager.CurrentScenarioEventNum == 33)
                    {
                        GameManager.ScenarioEvents.Add(35);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 86)
                    {
                        if ((GameManager.ScenarioEventsCompleted.ContainsKey(7) && GameManager.ScenarioEventsCompleted[7] == 9) ||
                            (GameManager.ScenarioEventsCompleted.ContainsKey(8) && GameManager.ScenarioEventsCompleted[8] == 12) ||
                            (GameManager.ScenarioEventsCompleted.ContainsKey(11) && GameManager.ScenarioEventsCompleted[11] == 16) ||
                            (GameManager.ScenarioEventsCompleted.ContainsKey(12) && GameManager.ScenarioEventsCompleted[12] == 17))
                        {
                            GameManager.ScenarioEvents.Add(88);
                        }
                        else
                        {
                            GameManager.ScenarioEvents.Add(145);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 91)
                    {
                        GameManager.ScenarioEvents.Add(93);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 215)
                    {
                        GameManager.ScenarioEvents.Add(218);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 234 || GameManager.CurrentScenarioEventNum == 236)
                    {
                        GameManager.ScenarioEvents.Add(235);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 247)
                    {
                        GameManager.ScenarioEvents.Add(249);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 249)
                    {
                        GameManager.ScenarioEvents.Add(250);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 257 || GameManager.CurrentScenarioEventNum == 269)
                    {
                        GameManager.ScenarioEvents.Add(270);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 270)
                    {
                        GameManager.ScenarioEvents.Add(271);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 280)
                    {
                        GameManager.ScenarioEvents.Add(282);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 292)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254) || GameManager.ScenarioEventsCompleted.ContainsKey(261) || GameManager.ScenarioEventsCompleted.ContainsKey(290))
                        {
                            GameManager.NextScenarioEvents.Add(304, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(299, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 294)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254) || GameManager.ScenarioEventsCompleted.ContainsKey(261) || GameManager.ScenarioEventsCompleted.ContainsKey(290))
                        {
                            GameManager.NextScenarioEvents.Add(304, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(300, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 296)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254) || GameManager.ScenarioEventsCompleted.ContainsKey(261) || GameManager.ScenarioEventsCompleted.ContainsKey(290))
                        {
                            GameManager.NextScenarioEvents.Add(305, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(301, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 297)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254) || GameManager.ScenarioEventsCompleted.ContainsKey(261) || GameManager.ScenarioEventsCompleted.ContainsKey(290))
                        {
                            GameManager.ScenarioEvents.Add(471);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(302, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 299)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(277))
                        {
                            GameManager.NextScenarioEvents.Add(295, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(296, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 300)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(277))
                        {
                            GameManager.NextScenarioEvents.Add(295, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(297, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 301)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(254))
                        {
                            GameManager.NextScenarioEvents.Add(472, 0);
                        }
                        else
                        {
                            GameManager.NextScenarioEvents.Add(473, 0);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 302)
                    {
                        GameManager.ScenarioEvents.Add(303);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 421 ||
                        GameManager.CurrentScenarioEventNum == 422 ||
                        GameManager.CurrentScenarioEventNum == 423)
                    {
                        // The checks run in order and the first match wins, so completing 422
                        // beats every other combination; 428 is the fallback.
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(422) || (GameManager.ScenarioEventsCompleted.ContainsKey(401) && GameManager.ScenarioEventsCompleted.ContainsKey(421)))
                        {
                            GameManager.ScenarioEvents.Add(415);
                        }
                        else if (GameManager.ScenarioEventsCompleted.ContainsKey(401) && GameManager.ScenarioEventsCompleted.ContainsKey(423))
                        {
                            GameManager.ScenarioEvents.Add(427);
                        }
                        else if (GameManager.ScenarioEventsCompleted.ContainsKey(404) && GameManager.ScenarioEventsCompleted.ContainsKey(423))
                        {
                            GameManager.ScenarioEvents.Add(426);
                        }
                        else
                        {
                            GameManager.ScenarioEvents.Add(428);
                        }
                    }
                }
                else
                {
                    // A loss collapses several event groups to a single follow-up each. Only 7/8
                    // and the 421–423 group still look at completed events.
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_LOSE);

                    if (GameManager.CurrentScenarioEventNum == 7 || GameManager.CurrentScenarioEventNum == 8)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(2))
                        {
                            GameManager.ScenarioEvents.Add(12);
                        }
                        else
                        {
                            GameManager.ScenarioEvents.Add(11);
                        }
                    }
                    else if (GameManager.CurrentScenarioEventNum == 32 || GameManager.CurrentScenarioEventNum == 33)
                    {
                        GameManager.ScenarioEvents.Add(36);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 86)
                    {
                        GameManager.ScenarioEvents.Add(87);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 91)
                    {
                        GameManager.ScenarioEvents.Add(101);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 215 || GameManager.CurrentScenarioEventNum == 234 || GameManager.CurrentScenarioEventNum == 236)
                    {
                        GameManager.ScenarioEvents.Add(217);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 247 || 
                        GameManager.CurrentScenarioEventNum == 249 || 
                        GameManager.CurrentScenarioEventNum == 257 || 
                        GameManager.CurrentScenarioEventNum == 269 || 
                        GameManager.CurrentScenarioEventNum == 270)
                    {
                        GameManager.ScenarioEvents.Add(248);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 280)
                    {
                        GameManager.ScenarioEvents.Add(281);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 292 ||
                        GameManager.CurrentScenarioEventNum == 294 ||
                        GameManager.CurrentScenarioEventNum == 296 ||
                        GameManager.CurrentScenarioEventNum == 297 || 
                        GameManager.CurrentScenarioEventNum == 299 || 
                        GameManager.CurrentScenarioEventNum == 300 || 
                        GameManager.CurrentScenarioEventNum == 301 || 
                        GameManager.CurrentScenarioEventNum == 302)
                    {
                        GameManager.ScenarioEvents.Add(306);
                    }
                    else if (GameManager.CurrentScenarioEventNum == 421 ||
                             GameManager.CurrentScenarioEventNum == 422 ||
                             GameManager.CurrentScenarioEventNum == 423)
                    {
                        if (GameManager.ScenarioEventsCompleted.ContainsKey(422) || (GameManager.ScenarioEventsCompleted.ContainsKey(401) && GameManager.ScenarioEventsCompleted.ContainsKey(421)))
                        {
                            GameManager.ScenarioEvents.Add(415);
                        }
                        else if (GameManager.ScenarioEventsCompleted.ContainsKey(401) && GameManager.ScenarioEventsCompleted.ContainsKey(423))
                        {
                            GameManager.ScenarioEvents.Add(427);
                        }
                        else if (GameManager.ScenarioEventsCompleted.ContainsKey(404) && GameManager.ScenarioEventsCompleted.ContainsKey(423))
                        {
                            GameManager.ScenarioEvents.Add(426);
                        }
                        else
                        {
                            GameManager.ScenarioEvents.Add(428);
                        }
                    }
                }
            }

            // Cleared after any scenario battle so the next battle is graded as an ordinary one
            // unless the flag is set again.
            GameManager.ScenarioSpaceBattle = false;
        }
        else if (damagePercent >= 0.5f)
        {
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_WIN);

            // Training gives only the tutorial text, with no resource changes.
            if (isTraining)
            {
                description = GameController.getLocalization("ROCKET_BATTLE_TUTORIAL_WIN");
            }
            else
            {
                description = GameController.getLocalization("ROCKET_BATTLE_WIN");

                // Two of the four resources are removed at random and each of the two left gains
                // 80–120. Example: removing index 1 drops Crystals, and then removing index 2 from
                // the three left drops Parts, so Energogel and Biomaterial are awarded.
                var stats = new List<int>
                {
                    (int)Stats.Energogel,
                    (int)Stats.Crystals,
                    (int)Stats.Biomaterial,
                    (int)Stats.Parts
                };

                var statNum = 0;
                var bonusCount = 0;

                // Each draw uses the current list size, so the second index is taken from the
                // three entries left after the first removal.
                statNum = Random.Range(0, stats.Count);
                stats.RemoveAt(statNum);

                statNum = Random.Range(0, stats.Count);
                stats.RemoveAt(statNum);

                foreach (var stat in stats)
                {
                    // Unity's integer Random.Range excludes its maximum, so the gain runs from 80
                    // to 120.
                    bonusCount = Random.Range(80, 121);
                    description += GameController.GetStatText(stat, bonusCount);
                    GameController.SetStat(stat, new Bonus(bonusCount, 0));
                }
            }
        }
        else if (damagePercent >= 0.2f)
        {
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_NEUTRAL);

            if (isTraining)
            {
                description = GameController.getLocalization("ROCKET_BATTLE_TUTORIAL_NEUTRAL");
            }
            else
            {
                description = GameController.getLocalization("ROCKET_BATTLE_NEUTRAL");
            }
        }
        else
        {
            // Outside training each resource the player holds loses a fresh random 80–120, capped
            // at the amount held.
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_LOSE);

            if (isTraining)
            {
                description = GameController.getLocalization("ROCKET_BATTLE_TUTORIAL_LOSE");
            }
            else
            {
                description = GameController.getLocalization("ROCKET_BATTLE_LOSE");

                // Range -120 to -80, since the upper bound -79 is excluded.
                var bonusCount = Random.Range(-120, -79);

                // Resources at zero or below are skipped entirely, so they get neither a line of
                // text nor a stat change.
                if (GameManager.EnergogelCount > 0)
                {
                    // Caps the loss at what is held. Example: holding 50 with a roll of -100 gives
                    // a loss of 50, which brings it to zero.
                    if (GameManager.EnergogelCount < -bonusCount)
                    {
                        bonusCount = -GameManager.EnergogelCount;
                    }

                    description += GameController.GetStatText((int)Stats.Energogel, bonusCount);
                    GameController.SetStat((int)Stats.Energogel, new Bonus(bonusCount, 0));
                }
                if (GameManager.CrystalsCount > 0f)
                {
                    bonusCount = Random.Range(-120, -79);

                    if (GameManager.CrystalsCount < -bonusCount)
                    {
                        // Fractional holdings are truncated when cast to int. Example: 50.7
                        // Crystals with a roll of -100 gives -50, which leaves 0.7.
                        bonusCount = -(int)GameManager.CrystalsCount;
                    }

                    description += GameController.GetStatText((int)Stats.Crystals, bonusCount);
                    GameController.SetStat((int)Stats.Crystals, new Bonus(bonusCount, 0));
                }
                if (GameManager.BiomaterialCount > 0f)
                {
                    bonusCount = Random.Range(-120, -79);

                    if (GameManager.BiomaterialCount < -bonusCount)
                    {
                        bonusCount = -(int)GameManager.BiomaterialCount;
                    }

                    description += GameController.GetStatText((int)Stats.Biomaterial, bonusCount);
                    GameController.SetStat((int)Stats.Biomaterial, new Bonus(bonusCount, 0));
                }
                if (GameManager.PartsCount > 0f)
                {
                    bonusCount = Random.Range(-120, -79);

                    if (GameManager.PartsCount < -bonusCount)
                    {
                        bonusCount = -(int)GameManager.PartsCount;
                    }
                    description += GameController.GetStatText((int)Stats.Parts, bonusCount);
                    GameController.SetStat((int)Stats.Parts, new Bonus(bonusCount, 0));
                }
            }
        }

        // Losses are rolled once per lost unit and apply in scenario battles too; only training
        // skips them.
        if (GameManager.BattleLossesCount > 0 && !isTraining)
        {
            description += string.Format("\r\n\r\n{0}", GameController.getLocalization("ROCKET_BATTLE_LOSSES"));
            int beesDead = 0;
            int beesLost = 0;
            bool needRoomDamage = false;

            // Each roll counts as a dead bee when the value is below 0.8 or any hive shield is up.
            // Otherwise it is a lost bee below 0.95 or once room damage is already flagged, and
            // otherwise it flags room damage. At most one room is damaged, and later rolls in that
            // band count as lost bees.
            for (var i = 0; i < GameManager.BattleLossesCount; i++)
            {
                var rnd = Random.value;

                if (rnd < 0.8f || GameManager.HiveShield > 0)
                {
                    beesDead++;
                }
                else if (rnd < 0.95f || needRoomDamage)
                {
                    beesLost++;
                }
                else
                {
                    needRoomDamage = true;
                }
            }

            // Both counts are bounded by the maximum bee count, with lost bees capped first.
            // Example: maximum 3, lost 2 and dead 4 become lost 2 and dead 1.
            var maxBeeCount = GameController.getBeeMaxCount();

            if (beesLost > maxBeeCount)
            {
                beesLost = maxBeeCount;
            }
            if (beesDead > maxBeeCount - beesLost)
            {
                beesDead = maxBeeCount - beesLost;
            }

            if (beesDead > 0)
            {
                // The dead count is applied to MaxBee as a Bonus with day count 5. Lost bees below
                // are a permanent negative BeePlus change.
                description += GameController.GetStatText((int)Stats.MaxBee, beesDead, 5);
                GameController.SetStat((int)Stats.MaxBee, new Bonus(beesDead, 5));
            }

            if (beesLost > 0)
            {
                description += GameController.GetStatText((int)Stats.BeePlus, -beesLost);
                GameController.SetStat((int)Stats.BeePlus, new Bonus(-beesLost, 0));
            }

            if (needRoomDamage)
            {
                // Only active, breakable rooms are candidates. If there are none, the flagged
                // damage is silently dropped.
                var rooms = GameManager.Rooms.Values.Where(x => x.RoomState == RoomStates.Active && x.IsBreakable)
                                                                   .Select(x => x.RoomType).ToList();

                if (rooms.Count > 0)
                {
                    var roomsInt = new List<int>();
                    // One room type is picked at random and passed as a one-item list, both for
                    // the text and for the RoomBroken stat, which gets no Bonus.
                    var num = Random.Range(0, rooms.Count);
                    roomsInt.Add((int)rooms[num]);

                    if (roomsInt.Count > 0)
                    {
                        description += GameController.GetStatText((int)Stats.RoomBroken, 0, 0, roomsInt);
                        GameController.SetStat((int)Stats.RoomBroken, null, roomsInt);
                    }
                }
            }
        }

        // Set before any refresh so the panel holds the final text, including loss lines appended
        // after the grade text.
        EventDescription.text = description;

        // Training leaves room, location, bee and day state untouched; real battles refresh them
        // and their interface counters.
        if (!isTraining)
        {
            GameController.instance.ChangeRoomState();
            GameController.instance.ChangeLocationState();

            GameManager.CanvasGame.GetInterfacePanel().SetBee();
            GameManager.CanvasGame.GetInterfacePanel().SetDay();
        }

        // The panel is skipped when there is nothing to show, or when the next queued scenario
        // event has an EventOnly stat. Closing silently then moves straight on to the next pending
        // event.
        if (string.IsNullOrEmpty(description) || 
            (GameManager.ScenarioEvents.Count > 0 && GameManager.GameScenarioEventsText[GameManager.ScenarioEvents[0]].EventStats.ContainsKey((int)Stats.EventOnly)))
        {
            SetCloseButton(false);
        }
        else
        {
            // Text is shown with the BeePeople girl; SetCommonEvents uses girl 0 instead.
            SetWindow((int)Beegirls.BeePeople);
        }
    }

    /// <summary>
    /// Text shorter than 85 gets a fixed 185-high panel and text taller than 721 a fixed 810-high
    /// one; in between the ContentSizeFitter sizes it. Toggling the fitter is needed because it
    /// would otherwise override the fixed sizeDelta.
    /// </summary>
    private void SetWindow(int girl)
    {
        if (EventDescription.preferredHeight < 85f)
        {
            InformPanel.GetComponent<ContentSizeFitter>().enabled = false;
            InformPanel.sizeDelta = new Vector2(InformPanel.sizeDelta.x, 185f);
        }
        else if (EventDescription.preferredHeight > 721f)
        {
            InformPanel.GetComponent<ContentSizeFitter>().enabled = false;
            InformPanel.sizeDelta = new Vector2(InformPanel.sizeDelta.x, 810f);
        }
        else
        {
            InformPanel.GetComponent<ContentSizeFitter>().enabled = true;
        }

        // The girl portrait is set before activation so it is in place when the panel appears.
        GameManager.CanvasGame.GetBeeGirlPanel().SetGirl(girl);

        // Activation must come before StartCoroutine, because Unity cannot start a coroutine on an
        // inactive GameObject. Activation also triggers OnEnable, which hides the lower panel.
        gameObject.SetActive(true);
        StartCoroutine(SortVertical());
    }

    /// <summary>
    /// Hides the panel and the girl window, then opens at most one pending item: room events first,
    /// then scenario events, then a battle event. The sound is skipped when SetBattleEventResult
    /// closes the panel without ever showing it.
    /// </summary>
    public void SetCloseButton(bool withSound = true)
    {
        if (withSound)
        {
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ANSWERS);
        }

        // Deactivating runs OnDisable, which restores the lower interface panel before any next
        // event opens.
        gameObject.SetActive(false);
        GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();

        // Until the tutorial reaches TUTORIAL_CLOSE, no queued event is opened from here.
        if (!GameManager.Tutorial || GameManager.TutorialPhase >= Tutorial.TUTORIAL_CLOSE)
        {
            // Only the first item of each queue is handed to the events panel; it is not removed
            // here.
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
                // The flag is cleared before opening the battle so that closing its result panel
                // later does not start the same battle again.
                GameManager.BattleEvent = false;
                GameManager.CanvasGame.GetEventsPanel().SetBattleEvent();
            }
        }

        // At the two tutorial steps that wait for this panel, closing it advances the tutorial
        // script.
        if (GameManager.Tutorial)
        {
            if (GameManager.TutorialPhase == Tutorial.NEW_TURN1 || GameManager.TutorialPhase == Tutorial.BATTLE_8)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }
    }

    /// <summary>
    /// Runs one frame late so the ContentSizeFitter and the text layout have set the info panel's
    /// final height before it is read.
    /// </summary>
    IEnumerator SortVertical()
    {
        yield return new WaitForEndOfFrame();

        // Example: a fixed 185-high panel gives a 271-high glow.
        Glow.sizeDelta = new Vector2(Glow.sizeDelta.x, InformPanel.sizeDelta.y + 86f);
        // The button sits 56 units above the panel's bottom edge, taken as its local y minus its
        // height, so it follows whichever height was chosen.
        CloseButton.localPosition = new Vector3(CloseButton.localPosition.x, InformPanel.localPosition.y - InformPanel.sizeDelta.y + 56f);
    }
}
