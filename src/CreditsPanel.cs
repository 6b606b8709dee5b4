/*
 * Shows a credits panel that scrolls up from one screen height below to zero over six seconds,
 * waits six more and closes itself. Enabling sets the Credits state; disabling restores MainMenu
 * and shows the main menu panel.
 */
using System.Collections;
using UnityEngine;

public class CreditsPanel : MonoBehaviour
{
    [SerializeField]
    private Transform Panel;

    private bool _escPressed;

    private void OnEnable()
    {
        _escPressed = false;
        GameManager.GameState = States.Credits;
        StartCoroutine(SetClose());
    }

    private void OnDisable()
    {
        GameManager.GameState = States.MainMenu;
        GameManager.CanvasGame.GetMainMenuPanel().SetActive(true);
    }

    private void Update()
    {
        // The first Cancel press only arms the flag; a second press closes early.
        if (Input.GetButtonDown(GameCanvas.Cancel) || Input.GetButtonDown(GameCanvas.CancelJS))
        {
            if (!_escPressed)
            {
                _escPressed = true;
                return;
            }
            gameObject.SetActive(false);
        }
    }

    private IEnumerator SetClose()
    {
        const float time = 6.0f;
        var currTime = time;
        do
        {
            currTime -= Time.deltaTime;
            // At currTime 3 of 6 the panel sits at half the screen height below zero.
            Panel.localPosition = new Vector2(0f, -GameManager.ScreenHeight * (currTime / time));
            yield return new WaitForFixedUpdate();
        }    while (currTime > 0f);
        yield return new WaitForSeconds(6f);
        gameObject.SetActive(false);
    }
}
