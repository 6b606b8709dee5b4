/*
 * Runs the player's cannon in the rocket minigame. While GameState is Game and either the tutorial
 * is off or TutorialPhase is past Tutorial.BATTLE_7, it turns toward the cursor each frame. On a
 * left click with MisslesCount above zero, it spends one missile, starts the recoil coroutine and
 * launches a MyRocket toward the cursor. Rockets are pooled as children of MyRocketParent: an
 * inactive child is reused before a new prefab instance is made. Awake caches the transform and
 * the barrel's resting height that Shot animates around, and OnEnable deactivates every pooled
 * rocket.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour
{
    /// <summary>
    /// Instantiated under MyRocketParent only when no child of it is inactive, so the pool grows to
    /// the largest number of rockets alive at once.
    /// </summary>
    [SerializeField] GameObject MyRocketPrefab = default;
    [SerializeField] Transform MyRocketParent = default;
    [SerializeField] Transform CannonGO = default;

    Transform _myTransform;
    const float MISSLE_POSITION = 120f;
    const float MISSLE_SPEED = 10f;

    /// <summary>
    /// Resting local y of the barrel, read once in Awake. Both recoil legs lerp from and back to
    /// it, so every shot returns the barrel to the same height.
    /// </summary>
    float _cannonPosY;

    private void Awake()
    {
        _myTransform = this.transform;
        _cannonPosY = CannonGO.localPosition.y;
    }

    private void OnEnable()
    {
        for (int i = 0; i < MyRocketParent.childCount; i++)
        {
            if (MyRocketParent.GetChild(i).gameObject.activeSelf)
            {
                MyRocketParent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        if (GameManager.GameState == States.Game)
        {
            if (!GameManager.Tutorial || GameManager.TutorialPhase > Tutorial.BATTLE_7)
            {
                Vector3 cursorPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Vector2.Angle is unsigned (0 to 180), so the turn direction is picked from the
                // cursor's side below.
                var angle = Vector2.Angle(Vector2.up, cursorPoint - _myTransform.position);
                // Past 70 degrees the cannon keeps its last rotation; for example, a cursor 80
                // degrees off vertical leaves the aim unchanged.
                if (angle <= 70)
                {
                    // A negative z turns the cannon's up axis clockwise, toward a cursor on its
                    // right.
                    _myTransform.eulerAngles = new Vector3(0, 0, _myTransform.position.x < cursorPoint.x ? -angle : angle);
                }

                if (Input.GetMouseButtonDown(0) && GameManager.MisslesCount > 0)
                {
                    GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_SHOT);
                    GameManager.MisslesCount--;
                    GameManager.CanvasGame.GetMinigameMisslesPanel().SetMyMisslesText();

                    StartCoroutine(Shot());

                    bool reused = false;
                    
                    Vector2 missleStartPos = _myTransform.position;
                    for (int i = 0; i < MyRocketParent.childCount; i++)
                    {
                        if (!MyRocketParent.GetChild(i).gameObject.activeSelf)
                        {
                            MyRocketParent.GetChild(i).position = missleStartPos;
                            MyRocketParent.GetChild(i).rotation = _myTransform.rotation;

                            // The target is the cursor's world point at the moment of the click,
                            // and the velocity is the cannon's up axis times 10, taken after this
                            // frame's aim update.
                            MyRocketParent.GetChild(i).GetComponent<MyRocket>().SetPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition), _myTransform.up * MISSLE_SPEED);

                            // SetPoint runs before SetActive(true), so the reused rocket already
                            // carries its new target and velocity when it becomes active.
                            MyRocketParent.GetChild(i).gameObject.SetActive(true);
                            reused = true;
                            break;
                        }
                    }
                    if (!reused)
                    {
                        Instantiate(MyRocketPrefab, missleStartPos, _myTransform.rotation, MyRocketParent).GetComponent<MyRocket>().SetPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition), _myTransform.up * MISSLE_SPEED);
                    }
                }
            }
        }
    }

    IEnumerator Shot()
    {
        float currTime = 0;
        float time = 0.1f;
        do
        {
            currTime += Time.deltaTime;
            // Each leg lasts 0.1 s. With _cannonPosY 0.5 the barrel goes down to 0.4 and back, and
            // Lerp clamps t at 1, so the last step lands exactly on the end point. Local x is
            // forced to 0.
            CannonGO.localPosition = Vector3.Lerp(new Vector3(0, _cannonPosY), new Vector3(0, _cannonPosY - 0.1f), currTime / time);
            yield return new WaitForFixedUpdate();
        } while (currTime < time);

        currTime = 0;
        do
        {
            currTime += Time.deltaTime;
            CannonGO.localPosition = Vector3.Lerp(new Vector3(0, _cannonPosY - 0.1f), new Vector3(0, _cannonPosY), currTime / time);
            yield return new WaitForFixedUpdate();
        } while (currTime < time);
    }
}
