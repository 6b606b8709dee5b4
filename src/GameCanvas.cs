using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The game's canvas: registers itself as GameManager.CanvasGame, hands out its panels, plays the
/// sounds and keeps the screen and input state that the other scripts read.
/// </summary>
public class GameCanvas : MonoBehaviour
{
    // Axis and button names of the project's Input Manager.
    public static string Horizontal = "Horizontal";
    public static string Vertical = "Vertical";
    public static string VerticalJS = "VerticalJS";
    public static string Cancel = "Cancel";
    public static string CancelJS = "CancelJS";

    // Fonts swapped in for kr_KR (Localize).
    public List<Font> Fonts;
    public List<TMP_FontAsset> TMPFonts;

    [SerializeField] private AudioSource SoundSource;
    [SerializeField] private AudioSource MusicSource;
    [SerializeField] private List<AudioClip> Sounds;
    [SerializeField] private List<AudioClip> Musics;

    [SerializeField] private InterfacePanel InterfacePanel;
    [SerializeField] private GameObject InterfaceLowPanel;
    [SerializeField] private BeeGirlPanel BeeGirlPanel;
    [SerializeField] private MinigameMisslesPanel MinigameMisslesPanel;
    [SerializeField] private EventsPanel EventsPanel;
    [SerializeField] private AssistantPanel AssistantPanel;
    [SerializeField] private UpgradePanel UpgradePanel;
    [SerializeField] private ResultPanel ResultsPanel;
    [SerializeField] private GameObject RoomPanel;
    [SerializeField] private GameObject SettingsPanel;
    [SerializeField] private SciencePanel SciencePanel;
    [SerializeField] private NewChapterPanel NewChapterPanel;
    [SerializeField] private CompleteAchievementPanel CompleteAchievementPanel;
    [SerializeField] private GameObject MenuPanel;
    [SerializeField] private GameObject MarketPanel;
    [SerializeField] private GameObject MainMenuPanel;
    [SerializeField] private GameObject IngameAchievementsPanel;
    [SerializeField] private GameObject GoalPanel;
    [SerializeField] private GameObject GamePanel;
    [SerializeField] private GameObject ArtifactsPanel;

    private void Awake()
    {
        GameManager.CanvasGame = this;
        GameManager.GameState = States.MainMenu;
        GameManager.FreeBeesRemind = true;
        GameManager.SoundVolume = 1f;
        GameManager.MusicVolume = 1f;
        // Screen metrics in pixels, and the scale against the 1920x1080 layout the tooltips were
        // placed for.
        GameManager.ScreenWidth = Screen.width;
        GameManager.ScreenHeight = Screen.height;
        GameManager.ScreenRatioX = Screen.width / 1920f;
        GameManager.ScreenRatioY = Screen.height / 1080f;
    }

    private void Start()
    {
        PlaySound(GameManager.MUSIC_MAIN, true, true);
    }

    private void Update()
    {
        // A click made with the right button (RoomPanel.ReturnAllBee) is read from this flag.
        GameManager.ClickRMB = Input.GetMouseButton(1);
        // A menu move (UINavi) ends when the axes are released, so the next press moves again.
        if (Input.GetAxisRaw(Horizontal) == 0f && Input.GetAxisRaw(Vertical) == 0f && Input.GetAxisRaw(VerticalJS) == 0f)
        {
            GameManager.MenuMoving = false;
        }
    }

    /// <summary>
    /// music picks the track list (GameManager.MUSIC_*) instead of the sound list (SOUND_*), and
    /// loop keeps that track playing.
    /// </summary>
    public void PlaySound(int soundNum, bool music = false, bool loop = false)
    {
        if (music)
        {
            MusicSource.clip = Musics[soundNum];
            MusicSource.loop = loop;
            MusicSource.volume = GameManager.MusicVolume;
            MusicSource.Play();
            return;
        }
        SoundSource.volume = GameManager.SoundVolume;
        SoundSource.PlayOneShot(Sounds[soundNum]);
    }

    public InterfacePanel GetInterfacePanel() { return InterfacePanel; }
    public GameObject GetInterfaceLowPanel() { return InterfaceLowPanel; }
    public BeeGirlPanel GetBeeGirlPanel() { return BeeGirlPanel; }
    public MinigameMisslesPanel GetMinigameMisslesPanel() { return MinigameMisslesPanel; }
    public EventsPanel GetEventsPanel() { return EventsPanel; }
    public AssistantPanel GetAssistantPanel() { return AssistantPanel; }
    public UpgradePanel GetUpgradePanel() { return UpgradePanel; }
    public ResultPanel GetResultsPanel() { return ResultsPanel; }
    public GameObject GetRoomPanel() { return RoomPanel; }
    public GameObject GetSettingsPanel() { return SettingsPanel; }
    public SciencePanel GetSciencePanel() { return SciencePanel; }
    public NewChapterPanel GetNewChapterPanel() { return NewChapterPanel; }
    public CompleteAchievementPanel GetCompleteAchievementPanel() { return CompleteAchievementPanel; }
    public GameObject GetMenuPanel() { return MenuPanel; }
    public GameObject GetMarketPanel() { return MarketPanel; }
    public GameObject GetMainMenuPanel() { return MainMenuPanel; }
    public GameObject GetIngameAchievementsPanel() { return IngameAchievementsPanel; }
    public GameObject GetGoalPanel() { return GoalPanel; }
    public GameObject GetGamePanel() { return GamePanel; }
    public GameObject GetArtifactsPanel() { return ArtifactsPanel; }
}
