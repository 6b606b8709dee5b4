/*
 * Adds directional keyboard and gamepad navigation, plus hover selection, to a UI element through
 * explicit Up, Down, Left and Right links. Every instance reads the axes each frame, but only the
 * selected one acts on them, or, with nothing selected, the one marked FirstSelected. It follows
 * the link for the pressed direction, skips inactive or non-interactable targets and selects the
 * result at the end of the frame. While the shared GameManager.MenuMoving flag is true, no
 * instance moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UINavi : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    [SerializeField]
    private Selectable Up = null;
    [SerializeField]
    private Selectable Down = null;
    [SerializeField]
    private Selectable Left = null;
    [SerializeField]
    private Selectable Right = null;
    /// <summary>
    /// When this element is passed over as inactive or non-interactable, the walk jumps here
    /// instead of continuing in the pressed direction.
    /// </summary>
    [SerializeField]
    private Selectable SelectedWhenNotInteractable = null;

    /// <summary>
    /// Marks the element that takes the selection on the first input when nothing is selected.
    /// </summary>
    [SerializeField]
    private bool FirstSelected = false;
    /// <summary>
    /// When false, Start sets the Image's hit-test threshold, so only pixels with alpha of at least
    /// 0.5 take pointer events.
    /// </summary>
    [SerializeField]
    private bool AlphaIsInteractable = false;

    void Start() {
        if (!AlphaIsInteractable && GetComponent<Image>()) {
            GetComponent<Image>().alphaHitTestMinimumThreshold = 0.5f;
        }
    }

    public void SetUp(Selectable Up) {
        this.Up = Up;
    }

    public void SetDown(Selectable Down) {
        this.Down = Down;
    }

    public void SetLeft(Selectable Left) {
        this.Left = Left;
    }

    public void SetRight(Selectable Right) {
        this.Right = Right;
    }

    /// <summary>
    /// Hovering selects this object, so directional input continues from wherever the pointer last
    /// was.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        if (EventSystem.current.currentSelectedGameObject != this.gameObject) {
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }

    /// <summary>
    /// Clears the selection only if it is still this object, so leaving does not undo a selection
    /// that another element has already taken.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData) {
        if (EventSystem.current.currentSelectedGameObject == this.gameObject) {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    void Update() {
        if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject != this.gameObject) {
            return;
        }
        float ShiftX = 0f;
        float ShiftY = 0f;
        // Vertical input tries GameCanvas.Vertical first and falls back to VerticalJS only when
        // that reads 0. Raw axes are unsmoothed, and any non-zero reading counts: negative means
        // left or down.
        if (Input.GetAxisRaw(GameCanvas.Horizontal) != 0.0f) {
            ShiftX = Input.GetAxisRaw(GameCanvas.Horizontal);
        }
        if (Input.GetAxisRaw(GameCanvas.Vertical) != 0f) {
            ShiftY = Input.GetAxisRaw(GameCanvas.Vertical);
        } else if (Input.GetAxisRaw(GameCanvas.VerticalJS) != 0.0f) {
            ShiftY = Input.GetAxisRaw(GameCanvas.VerticalJS);
        }
        if (GameManager.MenuMoving || ((ShiftX == 0f && ShiftY == 0f) || (EventSystem.current.currentSelectedGameObject != this.gameObject && EventSystem.current.currentSelectedGameObject != null))) {
            return;
        }
        if (EventSystem.current.currentSelectedGameObject == null) {
            // With nothing selected, only a FirstSelected instance continues, and only if the
            // EventSystem's first-selected object is unset, is this object, or is inactive.
            if (!FirstSelected || (EventSystem.current.firstSelectedGameObject != null && EventSystem.current.firstSelectedGameObject != this.gameObject && EventSystem.current.firstSelectedGameObject.activeInHierarchy)) {
                return;
            }
        }
        // Set before the branches below, including when the pressed direction has no link and
        // nothing moves.
        GameManager.MenuMoving = true;
        // Every instance that passes the check above also meets this condition, so the first press
        // selects this element itself: pressing right with nothing selected lands on the
        // FirstSelected element, not on its Right link.
        if (EventSystem.current.currentSelectedGameObject == null && FirstSelected) {
            if (EventSystem.current.firstSelectedGameObject == null
                || (EventSystem.current.firstSelectedGameObject != null
                && (EventSystem.current.firstSelectedGameObject == this.gameObject && EventSystem.current.firstSelectedGameObject.activeInHierarchy
                || !EventSystem.current.firstSelectedGameObject.activeInHierarchy))) {
                StartCoroutine(DelaySelect(GetComponent<Selectable>()));
                return;
            }
        }
        // Only one direction is taken per frame, in the order left, right, down, up. A direction
        // with an unset link falls through, so left plus up with no Left link moves Up.
        if (ShiftX < 0f && Left != null) {
            // Example: Left points at B, which is inactive, and B's Left points at C, which is
            // active, so B is passed and C is selected. Only Button, Slider and Toggle are tested
            // for interactable; any other active Selectable is accepted.
            Selectable TargetObject = Left;
            var Visited = new HashSet<Selectable>();
            // Follows links until an active, interactable target is found. An unset link, a hop
            // without a UINavi component or a link back to a target already passed ends with none.
            while (TargetObject != null && (!TargetObject.gameObject.activeInHierarchy || ((TargetObject.GetComponent<Button>() && !TargetObject.GetComponent<Button>().interactable) || 
            (TargetObject.GetComponent<Slider>() && !TargetObject.GetComponent<Slider>().interactable) || (TargetObject.GetComponent<Toggle>() && !TargetObject.GetComponent<Toggle>().interactable)))) {
                if (TargetObject.GetComponent<UINavi>() == null || !Visited.Add(TargetObject)) {
                    TargetObject = null;
                } else if (TargetObject.GetComponent<UINavi>().SelectedWhenNotInteractable != null) {
                    // The fallback replaces the direction for this hop only; if the fallback is
                    // skipped too, the walk goes on along its own Left link.
                    TargetObject = TargetObject.GetComponent<UINavi>().SelectedWhenNotInteractable;
                } else {
                    TargetObject = TargetObject.GetComponent<UINavi>().Left;
                }
            }
            // A null result still starts the coroutine, which then logs the warning.
            StartCoroutine(DelaySelect(TargetObject));
        }
        else if (ShiftX > 0f && Right != null) {
            Selectable TargetObject = Right;
            var Visited = new HashSet<Selectable>();
            while (TargetObject != null && (!TargetObject.gameObject.activeInHierarchy || ((TargetObject.GetComponent<Button>() && !TargetObject.GetComponent<Button>().interactable) || 
            (TargetObject.GetComponent<Slider>() && !TargetObject.GetComponent<Slider>().interactable) || (TargetObject.GetComponent<Toggle>() && !TargetObject.GetComponent<Toggle>().interactable)))) {
                if (TargetObject.GetComponent<UINavi>() == null || !Visited.Add(TargetObject)) {
                    TargetObject = null;
                } else if (TargetObject.GetComponent<UINavi>().SelectedWhenNotInteractable != null) {
                    TargetObject = TargetObject.GetComponent<UINavi>().SelectedWhenNotInteractable;
                } else {
                    // Continues along Right links, so a skipped element hands the move on to its
                    // own right neighbour.
                    TargetObject = TargetObject.GetComponent<UINavi>().Right;
                }
            }
            StartCoroutine(DelaySelect(TargetObject));
        }
        else if (ShiftY < 0f && Down != null) {
            // Negative vertical input means down, which is why Down is tried before Up.
            Selectable TargetObject = Down;
            var Visited = new HashSet<Selectable>();
            while (TargetObject != null && (!TargetObject.gameObject.activeInHierarchy || ((TargetObject.GetComponent<Button>() && !TargetObject.GetComponent<Button>().interactable) || 
            (TargetObject.GetComponent<Slider>() && !TargetObject.GetComponent<Slider>().interactable) || (TargetObject.GetComponent<Toggle>() && !TargetObject.GetComponent<Toggle>().interactable)))) {
                if (TargetObject.GetComponent<UINavi>() == null || !Visited.Add(TargetObject)) {
                    TargetObject = null;
                } else if (TargetObject.GetComponent<UINavi>().SelectedWhenNotInteractable != null) {
                    TargetObject = TargetObject.GetComponent<UINavi>().SelectedWhenNotInteractable;
                } else {
                    TargetObject = TargetObject.GetComponent<UINavi>().Down;
                }
            }
            StartCoroutine(DelaySelect(TargetObject));
        }
        else if (ShiftY > 0f && Up != null) {
            Selectable TargetObject = Up;
            var Visited = new HashSet<Selectable>();
            while (TargetObject != null && (!TargetObject.gameObject.activeInHierarchy || ((TargetObject.GetComponent<Button>() && !TargetObject.GetComponent<Button>().interactable) || 
            (TargetObject.GetComponent<Slider>() && !TargetObject.GetComponent<Slider>().interactable) || (TargetObject.GetComponent<Toggle>() && !TargetObject.GetComponent<Toggle>().interactable)))) {
                if (TargetObject.GetComponent<UINavi>() == null || !Visited.Add(TargetObject)) {
                    TargetObject = null;
                } else if (TargetObject.GetComponent<UINavi>().SelectedWhenNotInteractable != null) {
                    TargetObject = TargetObject.GetComponent<UINavi>().SelectedWhenNotInteractable;
                } else {
                    TargetObject = TargetObject.GetComponent<UINavi>().Up;
                }
            }
            StartCoroutine(DelaySelect(TargetObject));
        }
    }
    /// <summary>
    /// Waiting for the end of the frame changes the selection only after every UINavi has run
    /// Update against the old one. The target is checked again because it may have been deactivated
    /// meanwhile. A null or inactive target is logged and the current selection is left unchanged.
    /// </summary>
    private static IEnumerator DelaySelect(Selectable select) {
        yield return new WaitForEndOfFrame();
        if (select != null && select.gameObject.activeInHierarchy) {
            select.Select();
        } else {
            Debug.LogWarning("Please make sure your explicit navigation is configured correctly.");
        }
        yield break;
    }
}
