/*
 * Runs one enemy missile in the rocket minigame. SetRocket arms it: it restores the collider, body
 * and life and sends it along its up axis. Update stops the rigidbody whenever GameState leaves
 * Game and restores the stored velocity on return. A Double rocket splits into two Normal missiles
 * once it drops below a height line. A player explosion, contact with the ship, or a split all end
 * in SetExplosion, which shows the explosion for half a second and then deactivates the object for
 * reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyRocket : MonoBehaviour
{
    /// <summary>
    /// Copied into _life by SetRocket; each trigger from an object tagged MyRocketExplosion removes
    /// one.
    /// </summary>
    [SerializeField] int Life = 1;
    [SerializeField] int Damage  = 5;
    [SerializeField] float Speed = 1;
    public EnemyRocketType RocketType;

    [SerializeField] GameObject Rocket = default;
    [SerializeField] GameObject Explosion = default;
    Transform _transform;
    /// <summary>
    /// Set by SetRocket and kept so Update can restore it after a pause has zeroed the rigidbody.
    /// </summary>
    Vector2 _velocity;

    Rigidbody2D _myRigidbody;
    Collider2D _collider;

    int _life;

    const float ENEMY_MISSLE_SPEED = 2f;

    private void Awake()
    {
        _transform = transform;
        _myRigidbody = GetComponent<Rigidbody2D>();
        _collider = GetComponent<BoxCollider2D>();
    }

    public void SetRocket()
    {
        _collider.enabled = true;
        Rocket.SetActive(true);
        Explosion.SetActive(false);
        _life = Life;
        // For example, Speed 1.5 gives a magnitude of 3 along the rocket's up axis.
        _velocity = _transform.up * ENEMY_MISSLE_SPEED * Speed;
        _myRigidbody.velocity = _velocity;
    }

    private void Update()
    {
        // Rocket is hidden once the missile explodes, so pausing and splitting stop for it.
        if (Rocket.activeSelf)
        {
            if (GameManager.GameState == States.Game && _myRigidbody.velocity == Vector2.zero)
            {
                _myRigidbody.velocity = _velocity;
            }
            else if (GameManager.GameState != States.Game && _myRigidbody.velocity != Vector2.zero)
            {
                _myRigidbody.velocity = Vector2.zero;
            }

            // Example on a 1920x1080 screen: the split line is y 1.08, a left-side target x falls
            // in [-8.64, current x], a right-side one in [current x, 8.64], and the target y is
            // -5.4.
            if (GameManager.GameState == States.Game && RocketType == EnemyRocketType.Double && _transform.position.y < GameManager.ScreenHeight / 1000f)
            {
                GameManager.EnemyAllMisslesCount--;
                Vector2 currpos = _transform.position;
                float worldScreenWidthOfs = (float)GameManager.ScreenWidth / 2000;

                Vector2 targetPos;
                if (currpos.x < 0f)
                {
                    targetPos = new Vector2(Random.Range(-GameManager.ScreenWidth / 200f + worldScreenWidthOfs, currpos.x), -GameManager.ScreenHeight / 200f);
                }
                else
                {
                    targetPos = new Vector2(Random.Range(currpos.x, GameManager.ScreenWidth / 200f - worldScreenWidthOfs), -GameManager.ScreenHeight / 200f);
                }

                var angle = Vector2.Angle(Vector2.up, targetPos - currpos);

                float secondAngle;
                // The angle is made negative for a target on the right, matching Cannon's sign.
                // The second missile turns 60 degrees further the same way: 150 gives 150 and 210,
                // and -150 gives -150 and -210.
                if (currpos.x < targetPos.x)
                {
                    angle = -angle;
                    secondAngle = angle - 60;
                }
                else
                {
                    secondAngle = angle + 60;
                }

                GameManager.CanvasGame.GetMinigameMisslesPanel().AddMissle(EnemyRocketType.Normal, currpos, angle);
                GameManager.CanvasGame.GetMinigameMisslesPanel().AddMissle(EnemyRocketType.Normal, currpos, secondAngle);
                GameManager.CanvasGame.GetMinigameMisslesPanel().EnemyRocketDestroyed();
                GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_EXPLOSIVE1);
                // SetExplosion hides Rocket, so the split runs only once per arming.
                StartCoroutine(SetExplosion());
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("MyRocketExplosion"))
        {
            _life--;
            // With Life 1, a single explosion finishes it. Only this path raises
            // EnemyDestroyedMisslesCount; ship hits and splits do not.
            if (_life < 1)
            {
                GameManager.EnemyDestroyedMisslesCount++;
                
                GameManager.CanvasGame.GetMinigameMisslesPanel().EnemyRocketDestroyed();
                StartCoroutine(SetExplosion());
            }
        }
        // This is a separate check rather than an else, so one trigger could match both tags only
        // if a collider carried both.
        if (collision.CompareTag("Ship"))
        {
            GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_EXPLOSIVE1);
            GameManager.CanvasGame.GetMinigameMisslesPanel().SetDamage(Damage, true);
            GameManager.CanvasGame.GetMinigameMisslesPanel().EnemyRocketDestroyed();
            StartCoroutine(SetExplosion());
        }
    }

    IEnumerator SetExplosion()
    {
        // The collider goes off first, so no further triggers arrive during the half second the
        // explosion is shown.
        _collider.enabled = false;
        Rocket.SetActive(false);
        _myRigidbody.velocity = Vector2.zero;
        Explosion.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        // The object is deactivated, not destroyed; whatever places it again must call SetRocket
        // to re-arm it.
        gameObject.SetActive(false);
    }
}
