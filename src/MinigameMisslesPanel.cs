using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The rocket battle: enemy rockets come in waves from the top of the screen while the player's
/// cannon shoots them down. The battle ends when every enemy rocket has left play, and the result
/// panel then applies the outcome.
/// </summary>
public class MinigameMisslesPanel : MonoBehaviour
{
    // Enemy rocket prefabs by EnemyRocketType.
    [SerializeField] private List<GameObject> EnemyRocketPrefabs;
    [SerializeField] private Transform EnemyRocketParent;
    [SerializeField] private TMP_Text MyMisslesText;

    // Rockets per battle are ENEMY_MISSLES_BASE plus ENEMY_MISSLES_PER_CLASS for each class of the
    // enemy ship; from class 2 every third rocket is a Double. The player gets MY_MISSLES_EXTRA
    // more missiles than rockets come.
    private const int ENEMY_MISSLES_BASE = 4;
    private const int ENEMY_MISSLES_PER_CLASS = 2;
    private const int MY_MISSLES_EXTRA = 5;
    private const float ENEMY_MISSLE_INTERVAL = 1f;

    private bool _isTraining;
    private bool _battleStarted;
    private bool _allLaunched;
    private int _rocketsInPlay;

    private void OnEnable()
    {
        _battleStarted = false;
        GameManager.GameState = States.Game;
        GameManager.EnemyAllMisslesCount = 0;
        GameManager.EnemyDestroyedMisslesCount = 0;
        GameManager.BattleLossesCount = 0;
        GameManager.EnemyBattleShipClass = _isTraining ? 1 : Random.Range(GameManager.EnemyBattleShipMinClass, GameManager.EnemyBattleShipMaxClass + 1);
        GameManager.MisslesCount = EnemyMisslesCount() + MY_MISSLES_EXTRA;
        for (int i = 0; i < EnemyRocketParent.childCount; i++)
        {
            EnemyRocketParent.GetChild(i).gameObject.SetActive(false);
        }
        SetMyMisslesText();
        GameManager.CanvasGame.PlaySound(GameManager.MUSIC_BATTLE_ROCKET, true, true);
        // While the tutorial explains the battle, the rockets wait for its StartBattle.
        if (!GameManager.Tutorial || GameManager.TutorialPhase >= Tutorial.TUTORIAL_CLOSE)
        {
            StartBattle();
        }
    }

    /// <summary>
    /// The training flight (security room) ends with the training result and no losses.
    /// </summary>
    public void Training(bool isTraining)
    {
        _isTraining = isTraining;
    }

    /// <summary>
    /// Opens the minigame over the hive if it is closed, and launches the enemy rockets.
    /// </summary>
    public void StartBattle()
    {
        if (!gameObject.activeSelf)
        {
            GameManager.CanvasGame.GetBeeGirlPanel().DisableWindow();
            GameManager.CanvasGame.GetInterfacePanel().GetTopPanel().SetActive(false);
            GameManager.CanvasGame.GetGamePanel().SetActive(false);
            gameObject.SetActive(true);
            return;
        }
        if (_battleStarted)
        {
            return;
        }
        _battleStarted = true;
        _allLaunched = false;
        _rocketsInPlay = 0;
        StartCoroutine(LaunchRockets());
    }

    private int EnemyMisslesCount()
    {
        return ENEMY_MISSLES_BASE + ENEMY_MISSLES_PER_CLASS * GameManager.EnemyBattleShipClass;
    }

    private IEnumerator LaunchRockets()
    {
        int count = EnemyMisslesCount();
        float halfWidth = GameManager.ScreenWidth / 200f;
        float halfHeight = GameManager.ScreenHeight / 200f;
        for (int i = 0; i < count; i++)
        {
            // From a point along the top edge toward a point along the bottom edge.
            Vector2 startPos = new Vector2(Random.Range(-halfWidth + 1f, halfWidth - 1f), halfHeight);
            Vector2 targetPos = new Vector2(Random.Range(-halfWidth + 1f, halfWidth - 1f), -halfHeight);
            float angle = Vector2.Angle(Vector2.up, targetPos - startPos);
            if (startPos.x < targetPos.x)
            {
                angle = -angle;
            }
            EnemyRocketType type = GameManager.EnemyBattleShipClass > 1 && i % 3 == 2 ? EnemyRocketType.Double : EnemyRocketType.Normal;
            AddMissle(type, startPos, angle);
            yield return new WaitForSeconds(ENEMY_MISSLE_INTERVAL);
        }
        _allLaunched = true;
        CheckBattleEnd();
    }

    /// <summary>
    /// Launches an enemy rocket from the pool (or a new one) at position, turned by angle degrees
    /// from straight up, and counts it.
    /// </summary>
    public void AddMissle(EnemyRocketType type, Vector2 position, float angle)
    {
        GameObject rocket = null;
        for (int i = 0; i < EnemyRocketParent.childCount; i++)
        {
            if (!EnemyRocketParent.GetChild(i).gameObject.activeSelf && EnemyRocketParent.GetChild(i).GetComponent<EnemyRocket>().RocketType == type)
            {
                rocket = EnemyRocketParent.GetChild(i).gameObject;
                break;
            }
        }
        if (rocket == null)
        {
            rocket = Instantiate(EnemyRocketPrefabs[(int)type], EnemyRocketParent);
        }
        rocket.transform.position = position;
        rocket.transform.eulerAngles = new Vector3(0, 0, angle);
        rocket.SetActive(true);
        rocket.GetComponent<EnemyRocket>().SetRocket();
        GameManager.EnemyAllMisslesCount++;
        _rocketsInPlay++;
    }

    /// <summary>
    /// An enemy rocket left play: shot down, split in two, or on the ship.
    /// </summary>
    public void EnemyRocketDestroyed()
    {
        _rocketsInPlay--;
        CheckBattleEnd();
    }

    /// <summary>
    /// The ship takes damage on its shield (not in training) and counts the hit as one battle loss,
    /// which the result rolls into bees or a room.
    /// </summary>
    public void SetDamage(int damage, bool countLoss)
    {
        if (_isTraining)
        {
            return;
        }
        GameManager.HiveShield -= damage;
        if (GameManager.HiveShield < 0)
        {
            GameManager.HiveShield = 0;
        }
        GameManager.BattleLossesCount++;
    }

    public void SetMyMisslesText()
    {
        MyMisslesText.text = GameManager.MisslesCount.ToString();
    }

    private void CheckBattleEnd()
    {
        if (_allLaunched && _rocketsInPlay < 1)
        {
            _allLaunched = false;
            StartCoroutine(EndBattle());
        }
    }

    /// <summary>
    /// Lets the last explosions play out, then returns to the hive and shows the result.
    /// </summary>
    private IEnumerator EndBattle()
    {
        yield return new WaitForSeconds(1f);
        bool isTraining = _isTraining;
        _isTraining = false;
        GameManager.CanvasGame.GetInterfacePanel().GetTopPanel().SetActive(true);
        GameManager.CanvasGame.GetGamePanel().SetActive(true);
        GameManager.CanvasGame.PlaySound(GameManager.MUSIC_MAIN, true, true);
        gameObject.SetActive(false);
        GameManager.CanvasGame.GetResultsPanel().SetBattleEventResult(isTraining);
    }
}
