/*
 * Builds a two-button assistant dialog. Each Set...Panel method shows bee girl 0, clears the
 * button highlight objects, sets the message key, rewires both button listeners and activates the
 * panel, returning it for chaining. Update lets keys 1 and 2 press the buttons. OnEnable hides the
 * lower interface panel, and only the button handlers show it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssistantPanel : MonoBehaviour {
    [SerializeField]
    private Localize InformText;
    [SerializeField]
    private GameObject Button1, Button2;
    [SerializeField]
    private Localize Button1Text, Button2Text;
    [SerializeField]
    private List<GameObject> ButtonObjects1, ButtonObjects2;

    void OnEnable() {
        GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(false);
        
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    private void OnDisable() {
        GameManager.CanvasGame.GetInterfacePanel().DisableToolTip();
    }

    /// <summary>
    /// Sets up the prompt shown when bees are still free. The first button closes the prompt and
    /// the bee girl. The second ends the day through EndDayButton(false), and both restore the
    /// lower interface panel.
    /// </summary>
    public AssistantPanel SetEndTurnPanel() {
        GameManager.CanvasGame.GetBeeGirlPanel().SetGirl(0);

        ResetButtons();
        InformText.SetLocalizationKey("HAS_FREE_BEES");

        Button1.SetActive(true);
        // The same Button components are reused by every setup method, so old listeners are
        // cleared first. Otherwise a click would also run handlers from earlier prompts.
        Button1.GetComponent<Button>().onClick.RemoveAllListeners();
        Button1.GetComponent<Button>().onClick.AddListener(() => {
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ANSWERS);
            
            GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();

            GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);
            
            gameObject.SetActive(false);
        });
        Button1Text.SetLocalizationKey("RETURN");
        
        Button2.SetActive(true);
        Button2.GetComponent<Button>().onClick.RemoveAllListeners();
        Button2.GetComponent<Button>().onClick.AddListener(() => {
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ANSWERS);
            GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);
            
            GameManager.CanvasGame.GetInterfacePanel().EndDayButton(false);
            
            gameObject.SetActive(false);
        });
        Button2Text.SetLocalizationKey("END_TURN");

        gameObject.SetActive(true);

        return this;
    }
    
    /// <summary>
    /// The text key is built from the phase, so phase 1 gives "TUTORIAL_1". Only phase 1 and the
    /// CLOSE and END phases rewire the buttons. In any other phase the buttons keep their earlier
    /// state and listeners.
    /// </summary>
    public AssistantPanel SetTutorialPanel() {
        GameManager.CanvasGame.GetBeeGirlPanel().SetGirl(0);

        ResetButtons();
        InformText.SetLocalizationKey("TUTORIAL_" + GameManager.TutorialPhase);

        switch (GameManager.TutorialPhase) {
            case 1:
                Button1.SetActive(true);
                Button1.GetComponent<Button>().onClick.RemoveAllListeners();
                Button1.GetComponent<Button>().onClick.AddListener(() => {
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ANSWERS);
                    GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);
                    
                    GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();
                    
                    // On "yes", control passes to the Tutorial component, which is asked to show
                    // its own panel.
                    GameController.instance.GetComponent<Tutorial>().SetTutorialPanel(true);
            
                    gameObject.SetActive(false);
                });
                Button1Text.SetLocalizationKey("TUTORIAL_YES");

                Button2.SetActive(true);
                Button2.GetComponent<Button>().onClick.RemoveAllListeners();
                Button2.GetComponent<Button>().onClick.AddListener(() => {
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ANSWERS);
                    // On "no", the phase is set to CLOSE and this method runs again in place,
                    // landing in the CLOSE case below with a single start button.
                    GameManager.TutorialPhase = Tutorial.TUTORIAL_CLOSE;
                	SetTutorialPanel();
                });
                Button2Text.SetLocalizationKey("TUTORIAL_NO");

                break;
            case Tutorial.TUTORIAL_CLOSE:
            case Tutorial.TUTORIAL_END:
                // END is stored as CLOSE, so both phases leave the same tutorial state.
                GameManager.TutorialPhase = Tutorial.TUTORIAL_CLOSE;

                Button1.SetActive(true);
                Button1.GetComponent<Button>().onClick.RemoveAllListeners();
                Button1.GetComponent<Button>().onClick.AddListener(() => {
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ANSWERS);
                    GameManager.CanvasGame.GetInterfaceLowPanel().SetActive(true);
                    
                    GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();

                    // Only Scenario_1 opens the new-chapter panel when the game starts.
                    if (GameManager.GameMode == GameModes.Scenario_1) {
                        GameManager.CanvasGame.GetNewChapterPanel().SetNewChapter();
                    }
                    
                    gameObject.SetActive(false);
                });
                Button1Text.SetLocalizationKey("START_GAME");

                Button2.SetActive(false);

                break;
        }

        gameObject.SetActive(true);

        return this;
    }
    
    /// <summary>
    /// Keyboard shortcuts mirror the buttons. Key 2 first checks activeSelf because Button2 is
    /// hidden in the CLOSE and END setups.
    /// </summary>
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1)) {
            Button1.GetComponent<Button>().onClick.Invoke();
        } else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2)) {
            if (Button2.activeSelf) Button2.GetComponent<Button>().onClick.Invoke();
        }
    }

    /// <summary>
    /// The two highlight lists are paired by index. ButtonObjects2 needs at least as many entries
    /// as ButtonObjects1, because both loops use ButtonObjects1.Count.
    /// </summary>
    public void SetButton1() {
        for (int i = 0; i < ButtonObjects1.Count; i++) {
            ButtonObjects1[i].SetActive(true);
            ButtonObjects2[i].SetActive(false);
        }
    }

    public void SetButton2() {
        for (int i = 0; i < ButtonObjects1.Count; i++) {
            ButtonObjects1[i].SetActive(false);
            ButtonObjects2[i].SetActive(true);
        }
    }

    /// <summary>
    /// Called by each setup method, so neither highlight set is left showing from a previous
    /// prompt.
    /// </summary>
    public void ResetButtons() {
        for (int i = 0; i < ButtonObjects1.Count; i++) {
            ButtonObjects1[i].SetActive(false);
            ButtonObjects2[i].SetActive(false);
        }
    }
}
