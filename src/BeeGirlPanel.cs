/*
 * Fills a popup with a character video, a scouting-location picture or a stub sprite. SetGirl
 * takes a character number directly, and SetGirlByRoom derives one from a room type. A negative
 * number selects the sprite "StubBG" plus its absolute value. SetCharacter swaps the clip only
 * when the number changes, and that flag decides whether VideoAlpha fades the video in.
 * DisableWindow saves the playback time, which is restored when the panel is next shown from an
 * inactive state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class BeeGirlPanel : MonoBehaviour {
    [SerializeField]
    private List<VideoClip> CharactersClips;
    [SerializeField]
    private VideoPlayer GirlVideo;
    [SerializeField]
    private GameObject FonPopUp;
    [SerializeField]
    private Image LocationImage;
    [SerializeField]
    private GameObject LocationPanel;
	[SerializeField]
	private Image StubPanel;
    
    /// <summary>
    /// Cached in Awake from GirlVideo so its alpha can be changed without repeated lookups.
    /// </summary>
    private RawImage VideoImage;

    /// <summary>
    /// Set by SetCharacter: true only when the clip changed on the last call.
    /// </summary>
    private bool _newGirlImage;
    /// <summary>
    /// Playback position saved by DisableWindow. It is written back only when the panel is reopened
    /// while inactive.
    /// </summary>
    private double _videoTime;
    
    private void Awake() {
        VideoImage = GirlVideo.GetComponent<RawImage>();
    }

    public void DisableWindow() {
        _videoTime = GirlVideo.time;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A value of 0 or more indexes CharactersClips. A negative value picks a stub, so -2 loads
    /// "StubBG2".
    /// </summary>
    public void SetGirl(int girlImageNum) {
        if (GameManager.GameMode == GameModes.Scenario_1) {
            // In Scenario_1, character 0 becomes 1 once event 419, 426 or 427 is completed.
            // Character 4 becomes 1 once event 415 or 427 is completed.
            if (GameManager.ScenarioEventsCompleted.ContainsKey(419) ||
                GameManager.ScenarioEventsCompleted.ContainsKey(426) ||
                GameManager.ScenarioEventsCompleted.ContainsKey(427)) {
                if (girlImageNum == 0) {
                    girlImageNum = 1;
                }
            }
        }
        if (GameManager.GameMode == GameModes.Scenario_1) {
            if (GameManager.ScenarioEventsCompleted.ContainsKey(415) ||
                GameManager.ScenarioEventsCompleted.ContainsKey(427)) {
                if (girlImageNum == 4) {
                    girlImageNum = 1;
                }
            }
        }
        
        // The popup background is shown only for a character, not for a stub.
        FonPopUp.SetActive(girlImageNum >= 0);
        LocationPanel.SetActive(false);
        
        if (girlImageNum >= 0) {
            SetCharacter(girlImageNum);
            SetGirlText(girlImageNum);
            StubPanel.gameObject.SetActive(false);
        }
        else {
            GirlVideo.gameObject.SetActive(false);
            StubPanel.gameObject.SetActive(true);
            StubPanel.sprite = GameController.instance.GetSprite("StubBG" + Mathf.Abs(girlImageNum));
        }

        // The time must be restored before SetActive(true), and only when the panel was hidden.
        // Otherwise a visible video would jump.
        if (!gameObject.activeSelf) {
            GirlVideo.time = _videoTime;
        }
        gameObject.SetActive(true);
		
		// With an unchanged clip the alpha is forced to 1 at once, which clears a 0 alpha left by
		// an earlier VideoAlpha.
		if(girlImageNum >= 0) {
			if(_newGirlImage) {
				StartCoroutine(VideoAlpha());
			} else {
	    		VideoImage.color = new Color(VideoImage.color.r, VideoImage.color.g, VideoImage.color.b, 1);
	    	}
		}
    }

    /// <summary>
    /// Maps rooms to characters: queen 0, control 1, workshop 2, production 3, laboratory 4,
    /// security 5, hospital 6, anything else 0. A scouting location keeps -1 and shows
    /// LocationPanel with the picture for locationNum.
    /// </summary>
    public void SetGirlByRoom(RoomTypes roomType, int locationNum = 0) {
		StubPanel.gameObject.SetActive(false);
		
		int character = -1;
        switch (roomType) {
            case RoomTypes.ROOM_TYPE_QUEEN:
                if (GameManager.GameMode == GameModes.Scenario_1) {
                    if (GameManager.ScenarioEventsCompleted.ContainsKey(419) ||
                        GameManager.ScenarioEventsCompleted.ContainsKey(426) ||
                        GameManager.ScenarioEventsCompleted.ContainsKey(427)) {
                        // After these scenario events the queen room shows the StubBG2 stub
                        // instead of a character.
                        character = -2;
                    } else {
                        character = 0;
                    }
                }
                else {
                    character = 0;
                }
                break;
            case RoomTypes.ROOM_TYPE_CONTROL:
                character = 1;
                break;
            case RoomTypes.ROOM_TYPE_WORKSHOP:
                character = 2;
                break;
            case RoomTypes.ROOM_TYPE_PRODUCTION:
                character = 3;
                break;
            case RoomTypes.ROOM_TYPE_LABORATORY:
                if (GameManager.GameMode == GameModes.Scenario_1) {
                    if (GameManager.ScenarioEventsCompleted.ContainsKey(415) ||
                        GameManager.ScenarioEventsCompleted.ContainsKey(427)) {
                        // Same effect for the laboratory after event 415 or 427: it shows the
                        // StubBG2 stub.
                        character = -2;
                    } else {
                        character = 4;
                    }
                } else {
                    character = 4;
                }
                break;
            case RoomTypes.ROOM_TYPE_SECURITY:
                character = 5;
                break;
            case RoomTypes.ROOM_TYPE_HOSPITAL:
                character = 6;
                break;
            case RoomTypes.ROOM_TYPE_SCOUTING_LOCATION:
                GirlVideo.gameObject.SetActive(false);
                LocationPanel.SetActive(true);
                LocationImage.sprite = GameController.instance.GetSprite("Location_" + locationNum);
                // Falls back to Location_1 when no sprite exists for locationNum.
                if (LocationImage.sprite == null) LocationImage.sprite = GameController.instance.GetSprite("Location_1");
                // Only the listed locations animate. The rest have their Animator turned off and
                // their rotation reset, so an earlier animation cannot leave the image tilted.
                switch (locationNum) {
                    case 1:
                    case 4:
                    case 6:
                    case 7:
                    case 8:
                    case 11:
                    case 17:
                    case 18:
                    case 30:
                        LocationImage.GetComponent<Animator>().enabled = true;
                        break;
                    default:
                        LocationImage.GetComponent<Animator>().enabled = false;
                        LocationImage.transform.rotation = Quaternion.identity;
                        break;
                }
                break;
            default:
                character = 0;
                break;
        }
        
        
        // For a scouting location the value stays -1, so the background is hidden. The roomType
        // check below skips the stub branch for that case.
        FonPopUp.SetActive(character >= 0);
        if (character >= 0) {
            LocationPanel.SetActive(false);
            GirlVideo.gameObject.SetActive(true);
            SetCharacter(character);
            SetGirlText(character);
            if (!gameObject.activeSelf) {
                GirlVideo.time = _videoTime;
            }
        }
        gameObject.SetActive(true);
        
        // Layout is done after activation. The pivot is the sprite's pixel pivot divided by its
        // rect size, so pivot (50,100) on a 100×200 sprite gives (0.5,0.5). The image is then
        // centred at local zero.
        if (roomType == RoomTypes.ROOM_TYPE_SCOUTING_LOCATION) {
            LocationImage.SetNativeSize();
            LocationImage.GetComponent<RectTransform>().pivot = new Vector2(LocationImage.sprite.pivot.x / LocationImage.sprite.rect.width, LocationImage.sprite.pivot.y / LocationImage.sprite.rect.height);
            LocationImage.transform.localPosition = Vector3.zero;
        } else {
            if (character >= 0) {
                if (_newGirlImage) {
                    StartCoroutine(VideoAlpha());
                }
                else {
                    VideoImage.color = new Color(VideoImage.color.r, VideoImage.color.g, VideoImage.color.b, 1);
                }
            } else {
                GirlVideo.gameObject.SetActive(false);
                LocationPanel.SetActive(false);
                StubPanel.gameObject.SetActive(true);
                StubPanel.sprite = GameController.instance.GetSprite("StubBG" + Mathf.Abs(character));
            }
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, giving variants 0 to 3. For example,
    /// character 2 with variant 3 uses "ROOM_BEE_TEXT_2_3".
    /// </summary>
    private void SetGirlText(int girlImageNum) {
        int variant = Random.Range(0, 4);
        GameManager.CanvasGame.GetInterfacePanel().SetPopUpGirlText("ROOM_BEE_TEXT_" + girlImageNum + "_" + variant);
    }

    /// <summary>
    /// Starts at -1 so the first character shown always loads a clip.
    /// </summary>
    private int _oldGirlNum = -1;

    private void SetCharacter(int character) {
        if (_oldGirlNum != character) {
            _newGirlImage = true;
            // If no non-null clip exists at that index, the previous clip stays assigned, but
            // _oldGirlNum still moves to the new number.
            for (int i = 0; i < CharactersClips.Count; i++) {
                if (CharactersClips[i] != null) {
                    if (i == character) {
                        GirlVideo.clip = CharactersClips[i];
                    }
                }
            }
            _oldGirlNum = character;
        }
        else {
            _newGirlImage = false;
        }
        GirlVideo.gameObject.SetActive(true);
    }
	
	/// <summary>
	/// Keeps the video invisible until the player reports frame 1 or later (frame is below 1 before
	/// playback starts). Alpha then rises linearly over 0.4 seconds. With 0.1-second steps it goes
	/// 0.25, 0.5, 0.75, 1.0, and Lerp clamps any overshoot to 1.
	/// </summary>
	private IEnumerator VideoAlpha() {
    	VideoImage.color = new Color(VideoImage.color.r, VideoImage.color.g, VideoImage.color.b, 0);
    	
    	while (GirlVideo.frame < 1){
        	yield return null;
    	}

	    float currTime = 0;
	    float time = 0.4f;
	    do {
	     	currTime += Time.deltaTime;
      		VideoImage.color = Color.Lerp(new Color(VideoImage.color.r, VideoImage.color.g, VideoImage.color.b, 0), new Color(VideoImage.color.r, VideoImage.color.g, VideoImage.color.b, 1), currTime / time);
	      	yield return new WaitForFixedUpdate();
	    } while (currTime < time);
	}
}
