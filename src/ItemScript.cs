using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the production room's item grid: the item's icon and count, and a toggle that makes
/// it the room panel's active item.
/// </summary>
public class ItemScript : MonoBehaviour
{
    [SerializeField] private Toggle Toggle;
    [SerializeField] private Image Icon;
    [SerializeField] private Text CountText;
    private int _itemNum;

    public Toggle GetToggle()
    {
        return Toggle;
    }

    public void SetItem(int itemNum)
    {
        _itemNum = itemNum;
        Icon.sprite = GameController.instance.GetSprite("Item_" + itemNum);
        CountText.text = GameManager.UserItems[itemNum].ToString();
        // The room panel may have switched the toggle on before this cell got its item.
        SetActiveItem();
    }

    /// <summary>
    /// Called by the toggle when it changes.
    /// </summary>
    public void SetActiveItem()
    {
        if (Toggle.isOn)
        {
            GameManager.CanvasGame.GetRoomPanel().GetComponent<RoomPanel>().SetActiveItem(_itemNum);
        }
    }
}
