/*
 * Runs one player missile. SetPoint arms it: it enables the collider and body, hides the
 * explosion, and stores the target point and velocity. FixedUpdate stops the rigidbody while
 * GameState is not Game and restores the velocity on return. It detonates at the target once the
 * rocket has reached the target's height and passed it sideways, and touching an EnemyRocket
 * detonates it where it is. SetExplosion grows the explosion's circle collider, turns it off,
 * waits half a second and deactivates the object, which returns it to Cannon's pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyRocket : MonoBehaviour
{
    [SerializeField] GameObject Rocket = default;
    [SerializeField] GameObject Explosion = default;
    /// <summary>
    /// Target in world units, taken from the cursor at launch; the detonation point snaps to it.
    /// </summary>
    Vector2 _point;
    Vector2 _velocity;

    Transform _myTransform;
    Rigidbody2D _myRigidbody;

    Collider2D _collider;

    private void Awake()
    {
        _myTransform = transform;
        _myRigidbody = GetComponent<Rigidbody2D>();
        _collider = GetComponent<BoxCollider2D>();
    }

    public void SetPoint(Vector2 point, Vector2 velocity)
    {
        _collider.enabled = true;
        Rocket.SetActive(true);
        Explosion.SetActive(false);
        _point = point;
        _velocity = velocity;
        _myRigidbody.velocity = _velocity;
    }

    void FixedUpdate()
    {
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

            
                // The target counts as reached only once the rocket is at or above the target's
                // height.
                if (_myTransform.position.y >= _point.y)
                {
                    // eulerAngles.z is 0 to 360: 0 to 70 is tilted left, so the rocket must be at
                    // or left of the target x, and 290 to 360 is tilted right, so it must be at or
                    // right of it. Example: target (2, 3) and z 330; at (2.1, 3.05) both tests
                    // pass and the rocket detonates.
                    if (_myTransform.eulerAngles.z >= 0 && _myTransform.eulerAngles.z <= 70 && _myTransform.position.x <= _point.x
                    || _myTransform.eulerAngles.z >= 290 && _myTransform.eulerAngles.z <= 360 && _myTransform.position.x >= _point.x)
                    {
                        _collider.enabled = false;
                        _myRigidbody.velocity = Vector2.zero;
                        Rocket.SetActive(false);
                        var ypos = _myTransform.position.y;
                        // In that example 3.05 - 3 = 0.05 is under 0.15, so the explosion is
                        // placed at (2, 3); x is always snapped to the target.
                        if (_myTransform.position.y - _point.y < 0.15f)
                        {
                            ypos = _point.y;
                        }
                        _myTransform.position = new Vector3(_point.x, ypos);

                        StartCoroutine(SetExplosion());
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The explosion then happens at the contact point, not at the target.
        if (collision.CompareTag("EnemyRocket"))
        {
            _collider.enabled = false;
            _myRigidbody.velocity = Vector2.zero;
            Rocket.SetActive(false);
            StartCoroutine(SetExplosion());
        }
    }

    IEnumerator SetExplosion()
    {
        GameManager.CanvasGame.PlaySound(GameManager.SOUND_MINIGAMEROCKET_EXPLOSIVE2);
        // The radius is reset because a pooled rocket reuses the same explosion collider from its
        // last use.
        Explosion.GetComponent<CircleCollider2D>().enabled = true;
        Explosion.GetComponent<CircleCollider2D>().radius = 0.1f;
        Explosion.SetActive(true);
        float currTime = 0;
        float time = 0.4f;
        do
        {
            // While paused, time is not added, so the radius holds until GameState returns to
            // Game.
            if (GameManager.GameState != States.Game)
            {
                yield return null;
                continue;
            }
            currTime += Time.deltaTime;
            // The radius grows from 0.1 by 0.4 over 0.4 s of play: at currTime 0.2 it is 0.3, and
            // it ends near 0.5.
            Explosion.GetComponent<CircleCollider2D>().radius = 0.1f + currTime / time * 0.4f;
            yield return new WaitForFixedUpdate();
        } while (currTime < time);

        // The collider goes off before the half-second wait, so the visible explosion no longer
        // hits enemy rockets.
        Explosion.GetComponent<CircleCollider2D>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }
}
