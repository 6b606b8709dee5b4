/*
 * Shows the next level, stat bonuses and part cost for upgrading a room, and applies the upgrade
 * on confirm. SetUpgradePanel must run first, as it stores the room and cost that
 * UpgradeRoomButton spends; afterwards the panel refills for the following level or hides. Both
 * buttons also gate the tutorial's room modernization steps.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePanel : MonoBehaviour
{
    [SerializeField] private TMP_Text RoomLVLText;
    [SerializeField] private TMP_Text UpgradeDescription;
    [SerializeField] private TMP_Text CostUpgradeText;
    [SerializeField] private Button BtnUpgradeRoom;

    private RoomTypes _roomType;
    private int _costUpgrade;
    public void SetUpgradePanel(RoomTypes roomType)
    {
        _roomType = roomType;
        RoomLVLText.text = (GameManager.Rooms[roomType].RoomLevel + 1).ToString();

        string text = string.Empty;
        bool first = true;
        // Reads the bonuses of the next level, the same entry UpgradeRoomButton applies after it
        // increments the level.
        foreach (KeyValuePair<int, Bonus> item in GameManager.GameRoomLevelsText[(int)roomType][GameManager.Rooms[roomType].RoomLevel + 1].Stats)
        {
            text += GameController.GetStatText(item.Key, item.Value.BonusValue, item.Value.DaysCount);
            if (first)
            {
                // At this point text holds only the first stat, so only it loses its line break.
                // Later stats keep theirs as separators.
                text = text.Replace("\r\n", "");
                first = false;
            }
        }
        UpgradeDescription.text = text;

        // While free auto-upgrades remain the cost is zero, so the upgrade spends no parts.
        if (GameManager.RoomAutoUpgrade > 0)
        {
            _costUpgrade = 0;
        }
        else
        {
            _costUpgrade = GameController.getCostRoomUpgrade(roomType);
        }
        CostUpgradeText.text = _costUpgrade.ToString();


        // Example: with 120 parts and a cost of 150 the button is disabled.
        BtnUpgradeRoom.interactable = GameManager.PartsCount >= _costUpgrade;      

        // If the upgrade can't be afforded during this tutorial step, the step is advanced here
        // instead of by the upgrade press.
        if (GameManager.Tutorial && GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE3 && !BtnUpgradeRoom.interactable)
        {
            GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
        }
    }
    public void UpgradeRoomButton()
    {
        // In tutorial step four only closing is accepted; step three advances the tutorial and
        // then carries on with the upgrade.
        if (GameManager.Tutorial)
        {
            if (GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE4)
            {
                return;
            }

            if (GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE3)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_MODERNIZATION);
        GameManager.PartsCount -= _costUpgrade;

        // The spent-parts counter stops growing once it reaches 100000; achievements are rechecked
        // only while it grows.
        if (SaveLoadScript.Nodes.SpentPartsCount < 100000)
        {
            SaveLoadScript.Nodes.SpentPartsCount += _costUpgrade;
            GameController.CheckAchievements();
        }
        GameManager.Rooms[_roomType].RoomState = RoomStates.Normal;
        GameManager.Rooms[_roomType].RoomLevel += 1;
        GameManager.Rooms[_roomType].SetRoomLevelImages();

        if (SaveLoadScript.Nodes.RoomUpgradesCount < 10000)
        {
            SaveLoadScript.Nodes.RoomUpgradesCount++;
            GameController.CheckAchievements();
        }

        // The level was incremented above, so this applies the new level's bonuses.
        foreach (KeyValuePair<int, Bonus> stat in GameManager.GameRoomLevelsText[(int)_roomType][GameManager.Rooms[_roomType].RoomLevel].Stats)
        {
            GameController.SetStat(stat.Key, stat.Value);
        }

        if (GameManager.RoomAutoUpgrade > 0)
        {
            GameManager.RoomAutoUpgrade -= 1;
        }

        GameManager.CanvasGame.GetRoomPanel().GetComponent<RoomPanel>().SetRoomInfo();

        // Refills for the next level if the table has one, otherwise hides the panel.
        if (GameManager.GameRoomLevelsText[(int)_roomType].ContainsKey(GameManager.Rooms[_roomType].RoomLevel + 1))
        {
            SetUpgradePanel(_roomType);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    public void PanelCloseButton()
    {
        // Mirrors the upgrade button: step three blocks closing, step four advances the tutorial
        // on close.
        if (GameManager.Tutorial)
        {
            if (GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE3)
            {
                return;
            }

            if (GameManager.TutorialPhase == Tutorial.ROOM_MODERNIZATE4)
            {
                GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
            }            
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        gameObject.SetActive(false);
    }
}
