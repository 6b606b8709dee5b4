using TMPro;
using UnityEngine;

/// <summary>
/// The intro of a scenario chapter, shown once when the chapter begins.
/// </summary>
public class NewChapterPanel : MonoBehaviour
{
    [SerializeField] private TMP_Text ChapterText;

    public void SetNewChapter()
    {
        if (!GameManager.ScenarioNewChapter)
        {
            return;
        }
        GameManager.ScenarioNewChapter = false;
        ChapterText.text = GameController.getLocalization("CHAPTER_" + GameManager.CurrentScenarioChapterNum);
        gameObject.SetActive(true);
    }

    public void PanelCloseButton()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        gameObject.SetActive(false);
    }
}
