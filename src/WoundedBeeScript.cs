/*
 * Fills one wounded-unit entry from GameManager.WoundedBees at the given index: whole health
 * percent, an optional green gain line, and a name and icon chosen by unit kind.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WoundedBeeScript : MonoBehaviour
{
    [SerializeField] private Image Icon;
    [SerializeField] private Text NameText;
    [SerializeField] private Text HealText;
    [SerializeField] private List<Sprite> WoundedUnits;    

    public void SetHealText(int num, int newHeal = 0)
    {
        string HealValue = string.Format("{0}%", Mathf.FloorToInt(GameManager.WoundedBees[num].Health));

        // Example: health 57.8 and newHeal 10 show "57%" over a green "+10%".
        if (newHeal > 0)
        {
            HealValue = HealValue + string.Format("\r\n<color=#00FF00>+{0}%</color>", newHeal);
        }

        HealText.text = HealValue;

        string TextName = string.Empty;
        // Name None marks a non-bee: Num 0 is a bug, Num 1 a centipede; every other entry is named
        // as localized bee name plus number.
        if (GameManager.WoundedBees[num].Name == (int)UnitNames.None && GameManager.WoundedBees[num].Num == 0)
        {
            TextName = GameController.getLocalization("BUG");
            Icon.sprite = WoundedUnits[1];
        }
        else if (GameManager.WoundedBees[num].Name == (int)UnitNames.None && GameManager.WoundedBees[num].Num == 1)
        {
            TextName = GameController.getLocalization("CENTIPEDE");
            Icon.sprite = WoundedUnits[2];
        }
        else
        {
            TextName = string.Format("{0}-{1}", GameController.getLocalization("BEE_NAME_" + GameManager.WoundedBees[num].Name), GameManager.WoundedBees[num].Num);
            Icon.sprite = WoundedUnits[0];
        }
        NameText.text = TextName;
    }
}
