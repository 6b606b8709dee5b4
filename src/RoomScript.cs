using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives one hive room or one scouting location: bee count display, normal/broken look, level
/// markers and the bee add/remove buttons.
/// </summary>
public class RoomScript : MonoBehaviour {
    public RoomTypes RoomType;
    public RoomStates RoomState;
    public int RoomLevel;
    public bool IsBreakable;
    public GameObject Normal;
    public GameObject Broken;
    public GameObject RoomIcon;
        
	[SerializeField]
	private List<GameObject> RoomLevelImages;
	[SerializeField]
	private int LocationNum;
    [SerializeField]
    private Text BeeCountText, DayNumText;
	[SerializeField]
	private GameObject BeeAddPanel;
    [SerializeField]
    private Button BtnBeeAdd, BtnBeeRemove, BtnBeeAddAll, BtnBeeRemoveAll;
    [SerializeField] private GameObject Glow;

    //Кол. Бичий в Руме
    [HideInInspector]
    public int BeeCount;
    //Состояние для Лаборатории (1го Рума)
    [HideInInspector]
    public RoomStates SecondRoomState;

    private void OnDisable() {
        if (Glow != null) {
			Glow.SetActive(false);
		}
    }

	//Меняем число Бичей в Руме/Локации; в Руме можно без входных данных (тогда count = -1)
    public void SetBee(int count = -1) {
        // Rooms of type NONE never show a count, so SetBee is a no-op for them.
        if (RoomType == RoomTypes.ROOM_TYPE_NONE) {
            return;
        }
        // A negative count means "use this room's own BeeCount"; locations pass their count
        // explicitly because it is stored in GameManager.ScoutingLocations, not here.
        int beeCount = BeeCount;
        if (count >= 0) beeCount = count;
        if (RoomType != RoomTypes.ROOM_TYPE_SCOUTING_LOCATION) {
            BeeCountText.text = beeCount.ToString();
        }
        else {
            BeeCountText.text = beeCount.ToString();
        }
	}

    //Меняем день на Локации
    public void SetDayNum(int dayNum) {
        DayNumText.text = dayNum.ToString();
    }

    //Меняем Изображение Локации и показываем индикатор
    public void SetLocationImage(int img, bool newLocation) {
        if (newLocation)
            Glow.SetActive(true);
        // Falls back to Location_1 when no sprite exists for this image number, so the location is
        // never left blank.
        Normal.GetComponent<Image>().sprite = GameController.instance.GetSprite("Location_" + img);
        if (Normal.GetComponent<Image>().sprite == null) Normal.GetComponent<Image>().sprite = GameController.instance.GetSprite("Location_1");
    }

    //В зависимости от состояния Рума, меняем внешний вид
    public void SetRoomNormal() {
        Broken.SetActive(false);
        if (BeeAddPanel != null) {   //Как-то экономим на проверке
            // Hospital hides the add panel while there are no wounded bees; laboratory hides it
            // unless its second state is Researching.
            if (RoomType == RoomTypes.ROOM_TYPE_HOSPITAL && GameManager.WoundedBees.Count < 1 || RoomType == RoomTypes.ROOM_TYPE_LABORATORY && SecondRoomState != RoomStates.Researching) {
                BeeAddPanel.SetActive(false);
            }
            else {
                BeeAddPanel.SetActive(true);
            }
        }
    }

    //Выставляем уровень румов
	public void SetRoomLevelImages() {
		for (int i = 0; i < RoomLevelImages.Count; i++) {
			// The first marker appears only from level 2; e.g. RoomLevel 3 shows markers 0 and 1,
			// RoomLevel 1 shows none.
			RoomLevelImages[i].SetActive(RoomLevel - 2 >= i);
        }
	}

	//В зависимости от состояния Рума, меняем внешний вид
	public void SetRoomBroken() {
		Broken.SetActive(true);
        if (BeeAddPanel != null) {   //Как-то экономим на проверке
            BeeAddPanel.SetActive(false);
        }
	}

	//Добавляем одного бичика
	//Повесить на Кнопку добавления бичика или для автоматического добавления на Локации
	public void BeeAddButton() {
        // During the tutorial, phases below 100 lock this button; 100 and above count as tutorial
        // finished.
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE) {
            return;
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE);
        //Добавляем на Локацию
    	if (RoomType == RoomTypes.ROOM_TYPE_SCOUTING_LOCATION) {
			// A location's bees live in GameManager.ScoutingLocations[LocationNum], not in this
			// object's BeeCount.
			GameManager.ScoutingLocations[LocationNum].BeeCount++;
			SetBee(GameManager.ScoutingLocations[LocationNum].BeeCount);
        }
    	//Добавляем в Рум
        else {	
            BeeCount++;
            SetBee(-1);
        }

    	// Every bee placed is taken from the free pool, so free plus assigned stays constant.
    	GameManager.BeeCount--;

        // Refreshes every room and location, because the free pool changed and their add buttons
        // depend on it.
        RoomBeeChange();
	}

	//Возвращаем одного бичика
	//Повесить на Кнопку уменьшения бичика
	public void BeeRemoveButton() {
        if (GameManager.Tutorial) {
            // In tutorial phase 25 only the laboratory may remove a bee; every other phase below
            // 100 blocks removal.
            if (GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE && GameManager.TutorialPhase != Tutorial.REMOVE_BEE) {
                return;
            } else if (GameManager.TutorialPhase == Tutorial.REMOVE_BEE && RoomType != RoomTypes.ROOM_TYPE_LABORATORY){
                return;
            }
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE);
		//Забираем с Локации
		if(RoomType == RoomTypes.ROOM_TYPE_SCOUTING_LOCATION) {
			GameManager.ScoutingLocations[LocationNum].BeeCount--;
			SetBee(GameManager.ScoutingLocations[LocationNum].BeeCount);
		}
		//В Руме уменьшаем количество
		else {
            BeeCount--;
            SetBee(-1);
        }

    	GameManager.BeeCount++;
        RoomBeeChange();

        // Phase 25 moves on once more than one bee is free again.
        if (GameManager.Tutorial && GameManager.TutorialPhase == Tutorial.REMOVE_BEE && GameController.getBeeCount() > 1) {
            GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
        }
    }
    
    //Добавляем всех свободных бичей в Рум
    public void AddAllBeeButton() {
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE) {
            // In phase 22 only the laboratory's add-all is allowed, and using it advances the
            // tutorial.
            if (GameManager.TutorialPhase == Tutorial.ADD_BEE_RMB) {
                if (RoomType != RoomTypes.ROOM_TYPE_LABORATORY) {
                    return;
                } else {
                    GameController.instance.GetComponent<Tutorial>().TutorialButtonClick();
                }
            } else {
                return;
            }
        }
        
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE);
    	// Assigns every free bee and replaces, not adds to, this room's count; BeeChange shows
    	// add-all only while the room is empty.
    	BeeCount = GameController.getBeeCount();
        GameManager.BeeCount -= BeeCount;
    	SetBee();
        
        RoomBeeChange();
    }

    //Убираем всех бичей
    //Повесить на Кнопку уменьшения бичика
    public void RemoveAllBeeButton() {
        if (GameManager.Tutorial && GameManager.TutorialPhase < Tutorial.TUTORIAL_CLOSE) {
            return;
        }

        GameManager.CanvasGame.PlaySound(GameManager.SOUND_BUTTON_CLICK_ADD_BEE);

    	// Returns the whole room count to the free pool before zeroing it.
    	GameManager.BeeCount += BeeCount;
    	BeeCount = 0;
    	SetBee();
    	
    	RoomBeeChange();
    }

    //Изменяем доступность кнопок Бичей по всем Румам у всех Бичеобразующих Румов и Локаций
    public static void RoomBeeChange() {
        foreach (RoomScript t in GameManager.Rooms.Values) {
            t.BeeChange();
        }

        // Only locations with matching GameManager.ScoutingLocations data are refreshed; the loop
        // stops short of extra location views.
        for (int i = 0; i < GameController.instance.GetLocations().Count; i++) {
            if (GameManager.ScoutingLocations.Count > i) {
                GameController.instance.GetLocations()[i].BeeChange();
            }
        }
    }

    //Изменяем доступность кнопок Бичей у конкретного Рума/Локации
	public void BeeChange() {		//Локация определяется по наличию nullovogo BeeAddPanel
        // Objects without an add panel have no bee buttons to update.
        if (BeeAddPanel == null) {
			return;
		}
		
		BtnBeeAdd.interactable = GameController.getBeeCount() > 0;
		
		if(RoomType != RoomTypes.ROOM_TYPE_SCOUTING_LOCATION && BeeCount < 1 || RoomType == RoomTypes.ROOM_TYPE_SCOUTING_LOCATION && GameManager.ScoutingLocations[LocationNum].BeeCount < 1) { 
			BtnBeeRemove.interactable = false;
		}
		else {
			BtnBeeRemove.interactable = true;
		}
		if(BtnBeeAddAll != null) {
			// Add-all and remove-all share one spot: add-all shows while the room is empty,
			// remove-all once it has bees.
			BtnBeeAddAll.gameObject.SetActive(BeeCount < 1);
            BtnBeeRemoveAll.gameObject.SetActive(BeeCount > 0);

			BtnBeeAddAll.interactable = GameController.getBeeCount() > 0;
            BtnBeeRemoveAll.interactable = true;
		}
	}
}
