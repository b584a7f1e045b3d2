/*
 * Drives a horizontally swiped page menu. updatePanels chooses which panelConfiguration objects
 * are listed, creates a status bubble for each, and picks the current page, held in the static
 * currentPanel. Update turns a one-finger drag into a panel drag, then into a committed swipe:
 * left/right calls openPanel and up/down calls MenuDown. openPanel slides the current page off by
 * 1080 units, brings the chosen page in from the other side, and recolours the bubbles.
 * currentPanel must be set, as updatePanels does, before any swipe or navigation call, since each
 * of them dereferences it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Menu that controls page switching and tracks which pages to load.
/// </summary>
public class MenuSystem : MonoBehaviour {

    [Header ("General")]
    public bool hideBubbles;
    #region swipe related
    [Header("Swipe related")]
    public SwipeDirection swipe;
    public enum SwipeDirection { Up, Down, Right, Left };
    /// <summary>
    /// When true, blocks both committing a swipe and the drag that follows the finger; a touch
    /// released while it is set does not snap the panel back.
    /// </summary>
    public bool supressSwipe;
    /// <summary>
    /// Set once the panel has started following a horizontal drag, so the same gesture can no
    /// longer become a vertical swipe; cleared on release.
    /// </summary>
    public bool supressSwipeHorizontal;
    /// <summary>
    /// Mirrors the sub menu state set by MenuDown; while true, horizontal drags and panel switches
    /// are ignored and tweenBack does nothing.
    /// </summary>
    public bool subMenueActive;
    #endregion
    #region  Header stuff

    public UILabel statusDisplay;
    public TweenAlpha statusTween;
    public TweenPosition headerContent;
    public Color blendFXblue;
    public UIAtlas mainatlas;
    public bool autoUpdateOnStart;
    #endregion
    #region panel related
    /// <summary>
    /// Static, so it is shared by every MenuSystem instance; null until updatePanels or another
    /// caller assigns it.
    /// </summary>
    public static panelConfiguration currentPanel = null;
    [Header ("Panel related")]
    private panelConfiguration[] allpanels = new panelConfiguration[0];
    /// <summary>
    /// Panels that passed the login, role and hidden filters, in the order they were found;
    /// navigation looks pages up here by sortOrder.
    /// </summary>
    public List<panelConfiguration> panels = new List<panelConfiguration>();
    public static bool isLoaded = false;
    #endregion

    #region audit info

    public float tipTime;
    public int tipCount;
    public panelConfiguration hiddenPanel;

    bool messageTimerRunning = false;
    /// <summary>
    /// Seconds the current status message has been shown; reset by each ShowStatusMessage so a
    /// running fade is extended rather than restarted.
    /// </summary>
    float messageTimer = 0f;

    Coroutine autoHide;


    #endregion

    #region inputstart
    public GameObject rotateHint;
    #endregion
    public bool inputStartonHeader = false;
    public TweenPosition activeLine;
    public string role = "user";
    static bool loggedIn = false;
    GameObject bubbleRoot;
    public bool swiping;
    public float swipeTimer;
    Vector2 lastPosition;
    public Vector2 swipeAmount;
    /// <summary>
    /// Indexed by the color argument of ShowStatusMessage, so that argument must be 0 to 2 unless
    /// the array is resized.
    /// </summary>
    public Color[] colors= new Color[3];
    public static bool LoggedIn {
        get { return loggedIn; }
        set { loggedIn = value; }
    }


    public Color bubbleBaseColor = Color.white;
    public Color bubbleActiveColor = Color.green;

    #region touch input
    public bool touchSwiping = false;
    bool isMouse = false;

    #endregion

    #region base methods


    /// <summary>
    /// Runs after Awake, so statusDisplay is already found; clearing the flag lets the next status
    /// message start a fresh fade coroutine.
    /// </summary>
    void OnEnable() {

        touchSwiping = false;

        Debug.Log("enable message");
        messageTimerRunning = false;
        statusDisplay.alpha = 0;
    }

    void Awake() {
        // GameObject.Find only sees active objects; a missing bubbleRoot is tolerated later, but a
        // missing statusDisplay or headerContent throws here.
        bubbleRoot = GameObject.Find("bubbleRoot");
         
        statusDisplay = GameObject.Find("statusDisplay").GetComponent<UILabel>();
        statusTween = statusDisplay.gameObject.AddComponent<TweenAlpha>();
        statusTween.from = 0;
        headerContent = GameObject.Find("headerContent").GetComponent<TweenPosition>();
        
        UnityEngine.VR.VRSettings.enabled = false;
        API.cardboardEdition = true;
        if (Application.isEditor) {
            // In the editor, drags are measured from Input.mousePosition instead of the first
            // touch.
            isMouse = true;
        }
        
    }

    void Start() {
        showHeader(true);
        if (autoUpdateOnStart) {
            updatePanels();
        }
    }



    public void showHeader(bool state) {
        Debug.Log("showHeader: " + state);
        // With NGUI's UITweener, Play(true) runs the header tween forward and Play(false) in
        // reverse.
        headerContent.Play(state);
        headerContent.ResetToBeginning();
    }

    public void ShowStatusMessage(string message, int color, bool stop = false) {
        // Resetting the timer while a fade is running keeps the label up longer; a message at 0s
        // and another at 0.8s stays visible until about 1.8s.
        messageTimer = 0f;
        statusDisplay.text = message;
        statusDisplay.color = colors[color];

        if (!messageTimerRunning) {
            StartCoroutine(StatusMessageIE());
        }
    }

    /// <summary>
    /// Fades the label in, waits until messageTimer reaches time, then fades it out;
    /// messageTimerRunning keeps a second coroutine from starting.
    /// </summary>
    IEnumerator StatusMessageIE(float time = 1f) {

        messageTimerRunning = true;
        statusTween.PlayForward();
        while (messageTimer < time) {
            messageTimer += Time.deltaTime;
            yield return null;
        }
        statusTween.PlayReverse();
        messageTimerRunning = false;
    }

    public void InputStartonHeader() {
        if (!inputStartonHeader) {
            Debug.Log("InputStartonHeader");
            inputStartonHeader = true;
        }
    }

    void Update() {

        bool touchStart = false;
        bool touchEnd = false;

        // In VR state all menu touch handling is skipped.
        if (API.vrState) {
            return;
        }
        #region touch controls


        // Only the first touch is read; its phase decides whether this frame starts, ends or moves
        // a gesture.
        if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                touchStart = true;
                lastPosition = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled) {
                touchEnd = true;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved) {

                touchSwiping = true;
            }
        }




        if (touchStart) {
            touchStart = false;
        }

        // On release or cancel, a touch that never became a full swipe snaps the panel back; all
        // per-touch state is then cleared for the next gesture.
        if (touchEnd) {

            if (!swiping && !supressSwipe) {

                tweenBack();

            }

            supressSwipeHorizontal = false;
            swiping = false;
            swipeAmount = new Vector2(0, 0);
            swipeTimer = 0;
            inputStartonHeader = false;
            touchSwiping = false;

            touchEnd = false;
            return;
        }

        // Once a swipe has been committed, further movement is ignored until the touch ends.
        if (swiping) {
            return;
        }

        swipeTimer += swipeTimer;

        if (touchSwiping) {
            Vector2 swipingDistance;

            // The delta since the previous frame is added to swipeAmount, the total movement of
            // this gesture.
            Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            
                if (isMouse) {
                    swipingDistance = mousePosition - lastPosition;
                    lastPosition = mousePosition;
                }
                else {
                    swipingDistance = Input.GetTouch(0).position - lastPosition;
                    lastPosition = Input.GetTouch(0).position;
                }
           

            
            swipeAmount += swipingDistance;

            

            // Only the x position follows the finger; y is forced to 0.
            float posX = MenuSystem.currentPanel.gameObject.transform.localPosition.x;
            float posY = MenuSystem.currentPanel.gameObject.transform.localPosition.y;
            

            posX += swipingDistance.x;



            // With a 1080-pixel-wide screen, the panel starts following the finger once the total
            // horizontal movement passes 135 pixels.
            if (!subMenueActive && !supressSwipe && Mathf.Abs(swipeAmount.x) > Screen.width/8) {
                MenuSystem.currentPanel.gameObject.transform.localPosition = new Vector3(posX, 0, 0);
                supressSwipeHorizontal = true;
            }

            // A swipe commits at a quarter of the screen in its dominant axis, e.g. 270 pixels of
            // x on a 1080-wide screen; a right swipe opens the previous page and a left swipe the
            // next.
            if ((Mathf.Abs(swipeAmount.x) > Mathf.Abs(swipeAmount.y)) && Mathf.Abs(swipeAmount.x) > Screen.width / 4 && !supressSwipe) {
                swiping = true;
                if (swipeAmount.x > 0) {
                    swipe = SwipeDirection.Right;
                    if (!subMenueActive) {
                        this.openPanel(false);

                    }

                }
                else {
                    swipe = SwipeDirection.Left;
                    if (!subMenueActive) {
                        this.openPanel(true);

                    }

                }
            }

            else



            if (Mathf.Abs(swipeAmount.y) > Mathf.Abs(swipeAmount.x) && Mathf.Abs(swipeAmount.y) > Screen.height / 4 &&  !supressSwipe && !supressSwipeHorizontal) {

                // A vertical swipe commits only when no horizontal drag has begun, e.g. 480 pixels
                // of y on a 1920-high screen; upward closes the sub menu.
                swiping = true;
                if (MenuSystem.currentPanel.popMenu)
                {
                    if (MenuSystem.currentPanel.popMenu.onAir)
                    {
                        Debug.Log("no drop down/up while pop up");
                        // Returns with swiping still true, so the rest of this gesture is ignored
                        // while the pop-up menu is up.
                        return;

                    }
                }
                if (swipeAmount.y > 0) {
                    Debug.Log("swipe up");
                    swipe = SwipeDirection.Up;
                    this.MenuDown(false);


                }

                else if (swipeAmount.y < 0) {

                    // Opening the sub menu by swiping down needs the touch to have started on the
                    // header, reported through InputStartonHeader.
                    if (inputStartonHeader) {
                        Debug.Log("swipe down");
                        swipe = SwipeDirection.Down;
                        this.MenuDown(true);
                    }


                }
            }
        }



        #endregion


    }



    
    #endregion

    #region method
    public void MenuDown(bool show) {
        // Does nothing when the current panel has no sub menu, so subMenueActive stays unchanged.
        if (MenuSystem.currentPanel.subMenu != null) {
            MenuSystem.currentPanel.subMenu.ShowMenue(show);
            subMenueActive = show;
        }
    }
    /// <summary>
    /// Hides the panel - once its off-screen
    /// </summary>
    public void hidePanel() {


        // openPanel with hide set slides the current panel to x = -1080 without choosing a new
        // one, so currentPanel stays the same page.
        MenuSystem.currentPanel.onAir = false;
        this.openPanel(true, hide: true);

        showHeader(false);

        if (MenuSystem.currentPanel.subMenu) {
            if (MenuSystem.currentPanel.subMenu.onAir) {
            } else {
                NGUITools.SetActive(MenuSystem.currentPanel.subMenu.gameObject, false);
            }
        }

    }

    public void resetPanel() {

        // Reverses hidePanel: brings the same current panel back from x = -1080, where hidePanel
        // left it, to the centre.
        MenuSystem.currentPanel.onAir = true;

        NGUITools.SetActive(MenuSystem.currentPanel.gameObject, true);

        TweenPosition tp = MenuSystem.currentPanel.GetComponent<TweenPosition>();
        tp.from = new Vector3(-1080, 0, 0);
        tp.to = new Vector3(0, 0, 0);
        tp.ResetToBeginning();
        tp.PlayForward();
    }
    


    public void nextPanel() {
        this.openPanel();
    }



    public void lastPanel() {
        this.openPanel(false);
    }

    public void openPanelDirect(panelConfiguration panel)
    {
        Debug.Log("direct panel access: " + panel.name);
        // Passing a panel skips the sortOrder search, so a panel missing from the list can still
        // be opened.
        this.openPanel(true, false, panel);
    }


    #region animations




    public void EnterVrMode() {
        StartCoroutine(EnterVrModeIE());
    }

    IEnumerator EnterVrModeIE() {
        if (rotateHint) {
            rotateHint.SetActive(true);
        }
        this.hidePanel();
        if (bubbleRoot) {
            bubbleRoot.SetActive(false);

        }
        // Waits between showing the hint, rotating to landscape and calling API.Instance.Load(1),
        // spreading the steps over about 1.5 seconds.
        yield return new WaitForSeconds(1f);
        Screen.orientation = ScreenOrientation.LandscapeLeft;

        yield return new WaitForSeconds(.5f);
        API.Instance.Load(1);

        yield return null;
    }

    public void openPanel(bool left = true, bool hide = false, panelConfiguration directPanel = null) {
        // val is +1 for the next page and -1 for the previous one; it sets both the search
        // direction and the slide direction.
        int val = 1;
        if (!left) {
            val = -1;
        }
        panelConfiguration foundPanel = null;
        if (directPanel == null)
        {
            // Tries up to five sortOrders, skipping gaps left by filtered pages; from sortOrder 2
            // going left it tries 3, 4, 5, 6 and 7.
            for (int i = 0; i < 5; i++)
            {
                foundPanel = GetPanel(MenuSystem.currentPanel.sortOrder + (i * val) + val);

                if (foundPanel != null)
                {
                    break;
                }
            }
        }
        else
        {
            foundPanel = directPanel;
        }

        // With no page in that direction the current panel snaps back; when hiding, the slide-out
        // below still runs.
        if (!foundPanel && !hide) {
            Debug.Log("no more panels");
            this.tweenBack();
            return;

        }
        float y = 0;
        // For val = 1 the old page moves from its current x to -1080 and the new page comes in
        // from +1080 to 0; for val = -1 the signs swap.
        Vector3 from = new Vector3(-val * 1080, y, 0);
        Vector3 mid = new Vector3(0, y, 0);
        Vector3 to = new Vector3(val * 1080, y, 0);
        Vector3 lastStart = new Vector3(MenuSystem.currentPanel.transform.localPosition.x, 0, 0);

        MenuSystem.currentPanel.tweenPos.from = lastStart;
        MenuSystem.currentPanel.tweenPos.to = from;
        MenuSystem.currentPanel.tweenPos.duration = .3f;
        MenuSystem.currentPanel.tweenPos.ResetToBeginning();
        MenuSystem.currentPanel.tweenPos.PlayForward();
        if (!hide) {

            if (activeLine && foundPanel.menuItem != null) {
                activeLine.from = activeLine.transform.localPosition;
                activeLine.to = new Vector3(foundPanel.menuItem.transform.localPosition.x, activeLine.transform.localPosition.y, 0);
                activeLine.ResetToBeginning();
                activeLine.PlayForward();
            }


            if (MenuSystem.currentPanel.subMenu) {
                NGUITools.SetActive(MenuSystem.currentPanel.subMenu.gameObject, false);
            }


            if (MenuSystem.currentPanel.panelBubble) {
                MenuSystem.currentPanel.panelBubble.GetComponent<UISprite>().color = bubbleBaseColor;
            }



            Debug.Log("open panel: " + foundPanel.gameObject.name);
            if (!foundPanel.gameObject.activeSelf) {
                NGUITools.SetActive(foundPanel.gameObject, true);
            }
            foundPanel.tweenPos.from = to;
            foundPanel.tweenPos.to = mid;
            foundPanel.tweenPos.duration = .4f;
            foundPanel.tweenPos.ResetToBeginning();
            foundPanel.tweenPos.PlayForward();
            // The old page loses onAir before the switch and the new page gains it, so
            // updatePanels and createPageBubbel colour the right bubble.
            MenuSystem.currentPanel.onAir = false;
            MenuSystem.currentPanel = foundPanel;

            MenuSystem.currentPanel.onAir = true;

            if (MenuSystem.currentPanel.panelBubble) {
                MenuSystem.currentPanel.panelBubble.GetComponent<UISprite>().color = bubbleActiveColor;
            }

        }



    }

    public void tweenBack() {

        // Keeps the tween's existing target, which openPanel set to the centre when this page was
        // brought in; only the start point is updated.
        if (MenuSystem.currentPanel.gameObject.transform.localPosition.x != 0 && !subMenueActive) {
            Debug.Log("back");
            MenuSystem.currentPanel.tweenPos.from = MenuSystem.currentPanel.transform.localPosition;
            MenuSystem.currentPanel.tweenPos.ResetToBeginning();
            MenuSystem.currentPanel.tweenPos.duration = .2f;
            MenuSystem.currentPanel.tweenPos.PlayForward();
        }
    }
    #endregion
    #endregion

    #region publics


    public panelConfiguration getPanelFromGalleryName(string gallery) {

        panelConfiguration pan = null;
        // Searches only the filtered list and keeps scanning, so the last panel with a matching
        // galleryName is returned, or null.
        foreach (panelConfiguration p in panels) {
            if (p.galleryName == gallery) {
                pan = p;
            }
        }

        return pan;
    }

    public void updatePanels() {
        // The list and bubbles are rebuilt from scratch, so calling this again after a login or
        // role change applies the new filters.
        panels.Clear();
        ShowStatusMessage("Update Pages",0);
        if (bubbleRoot) {
            foreach (Transform t in this.bubbleRoot.transform) {
                Destroy(t.gameObject);
            }
        }

        if (allpanels.Length < 1) {
            // FindObjectsOfType skips inactive objects, and the loop below deactivates non-gallery
            // panels, so the cache keeps them findable on later calls.
            allpanels = GameObject.FindObjectsOfType<panelConfiguration>();
        }



        Debug.Log("Updating panels. There are " + allpanels.Length + ".");

        foreach (panelConfiguration pan in allpanels) {

            if (!pan.isGallery) {
                NGUITools.SetActive(pan.gameObject, false);

            }


            // Login-only pages need LoggedIn; otherwise admin-only pages need the editor role;
            // otherwise hidden and fromTop pages are left out, and fromTop ones are reset.
            if (pan.showOnlyIfLoggedIn) {



                if (MenuSystem.LoggedIn) {
                    panels.Add(pan);
                    createPageBubbel(pan);
                }
            } else {

                if (pan.adminOnly) {

                    if (role == "editor") {
                        panels.Add(pan);
                        createPageBubbel(pan);
                    }
                } else {
                    if (pan.hidden || pan.fromTop) {
                        
                        if (pan.fromTop) {
                            pan.resetMenue();

                        }
                        
                    } else {
                        panels.Add(pan);
                        createPageBubbel(pan);
                    }

                }

            }
            if (pan.subMenu) {
                if (!pan.onAir) {
                    NGUITools.SetActive(pan.subMenu.gameObject, false);
                }



            }
        }

        if (MenuSystem.currentPanel == null) {

            // Needs a listed panel with sortOrder 0; if none passed the filters, GetPanel returns
            // null and the next line throws.
            MenuSystem.currentPanel = this.GetPanel(0);
            NGUITools.SetActive(MenuSystem.currentPanel.gameObject, true);

            MenuSystem.currentPanel.onAir = true;
            if (MenuSystem.currentPanel.subMenu) {
                NGUITools.SetActive(MenuSystem.currentPanel.subMenu.gameObject, true);
            }

            if (MenuSystem.currentPanel.panelBubble) {
                MenuSystem.currentPanel.panelBubble.GetComponent<UISprite>().color = bubbleActiveColor;
            }

        } else {

            NGUITools.SetActive(MenuSystem.currentPanel.gameObject, true);
            if (MenuSystem.currentPanel.subMenu) {
                NGUITools.SetActive(MenuSystem.currentPanel.subMenu.gameObject, true);
            }

        }

        if (bubbleRoot) {
            StartCoroutine(bubbleUpdate());
        }
    }

    IEnumerator bubbleUpdate() {
        // By the time the grid is enabled, the bubbles destroyed earlier are gone, so it lays out
        // only the new ones; isLoaded is then set.
        yield return new WaitForSeconds(1f);
        UIGrid grid = bubbleRoot.GetComponent<UIGrid>();
        grid.enabled = true;
        isLoaded = true;
    }

    void createPageBubbel(panelConfiguration pan) {

        if (hideBubbles || bubbleRoot == null)
        {
            return;
        }
        // Each listed page gets a 30 by 30 circle named after its sortOrder; the sprite is stored
        // on the panel so openPanel can recolour it.
        UISprite newSprite = NGUITools.AddSprite(this.bubbleRoot, mainatlas, "circle", 1);
      
        pan.panelBubble = newSprite.gameObject;
        newSprite.width = 30;
        newSprite.height = 30;
        newSprite.gameObject.name = "bubble" + pan.sortOrder;
         
        newSprite.color = bubbleBaseColor;
        if (pan.onAir) {
            newSprite.color = bubbleActiveColor;
        }


    }

    panelConfiguration GetPanel(int sortOrder) {
        // Returns the first listed panel with that sortOrder, or null when none is listed, which
        // is how openPanel skips filtered pages.
        foreach (panelConfiguration p in panels) {
            if (p.sortOrder == sortOrder) {
                return p;
            }
        }
        return null;
    }


    public void tip() {

        // Each tap within 0.3 seconds of the previous one counts; the fifth quick tap in a row
        // pushes tipCount to 4 and toggles hiddenPanel.
        if (Time.time - tipTime < .3f) {

            tipCount += 1;
            if (tipCount > 3) {

                // Flipping hidden and rebuilding adds the hidden page to the list or removes it.
                hiddenPanel.hidden = !hiddenPanel.hidden;

                updatePanels();
                tipCount = 0;

                ShowStatusMessage("BACKSTAGE OPEN",0);

            }
        }
        else {
            tipCount = 0;
        }


        tipTime = Time.time;
    }
    #endregion
}
