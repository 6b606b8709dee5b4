/*
 * Queues achievement ids and shows them one at a time in a sliding panel. AddAchievement appends
 * an id, and only when no display is running it resets the background, activates the object and
 * starts SetAchievement; calls made during a run just extend the queue. The coroutine reads the
 * queue's head for name, icon and border, slides in for half a second, holds four seconds, slides
 * out, then drops the head, and hides the panel once the queue is empty. SetToolTipText also reads
 * the head, so it needs a non-empty queue.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompleteAchievementPanel : MonoBehaviour
{
    [SerializeField]
    private Transform BG;
    [SerializeField]
    private TMP_Text Name;
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private Image IconBorder;
    [SerializeField]
    private List<Sprite> SpriteBorders;

    private List<int> _achievements = new List<int>();

    /// <summary>
    /// True while the SetAchievement coroutine runs, so only one coroutine handles the queue.
    /// </summary>
    private bool _panelOpened;
    private Vector2 _openedPos = new Vector2(835f, 0f);

    public void AddAchievement(int achievementType)
    {
        _achievements.Add(achievementType);
        if (!_panelOpened)
        {
            _panelOpened = true;
            // Starts the background at the hidden position that the slide-in lerp begins from.
            BG.localPosition = Vector2.zero;
            gameObject.SetActive(true);
            StartCoroutine(SetAchievement());
        }
    }

    public void SetToolTipText()
    {
        // Tooltip is the localized "LEVEL n/3" header followed by the stat text of each bonus for
        // the head achievement's current level.
        string text = string.Format("{0} {1}/3", GameController.getLocalization("LEVEL"), SaveLoadScript.Nodes.GameAchievementsLevel[_achievements[0]]);
        foreach (KeyValuePair<int, Bonus> keyValuePair in GameManager.IngameAchievementsText[_achievements[0]][SaveLoadScript.Nodes.GameAchievementsLevel[_achievements[0]]].Stats)
        {
            text += GameController.GetStatText(keyValuePair.Key, keyValuePair.Value.BonusValue, keyValuePair.Value.DaysCount, null, false, false, false);
        }
        GameManager.CanvasGame.GetInterfacePanel().SetToolTipText(text);
    }

    private IEnumerator SetAchievement()
    {
        float currTime = 0f;
        while (_achievements.Count > 0)
        {
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ACHIEVEMENT, false, false);
            Name.text = GameController.getLocalization("ACHIEVEMENT_NAME_" + _achievements[0]);
            Icon.sprite = GameController.instance.GetSprite("Achievement_" + _achievements[0]);
            // Border list is indexed by level minus one, so level 1 uses the first sprite.
            IconBorder.sprite = SpriteBorders[SaveLoadScript.Nodes.GameAchievementsLevel[_achievements[0]] - 1];
            currTime = 0f;
            do
            {
                currTime += Time.deltaTime;
                // Lerp clamps t above 1; after 0.25 s t is 0.5, putting the background at (417.5,
                // 0).
                BG.localPosition = Vector2.Lerp(Vector2.zero, _openedPos, currTime / 0.5f);
                yield return null;
            }    while (currTime < 0.5f);
            yield return new WaitForSeconds(4f);
            currTime = 0f;
            do
            {
                currTime += Time.deltaTime;
                BG.localPosition = Vector2.Lerp(_openedPos, Vector2.zero, currTime / 0.5f);
                yield return null;
            }    while (currTime < 0.5f);
            // Removed only after sliding out, so the head stays the shown achievement throughout
            // its display.
            _achievements.RemoveAt(0);
        }
        gameObject.SetActive(false);
        _panelOpened = false;
    }
}
