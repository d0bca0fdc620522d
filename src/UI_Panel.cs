/*
 * Base panel that tracks whether it is shown. Showing or hiding can play a sound, switch a
 * CanvasGroup on or off, and slide the container between two y positions with a DOTween animation.
 * Hiding raises onClosed. Subclasses extend Setup rather than Awake.
 */
using UnityEngine;
using DG.Tweening;
public class UI_Panel : MonoBehaviour
{
    public delegate void OnClosed();
    public event OnClosed onClosed;

    [SerializeField]
    protected RectTransform containerRectTrans;
    [SerializeField]
    protected CanvasGroup canvasGroup;
    public bool useCanvas = false;

    public bool sound = true;
    protected Vector2 panelOpenedPos;
    protected Vector2 panelClosedPos; 


    


    [SerializeField]
    private int PANEL_OPEN_Y = 5;
    [SerializeField]
    private int PANEL_CLOSE_Y = 1;

    [SerializeField]
    private bool animateToggle = false;

    [SerializeField]
    private bool shown = false;

    void Awake()
    {
        // Keeps the scene's x position and replaces only y. With the defaults, an anchored
        // position of (40, 300) becomes closed (40, 1) and open (40, 5).
        panelClosedPos = containerRectTrans.anchoredPosition;
        panelClosedPos.y = PANEL_CLOSE_Y; 
        panelOpenedPos = panelClosedPos;
        panelOpenedPos.y = PANEL_OPEN_Y;

        // Called after the positions are set, so overrides can use them.
        Setup ();
    }

    protected virtual void Setup ()
    {

    }


    public bool Active
    {
        get
        {
            return shown;
        }
    }

    public void TogglePanel()
    {
        if (shown)
        {
            HidePanel();
        }
        else
        {
            ShowPanel();
        }
    }

    /// <summary>
    /// Show and Close do nothing if the panel is already in that state. TogglePanel always switches
    /// it.
    /// </summary>
    public void Show ()
    {
        if (!shown)
        {
            ShowPanel();
        }
    }

    public void Close()
    {
        if (shown)
        {
            HidePanel();
        }
    }

    /// <summary>
    /// With alpha 0 and raycasts off, the panel is invisible and clicks pass through to what lies
    /// beneath.
    /// </summary>
    protected void CanvasOn(bool on = true)
    {
        
        if (on)
        {
            canvasGroup.alpha = 1;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
        }
    }

    protected virtual void ShowPanel()
    {
        shown = true;

        if (sound)
        {
            GameController.instance.sound.PlaySfx(Sfx.inventoryToggle);
        }

        if (useCanvas)
        {
            CanvasOn(true);
        }

        if (animateToggle)
        {
            containerRectTrans.DOAnchorPos(panelOpenedPos, 0.25f);
        }
    }

    protected virtual void HidePanel()
    {
        shown = false;

        if (sound)
        {
            GameController.instance.sound.PlaySfx(Sfx.inventoryToggle);
        }


        if (animateToggle)
        {
            containerRectTrans.DOAnchorPos(panelClosedPos, 0.25f);
        }

        // The canvas hides immediately, even while the slide tween is still running.
        if (useCanvas)
        {
            CanvasOn(false);
        }

        // Raised after shown is false, so listeners see the panel as inactive.
        if (onClosed != null)
        {
            onClosed();
        }
    }
}
