/*
 * Runs a phase-numbered tutorial overlay. Each step highlights one dark mask, points an arrow at
 * it and shows localized text. GameManager.TutorialPhase is the shared state: TutorialButtonClick
 * increments it and then configures the overlay for the new value. SetTutorial and
 * SetTutorialPanel are the entry points, and both advance the phase as soon as the panel opens.
 * Some steps skip themselves by calling TutorialButtonClick again from inside the switch. The last
 * step and out-of-range phases hand control to the assistant panel or close the overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Video;
using UnityEngine.UI;

/// <summary>
/// Holds no phase of its own; every decision reads and writes the static GameManager.TutorialPhase,
/// so any other code that changes that value also changes which step the next click shows.
/// </summary>
public class Tutorial : MonoBehaviour {
    /// <summary>
    /// Root object shown or hidden as a whole by SetTutorialPanel; the default branch and the
    /// TUTORIAL_END step hide it.
    /// </summary>
    [SerializeField] private GameObject TutorialPanel;
    /// <summary>
    /// Container of the next button. Steps that expect an in-game action set it inactive. Step 27
    /// keeps it active but turns off its Image, and steps 2 and 28 turn that Image back on.
    /// </summary>
    [SerializeField] private GameObject TutorialButtonPanel = null;
    /// <summary>
    /// Its local y is recomputed after every step from TutorialText.preferredHeight, so the button
    /// follows the height of the current text.
    /// </summary>
    [SerializeField] private GameObject TutorialButton = null;
    /// <summary>
    /// Steps that hide this panel do not assign TutorialText, so the text object still holds the
    /// previous step's string.
    /// </summary>
    [SerializeField] private Transform TutorialTextPanel = null;
    /// <summary>
    /// Filled from the localization key "TUTORIAL_" plus the phase number; phase 13, for example,
    /// reads the key "TUTORIAL_13".
    /// </summary>
    [SerializeField] private TMP_Text TutorialText;
    /// <summary>
    /// Indices 0 to 3 are used by the steps below, so the list needs at least four entries or a
    /// step throws ArgumentOutOfRangeException.
    /// </summary>
    [SerializeField] private List<Transform> Arrows = null;
    /// <summary>
    /// Each step activates one mask by index, and the highest index used is 32, so the list needs
    /// at least 33 entries. The same mask is reused by several steps, e.g. index 8 by phases 11, 14
    /// and 28.
    /// </summary>
    [SerializeField] private List<GameObject> Darkness = null;
    [SerializeField] private Transform EndTurnButton = null;

    /// <summary>
    /// Phase numbers for steps 10 to 42; the switch below uses these as case labels, while phases 2
    /// to 9 are written as plain literals.
    /// </summary>
    public const int ADD_BEE_TO_CONTROL1 = 10;
    public const int ADD_BEE_TO_CONTROL2 = 11;
    public const int ADD_BEE_TO_CONTROL3 = 12;
    public const int ADD_BEE_TO_PRODUCTION1 = 13;
    public const int ADD_BEE_TO_PRODUCTION2 = 14;
    public const int ROOM_MODERNIZATE2 = 15;
    public const int ROOM_MODERNIZATE3 = 16;
    public const int ROOM_MODERNIZATE4 = 17;
    public const int ROOM_MODERNIZATE5 = 18;
    public const int RESEARCH_ADD1 = 19;
    public const int RESEARCH_ADD2 = 20;
    public const int RESEARCH_ADD3 = 21;
    public const int ADD_BEE_RMB = 22;
    public const int END_TURN = 23;
    public const int NEW_TURN1 = 24;
    public const int REMOVE_BEE = 25;
    public const int ADD_BEE_TO_LOCATION1 = 26;
    public const int ADD_BEE_TO_LOCATION2 = 27;
    public const int ADD_BEE_TO_LOCATION3 = 28;
    public const int ADD_BEE_TO_LOCATION4 = 29;
    public const int ADD_BEE_TO_LOCATION5 = 30;
    public const int ADD_BEE_TO_LOCATION6 = 31;
    public const int NEW_CYCLE = 32;
    public const int BATTLE_1 = 33;
    public const int BATTLE_2 = 34;
    public const int BATTLE_3 = 35;
    public const int BATTLE_4 = 36;
    public const int BATTLE_5 = 37;
    public const int BATTLE_6 = 38;
    public const int BATTLE_7 = 39;
    public const int BATTLE_8 = 40;
    public const int NEED_ENERGOGEL= 41;
    /// <summary>
    /// When the phase reaches this value the switch hands off to the assistant panel. SetTutorial
    /// also routes this value to the assistant panel instead of reopening the overlay.
    /// </summary>
    public const int TUTORIAL_END = 42;
    /// <summary>
    /// SetTutorial treats this value like TUTORIAL_END and 1, sending it to the assistant panel; it
    /// is not a case in the switch.
    /// </summary>
    public const int TUTORIAL_CLOSE = 100;

    /// <summary>
    /// Base local y of the next button before the text-height offset added at the end of
    /// TutorialButtonClick.
    /// </summary>
    public const int TUTORIAL_NEXT_BUTTON_POS_Y = -22;


    /// <summary>
    /// Because SetTutorialPanel(true) advances the phase, reopening the overlay at stored phase 5
    /// displays step 6, not step 5.
    /// </summary>
    public void SetTutorial(){
        // Phase 1 is excluded alongside the end and close markers, so a stored phase of 1 never
        // reaches the greeting step 2 through this method.
        if(GameManager.TutorialPhase!=1 && GameManager.TutorialPhase!=TUTORIAL_END && GameManager.TutorialPhase != TUTORIAL_CLOSE){
            SetTutorialPanel(true);
        }else{
            // Covers phases 1, 42 and 100; the overlay itself is left untouched on this path.
            GameManager.CanvasGame.GetAssistantPanel().SetTutorialPanel();
        }
    }
    /// <summary>
    /// Opening always advances one step; closing only deactivates the root and leaves TutorialPhase
    /// unchanged.
    /// </summary>
    public void SetTutorialPanel(bool enabled){
        TutorialPanel.SetActive(enabled);
        if(enabled){
            // Called after SetActive so the step's children are configured under an already active
            // root.
            TutorialButtonClick();
        }
    }

    /// <summary>
    /// Advances to the next phase and rebuilds the overlay for it. It is re-entered from inside the
    /// switch by steps that skip themselves. Each nested call increments the phase again and clears
    /// the arrows and masks again, so only the innermost step's layout stays visible.
    /// </summary>
    public void TutorialButtonClick(){
        // The increment comes before the switch, so the switch always sees the new phase; a click
        // at phase 9 configures step 10.
        GameManager.TutorialPhase++;
        // Every arrow and mask is hidden first, so each case only turns on what its own step
        // needs.
        for(int i=0;i<Arrows.Count;i++){
            Arrows[i].gameObject.SetActive(false);
        }
        for(int i=0;i<Darkness.Count;i++){
            Darkness[i].SetActive(false);
        }
        // Case order is irrelevant because each label is a distinct constant; NEW_CYCLE (32)
        // appears after TUTORIAL_END (42) but still matches only phase 32.
        switch (GameManager.TutorialPhase){
            case 2: //приветствие
                Darkness[0].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                // Restores the button background in case an earlier pass through step 27 turned it
                // off.
                TutorialButtonPanel.GetComponent<Image>().enabled = true;
                TutorialButtonPanel.SetActive(true);
                break;
            case 3:
                //3
                Darkness[1].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[1].gameObject.SetActive(true);
                // Arrow 1 sits left of and below mask 1 by fractions of its size. With the mask at
                // (100, 50) and a size of (200, 100), the arrow lands at (100 - 106, 50 - 40) =
                // (-6, 10).
                Arrows[1].transform.localPosition = new Vector2(Darkness[1].transform.localPosition.x - Darkness[1].GetComponent<RectTransform>().sizeDelta.x*0.53f, Darkness[1].transform.localPosition.y - Darkness[1].GetComponent<RectTransform>().sizeDelta.y*0.4f);
                TutorialButtonPanel.SetActive(true);
                break;
            case 4:
                //4
                Darkness[2].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[3].gameObject.SetActive(true);
                // Steps 4 to 8 share arrow 3 and place it straight below their mask by three mask
                // heights. A mask at y = 0 with height 40 puts the arrow at y = -120.
                Arrows[3].transform.localPosition = new Vector2(Darkness[2].transform.localPosition.x, Darkness[2].transform.localPosition.y-Darkness[2].GetComponent<RectTransform>().sizeDelta.y*3);
                TutorialButtonPanel.SetActive(true);
                break;
            case 5:
                //5
                Darkness[3].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[3].gameObject.SetActive(true);
                Arrows[3].transform.localPosition = new Vector2(Darkness[3].transform.localPosition.x, Darkness[3].transform.localPosition.y-Darkness[3].GetComponent<RectTransform>().sizeDelta.y*3);
                TutorialButtonPanel.SetActive(true);
                break;
            case 6:
                //6
                Darkness[4].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[3].gameObject.SetActive(true);
                Arrows[3].transform.localPosition = new Vector2(Darkness[4].transform.localPosition.x, Darkness[4].transform.localPosition.y-Darkness[4].GetComponent<RectTransform>().sizeDelta.y*3);
                TutorialButtonPanel.SetActive(true);
                break;
            case 7:
                //7
                Darkness[5].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[3].gameObject.SetActive(true);
                Arrows[3].transform.localPosition = new Vector2(Darkness[5].transform.localPosition.x, Darkness[5].transform.localPosition.y-Darkness[5].GetComponent<RectTransform>().sizeDelta.y*3);
                TutorialButtonPanel.SetActive(true);
                break;
            case 8:
                Darkness[6].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[3].gameObject.SetActive(true);
                Arrows[3].transform.localPosition = new Vector2(Darkness[6].transform.localPosition.x, Darkness[6].transform.localPosition.y-Darkness[6].GetComponent<RectTransform>().sizeDelta.y*3);
                TutorialButtonPanel.SetActive(true);
                break;
            case 9:
                // Like the greeting, this step uses only the full mask 0 with text and the next
                // button, and no arrow.
                Darkness[0].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                TutorialButtonPanel.SetActive(true);
                break;
            // From here on, many steps hide the next-button panel, so this method offers no button
            // to continue those steps; they advance only when something else calls
            // TutorialButtonClick.
            case ADD_BEE_TO_CONTROL1:
                //10
                Darkness[7].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[2].gameObject.SetActive(true);
                // Arrow 2 goes one mask height above mask 7 at the same x.
                Arrows[2].transform.localPosition = new Vector2(Darkness[7].transform.localPosition.x, Darkness[7].transform.localPosition.y+Darkness[7].GetComponent<RectTransform>().sizeDelta.y);
                TutorialButtonPanel.SetActive(false);
                break;
            case ADD_BEE_TO_CONTROL2:
                //11
                Darkness[8].SetActive(true);
                // The text panel is hidden and TutorialText is not reassigned, so the next-button
                // height correction still uses step 10's text.
                TutorialTextPanel.gameObject.SetActive(false);
                Arrows[2].gameObject.SetActive(true);
                Arrows[2].transform.localPosition = new Vector2(Darkness[8].transform.localPosition.x, Darkness[8].transform.localPosition.y+Darkness[8].GetComponent<RectTransform>().sizeDelta.y*3.5f);
                TutorialButtonPanel.SetActive(false);
                break;
            case ADD_BEE_TO_CONTROL3:
                //12
                Darkness[9].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(false);
                Arrows[1].gameObject.SetActive(true);
                // The negative x factor of 1.7 widths puts arrow 1 well left of mask 9. A width of
                // 50 gives an x offset of -85. Steps 18 and 21 repeat this exact placement on the
                // same mask.
                Arrows[1].transform.localPosition = new Vector2(Darkness[9].transform.localPosition.x-Darkness[9].GetComponent<RectTransform>().sizeDelta.x*1.7f, Darkness[9].transform.localPosition.y);
                TutorialButtonPanel.SetActive(false);
                break;
            case ADD_BEE_TO_PRODUCTION1:
                //13
                Darkness[10].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[2].gameObject.SetActive(true);
                Arrows[2].transform.localPosition = new Vector2(Darkness[10].transform.localPosition.x+Darkness[10].GetComponent<RectTransform>().sizeDelta.x*0.1f, Darkness[10].transform.localPosition.y+Darkness[10].GetComponent<RectTransform>().sizeDelta.y*0.9f);
                TutorialButtonPanel.SetActive(false);
                break;
            case ADD_BEE_TO_PRODUCTION2:
                //14
                Darkness[8].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(false);
                Arrows[2].gameObject.SetActive(true);
                Arrows[2].transform.localPosition = new Vector2(Darkness[8].transform.localPosition.x, Darkness[8].transform.localPosition.y+Darkness[8].GetComponent<RectTransform>().sizeDelta.y*3.5f);
                TutorialButtonPanel.SetActive(false);
                break;
            // Steps 15 to 17 depend on the production room having a text entry for its next level.
            case ROOM_MODERNIZATE2:
                //15
                if(!GameManager.GameRoomLevelsText[(int)RoomTypes.ROOM_TYPE_PRODUCTION].ContainsKey(GameManager.Rooms[RoomTypes.ROOM_TYPE_PRODUCTION].RoomLevel+1)){
                    TutorialButtonClick();
                }else{
                    Darkness[11].SetActive(true);
                    TutorialTextPanel.gameObject.SetActive(true);
                    TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                    Arrows[1].gameObject.SetActive(true);
                    Arrows[1].transform.localPosition = new Vector2(Darkness[11].transform.localPosition.x-Darkness[11].GetComponent<RectTransform>().sizeDelta.x*1.7f, Darkness[11].transform.localPosition.y);
                    TutorialButtonPanel.SetActive(false);
                }
                break;
            // Uses the same next-level check as step 15, so a skip at 15 also skips here.
            case ROOM_MODERNIZATE3:
                //16
                if(!GameManager.GameRoomLevelsText[(int)RoomTypes.ROOM_TYPE_PRODUCTION].ContainsKey(GameManager.Rooms[RoomTypes.ROOM_TYPE_PRODUCTION].RoomLevel+1)){
                    TutorialButtonClick();
                }else{
                    Darkness[12].SetActive(true);
                    TutorialTextPanel.gameObject.SetActive(false);
                    Arrows[1].gameObject.SetActive(true);
                    Arrows[1].transform.localPosition = new Vector2(Darkness[12].transform.localPosition.x-Darkness[12].GetComponent<RectTransform>().sizeDelta.x, Darkness[12].transform.localPosition.y);
                    TutorialButtonPanel.SetActive(false);
                }
                break;
            // This step never displays anything itself: both branches advance immediately.
            case ROOM_MODERNIZATE4:
                //17
                if(!GameManager.GameRoomLevelsText[(int)RoomTypes.ROOM_TYPE_PRODUCTION].ContainsKey(GameManager.Rooms[RoomTypes.ROOM_TYPE_PRODUCTION].RoomLevel+1)){
                    TutorialButtonClick();
                }else{
                    // When a next level exists, the upgrade panel is closed before moving on, so
                    // step 18 starts without it on screen.
                    GameManager.CanvasGame.GetUpgradePanel().gameObject.SetActive(false);
                    TutorialButtonClick();
                }
                break;
            // No skip check here, so the chain started by a skip at step 15 always stops at this
            // step.
            case ROOM_MODERNIZATE5:
                //18
                Darkness[9].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(false);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[9].transform.localPosition.x-Darkness[9].GetComponent<RectTransform>().sizeDelta.x*1.7f, Darkness[9].transform.localPosition.y);
                TutorialButtonPanel.SetActive(false);
                break;
            // The next-button panel is set inactive twice; the second call has no further effect.
            case RESEARCH_ADD1:
                //19
                Darkness[14].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[2].gameObject.SetActive(true);
                Arrows[2].transform.localPosition = new Vector2(Darkness[14].transform.localPosition.x, Darkness[14].transform.localPosition.y+Darkness[14].GetComponent<RectTransform>().sizeDelta.y);
                TutorialButtonPanel.SetActive(false);
                TutorialButtonPanel.SetActive(false);
                break;
            case RESEARCH_ADD2:
                //20
                Darkness[15].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[15].transform.localPosition.x-Darkness[15].GetComponent<RectTransform>().sizeDelta.x*0.33f, Darkness[15].transform.localPosition.y-Darkness[15].GetComponent<RectTransform>().sizeDelta.y*0.36f);
                TutorialButtonPanel.SetActive(false);
                break;
            case RESEARCH_ADD3:
                //21
                Darkness[9].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(false);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[9].transform.localPosition.x-Darkness[9].GetComponent<RectTransform>().sizeDelta.x*1.7f, Darkness[9].transform.localPosition.y);
                TutorialButtonPanel.SetActive(false);
                break;
            // Mask 32 is the highest index this class uses and sets the minimum size of the
            // Darkness list.
            case ADD_BEE_RMB:
                //22
                Darkness[32].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[0].gameObject.SetActive(true);
                // Arrow 0 goes to the right of the mask, 3.5 mask widths along x; a width of 20
                // gives +70.
                Arrows[0].transform.localPosition = new Vector2(Darkness[32].transform.localPosition.x+Darkness[32].GetComponent<RectTransform>().sizeDelta.x*3.5f, Darkness[32].transform.localPosition.y);
                TutorialButtonPanel.SetActive(false);
                break;
            case END_TURN:
                //23
                Darkness[16].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[2].gameObject.SetActive(true);
                // Arrow 2 is shifted left by 0.45 widths and up by 1.75 heights; a 100 by 40 mask
                // gives an offset of (-45, +70).
                Arrows[2].transform.localPosition = new Vector2(Darkness[16].transform.localPosition.x-Darkness[16].GetComponent<RectTransform>().sizeDelta.x*0.45f, Darkness[16].transform.localPosition.y+Darkness[16].GetComponent<RectTransform>().sizeDelta.y*1.75f);
                TutorialButtonPanel.SetActive(false);
                break;
            case NEW_TURN1:
                //24
                Darkness[18].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[18].transform.localPosition.x, Darkness[18].transform.localPosition.y-Darkness[18].GetComponent<RectTransform>().sizeDelta.y*0.38f);
                TutorialButtonPanel.SetActive(false);
                break;
            // Step 25 is shown only under one condition about bee counts.
            case REMOVE_BEE:
                //25
                if(GameManager.Rooms[RoomTypes.ROOM_TYPE_LABORATORY].BeeCount<1 || GameController.getBeeCount()>1){
                    TutorialButtonClick();
                }else{
                    Darkness[20].SetActive(true);
                    TutorialTextPanel.gameObject.SetActive(true);
                    TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                    Arrows[0].gameObject.SetActive(true);
                    // Arrow 0 is placed five mask widths to the right of mask 20 at the same
                    // height.
                    Arrows[0].transform.localPosition = new Vector2(Darkness[20].transform.localPosition.x+Darkness[20].GetComponent<RectTransform>().sizeDelta.x*5f, Darkness[20].transform.localPosition.y);
                    TutorialButtonPanel.SetActive(false);
                }
                break;
            case ADD_BEE_TO_LOCATION1:
                //26
                Darkness[17].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[17].transform.localPosition.x-Darkness[17].GetComponent<RectTransform>().sizeDelta.x*1.6f, Darkness[17].transform.localPosition.y);
                TutorialButtonPanel.SetActive(false);
                break;
            // This step keeps the next-button panel active but disables its Image, so the button
            // stays usable without its background.
            case ADD_BEE_TO_LOCATION2:
                //27
                Darkness[23].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[23].transform.localPosition.x-Darkness[23].GetComponent<RectTransform>().sizeDelta.x*0.67f, Darkness[23].transform.localPosition.y);
                TutorialButtonPanel.GetComponent<Image>().enabled = false;
                TutorialButtonPanel.SetActive(true);
                break;
            case ADD_BEE_TO_LOCATION3:
                //28
                Darkness[8].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[2].gameObject.SetActive(true);
                Arrows[2].transform.localPosition = new Vector2(Darkness[8].transform.localPosition.x, Darkness[8].transform.localPosition.y+Darkness[8].GetComponent<RectTransform>().sizeDelta.y*3.5f);
                // Re-enables the Image that step 27 disabled before hiding the panel, so the next
                // time the panel is shown it has its background again.
                TutorialButtonPanel.GetComponent<Image>().enabled = true;
                TutorialButtonPanel.SetActive(false);
                break;
            case ADD_BEE_TO_LOCATION4:
                //29
                Darkness[21].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[2].gameObject.SetActive(true);
                Arrows[2].transform.localPosition = new Vector2(Darkness[21].transform.localPosition.x, Darkness[21].transform.localPosition.y+Darkness[21].GetComponent<RectTransform>().sizeDelta.y*2.2f);
                // Unlike steps 10 to 28, steps 29 and 30 leave the next button visible.
                TutorialButtonPanel.SetActive(true);
                break;
            case ADD_BEE_TO_LOCATION5:
                //30
                Darkness[11].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[11].transform.localPosition.x-Darkness[11].GetComponent<RectTransform>().sizeDelta.x*1.7f, Darkness[11].transform.localPosition.y);
                TutorialButtonPanel.SetActive(true);
                break;
            // Step 31 shows nothing: it closes the room panel and the bee-girl window and then
            // recurses, so the visible result is step 32.
            case ADD_BEE_TO_LOCATION6:
                //31
                GameManager.CanvasGame.GetRoomPanel().SetActive(false);
                GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();
                TutorialButtonClick();
                break;
            // Phase 41 follows BATTLE_8, which hides both the text and button panels, so reaching
            // this step needs another call to TutorialButtonClick after the battle starts.
            case NEED_ENERGOGEL:
                //41
                Darkness[22].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[2].gameObject.SetActive(true);
                // Arrow 2 is offset by half a width to the left and 3.2 heights up from mask 22.
                Arrows[2].transform.localPosition = new Vector2(Darkness[22].transform.localPosition.x-Darkness[22].GetComponent<RectTransform>().sizeDelta.x*0.5f, Darkness[22].transform.localPosition.y+Darkness[22].GetComponent<RectTransform>().sizeDelta.y*3.2f);
                TutorialButtonPanel.SetActive(true);
                break;
            // All arrows and masks are already hidden above, so this step only hands over to the
            // assistant panel and closes the overlay.
            case TUTORIAL_END:
                //42
                GameManager.CanvasGame.GetAssistantPanel().SetTutorialPanel();
                // Closing does not change the phase, so it stays at 42 and a later SetTutorial
                // goes straight to the assistant panel.
                SetTutorialPanel(false);
                break;
            // The new-cycle step shows the same plain layout as the greeting: mask 0, text and the
            // next button.
            case NEW_CYCLE:
                //32
                Darkness[0].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                TutorialButtonPanel.SetActive(true);
                break;
            case BATTLE_1:
                //33
                Darkness[0].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                TutorialButtonPanel.SetActive(true);
                break;
            // Steps 34 and 35 hide the next button; steps 36 to 39 show it again.
            case BATTLE_2:
                //34
                Darkness[27].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[2].gameObject.SetActive(true);
                Arrows[2].transform.localPosition = new Vector2(Darkness[27].transform.localPosition.x, Darkness[27].transform.localPosition.y+Darkness[27].GetComponent<RectTransform>().sizeDelta.y*1.2f);
                TutorialButtonPanel.SetActive(false);
                break;
            case BATTLE_3:
                //35
                Darkness[28].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(false);
                Arrows[1].gameObject.SetActive(true);
                // Arrow 1 sits exactly one mask width to the left of mask 28.
                Arrows[1].transform.localPosition = new Vector2(Darkness[28].transform.localPosition.x-Darkness[28].GetComponent<RectTransform>().sizeDelta.x, Darkness[28].transform.localPosition.y);
                TutorialButtonPanel.SetActive(false);
                break;
            case BATTLE_4:
                //36
                Darkness[29].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[29].transform.localPosition.x-Darkness[29].GetComponent<RectTransform>().sizeDelta.x*1.6f, Darkness[29].transform.localPosition.y-Darkness[29].GetComponent<RectTransform>().sizeDelta.y*0.5f);
                TutorialButtonPanel.SetActive(true);
                break;
            case BATTLE_5:
                //37
                Darkness[30].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[0].gameObject.SetActive(true);
                // Arrow 0 is placed up and to the right of mask 30. Step 38 mirrors this on mask
                // 31 with arrow 1 and the x offset negated.
                Arrows[0].transform.localPosition = new Vector2(Darkness[30].transform.localPosition.x+Darkness[30].GetComponent<RectTransform>().sizeDelta.x*1.4f, Darkness[30].transform.localPosition.y+Darkness[30].GetComponent<RectTransform>().sizeDelta.y*0.75f);
                TutorialButtonPanel.SetActive(true);
                break;
            case BATTLE_6:
                //38
                Darkness[31].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                Arrows[1].gameObject.SetActive(true);
                Arrows[1].transform.localPosition = new Vector2(Darkness[31].transform.localPosition.x-Darkness[31].GetComponent<RectTransform>().sizeDelta.x*1.4f, Darkness[31].transform.localPosition.y+Darkness[31].GetComponent<RectTransform>().sizeDelta.y*0.75f);
                TutorialButtonPanel.SetActive(true);
                break;
            case BATTLE_7:
                //39
                Darkness[0].SetActive(true);
                TutorialTextPanel.gameObject.SetActive(true);
                TutorialText.text = GameController.getLocalization("TUTORIAL_"+GameManager.TutorialPhase);
                TutorialButtonPanel.SetActive(true);
                break;
            // Step 40 starts the missile minigame battle and hides both panels, leaving the
            // current arrows and masks off.
            case BATTLE_8:
                //40
                GameManager.CanvasGame.GetMinigameMisslesPanel().StartBattle();
                TutorialTextPanel.gameObject.SetActive(false);
                TutorialButtonPanel.SetActive(false);
                break;
            // Any phase without a case closes the overlay without advancing. Phase 0 advancing to
            // 1, or 100 advancing to 101, ends up here.
            default:
                SetTutorialPanel(false);
                break;
        }
        // This runs after every switch branch, including after a nested TutorialButtonClick has
        // already positioned the button, so the outer call sets it again from the same text
        // height. Example: preferredHeight 80 gives a local y = -22 + (80 - 26.77) / 2 = 4.615.
        // Steps that hide the text panel do not change TutorialText, so they keep the previous
        // step's height.
        TutorialButton.transform.localPosition = new Vector3(TutorialButton.transform.localPosition.x, TUTORIAL_NEXT_BUTTON_POS_Y+(TutorialText.preferredHeight-26.77f)/2, TutorialButton.transform.localPosition.z);
    }
    
}
