/*
 * Shows only the artifact objects whose index appears in GameManager.Artifacts and hides the lower
 * interface panel while open. The key artifact's name labels use an "unknown" text early in
 * chapter 1. OnDisable restores the lower panel however the panel gets closed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ArtifactsPanel : MonoBehaviour {
    [SerializeField]
    private List<GameObject> Artifacts;
    [SerializeField]
    private TMP_Text KeyName, KeyCopyName;

    /// <summary>
    /// Runs on every opening, so artifact visibility is rebuilt from GameManager.Artifacts each
    /// time. For example, if it holds 0 and 3, only Artifacts[0] and Artifacts[3] stay active.
    /// </summary>
    void OnEnable() {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(false);

        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
        
        for (int i = 0; i < Artifacts.Count; i++) {
            if (GameManager.Artifacts.Contains(i)) {
                Artifacts[i].SetActive(true);
                // Indexes 0 and 7 both set the same two labels from the ARTIFACT_0 keys.
                // KeyCopyName adds the lowercased COPY word in parentheses on a new line.
                if (i == 0 || i == 7) {
                    // The UNKNOWN key is used only while chapter 1 is before event 21.
                    if (GameManager.CurrentScenarioChapterNum == 1 && GameManager.CurrentScenarioEventNum < 21) {
                        KeyName.text = GameController.getLocalization("ARTIFACT_0_UNKNOWN");
                        KeyCopyName.text = string.Format("{0}\r\n({1})", GameController.getLocalization("ARTIFACT_0_UNKNOWN"), GameController.getLocalization("COPY").ToLower());
                    } else {
                        KeyName.text = GameController.getLocalization("ARTIFACT_0");
                        KeyCopyName.text = string.Format("{0}\r\n({1})", GameController.getLocalization("ARTIFACT_0"), GameController.getLocalization("COPY").ToLower());
                    }
                }
            }
            else {
                Artifacts[i].SetActive(false);
            }
        }
    }

    private void OnDisable() {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);

        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    public void PanelCloseButton() {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_CLOSE);
        gameObject.SetActive(false);
    }
}
