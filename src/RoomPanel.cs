/*
 * Drives one detail window that shows either a hive room or a scouting location, and applies the
 * player's actions from that window to the shared GameManager state. SetRoom or SetLocation first
 * records which target is shown in _roomType and, for locations, _locationNum. SetRoomInfo and
 * BeeChange then fill the window from GameManager data. The button handlers change bee counts,
 * resources and research state, then call SetRoomInfo or BeeChange again to redraw.
 * ROOM_TYPE_SCOUTING_LOCATION in _roomType marks location mode: bee counts then come from
 * ScoutingLocations[_locationNum] instead of Rooms. Opening the window hides the lower interface
 * panel, and closing it brings that panel back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;

/// <summary>
/// Every serialized field is an inspector reference to a widget inside the window. The private
/// fields below hold the selection state, which lasts only as long as this component and is rebuilt
/// each time a room or location is opened.
/// </summary>
public class RoomPanel : MonoBehaviour
{
    [SerializeField] private Localize RoomName;
    [SerializeField] private GameObject BrokenPanel;
    [SerializeField] private Localize RoomFullDescription;
    [SerializeField] private Button BtnBeeAdd;
    [SerializeField] private Button BtnBeeRemove;
    [SerializeField] private Text BeeCount;
    [SerializeField] private GameObject BeeAddPanel;
    [SerializeField] private Text RoomLVLText;
    [SerializeField] private Text CyclesText;
    [SerializeField] private GameObject BtnRepairRoomPanel;
    [SerializeField] private Button BtnRepairRoom;
    [SerializeField] private GameObject BtnUpgradeRoom;
    [SerializeField] private Image RoomIcon;
    /// <summary>
    /// Indexed by the integer room type, including the ROOM_TYPE_SCOUTING_LOCATION value cast to
    /// int, so the list needs an entry at every index that SetRoom or SetLocation can pass.
    /// </summary>
    [SerializeField] private List<Sprite> RoomIconSprites;
    [SerializeField] private TMP_Text CostRepairText;

    // Госпиталь
    [SerializeField] private Transform BeeHealPanel;
    [SerializeField] private GameObject WoundedBeePrefab;

    // Линии прогресса
    [SerializeField] private GameObject ProgressLinePanel;
    /// <summary>
    /// This bar's width is a fraction of MAX_PROGRESS_WIDTH plus a small end-cap offset.
    /// NextProgressLine is drawn right after it to show the gain expected next.
    /// </summary>
    [SerializeField] private RectTransform CurrentProgressLine;
    [SerializeField] private RectTransform NextProgressLine;
    [SerializeField] private TMP_Text CurrentProgressLineValue;
    [SerializeField] private TMP_Text NextProgressLineValue;

    // Ресурсная точка
    [Header("Ресурсная точка")]
    [SerializeField] private List<Toggle> ExtractResourceTypes;
    [SerializeField] private GameObject ResourcePointPanel;
    [SerializeField] private TMP_Text ResourcesText;
    [SerializeField] private TMP_Text WeightText;

    // Рубка
    [Header("Рубка")]
    [SerializeField] private GameObject ControlRoomPanel;
    [SerializeField] private TMP_Text SensorsValueText;
    [SerializeField] private TMP_Text ChanceValueText;
    [SerializeField] private RectTransform SensorsProgressLine;

    // Госпиталь
    [Header("Госпиталь")]
    [SerializeField] private GameObject HospitalRoomPanel;
    [SerializeField] private TMP_Text PatientsValueText;
    [SerializeField] private TMP_Text HealingSpeedValueText;
    [SerializeField] private GameObject HospitalEmpty;

    // Лаборатория
    [Header("Лаборатория")]
    [SerializeField] private GameObject LaboratoryRoomPanel;
    /// <summary>
    /// Toggle index i is compared with a research's ResearchCategory, and the chosen index is
    /// stored in GameManager.ResearchType.
    /// </summary>
    [SerializeField] private List<Toggle> ResearchTypes;
    [SerializeField] private GameObject ResearchTypesPanel;
    /// <summary>
    /// Toggle index i stands for ResearchLevel i + 1, and that number is stored in
    /// GameManager.CurrentResearchStage.
    /// </summary>
    [SerializeField] private List<Toggle> ResearchStages;
    [SerializeField] private GameObject ResearchStagesPanel;
    [SerializeField] private GameObject BtnResearchRoomPanel;
    [SerializeField] private Button BtnResearchRoom;
    [SerializeField] private TMP_Text CostResearchText;
    [SerializeField] private TMP_Text ScienceDescription;

    // Энергетический отсек
    [Header("Энергетический отсек")]
    [SerializeField] private GameObject WorkshopRoomPanel;
    [SerializeField] private TMP_Text CurrentShieldValueText;
    [SerializeField] private TMP_Text RepairShieldValueText;

    // Инкубатор
    [Header("Инкубатор")]
    [SerializeField] private GameObject IncubatorRoomPanel;
    [SerializeField] private GameObject BtnCreateBeeRoomPanel;
    [SerializeField] private Button BtnCreateBeeRoom;
    [SerializeField] private TMP_Text CostCreateBeeText;

    // Охранный отсек
    [Header("Охранный отсек")]
    [SerializeField] private GameObject SecurityRoomPanel;
    [SerializeField] private TMP_Text SecurityText;

    // Соты
    [Header("Соты")]
    [SerializeField] private GameObject ProductionRoomPanel;
    [SerializeField] private TMP_Text ProductionText;
    [SerializeField] private Transform ItemsGrid;
    [SerializeField] private GameObject ItemPrefab;
    [SerializeField] private GameObject NoItemText;
    [SerializeField] private TMP_Text ItemNameText;
    [SerializeField] private Button BtnItemUse;

    // Переменные
    private RoomTypes _roomType;
    private int _locationNum;
    /// <summary>
    /// Full width of a progress bar in UI units. Fractions from 0 to 1 are multiplied by it, so 0.5
    /// gives 230.
    /// </summary>
    private const int MAX_PROGRESS_WIDTH = 460;
    /// <summary>
    /// Key into GameManager.UserItems and GameItemsText for the item that ItemUseButton will
    /// consume. 0 means no item is selected.
    /// </summary>
    private int _activeItemNum;
    /// <summary>
    /// Together with _itemUsed, this decides whether the production grid resets its toggle
    /// selection. The selection is kept only when an item was just used and the number of distinct
    /// owned items did not change.
    /// </summary>
    private int _oldItemsCount;
    private bool _itemUsed;
    /// <summary>
    /// While false, SetExtractResource ignores calls. SetLocation clears it before it sets the
    /// toggles in code, so those updates cannot overwrite the location's stored priority.
    /// </summary>
    private bool _resourcesChecked;

    /// <summary>
    /// Hides the lower interface panel while the window is open and closes any open tooltip.
    /// OnDisable restores the panel.
    /// </summary>
    private void OnEnable()
    {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(false);
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    private void OnDisable()
    {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    // Установка комнаты
    public void SetRoom(int roomType)
    {
        // A long press on a room is handled elsewhere, so in that case the tap does not open the
        // window.
        if (GameManager.LongTapActive)
        {
            // Если активно долгое удержание пальца, то выходим
            return;
        }
        // Resetting these makes the production grid pick its first item again each time a room is
        // opened, instead of keeping a selection from an earlier visit.
        _itemUsed = false;
        _oldItemsCount = 0;
        // The same integer also indexes RoomIconSprites and builds the localization keys below.
        // For example, 3 gives "ROOM_NAME_3".
        _roomType = (RoomTypes)roomType;

        if (GameManager.Tutorial) // В обучении
        {
            // In each ADD_BEE/RESEARCH/BATTLE step that asks for a particular room, tapping any
            // other room does nothing. In the listed no-room steps, opening any room is refused.
            if ((GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL1 && _roomType != RoomTypes.ROOM_TYPE_CONTROL) ||
                (GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_PRODUCTION1 && _roomType != RoomTypes.ROOM_TYPE_PRODUCTION) ||
                (GameManager.TutorialPhase == Tutorial.RESEARCH_ADD1 && _roomType != RoomTypes.ROOM_TYPE_LABORATORY) ||
                (GameManager.TutorialPhase == Tutorial.BATTLE_2 && _roomType != RoomTypes.ROOM_TYPE_SECURITY) ||
                GameManager.TutorialPhase == Tutorial.ADD_BEE_RMB || GameManager.TutorialPhase == Tutorial.END_TURN || GameManager.TutorialPhase == Tutorial.REMOVE_BEE ||
                GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_LOCATION1 || GameManager.TutorialPhase == Tutorial.BATTLE_3)
            {
                return;
            }
            // Reaching this point in one of these steps means the required room was tapped, so the
            // tutorial moves on.
            if (GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL1 || GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_PRODUCTION1 ||
                GameManager.TutorialPhase == Tutorial.RESEARCH_ADD1 || GameManager.TutorialPhase == Tutorial.BATTLE_2)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE, false);

        RoomIcon.sprite = RoomIconSprites[roomType];
        GameManager.CanvasGame.GetBeeGirlPanel().SetGirlByRoom(_roomType, 0);
        RoomName.SetLocalizationKey("ROOM_NAME_" + roomType);
        // The content is filled before the object is activated, so OnEnable runs on a window that
        // is already populated.
        SetRoomInfo();
        gameObject.SetActive(true);
    }

    // Вернуть всех оставшихся пчёлок из комнаты
    public void ReturnAllBee(int roomType)
    {
        // _roomType is shared with the window, so this assignment also changes which room later
        // button handlers act on, even if a different room was on screen.
        _roomType = (RoomTypes)roomType;

        // Quick assignment applies only to working rooms other than the queen's. The hospital
        // needs at least one wounded bee, and the laboratory needs a research in progress.
        if (GameManager.Rooms[_roomType].RoomState != RoomStates.Normal || _roomType == RoomTypes.ROOM_TYPE_QUEEN ||
            (_roomType == RoomTypes.ROOM_TYPE_HOSPITAL && GameManager.WoundedBees.Count < 1) ||
            (_roomType == RoomTypes.ROOM_TYPE_LABORATORY &&
             GameManager.Rooms[_roomType].SecondRoomState != RoomStates.Researching))
        {
            return;
        }

        // Only a right click toggles the bees. Otherwise the method just refreshes the room
        // visuals through RoomScript.RoomBeeChange.
        if (GameManager.ClickRMB)
        {
            // During the ADD_BEE_RMB tutorial step only the laboratory accepts the right click,
            // and doing it advances the tutorial.
            if (GameManager.Tutorial && GameManager.TutorialPhase == Tutorial.ADD_BEE_RMB)
            {
                if (_roomType != RoomTypes.ROOM_TYPE_LABORATORY)
                {
                    return;
                }
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
            // Если в комнате есть пчёлки ОР, то убираем их
            if (GameManager.Rooms[_roomType].BeeCount > 0)
            {
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE, false);
                // Works as a toggle: a staffed room sends all its bees back to the pool. For
                // example, 3 bees in the room and 2 free gives 0 in the room and 5 free.
                GameManager.BeeCount += GameManager.Rooms[_roomType].BeeCount;
                GameManager.Rooms[_roomType].BeeCount = 0;
            }
            // Иначе добавляем их
            else if (GameController.getBeeCount() > 0)
            {
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE, false);
                // An empty room takes every bee that getBeeCount reports as available, and the
                // same number is taken off GameManager.BeeCount.
                GameManager.Rooms[_roomType].BeeCount = GameController.getBeeCount();
                GameManager.BeeCount -= GameManager.Rooms[_roomType].BeeCount;
            }
            // -1 is passed here rather than a count, in the same way BeeAddButton and
            // BeeRemoveButton call SetBee after changing Rooms[...].BeeCount.
            GameManager.Rooms[_roomType].SetBee(-1);
        }
        RoomScript.RoomBeeChange();
    }

    // Вернуть всех оставшихся пчёлок из локации
    public void ReturnAllBeeFromLocation(int locationNum)
    {
        // Relies on the Tutorial phase constants being ordered: every phase before TUTORIAL_CLOSE
        // blocks this action.
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE)
        {
            return;
        }
        // Stores the index into ScoutingLocations. BeeAddButton and BeeRemoveButton later read
        // this same shared field.
        _locationNum = locationNum;
        if (GameManager.ClickRMB)
        {
            // Если в точке есть пчёлки ОР, то убираем их
            if (GameManager.ScoutingLocations[_locationNum].BeeCount > 0)
            {
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE, false);
                GameManager.BeeCount += GameManager.ScoutingLocations[_locationNum].BeeCount;
                GameManager.ScoutingLocations[_locationNum].BeeCount = 0;
                // Locations get the new count passed to SetBee directly, unlike rooms, which pass
                // -1.
                GameController.instance.GetLocations()[_locationNum].SetBee(0);
            }
            // Иначе добавляем их
            else if (GameController.getBeeCount() > 0)
            {
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE, false);
                // Same toggle as for rooms: the location takes every available bee, and
                // GameManager.BeeCount drops by that amount.
                GameManager.ScoutingLocations[_locationNum].BeeCount = GameController.getBeeCount();
                GameController.instance.GetLocations()[_locationNum].SetBee(GameManager.ScoutingLocations[_locationNum].BeeCount);
                GameManager.BeeCount -= GameManager.ScoutingLocations[_locationNum].BeeCount;
            }
        }
        RoomScript.RoomBeeChange();
    }

    // Устанавливаем всю информацию о комнате
    public void SetRoomInfo()
    {
        // The key is built from the room type's integer value, like the name key in SetRoom.
        RoomFullDescription.SetLocalizationKey("ROOM_DESCRIPTION_" + (int)_roomType);

        // Настройка панелей у комнат
        BtnUpgradeRoom.SetActive(true);
        // SetLocation may have left these location-only widgets visible, so they are reset before
        // the room-specific panels are chosen.
        ResourcePointPanel.SetActive(false);
        ControlRoomPanel.SetActive(false);
        HospitalRoomPanel.SetActive(false);
        RoomLVLText.text = GameManager.Rooms[_roomType].RoomLevel.ToString();
        BrokenPanel.SetActive(false);

        // Hides every per-type panel first, so only the panels the branch below switches on stay
        // visible.
        DisableButtons();

        // Состояние показываемой комнаты
        switch (GameManager.Rooms[_roomType].RoomState)
        {
            // Only a working room shows its controls. The Broken branch shows the repair controls
            // instead.
            case RoomStates.Normal:     // Обычное состояние комнаты
                switch (_roomType)
                {
                    // The queen room shows the incubator controls: the bee creation button and a
                    // progress bar toward the next bee.
                    case RoomTypes.ROOM_TYPE_QUEEN:         // Инкубатор
                        IncubatorRoomPanel.SetActive(true);
                        BtnCreateBeeRoomPanel.SetActive(true);
                        {
                            var value = GameController.getCostBeeCreate();
                            CostCreateBeeText.text = value.ToString();
                            // The button needs a positive cost and enough biomaterial, so a cost
                            // of 0 leaves it disabled.
                            BtnCreateBeeRoom.interactable = GameManager.BiomaterialCount >= value && value > 0;
                        }

                        ProgressLinePanel.SetActive(true);
                        // Both values are fractions from 0 to 1, as the percent labels below show
                        // by multiplying them by 100.
                        float currentProgress = GameController.getCurrentCreateNewBeeValue();
                        float nextProgress = GameController.getNextCreateNewBeeValue();
                        float startPointWidth = 0f;
                        float correctWidth = 12f;
                        // With no progress yet, the next bar starts at x 0 and gets a 12-unit cap.
                        // For example, next 0.4 gives 0.4*460+12 = 196. At next 1 or more the cap
                        // is dropped, so the bar is exactly 460. Otherwise, for current 0.25 and
                        // next 0.5, the current bar is 115+6 = 121 wide, and the next bar is moved
                        // back 12 units and is 115+6 = 121 wide.
                        if (currentProgress == 0f)
                        {
                            if (nextProgress >= 1)
                            {
                                correctWidth = 0f;
                            }
                            NextProgressLine.anchoredPosition = new Vector3(0f, NextProgressLine.anchoredPosition.y);
                        }
                        else
                        {
                            NextProgressLine.anchoredPosition = new Vector3(-12f, NextProgressLine.anchoredPosition.y);
                            startPointWidth = 6f;
                            correctWidth = 6f;
                        }
                        CurrentProgressLine.sizeDelta = new Vector2(currentProgress * MAX_PROGRESS_WIDTH + startPointWidth, CurrentProgressLine.sizeDelta.y);
                        NextProgressLine.sizeDelta = new Vector2((nextProgress - currentProgress) * MAX_PROGRESS_WIDTH + correctWidth, NextProgressLine.sizeDelta.y);
                        // Percentages are floored, so 0.999 is shown as 99%.
                        CurrentProgressLineValue.text = string.Format("{0}%", Mathf.FloorToInt(currentProgress * 100));
                        NextProgressLineValue.text = string.Format("{0}%", Mathf.FloorToInt(nextProgress * 100));
                        break;

                    case RoomTypes.ROOM_TYPE_CONTROL:       // Рубка
                        ControlRoomPanel.SetActive(true);
                        SetBeeAddPanel();
                        break;

                    case RoomTypes.ROOM_TYPE_WORKSHOP:      // Энергетический отсек
                        WorkshopRoomPanel.SetActive(true);
                        CurrentShieldValueText.text = string.Format("{0} {1}", GameController.getLocalization("HIVE_DEFENCE"), GameManager.HiveShield);
                        var maxShield = GameController.getHiveShieldMaxValue();

                        NextProgressLine.anchoredPosition = new Vector3(0f, NextProgressLine.anchoredPosition.y);
                        CurrentProgressLine.sizeDelta = new Vector2(0f, CurrentProgressLine.sizeDelta.y);
                        // The current bar is collapsed, so only the next bar shows the shield
                        // fill. For example, shield 30 of 120 gives 0.25*460 = 115. The float cast
                        // makes the ratio fractional.
                        NextProgressLine.sizeDelta = new Vector2(((float)GameManager.HiveShield / maxShield) * MAX_PROGRESS_WIDTH, NextProgressLine.sizeDelta.y);

                        // The scale labels read from 0 to the maximum shield, not percentages.
                        CurrentProgressLineValue.text = "0";
                        NextProgressLineValue.text = string.Format("{0}", maxShield);
                        ProgressLinePanel.SetActive(true);
                        SetBeeAddPanel();
                        break;

                    case RoomTypes.ROOM_TYPE_PRODUCTION:    // Соты
                        ProductionRoomPanel.SetActive(true);

                        // Item keys the player owns at least one of, in ascending key order. The
                        // grid shows them in this order, and the first one is the default
                        // selection.
                        var itemsList = GameManager.UserItems
                            .Where(x => x.Value > 0)
                            .Select(x => x.Key)
                            .OrderBy(x => x)
                            .ToList();
                        // With no items, the use button is disabled and the "no items" text
                        // replaces the grid.
                        BtnItemUse.interactable = itemsList.Count > 0;
                        NoItemText.SetActive(itemsList.Count < 1);
                        ItemsGrid.gameObject.SetActive(itemsList.Count > 0);

                        if (itemsList.Count > 0)
                        {
                            int i = 0;
                            bool activeSet = true;
                            foreach (var key in itemsList)
                            {
                                if (GameManager.UserItems[key] < 1) continue;

                                // Existing grid children are reused by position, and new ones are
                                // created only when the list is longer than the grid.
                                if (ItemsGrid.childCount > i)
                                {
                                    // The first listed item is selected and the others are cleared
                                    // unless an item was just used and the list length is
                                    // unchanged. For example, if using one of two copies leaves 1,
                                    // the count of distinct items stays the same and the user's
                                    // toggle stays. If the last copy is used, the list shrinks and
                                    // the first item is selected again.
                                    if ((!_itemUsed || _oldItemsCount != itemsList.Count) && activeSet)
                                    {
                                        _activeItemNum = key;
                                        activeSet = false;
                                        ItemsGrid.GetChild(i).GetComponent<ItemScript>().GetToggle().isOn = true;
                                    }
                                    else if (!_itemUsed || _oldItemsCount != itemsList.Count)
                                    {
                                        ItemsGrid.GetChild(i).GetComponent<ItemScript>().GetToggle().isOn = false;
                                    }

                                    ItemsGrid.GetChild(i).GetComponent<ItemScript>().SetItem(key);
                                    ItemsGrid.GetChild(i).gameObject.SetActive(true);
                                }
                                else
                                {
                                    var newItem = Instantiate(ItemPrefab, ItemsGrid);
                                    if ((!_itemUsed || _oldItemsCount != itemsList.Count) && activeSet)
                                    {
                                        _activeItemNum = key;
                                        activeSet = false;
                                        newItem.GetComponent<ItemScript>().GetToggle().isOn = true;
                                    }
                                    else if (!_itemUsed || _oldItemsCount != itemsList.Count)
                                    {
                                        newItem.GetComponent<ItemScript>().GetToggle().isOn = false;
                                    }

                                    // A new toggle is joined to the grid's ToggleGroup so that
                                    // only one item can be selected at a time.
                                    newItem.GetComponent<ItemScript>().GetToggle().group = ItemsGrid.GetComponent<ToggleGroup>();
                                    newItem.GetComponent<ItemScript>().SetItem(key);
                                }
                                i++;
                            }
                            // Children left over from a longer list are hidden, not destroyed, so
                            // they can be reused later.
                            for (int k = i; k < ItemsGrid.childCount; k++)
                            {
                                ItemsGrid.GetChild(k).gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            // An empty list clears the selection, so the name text below is
                            // emptied.
                            _activeItemNum = 0;
                        }

                        if (_activeItemNum > 0)
                        {
                            ItemNameText.text = GameController.getLocalization("ITEM_NAME_" + _activeItemNum);
                        }
                        else
                        {
                            ItemNameText.text = string.Empty;
                        }

                        // Recorded for the next redraw's comparison in the selection rule above.
                        _oldItemsCount = itemsList.Count;

                        SetBeeAddPanel();
                        break;

                    case RoomTypes.ROOM_TYPE_LABORATORY:    // Лаборатория
                        LaboratoryRoomPanel.SetActive(true);
                        ScienceDescription.text = string.Empty;

                        // While a research runs, the lab shows its progress and the bonus. The
                        // stage and type pickers appear only when the lab is idle.
                        if (GameManager.Rooms[_roomType].SecondRoomState == RoomStates.Researching) // Идёт исследование какой-либо науки
                        {
                            ResearchingRoom();
                        }
                        else    // Исследований в данный момент нет
                        {
                            BtnResearchRoomPanel.SetActive(true);
                            ResearchStagesPanel.SetActive(true);
                            ResearchTypesPanel.SetActive(true);

                            var researchLevelActive = true;

                            // Stage i is enabled when at least one research of level i + 1 is not
                            // completed and passes CheckStat on its conditions. The first enabled
                            // stage is switched on and becomes CurrentResearchStage, and every
                            // later one is switched off.
                            for (int i = 0; i < ResearchStages.Count; i++)
                            {
                                if (GameManager.GameResearchsText.Values.Any(x => x.ResearchLevel == i + 1 &&
                                            !GameManager.ResearchesCompleted.Contains(x.ResearchNum) &&
                                            GameController.CheckStat(x.Conditions, false)))
                                {
                                    ResearchStages[i].interactable = true;
                                    if (researchLevelActive)
                                    {
                                        ResearchStages[i].isOn = true;
                                        GameManager.CurrentResearchStage = i + 1;
                                        researchLevelActive = false;
                                    }
                                    else
                                    {
                                        ResearchStages[i].isOn = false;
                                    }
                                }
                                else
                                {
                                    ResearchStages[i].interactable = false;
                                    ResearchStages[i].isOn = false;
                                }
                            }
                            // Must run after CurrentResearchStage is set above, because it
                            // rebuilds the type toggles for that stage.
                            SetNewResearchStage();
                        }
                        break;

                    case RoomTypes.ROOM_TYPE_SECURITY:      // Охранный отсек
                        SecurityRoomPanel.SetActive(true);
                        SetBeeAddPanel();
                        break;

                    case RoomTypes.ROOM_TYPE_HOSPITAL:      // Госпиталь
                        HospitalRoomPanel.SetActive(true);

                        BeeChange();
                        break;
                }
                // Upgrading is possible only when the level table for this room type has an entry
                // for the next level. A level-2 room, for example, needs key 3.
                BtnUpgradeRoom.GetComponent<Button>().interactable = GameManager.GameRoomLevelsText.ContainsKey((int)_roomType) &&
                                                                     GameManager.GameRoomLevelsText[(int)_roomType].ContainsKey(GameManager.Rooms[_roomType].RoomLevel + 1);
                break;

            case RoomStates.Broken:     // Поломана
                // A broken room shows the repair button, and its upgrade button is disabled until
                // it is repaired.
                BrokenPanel.SetActive(true);
                BtnRepairRoomPanel.SetActive(true);
                CostRepairText.text = GameController.getCostRoomRepair().ToString();
                // The repair cost is compared with GameManager.PartsCount. RepairRoomButton itself
                // does not check this, so this interactable flag is what stops an unaffordable
                // repair.
                BtnRepairRoom.interactable = GameManager.PartsCount >= GameController.getCostRoomRepair();
                // The production room cannot be repaired while GameManager.EventInXDays holds key
                // 42, even when the parts are affordable.
                if (_roomType == RoomTypes.ROOM_TYPE_PRODUCTION && GameManager.EventInXDays.ContainsKey(42))
                {
                    BtnRepairRoom.interactable = false;
                }
                BtnUpgradeRoom.GetComponent<Button>().interactable = false;
                break;
        }
    }

    // Установка локации
    public void SetLocation(int locationNum)
    {
        // As in SetRoom, a long press does not open the window.
        if (GameManager.LongTapActive)
        {
            // Если активно долгое удержание пальца, то выходим
            return;
        }
        // Puts the window in location mode. Every bee handler checks this value to choose
        // ScoutingLocations over Rooms.
        _roomType = RoomTypes.ROOM_TYPE_SCOUTING_LOCATION;

        if (GameManager.Tutorial)     // В обучении
        {
            // These tutorial steps refuse to open a location. ADD_BEE_TO_LOCATION1 advances when a
            // location is opened.
            if (GameManager.TutorialPhase == Tutorial.REMOVE_BEE || GameManager.TutorialPhase == Tutorial.BATTLE_2)
            {
                return;
            }
            if (GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_LOCATION1)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE, false);
        // Locations cannot be upgraded, and they use the resource point panel instead of the
        // room-specific panels.
        BtnUpgradeRoom.SetActive(false);
        ResourcePointPanel.SetActive(true);
        ControlRoomPanel.SetActive(false);
        HospitalRoomPanel.SetActive(false);
        
        RoomIcon.sprite = RoomIconSprites[(int)RoomTypes.ROOM_TYPE_SCOUTING_LOCATION];
        // _locationNum is an index into ScoutingLocations, while the record's own LocationNum
        // picks the picture, name and description.
        _locationNum = locationNum;
        BrokenPanel.SetActive(false);

        GameManager.CanvasGame.GetBeeGirlPanel().SetGirlByRoom(_roomType, GameManager.ScoutingLocations[_locationNum].LocationNum);

        RoomName.SetLocalizationKey("LOCATION_NAME_" + GameManager.ScoutingLocations[_locationNum].LocationNum);
        // DaysCount is shown one higher, so 0 appears as "1".
        CyclesText.text = (GameManager.ScoutingLocations[_locationNum].DaysCount + 1).ToString();

        // Выводим ресурсы точки
        string resources = "";
        var treasuresKeys = new List<int>();
        // The keys are kept so the extraction toggles below can check which resources this
        // location holds.
        foreach (var treasure in GameManager.ScoutingLocations[_locationNum].Treasures)
        {
            treasuresKeys.Add(treasure.Key);
            resources += GameController.GetStatText(treasure.Key, treasure.Value, 0, null,true, false, false);
        }
        // Every resource line is concatenated and then trimmed; with no treasures the text is empty.
        resources = resources.Trim();

        RoomFullDescription.SetLocalizationKey("LOCATION_DESCRIPTION_" + GameManager.ScoutingLocations[_locationNum].LocationNum);
        ResourcesText.text = resources;

        // Hides the room panels, then shows the bee controls with the location's bee count and
        // carry weight.
        DisableButtons();
        SetBeeAddPanel();
        BeeAddPanel.SetActive(true);

        // Проверка выбранного добываемого ресурса и его наличия
        if ((GameManager.ScoutingLocations[_locationNum].ResourcesExtractPriority == 1 && !treasuresKeys.Contains((int)Resources.Energogel)) ||
            (GameManager.ScoutingLocations[_locationNum].ResourcesExtractPriority == 2 && !treasuresKeys.Contains((int)Resources.Crystals)) ||
            (GameManager.ScoutingLocations[_locationNum].ResourcesExtractPriority == 3 && !treasuresKeys.Contains((int)Resources.Biomaterial)) ||
            (GameManager.ScoutingLocations[_locationNum].ResourcesExtractPriority == 4 && !treasuresKeys.Contains((int)Resources.Parts)))
        {
            GameManager.ScoutingLocations[_locationNum].ResourcesExtractPriority = 0;
        }

        _resourcesChecked = false;
        // Each toggle is switched on only if its index equals the stored priority. Indexes 1 to 4
        // are locked when their resource is missing.
        for (int i = 0; i < ExtractResourceTypes.Count; i++)
        {
            ExtractResourceTypes[i].isOn = GameManager.ScoutingLocations[_locationNum].ResourcesExtractPriority == i;
            if (i < 1) // Фауну и флору можно выбирать на любых локациях
            {
                ExtractResourceTypes[i].interactable = true;
            }
            else if ((i == 1 && !treasuresKeys.Contains((int)Resources.Energogel)) ||
                (i == 2 && !treasuresKeys.Contains((int)Resources.Crystals)) ||
                (i == 3 && !treasuresKeys.Contains((int)Resources.Biomaterial)) ||
                (i == 4 && !treasuresKeys.Contains((int)Resources.Parts)))
            {
                ExtractResourceTypes[i].interactable = false;
            }
            else
            {
                ExtractResourceTypes[i].interactable = true;
            }
        }
        // From here on, toggle changes are real user choices that SetExtractResource will store.
        _resourcesChecked = true;
        gameObject.SetActive(true);
    }

    // Выбираем тип исследования
    public void SetResearchType(int typeNum)
    {
        // Only the toggle that turns on is handled, so the off event of the toggle it replaces
        // changes nothing. The sound plays only while the window is visible.
        if (ResearchTypes[typeNum].isOn)
        {
            if (gameObject.activeSelf)
            {
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false);
            }

            GameManager.ResearchType = typeNum;
        }
    }

    // Выбираем новый этап исследования
    public void SetResearchStage(int stageNum)
    {
        // Stores the stage as 1-based, so toggle 0 means stage 1.
        if (ResearchStages[stageNum].isOn)
        {
            if (gameObject.activeSelf)
            {
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false);
            }
            GameManager.CurrentResearchStage = stageNum + 1;
        }
        // Runs even when the toggle turned off, so the type toggles always match the current
        // stage.
        SetNewResearchStage();
    }

    // Обновляем данные для нового этапа исследования
    public void SetNewResearchStage()
    {
        // Этапы уровней и их доступность
        var active = true;
        // Category i is enabled when some research of the current stage in that category is not
        // completed and passes its conditions. The first enabled category is selected and stored
        // in ResearchType.
        for (int i = 0; i < ResearchTypes.Count; i++)
        {
            if (GameManager.GameResearchsText.Values
                    .Any(x => x.ResearchLevel == GameManager.CurrentResearchStage && x.ResearchCategory == i &&
                    !GameManager.ResearchesCompleted.Contains(x.ResearchNum) &&
                    GameController.CheckStat(x.Conditions, false)))
            {
                ResearchTypes[i].interactable = true;
                if (active)
                {
                    ResearchTypes[i].isOn = true;

                    GameManager.ResearchType = i;
                    active = false;
                }
                else
                {
                    ResearchTypes[i].isOn = false;
                }
            }
            else
            {
                ResearchTypes[i].interactable = false;
                ResearchTypes[i].isOn = false;
            }
        }
        // Starting a research needs enough biomaterial for getCostResearch and at least one
        // enabled stage.
        BtnResearchRoom.interactable = GameManager.BiomaterialCount >= GameController.getCostResearch() && 
            ResearchStages.Any(x => x.interactable);
        CostResearchText.text = GameController.getCostResearch().ToString();
    }

    // Выбираем добываемый ресурс
    public void SetExtractResource(int typeNum)
    {
        // Ignored while SetLocation is still setting up the toggles, and ignored for a toggle
        // turning off.
        if (_resourcesChecked && ExtractResourceTypes[typeNum].isOn)
        {
            if (gameObject.activeSelf)
            {
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false);
            }
            GameManager.ScoutingLocations[_locationNum].ResourcesExtractPriority = typeNum;
        }
    }

    // Выбираем активный предмет
    public void SetActiveItem(int itemNum)
    {
        // Updates only the selection and its name. ItemUseButton later consumes this key.
        _activeItemNum = itemNum;
        if (_activeItemNum > 0)
        {
            ItemNameText.text = GameController.getLocalization("ITEM_NAME_" + _activeItemNum);
        }
        else
        {
            ItemNameText.text = string.Empty;
        }
    }

    // Использование предмета
    public void ItemUseButton()
    {
        // Items cannot be used at any tutorial step before TUTORIAL_CLOSE.
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE)
        {
            return;
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false);
        // Each stat of the selected item is applied through GameController.SetStat. This needs
        // _activeItemNum to be a key in GameItemsText, which BtnItemUse ensures by being disabled
        // when there are no items.
        foreach (var stat in GameManager.GameItemsText[_activeItemNum].Stats)
        {
            GameController.SetStat(stat.Key, stat.Value);
        }
        GameManager.UserItems[_activeItemNum]--;
        // The used-items statistic stops growing at 1000, and achievements are checked only while
        // it is still growing.
        if (SaveLoadScript.Nodes.ItemsUsedCount < 1000)
        {
            SaveLoadScript.Nodes.ItemsUsedCount++;
            GameController.CheckAchievements();
        }
        // Set before SetRoomInfo so that the grid keeps the current selection unless the item list
        // changes length.
        _itemUsed = true;
        SetRoomInfo();
        // If the item left no wounded bees, the hospital's staff go back to the free pool.
        if (GameManager.WoundedBees.Count < 1 && GameManager.Rooms[RoomTypes.ROOM_TYPE_HOSPITAL].BeeCount > 0)
        {
            GameManager.BeeCount += GameManager.Rooms[RoomTypes.ROOM_TYPE_HOSPITAL].BeeCount;
            GameManager.Rooms[RoomTypes.ROOM_TYPE_HOSPITAL].BeeCount = 0;
            GameManager.Rooms[RoomTypes.ROOM_TYPE_HOSPITAL].SetBee(-1);
        }
        GameManager.CanvasGame.GetInterfacePanel().SetWoundedBee();
        GameController.instance.ChangeRoomState();
    }

    // Состояние лечения в госпитале
    private void MedicalRoom()
    {
        // Shares the hospital's healing budget among the wounded bees in list order, and no bee
        // goes past 100 health. For example, a budget of 30 with bees at 90 and 50 gives +10 and
        // then +20. A budget that is 0 or less is not capped.
        int beeKey = 0;
        var healValue = GameController.getHealingValue();
        foreach (var bee in GameManager.WoundedBees)
        {
            var healthPoints = healValue;
            if (healthPoints > 0 && bee.Health + healthPoints > 100)
            {
                healthPoints = 100 - bee.Health;
            }
            // Rows are reused by position, as in the item grid, and new ones are created only for
            // extra patients.
            if (BeeHealPanel.childCount > beeKey)
            {
                BeeHealPanel.GetChild(beeKey).GetComponent<WoundedBeeScript>().SetHealText(beeKey, healthPoints);
                BeeHealPanel.GetChild(beeKey).gameObject.SetActive(true);
            }
            else
            {
                var newBee = Instantiate(WoundedBeePrefab, BeeHealPanel);
                newBee.GetComponent<WoundedBeeScript>().SetHealText(beeKey, healthPoints);
            }
            // Whatever this bee uses is taken from the budget, so later bees get what is left and
            // may get 0.
            healValue -= healthPoints;
            beeKey++;

        }
        for (int i = beeKey; i < BeeHealPanel.childCount; i++)
        {
            BeeHealPanel.GetChild(i).gameObject.SetActive(false);
        }
        // Rows from index 12 on are always hidden, so at most 12 patients are listed, while the
        // count text still shows the full number.
        for (int i = 12; i < BeeHealPanel.childCount; i++)
        {
            BeeHealPanel.GetChild(i).gameObject.SetActive(false);
        }
        PatientsValueText.text = string.Format("{0} {1}", GameController.getLocalization("HOSPITAL_PATIENTS"), GameManager.WoundedBees.Count);
        BeeHealPanel.gameObject.SetActive(true);
    }

    // Состояние учения в лаборатории
    private void ResearchingRoom()
    {
        // BeeChange also draws the lab progress bar from ProgressResearchNewScience.
        BeeChange();
        BeeAddPanel.SetActive(true);
        GameManager.Rooms[_roomType].SetRoomNormal();
        var resultText = string.Format("{0} <color=#79DFF3>{1}</color>", GameController.getLocalization("CURRENT_RESEARCH"), GameController.getLocalization("RESEARCH_NAME_" + GameManager.ResearchingScience));
        resultText += string.Format("\r\n{0} ", GameController.getLocalization("BONUS"));
        var statText = string.Empty;
        var statFirst = true;
        // Joins the text of every bonus stat. The first stat's line breaks are removed so it stays
        // on the same line as the "BONUS" label.
        foreach (var value in GameManager.GameResearchsText[GameManager.ResearchingScience].Stats)
        {
            statText += GameController.GetStatText(value.Key, value.Value.BonusValue, value.Value.DaysCount, null, false, false, false);
            if (statFirst)
            {
                statText = statText.Replace("\r\n", "");
                statFirst = false;
            }
        }
        resultText += statText;
        ScienceDescription.text = resultText;
    }
    
    // Установка состояния добавления пчел
    public void SetBeeAddPanel()
    {
        // Refreshes the bee counters and the room-specific text, then shows the add/remove
        // controls.
        BeeChange();
        BeeAddPanel.SetActive(true);
    }

    // Починка комнаты
    public void RepairRoomButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false);

        // The cost is read again here rather than taken from the label, and it is subtracted
        // without a check. Affordability depends on BtnRepairRoom being enabled only when
        // PartsCount covers it.
        var brokenPartsCount = GameController.getCostRoomRepair();
        GameManager.PartsCount -= brokenPartsCount;

        // The spent-parts statistic grows only while it is below 100000, so it can pass that value
        // by one repair cost before it stops.
        if (SaveLoadScript.Nodes.SpentPartsCount < 100000)
        {
            SaveLoadScript.Nodes.SpentPartsCount += brokenPartsCount;
            GameController.CheckAchievements();
        }

        GameManager.Rooms[_roomType].RoomState = RoomStates.Normal;

        // Выполнение цели
        if (GameManager.GameMode == GameModes.Scenario_1)
        {
            // In Scenario_1, repairing the production room completes goal 10 if that goal is
            // active and not yet done.
            if (GameManager.Goals.Any(x => x.GoalNum == 10) && !GameManager.CompletedGoals.Contains(10) && _roomType == RoomTypes.ROOM_TYPE_PRODUCTION)
            {
                GameManager.CompletedGoals.Add(10);
            }
        }

        // Redraws the window in the Normal state, then lets GameController refresh the room
        // states.
        SetRoomInfo();
        GameController.instance.ChangeRoomState();
    }

    // Улучшение комнаты
    public void UpgradeRoomButton()
    {
        // In the listed tutorial steps the upgrade button does nothing. ROOM_MODERNIZATE2 advances
        // when the button is pressed.
        if (GameManager.Tutorial)     // В обучении
        {
            if (GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL2 || GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL3 ||
                GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_PRODUCTION2 || GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE5 ||
                GameManager.TutorialPhase == Tutorial.RESEARCH_ADD2 || GameManager.TutorialPhase == Tutorial.RESEARCH_ADD3 || GameManager.TutorialPhase == Tutorial.BATTLE_3)
            {
                return;
            }
            if (GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE2)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false);
        // The upgrade panel is set up for the room shown here and opened on top of this window.
        GameManager.CanvasGame.GetUpgradePanel().SetUpgradePanel(_roomType);
        GameManager.CanvasGame.GetUpgradePanel().gameObject.SetActive(true);
    }

    // Кнопка тренировочного полёта
    public void RocketBattleTrainingButton()
    {
        // In the BATTLE_3 tutorial step, pressing this button advances the tutorial.
        if (GameManager.Tutorial && GameManager.TutorialPhase == Tutorial.BATTLE_3)
        {
            GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false);
        // Hides the game view and the top panel, starts the missile minigame in training mode, and
        // closes this window, whose OnDisable shows the lower panel again.
        GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();
        GameManager.CanvasGame.GetInterfacePanel().GetTopPanel().SetActive(false);
        GameManager.CanvasGame.GetGamePanel().SetActive(false);
        GameManager.CanvasGame.GetMinigameMisslesPanel().Training(true);
        GameManager.CanvasGame.GetMinigameMisslesPanel().gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    // Кнопка открытия панели исследований
    public void OpenSciencesButton()
    {
        // In the RESEARCH_ADD2 and RESEARCH_ADD3 steps, opening the research list is refused.
        if (GameManager.Tutorial)
        {
            if (GameManager.TutorialPhase == Tutorial.RESEARCH_ADD2 || GameManager.TutorialPhase == Tutorial.RESEARCH_ADD3)
            {
                return;
            }
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_UPGRADE, false);

        GameManager.CanvasGame.GetSciencePanel().SetSciencesPanel();
    }

    // Начать исследование
    public void ResearchingButton()
    {
        // In the RESEARCH_ADD2 step, starting a research advances the tutorial.
        if (GameManager.Tutorial && GameManager.TutorialPhase == Tutorial.RESEARCH_ADD2)
        {
            GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_START_RESEARCH, false);

        var costValue = GameController.getCostResearch();
        // The cost is taken without a check. BtnResearchRoom is enabled only when the biomaterial
        // covers it.
        GameManager.BiomaterialCount -= costValue;
        // The spent-biomaterial statistic grows only below 100000, the same cap CreateBeeButton
        // uses.
        if (SaveLoadScript.Nodes.SpentBiomaterialCount < 100000)
        {
            SaveLoadScript.Nodes.SpentBiomaterialCount += costValue;
            GameController.CheckAchievements();
        }

        // Progress restarts at 0 each time a research begins.
        GameManager.Rooms[_roomType].SecondRoomState = RoomStates.Researching;
        GameManager.ProgressResearchNewScience = 0;
        // Uses the same filter as SetNewResearchStage for the chosen stage and category. If no
        // candidate matches, ResearchingScience keeps its previous value.
        var resultList = GameManager.GameResearchsText.Values.Where(x => x.ResearchLevel == GameManager.CurrentResearchStage && x.ResearchCategory == GameManager.ResearchType &&
                                    !GameManager.ResearchesCompleted.Contains(x.ResearchNum) &&
                                    GameController.CheckStat(x.Conditions, false)).ToList();

        if (resultList.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so every index of resultList can
            // be drawn.
            var randomResult = UnityEngine.Random.Range(0, resultList.Count);
            GameManager.ResearchingScience = resultList[randomResult].ResearchNum;
        }

        SetRoomInfo();
        // Shows the room's research marker once the lab switches to its researching view.
        GameManager.Rooms[_roomType].RoomIcon.SetActive(true);
    }

    // Создать новую пчелу
    public void CreateBeeButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CREATE_BEE, false);

        // As with research, the cost is subtracted without a check. BtnCreateBeeRoom is enabled
        // only when biomaterial covers a positive cost.
        var costValue = GameController.getCostBeeCreate();
        GameManager.BiomaterialCount -= costValue;
        if (SaveLoadScript.Nodes.SpentBiomaterialCount < 100000)
        {
            SaveLoadScript.Nodes.SpentBiomaterialCount += costValue;
            GameController.CheckAchievements();
        }

        // The next bee's timer is the base CreateNewBeeInDays plus the bonus, with the bonus
        // truncated to an integer. For example, base 5 and bonus -1.7 give 4.
        GameManager.NextProgressCreateNewBee = GameManager.CreateNewBeeInDays + (int)GameController.getBonus(GameManager.STAT_CREATE_NEW_BEE_PROCESS, 0);
        SetRoomInfo();
    }

    // Добавить пчелу в комнату/локацию
    public void BeeAddButton()
    {
        if (GameManager.Tutorial)
        {
            // In these steps a room takes only its first bee, and further presses are ignored.
            if (GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL2 || GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL3 || GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_PRODUCTION2)
            {
                if (GameManager.Rooms[_roomType].BeeCount > 0)
                {
                    return;
                }
            }
            // These steps do not allow adding bees at all.
            if (GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE2 || GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE3 || GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE4 ||
                GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE5 || GameManager.TutorialPhase == Tutorial.RESEARCH_ADD3 || GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_LOCATION2 ||
                GameManager.TutorialPhase == Tutorial.BATTLE_3)
            {
                return;
            }
            if (GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL2 || GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_PRODUCTION2)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE, false);

        if (_roomType == RoomTypes.ROOM_TYPE_SCOUTING_LOCATION)
        {
            GameManager.ScoutingLocations[_locationNum].BeeCount++;
            GameController.instance.GetLocations()[_locationNum].SetBee(GameManager.ScoutingLocations[_locationNum].BeeCount);
            // ADD_BEE_TO_LOCATION3 advances only once the location holds at least 2 bees.
            if (GameManager.Tutorial && GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_LOCATION3 && GameManager.ScoutingLocations[_locationNum].BeeCount > 1)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }
        else
        {
            GameManager.Rooms[_roomType].BeeCount++;
            GameManager.Rooms[_roomType].SetBee(-1);
        }
        // The pool is reduced without a check. BeeChange keeps BtnBeeAdd disabled when getBeeCount
        // reports none available.
        GameManager.BeeCount--;
        BeeChange();
    }

    // Убрать пчелу с комнаты/локации
    public void BeeRemoveButton()
    {
        // Bees cannot be removed at any tutorial step before TUTORIAL_CLOSE.
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE)
        {
            return;
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE, false);

        // The target is reduced without a check. BeeChange disables BtnBeeRemove when it holds
        // fewer than 1 bee.
        if (_roomType == RoomTypes.ROOM_TYPE_SCOUTING_LOCATION)
        {
            GameManager.ScoutingLocations[_locationNum].BeeCount--;
            GameController.instance.GetLocations()[_locationNum].SetBee(GameManager.ScoutingLocations[_locationNum].BeeCount);
        }
        else
        {
            GameManager.Rooms[_roomType].BeeCount--;
            GameManager.Rooms[_roomType].SetBee(-1);
        }

        GameManager.BeeCount++;
        BeeChange();
    }

    // Функция изменения количества пчел
    private void BeeChange()
    {
        // Adding needs a free bee. Removing needs at least one bee at the shown target, whether
        // that is a room or a location.
        BtnBeeAdd.interactable = GameController.getBeeCount() > 0;
        if (_roomType == RoomTypes.ROOM_TYPE_SCOUTING_LOCATION && GameManager.ScoutingLocations[_locationNum].BeeCount < 1)
        {
            BtnBeeRemove.interactable = false;
        }
        else if (_roomType != RoomTypes.ROOM_TYPE_SCOUTING_LOCATION && GameManager.Rooms[_roomType].BeeCount < 1)
        {
            BtnBeeRemove.interactable = false;
        }
        else
        {
            BtnBeeRemove.interactable = true;
        }

        // For rooms, the bee count also changes the room's figures, so the text for the room type
        // is rebuilt here.
        if (_roomType != RoomTypes.ROOM_TYPE_SCOUTING_LOCATION)
        {
            BeeCount.text = GameManager.Rooms[_roomType].BeeCount.ToString();
            string hintInfo;
            switch (_roomType)
            {
                case RoomTypes.ROOM_TYPE_HOSPITAL:
                    // With patients, the bee controls and the heal list are shown. Without
                    // patients, the "empty" notice replaces the list.
                    if (GameManager.WoundedBees.Count > 0)
                    {
                        BeeAddPanel.SetActive(true);
                        HospitalEmpty.SetActive(false);
                        MedicalRoom();
                    }
                    else
                    {
                        PatientsValueText.text = string.Empty;
                        BeeHealPanel.gameObject.SetActive(false);
                        HospitalEmpty.SetActive(true);
                    }
                    HealingSpeedValueText.text = string.Format("{0} <color=#00FF00>+{1}%</color>  <color=#F5860E>~</color><sprite name=\"Cycle\">",
                        GameController.getLocalization("HEAL_SPEED"), GameController.getHealingValue());
                    break;

                case RoomTypes.ROOM_TYPE_LABORATORY:
                    // Unlike the incubator's fractions, lab progress is in percent from 0 to 100,
                    // so it is divided by 100 before scaling.
                    var currentValue = GameManager.ProgressResearchNewScience;
                    var nextValue = GameController.getNextResearchingValue();
                    float startPointWidth = 0f;
                    float correctWidth = 12f;

                    ProgressLinePanel.SetActive(true);
                    // The same end-cap rule as the incubator bar. For example, current 40 and next
                    // 70 give a current bar of 184+6 = 190 and a next bar of 0.3*460+6 = 144,
                    // moved back 12 units.
                    if (currentValue == 0)
                    {
                        if (nextValue >= 100)
                        {
                            correctWidth = 0f;
                        }
                        NextProgressLine.anchoredPosition = new Vector3(0f, NextProgressLine.anchoredPosition.y);
                    }
                    else
                    {
                        NextProgressLine.anchoredPosition = new Vector3(-12f, NextProgressLine.anchoredPosition.y);
                        startPointWidth = 6f;
                        correctWidth = 6f;
                    }
                    float nextWidth = (float)(nextValue - currentValue) / 100 * MAX_PROGRESS_WIDTH + correctWidth;
                    // A bar that would run past the full width is cut by 6. For example, current 0
                    // and next 99 give 455.4+12 = 467.4, which becomes 461.4.
                    if (nextWidth > MAX_PROGRESS_WIDTH)
                    {
                        nextWidth -= 6;
                    }

                    CurrentProgressLine.sizeDelta = new Vector2((float)currentValue / 100 * MAX_PROGRESS_WIDTH + startPointWidth, CurrentProgressLine.sizeDelta.y);
                    NextProgressLine.sizeDelta = new Vector2(nextWidth, NextProgressLine.sizeDelta.y);
                    CurrentProgressLineValue.text = string.Format("{0}%", Mathf.FloorToInt(currentValue));
                    NextProgressLineValue.text = string.Format("{0}%", Mathf.FloorToInt(nextValue));
                    break;

                case RoomTypes.ROOM_TYPE_CONTROL:
                    var locationChance = GameController.getChanceFindLocation(true);
                    var radar = GameController.getRadarValue();
                    // The sensor value is capped at 1000, the full-scale value of the bar.
                    if (radar > 1000)
                    {
                        radar = 1000;
                    }

                    // Below 500, the label is anchored 12 units in from the left edge and aligned
                    // left. From 500 up, it is anchored 12 units in from the right edge and
                    // aligned right.
                    if (radar < 500)
                    {
                        SensorsValueText.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
                        SensorsValueText.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 0.5f);
                        SensorsValueText.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0.5f);
                        SensorsValueText.transform.localPosition = new Vector3(12f, SensorsValueText.transform.localPosition.y);
                        SensorsValueText.alignment = TextAlignmentOptions.MidlineLeft;
                    }
                    else
                    {
                        SensorsValueText.GetComponent<RectTransform>().pivot = new Vector2(1f, 0.5f);
                        SensorsValueText.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 0.5f);
                        SensorsValueText.GetComponent<RectTransform>().anchorMin = new Vector2(1f, 0.5f);
                        SensorsValueText.transform.localPosition = new Vector3(-12f, SensorsValueText.transform.localPosition.y);
                        SensorsValueText.alignment = TextAlignmentOptions.MidlineRight;
                    }

                    SensorsProgressLine.sizeDelta = new Vector2((radar / 1000) * MAX_PROGRESS_WIDTH, SensorsProgressLine.sizeDelta.y);
                    SensorsValueText.text = string.Format("<color=#D5F76C>{0}</color> <sprite name=\"Sensor\">", radar);
                    hintInfo = string.Format("<color=#7895BA>{0} {1}%</color>", GameController.getLocalization("CHANCE_FIND_LOCATION"), locationChance);
                    ChanceValueText.text = hintInfo;
                    break;

                case RoomTypes.ROOM_TYPE_SECURITY:
                    // Shows the maximum shield and the hive power, with the power truncated to an
                    // integer.
                    SecurityText.text = string.Format("<color=#87E8A2>{0} {1}</color> <sprite name=\"Shield\">\r\n\r\n<color=#87D7E8>{2} {3}</color> <sprite name=\"Power\">",
                        GameController.getLocalization("HIVE_DEFENCE"), GameController.getHiveShieldMaxValue(), GameController.getLocalization("HIVE_POWER"), (int)GameController.getHivePowerValue());
                    break;

                case RoomTypes.ROOM_TYPE_PRODUCTION:
                    var productionMaxValue = GameController.getEnergogelProductionValue();
                    // The output is limited by the crystals in stock. For example, capacity 12.5
                    // with 10 crystals and a ratio of 0.5 shows 10 crystals turning into 20
                    // energogel.
                    var productionCurrentValue = productionMaxValue;
                    var crystalsForEnergogel = GameController.getCrystalsForEnergogelValue();
                    if (productionMaxValue > GameManager.CrystalsCount)
                    {
                        productionCurrentValue = GameManager.CrystalsCount;
                    }
                    // The ratio line is given per 100 energogel, so a ratio of 0.5 reads as 50
                    // crystals.
                    hintInfo = string.Format("{0}\r\n<color=#FF9090>{1}</color> <sprite name=\"Quants\"> = <color=#FCC993>100</color> <sprite name=\"Energogel\">",
                        GameController.getLocalization("QUANTS_FOR_ENERGOGEL"), (int)(crystalsForEnergogel * 100));

                    hintInfo += string.Format("\r\n\r\n{0} <color=#FF9090>{1}</color>  <size=70%><voffset=0.15em><sprite name=\"Quants\"></size><voffset=0em><space=-0.2em><sprite name=\"RoundArrow\">",
                        GameController.getLocalization("PRODUCTION_HONEY"), System.Math.Round(productionMaxValue, 1));
                    hintInfo += string.Format("\r\n\r\n{0}", GameController.getLocalization("PRODUCTION_RESULT"));
                    // Both numbers turn red when capacity is greater than the crystals in stock,
                    // which means production is limited by supply.
                    var color = productionMaxValue > GameManager.CrystalsCount ? "<color=#FF0000>" : "<color=#FF9090>";
                    hintInfo += string.Format("\r\n{0}{1}</color> <sprite name=\"Quants\"> -> ", color,
                        System.Math.Round(productionCurrentValue, 1));
                    color = productionMaxValue > GameManager.CrystalsCount ? "<color=#FF0000>" : "<color=#FCC993>";
                    hintInfo += string.Format("{0}{1}</color> <sprite name=\"Energogel\">", color,
                        Mathf.RoundToInt(productionCurrentValue / crystalsForEnergogel));

                    ProductionText.text = hintInfo;
                    break;

                case RoomTypes.ROOM_TYPE_WORKSHOP:
                    RepairShieldValueText.text = string.Format("{0} {1}  <color=#F5860E>~</color><sprite name=\"Cycle\">", GameController.getLocalization("SHIELD_REPAIR"), GameController.getHiveShieldRepairValue());
                    break;
            }

            RoomScript.RoomBeeChange();
        }
        else
        {
            BeeCount.text = GameManager.ScoutingLocations[_locationNum].BeeCount.ToString();
            // The carry weight is the location's bee count multiplied by the weight one bee
            // carries. For example, 3 bees at 5 give 15.
            WeightText.text = string.Format("<color=#F15858>{0} {1}</color> <sprite name=\"Weight\">", GameController.getLocalization("CARRY_WEIGHT"), (GameManager.ScoutingLocations[_locationNum].BeeCount *
                GameController.getCarryWeightValue()));

            RoomScript.RoomBeeChange();
        }
    }

    // Отключение всех кнопок
    private void DisableButtons()
    {
        // Hides the controls and panels that belong to specific room types. ResourcePointPanel,
        // ControlRoomPanel and HospitalRoomPanel are switched by SetRoomInfo and SetLocation
        // instead.
        BeeAddPanel.SetActive(false);
        ResearchTypesPanel.SetActive(false);
        ResearchStagesPanel.SetActive(false);
        ProgressLinePanel.SetActive(false);
        BtnRepairRoomPanel.SetActive(false);
        BtnResearchRoomPanel.SetActive(false);
        BtnCreateBeeRoomPanel.SetActive(false);

        LaboratoryRoomPanel.SetActive(false);
        WorkshopRoomPanel.SetActive(false);
        IncubatorRoomPanel.SetActive(false);
        SecurityRoomPanel.SetActive(false);
        ProductionRoomPanel.SetActive(false);
    }

    //Кнопка закрытия панели комнаты
    public void PanelCloseButton()
    {
        if (GameManager.Tutorial)     // В обучении
        {
            // These tutorial steps keep the window open. The steps in the next check advance the
            // tutorial when the window is closed.
            if (GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL2 || GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_PRODUCTION2 ||
                GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE2 || GameManager.TutorialPhase == Tutorial.RESEARCH_ADD2 ||
                GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_LOCATION2 || GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_LOCATION3 || GameManager.TutorialPhase == Tutorial.BATTLE_3)
            {
                return;
            }
            if (GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_CONTROL3 || GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE5 || GameManager.TutorialPhase == Tutorial.RESEARCH_ADD3)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE, false);
        GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();

        // Closing the window during ADD_BEE_TO_LOCATION6 brings the tutorial panel back.
        if (GameManager.Tutorial && GameManager.TutorialPhase == Tutorial.ADD_BEE_TO_LOCATION6)
        {
            GameController.instance.GetComponent<Tutorial>().SetTutorialPanel(true);
        }
        gameObject.SetActive(false);
    }

    // Если комната касается кнопки мыши
    public void RoomTouchOn(int roomNum)
    {
        // Records the room currently under the pointer or finger in GameManager.TouchRoomNum.
        GameManager.TouchRoomNum = roomNum;
    }

    // Если палец убрали от комнаты
    public void RoomTouchOff(int roomNum)
    {
        // The value is cleared only if it still names this room, so leaving one room after
        // entering another keeps the newer room.
        if (GameManager.TouchRoomNum == roomNum)
        {
            GameManager.TouchRoomNum = -1;
        }
    }
}
