/*
 * Fades a canvas group to 0.4 alpha while the attached Button or Toggle is non-interactable, and
 * back to 1 when it becomes interactable, polling the control every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeButton : MonoBehaviour
{
    [SerializeField] private CanvasGroup CG;

    private Button _button;
    private Toggle _toggle;
    /// <summary>
    /// Starts true, so an initially interactable control leaves the alpha untouched; alpha changes
    /// only when the state differs from this cached value.
    /// </summary>
    private bool _isInteractable = true;

    private void Awake()
    {
        if (GetComponent<Button>())
        {
            _button = GetComponent<Button>();
        }
        else if (GetComponent<Toggle>())
        {
            _toggle = GetComponent<Toggle>();
        }
    }
    private void Update()
    {
        if (_button != null && _button.interactable != _isInteractable)
        {
            if (_button.interactable)
            {
                CG.alpha = 1.0f;
            }
            else
            {
                CG.alpha = 0.4f;
            }
            _isInteractable = _button.interactable;
        }
        else if (_toggle != null && _toggle.interactable != _isInteractable)
        {
            if (_toggle.interactable)
            {
                CG.alpha = 1.0f;
            }
            else
            {
                CG.alpha = 0.4f;
            }
            _isInteractable = _toggle.interactable;
        }
    }
}
